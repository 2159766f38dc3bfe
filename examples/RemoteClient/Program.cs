/*
 * Drives one QFIL instance from the command line over its duplex TCP service at port 8731 plus the
 * process index. It binds, sends each later argument as a command, prints every response, then
 * unbinds and aborts the channel. Log and notify callbacks are printed as they arrive. After a
 * start command is answered with NO_ERROR, it blocks until the program-end notify comes, so later
 * commands wait for that run to finish.
 */
using System;
using System.ServiceModel;
using System.Threading;
using QFIL;

namespace RemoteClient
{
    /// <summary>
    /// RemoteClient.exe processIndex CMD[=PARAM] ...: binds to the program started for that
    /// process index, sends the commands in order and prints what comes back.
    /// </summary>
    class Program : IQFILServiceCallback
    {
        /// <summary>
        /// A Set that comes before WaitOne stays signalled, so a run that ends quickly is not
        /// missed.
        /// </summary>
        AutoResetEvent programEnd = new AutoResetEvent(false);

        public void SendLog(RemoteLog log)
        {
            Console.WriteLine(log);
        }

        public void SendNotify(RemoteNotify notify)
        {
            Console.WriteLine(notify);
            if (notify.EVENT == RemoteEvent.EVENT_PROGRAM_END)
                programEnd.Set();
        }

        static void Main(string[] args)
        {
            int processIndex = int.Parse(args[0]);
            Program callback = new Program();
            IQFILWCFService service = new DuplexChannelFactory<IQFILWCFService>(new InstanceContext(callback),
                new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + (8731 + processIndex) + "/QFIL").CreateChannel();
            Console.WriteLine(service.BindQFILServer(processIndex));
            for (int i = 1; i < args.Length; i++)
            {
                // The limit of 2 keeps any later '=' in the parameter: "CMD_SET_CONFIG=Port=COM3"
                // gives the parameter "Port=COM3".
                string[] command = args[i].Split(new char[] { '=' }, 2);
                RemoteCommand cmd = (RemoteCommand)Enum.Parse(typeof(RemoteCommand), command[0]);
                RemoteResponse resp = service.SendQFILRemoteControl(new RemoteControl(processIndex, cmd, command.Length > 1 ? command[1] : ""));
                Console.WriteLine(resp);
                if (resp.ERR == RemoteError.NO_ERROR && (cmd == RemoteCommand.CMD_START_PROGRAM || cmd == RemoteCommand.CMD_START_PROGRAM_META))
                    callback.programEnd.WaitOne();
            }
            Console.WriteLine(service.UnBindQFILServer(processIndex));
            ((IClientChannel)service).Abort();
        }
    }
}
