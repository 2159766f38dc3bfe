/*
 * Declares the native entry points of a licensing client library so that managed code can call
 * them through P/Invoke. Most calls pass text in as ANSI strings and get text back in a
 * caller-supplied StringBuilder, along with an Int32 that gives that buffer's size. Activation,
 * deactivation, verification and recovery each come as a request call and a response call. Three
 * delegate types let managed methods be registered for error, warning and info messages raised by
 * the native side.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace QIKLibrary.LIME
{
    public static class LimeApi
    {
        #region Declaration

        /// <summary>
        /// Every import below uses this relative path, so moving or renaming the native library
        /// means changing only this constant.
        /// </summary>
        private const String LIMECommunicationAssemblyName = @"Lib\LimeClient.dll";
        /// <summary>
        /// These delegates are StdCall while the imports are Cdecl; each delegate's convention must
        /// match how the native code invokes the pointer it receives, or the stack is left
        /// unbalanced.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void ErrorCallback(String message);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void InfoCallback(String message);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void WarningCallback(String message);

        #endregion

        #region "External Calls"

        /// <summary>
        /// This is the only import that renames its entry point; every other method name must match
        /// an exported symbol exactly.
        /// </summary>
        [DllImport(LIMECommunicationAssemblyName, EntryPoint = "Lime_Initialize", CallingConvention = CallingConvention.Cdecl)]
        public extern static Int32 InitializeLime([MarshalAs(UnmanagedType.LPStr)] string userId, [MarshalAs(UnmanagedType.LPStr)] String storageLocation);
        /// <summary>
        /// The StringBuilder is an output buffer that the native code writes into; create it with a
        /// capacity at least as large as the size argument, because the marshaler allocates only
        /// the builder's capacity.
        /// </summary>
        [DllImport(LIMECommunicationAssemblyName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 Lime_ActivateLicenseRequest([MarshalAs(UnmanagedType.LPStr)] String productId, [MarshalAs(UnmanagedType.LPStr)]String licenseId, [MarshalAs(UnmanagedType.LPStr)] StringBuilder activateLicenseRequest, Int32 activateLicenseRequestSize);
        /// <summary>
        /// The activation ID and the error text land in two separate buffers, each bounded by its
        /// own size argument.
        /// </summary>
        [DllImport(LIMECommunicationAssemblyName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 Lime_ActivateLicenseResponse([MarshalAs(UnmanagedType.LPStr)] String activateLicenseResponse, [MarshalAs(UnmanagedType.LPStr)] StringBuilder activationId, Int32 activationIdSize, [MarshalAs(UnmanagedType.LPStr)] StringBuilder errorMessage, Int32 errorSize);
        [DllImport(LIMECommunicationAssemblyName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 Lime_DeactivateLicenseRequest([MarshalAs(UnmanagedType.LPStr)] String activationId, [MarshalAs(UnmanagedType.LPStr)] StringBuilder deactivateLicenseRequest, Int32 deactivateLicenseRequestSize);
        /// <summary>
        /// No CharSet is set here, but the explicit LPStr on each string still marshals them as
        /// ANSI.
        /// </summary>
        [DllImport(LIMECommunicationAssemblyName, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 Lime_DeactivateLicenseResponse([MarshalAs(UnmanagedType.LPStr)] String deactivateLicenseResponse, [MarshalAs(UnmanagedType.LPStr)] StringBuilder errorMessage, Int32 errorSize);
        [DllImport(LIMECommunicationAssemblyName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 Lime_GetActiveLicenses([MarshalAs(UnmanagedType.LPStr)] StringBuilder activationIds, Int32 activationIdsSize);
        [DllImport(LIMECommunicationAssemblyName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 Lime_GetLicenseInfo([MarshalAs(UnmanagedType.LPStr)] string activationId, [MarshalAs(UnmanagedType.LPStr)] StringBuilder license, Int32 licenseSize);
        /// <summary>
        /// Takes only input strings, so the result comes back solely in the returned Int32.
        /// </summary>
        [DllImport(LIMECommunicationAssemblyName, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 Lime_CheckLicense([MarshalAs(UnmanagedType.LPStr)] string productId, [MarshalAs(UnmanagedType.LPStr)] string featureId);
        [DllImport(LIMECommunicationAssemblyName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 Lime_VerifyLicenseRequest([MarshalAs(UnmanagedType.LPStr)] StringBuilder request, Int32 requestSize);
        [DllImport(LIMECommunicationAssemblyName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 Lime_VerifyLicenseResponse([MarshalAs(UnmanagedType.LPStr)] string response, [MarshalAs(UnmanagedType.LPStr)] StringBuilder errorMessage, Int32 errorSize);
        [DllImport(LIMECommunicationAssemblyName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 Lime_GetErrorString([MarshalAs(UnmanagedType.LPStr)] StringBuilder error, Int32 errorSize);
        [DllImport(LIMECommunicationAssemblyName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 Lime_RecoverLicenseRequest([MarshalAs(UnmanagedType.LPStr)] StringBuilder recoverRequest, Int32 requestSize);
        [DllImport(LIMECommunicationAssemblyName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 Lime_RecoverLicenseResponse([MarshalAs(UnmanagedType.LPStr)] string recoverResponse, [MarshalAs(UnmanagedType.LPStr)] StringBuilder errorMessage, Int32 errorSize);
        /// <summary>
        /// The marshaler does not keep the delegate alive after this call returns, so the caller
        /// must hold a reference for as long as native code may call back, or the garbage collector
        /// can collect it.
        /// </summary>
        [DllImport(LIMECommunicationAssemblyName, CallingConvention= CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 Lime_SetErrorCallback([MarshalAs(UnmanagedType.FunctionPtr)] ErrorCallback pErrorCB);
        [DllImport(LIMECommunicationAssemblyName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 Lime_SetWarningCallback([MarshalAs(UnmanagedType.FunctionPtr)] WarningCallback pWarningCB);
        [DllImport(LIMECommunicationAssemblyName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 Lime_SetInfoCallback([MarshalAs(UnmanagedType.FunctionPtr)] InfoCallback pInfoCB);
        #endregion
    }
}
