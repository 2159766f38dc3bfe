/*
 * Defines the WCF data contracts that carry notifications, log lines, commands and responses, each
 * tagged with a process index, and a single-instance service that exposes them. A client must call
 * BindQFILServer first, which captures its duplex callback channel and fires OnRegisterLog.
 * Commands arriving through SendQFILRemoteControl are handed to the OnSendRemoteControl delegate
 * that the hosting code assigns. SendLog and SendNotify push messages back through the captured
 * channel only when their PID equals the index the service was built with.
 */
using System;
using System.ServiceModel;
using System.Runtime.Serialization;
using QMSL;
using System.Management;
using QMSL.COM_API;

namespace QFIL
{
    [DataContract]
    public class RemoteNotify
    {
        RemoteEvent evt;
        /// <summary>
        /// Stays -1 only if set through the PID setter; the constructor always overwrites it.
        /// </summary>
        int processIndex = -1;
        string info = "";

        /// <summary>
        /// Information defaults to an empty string, which makes ToString use its short form.
        /// </summary>
        public RemoteNotify(int pid, RemoteEvent Event, string Information = "")
        {
            processIndex = pid;
            evt = Event;
            info = Information;
        }

        [DataMember]
        public RemoteEvent EVENT
        {
            get { return evt; }
            set { evt = value; }
        }

        [DataMember]
        public int PID
        {
            get { return processIndex; }
            set { processIndex = value; }
        }

        [DataMember]
        public string INFOMATION
        {
            get { return info; }
            set { info = value; }
        }

        public override string ToString()
        {
            // Null or empty info drops the " --- " suffix, e.g. PID 2 with no info gives "Process
            // 2 Event: " followed by the event name.
            if (info != null && info != "")
            {
                return "Process " + this.processIndex.ToString() + " Event: " + this.evt.ToString() + " --- " + this.info;
            }
            else
            {
                return "Process " + this.processIndex.ToString() + " Event: " + this.evt.ToString();
            }
        }
    }

    [DataContract]
    public class RemoteLog
    {
        string log="";
        int processIndex = -1;

        public RemoteLog(int pid, string logString)
        {
            processIndex = pid;
            log = logString;
        }

        [DataMember]
        public string LOG
        {
            get { return log; }
            set { log = value; }
        }

        [DataMember]
        public int PID
        {
            get { return processIndex; }
            set { processIndex = value; }
        }

        public override string ToString()
        {
            // A negative PID, such as the default -1, marks the line as coming from the client, so
            // it prints "Client Log: " instead of a process prefix.
            if (processIndex >= 0)
            {
                return "Process " + this.processIndex.ToString() + " Log: " + this.log;
            }
            else
            {
                return "Client Log: " + this.log;
            }
        }

    }

    [DataContract]
    public class RemoteControl
    {
        string param = "";
        RemoteCommand cmd;
        int processIndex = -1;

        /// <summary>
        /// Leaves cmd at the enum's default value and param empty until SetRemoteControl is called.
        /// </summary>
        public RemoteControl(int ProcessIndex)
        {
            processIndex = ProcessIndex;
        }

        public RemoteControl(int ProcessIndex, RemoteCommand Cmd, string Param = "")
        {
            processIndex = ProcessIndex;
            cmd = Cmd;
            param = Param;
        }

        public void SetRemoteControl(RemoteCommand Cmd, string Param = "")
        {
            cmd = Cmd;
            param = Param;
        }
        /// <summary>
        /// Unlike the two-argument overload, this one also retargets the message to another
        /// process.
        /// </summary>
        public void SetRemoteControl(int ProcessIndex, RemoteCommand Cmd, string Param = "")
        {
            processIndex = ProcessIndex;
            cmd = Cmd;
            param = Param;
        }

        [DataMember]
        public int PID
        {
            get { return processIndex; }
            set { processIndex = value; }
        }

        [DataMember]
        public RemoteCommand CMD
        {
            get { return cmd; }
            set { cmd = value; }
        }

        [DataMember]
        public string PARAM 
        { 
            get { return param; } 
            set { param = value; }
        }

        public override string ToString()
        {
            if (param != null && param != "")
            {
                return "Process " + this.processIndex.ToString() + " CMD: " + this.cmd.ToString() + " --- " + this.param;
            }
            else
            {
                return "Process " + this.processIndex.ToString() + "CMD: " + this.cmd.ToString();
            }
        }
    }

    [DataContract]
    public class RemoteResponse
    {
        /// <summary>
        /// Starts as ERR_NULL, so a response built with the one-argument constructor reports
        /// ERR_NULL until a SetRemoteResponse overload sets an error. A call like new
        /// RemoteResponse(3) picks that constructor over the optional-parameter one, because C#
        /// prefers a candidate that does not need defaults filled in.
        /// </summary>
        RemoteError err = RemoteError.ERR_NULL;
        string message = "";
        int processIndex = -1;

        public RemoteResponse(int ProcessIndex)
        {
            processIndex = ProcessIndex;
        }

        /// <summary>
        /// When only the index is passed, the one-argument constructor is chosen, so this
        /// constructor's NO_ERROR default applies only when an error or message is given.
        /// </summary>
        public RemoteResponse(int ProcessIndex, RemoteError Err = RemoteError.NO_ERROR, string Message = "")
        {
            processIndex = ProcessIndex;
            err = Err;
            message = Message;
        }

        public void SetRemoteResponse(int ProcessIndex)
        {
            processIndex = ProcessIndex;
        }

        public void  SetRemoteResponse(RemoteError Err, string Message = "")
        {
            err = Err;
            message = Message;
        }

        public void SetRemoteResponse(int ProcessIndex, RemoteError Err, string Message = "" )
        {
            processIndex = ProcessIndex;
            err = Err;
            message = Message;
        }

        [DataMember]
        public int PID
        {
            get { return processIndex; }
            set { processIndex = value; }
        }

        [DataMember]
        public RemoteError ERR
        {
            get { return err; }
            set { err = value; }
        }

        [DataMember]
        public string MESSAGE
        {
            get { return message; }
            set { message = value; }
        }

        public override string ToString()
        {
            if (message != null && message != "")
            {
                return "Process " + this.processIndex.ToString() + " ERR: " + this.err.ToString() + " --- " + this.message;
            }
            else
            {
                return "Process " + this.processIndex.ToString() + "ERR: " + this.err.ToString();
            }
        }


    }

    /// <summary>
    /// Single instance mode means one object serves every call, so IsBind and the stored callback
    /// persist across clients and sessions.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class QFILWCFService : IQFILWCFService
    {

        //delegate declare
        public delegate void RegisterLogCallback();
        /// <summary>
        /// Whatever the host's handler returns is sent back unchanged as the reply to
        /// SendQFILRemoteControl.
        /// </summary>
        public delegate RemoteResponse SendRemoteControlCallback(RemoteControl ctrl);

        //Delegate
        public SendRemoteControlCallback OnSendRemoteControl;
        public RegisterLogCallback OnRegisterLog;

        //Client service interface
        bool IsBind;
        /// <summary>
        /// Static, so it is shared by every QFILWCFService object in the process, while IsBind and
        /// ProcessIndex belong to each instance.
        /// </summary>
        static IQFILServiceCallback CallbackChannel;
        int ProcessIndex = -1;


        public QFILWCFService(int pid) 
        {
            ProcessIndex = pid;
        }

        /// <summary>
        /// The processIndex argument is only echoed in the response and is not compared with
        /// ProcessIndex. Once bound, any further bind call returns ERR_BINDING_FAIL until an unbind
        /// succeeds.
        /// </summary>
        public RemoteResponse BindQFILServer(int processIndex)
        {
            RemoteResponse resp = new RemoteResponse(processIndex);
            
            if (IsBind == false)
            {
                 // OperationContext.Current exists only inside a running WCF operation, so this
                 // method must be reached through the service contract.
                 CallbackChannel = OperationContext.Current.GetCallbackChannel<IQFILServiceCallback>();
                IsBind = true;
                if (OnRegisterLog != null)
                {
                    OnRegisterLog();
                }

                resp.SetRemoteResponse(RemoteError.NO_ERROR);
            }
            else
            {
                resp.SetRemoteResponse(RemoteError.ERR_BINDING_FAIL, "Server Already Bound");
            }
            return resp;
            
        }

        /// <summary>
        /// The channel is cleared only when the index matches the service's own. For example, a
        /// service built with index 1 that receives UnBindQFILServer(2) while bound changes
        /// nothing, and the response keeps ERR_NULL from the constructor.
        /// </summary>
        public RemoteResponse UnBindQFILServer(int processIndex)
        {
            RemoteResponse resp = new RemoteResponse(processIndex);

            try
            {
                if (IsBind == true)
                {
                    if (ProcessIndex == processIndex)
                    {
                        CallbackChannel = null;
                        IsBind = false;
                        resp.SetRemoteResponse(RemoteError.NO_ERROR);
                    }
                }
                else
                {
                    resp.SetRemoteResponse(RemoteError.ERR_BINDING_FAIL, "Not find a client");
                }
            }
            catch (Exception e)
            {
                resp.SetRemoteResponse(RemoteError.ERR_UNBIND_FAIL, e.Source + ":" + e.Message);
            }
            return resp;
        }

        /// <summary>
        /// With no handler assigned, the reply is ERR_INVOKE_FAIL and its message includes the
        /// command's text.
        /// </summary>
        public RemoteResponse SendQFILRemoteControl(RemoteControl ctrl)
        {
            //QFIL operation
            if (OnSendRemoteControl != null)
            {
                return OnSendRemoteControl(ctrl);
            }
            return new RemoteResponse(ctrl.PID, RemoteError.ERR_INVOKE_FAIL, "CMD callback not yet registed:" + ctrl.ToString());
        }

        /// <summary>
        /// Logs for another PID, or sent while no client is bound, are dropped. Any exception
        /// thrown by the callback is swallowed, so a failed client channel never reaches the
        /// caller.
        /// </summary>
        public void SendLog(RemoteLog log)
        {
            try
            {
                if (log.PID == ProcessIndex && CallbackChannel != null)
                {
                    CallbackChannel.SendLog(log);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Follows the same PID and binding check as SendLog, and it also swallows any exception
        /// raised while sending.
        /// </summary>
        public void SendNotify(RemoteNotify notify)
        {
            try
            {
                if (notify.PID == ProcessIndex && CallbackChannel != null)
                {
                    CallbackChannel.SendNotify(notify);
                }
            }
            catch (Exception)
            {
            }
        }

    }
}
