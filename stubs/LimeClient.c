/* Stand-in for the native licensing client Lib\LimeClient.dll, with no licence server behind it.
   Initialising and setting the callbacks succeed; every call that asks for, activates,
   deactivates, checks, verifies, recovers or reads a licence is refused, and nothing is granted. */
#include <stdio.h>

typedef void (*Callback)(const char *message);

static Callback errorCallback, warningCallback, infoCallback;
static char lastError[256] = "";

/* Empties the output buffer, keeps the reason for Lime_GetErrorString, writes it into the error
   buffer (never past errorSize) and passes it to the error callback. */
static int Refuse(const char *call, char *output, int outputSize, char *error, int errorSize)
{
    if (output != NULL && outputSize > 0)
        output[0] = '\0';
    snprintf(lastError, sizeof lastError, "%s refused: no licence server", call);
    if (error != NULL && errorSize > 0)
        snprintf(error, errorSize, "%s", lastError);
    if (errorCallback != NULL)
        errorCallback(lastError);
    return 1;
}

int Lime_Initialize(const char *userId, const char *storageLocation)
{
    return 0;
}

int Lime_SetErrorCallback(Callback callback)
{
    errorCallback = callback;
    return 0;
}

int Lime_SetWarningCallback(Callback callback)
{
    warningCallback = callback;
    return 0;
}

int Lime_SetInfoCallback(Callback callback)
{
    infoCallback = callback;
    return 0;
}

int Lime_ActivateLicenseRequest(const char *productId, const char *licenseId, char *request, int requestSize)
{
    return Refuse("Lime_ActivateLicenseRequest", request, requestSize, NULL, 0);
}

int Lime_ActivateLicenseResponse(const char *response, char *activationId, int activationIdSize, char *error, int errorSize)
{
    return Refuse("Lime_ActivateLicenseResponse", activationId, activationIdSize, error, errorSize);
}

int Lime_DeactivateLicenseRequest(const char *activationId, char *request, int requestSize)
{
    return Refuse("Lime_DeactivateLicenseRequest", request, requestSize, NULL, 0);
}

int Lime_DeactivateLicenseResponse(const char *response, char *error, int errorSize)
{
    return Refuse("Lime_DeactivateLicenseResponse", NULL, 0, error, errorSize);
}

int Lime_GetActiveLicenses(char *activationIds, int activationIdsSize)
{
    if (activationIds != NULL && activationIdsSize > 0)
        activationIds[0] = '\0';
    return 0;
}

int Lime_GetLicenseInfo(const char *activationId, char *license, int licenseSize)
{
    return Refuse("Lime_GetLicenseInfo", license, licenseSize, NULL, 0);
}

int Lime_CheckLicense(const char *productId, const char *featureId)
{
    return Refuse("Lime_CheckLicense", NULL, 0, NULL, 0);
}

int Lime_VerifyLicenseRequest(char *request, int requestSize)
{
    return Refuse("Lime_VerifyLicenseRequest", request, requestSize, NULL, 0);
}

int Lime_VerifyLicenseResponse(const char *response, char *error, int errorSize)
{
    return Refuse("Lime_VerifyLicenseResponse", NULL, 0, error, errorSize);
}

int Lime_GetErrorString(char *error, int errorSize)
{
    if (error != NULL && errorSize > 0)
        snprintf(error, errorSize, "%s", lastError);
    return 0;
}

int Lime_RecoverLicenseRequest(char *request, int requestSize)
{
    return Refuse("Lime_RecoverLicenseRequest", request, requestSize, NULL, 0);
}

int Lime_RecoverLicenseResponse(const char *response, char *error, int errorSize)
{
    return Refuse("Lime_RecoverLicenseResponse", NULL, 0, error, errorSize);
}
