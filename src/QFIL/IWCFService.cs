/*
 * Declares a sessionful WCF duplex contract: clients bind by process index, send control commands
 * and get RemoteResponse replies, while the service pushes logs and notifications through the
 * callback. The enums hold command, error and event codes.
 */
using System.ServiceModel;

namespace QFIL
{
    public interface IQFILServiceCallback
    {
        /// <summary>
        /// One-way calls send no reply, so the service does not wait on the client when pushing
        /// logs or notifications.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SendLog(RemoteLog log);

        [OperationContract(IsOneWay = true)]
        void SendNotify(RemoteNotify notify);
    }

    /// <summary>
    /// SessionMode.Required demands a sessionful binding, which a callback contract needs to reach
    /// the caller.
    /// </summary>
    [ServiceContract
    (SessionMode = SessionMode.Required,
    CallbackContract = typeof(IQFILServiceCallback))]
    public interface IQFILWCFService
    {
        [OperationContract]
        RemoteResponse BindQFILServer(int processIndex);

        [OperationContract]
        RemoteResponse UnBindQFILServer(int processIndex);

        [OperationContract]
        RemoteResponse SendQFILRemoteControl(RemoteControl ctrl);
    }


    public enum RemoteCommand
    {
        CMD_NULL = 0,
        CMD_SET_CONFIG = 1,
        CMD_SET_CONFIG_XML = 2,
        CMD_START_PROGRAM = 3,
        CMD_START_PROGRAM_META = 4,
        CMD_SHOW_UI = 5,
        CMD_HIDE_UI = 6,
    }

    public enum RemoteError
    {
        NO_ERROR = 0,
        ERR_START_FAIL = 1,
        ERR_STOP_FAIL = 2,
        ERR_BINDING_FAIL = 3,
        ERR_UNBIND_FAIL = 4,
        ERR_INVOKE_FAIL = 5,
        ERR_NULL = 6,
    }

    public enum RemoteEvent
    {
        EVENT_NULL = 0,
        EVENT_PROGRAM_END = 1
    }

    public delegate void RemoteCtrlCallback();
}
