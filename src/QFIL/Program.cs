/*
 * Starts QFIL: reads an optional process index and settings text, creates the shared executer,
 * main window and partition dialog, hosts the remote-control service and runs the window loop.
 * HostRemoteControl wires the service to the executer. Logs are forwarded once a client registers.
 * Each command becomes a settings change, a background programming run, or showing or hiding the
 * window, and any exception is returned as an error response.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.Windows.Forms;

namespace QFIL
{
    static class Program
    {
        /// <summary>
        /// QFIL.exe [processIndex] [Name=Value;...]
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // The index is 0 when absent; it fixes the port at 8731 + index, so instances running
            // together need different indexes.
            int processIndex = args.Length > 0 ? int.Parse(args[0]) : 0;
            QFILExecuter executer = new QFILExecuter();
            MainForm mainForm = new MainForm(executer);
            new PartitionManagementForm(executer);

            // Bad settings or a busy port are logged instead of ending startup, so the window
            // still opens.
            try
            {
                if (args.Length > 1)
                    executer.SetConfig(args[1]);
            }
            catch (Exception ex)
            {
                mainForm.Log(ex.Message);
            }
            try
            {
                HostRemoteControl(processIndex, executer, mainForm);
            }
            catch (Exception ex)
            {
                mainForm.Log(ex.Message);
            }
            Application.Run(mainForm);
        }

        /// <summary>
        /// Hosts the remote-control service of this process index at
        /// net.tcp://localhost:(8731 + processIndex)/QFIL, its commands run by the executer and
        /// the main window.
        /// </summary>
        internal static ServiceHost HostRemoteControl(int processIndex, QFILExecuter executer, Form mainForm)
        {
            QFILWCFService service = new QFILWCFService(processIndex);
            // Only the first registration adds a handler, so a client that binds again still gets
            // each status message once.
            bool logRegistered = false;
            service.OnRegisterLog = () =>
            {
                if (!logRegistered)
                    executer.StatusMessage += (sender, information) => service.SendLog(new RemoteLog(processIndex, information));
                logRegistered = true;
            };
            // Null means every XML was written and reports "Passed"; otherwise the download's
            // error text follows "Failed: ".
            Action<string> finished = error => service.SendNotify(new RemoteNotify(processIndex, RemoteEvent.EVENT_PROGRAM_END, error == null ? "Passed" : "Failed: " + error));
            service.OnSendRemoteControl = ctrl =>
            {
                try
                {
                    switch (ctrl.CMD)
                    {
                        case RemoteCommand.CMD_SET_CONFIG:
                            executer.SetConfig(ctrl.PARAM);
                            break;
                        case RemoteCommand.CMD_SET_CONFIG_XML:
                            // Empty items are dropped, so "a.xml,,b.xml" gives two names, which
                            // are later combined with SearchPath.
                            executer.RawProgramXmls = ctrl.PARAM.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            break;
                        case RemoteCommand.CMD_START_PROGRAM:
                        case RemoteCommand.CMD_START_PROGRAM_META:
                            // A failed start, e.g. no XML or no port, answers ERR_START_FAIL; once
                            // a run has started, its outcome arrives only through finished.
                            try
                            {
                                if (ctrl.CMD == RemoteCommand.CMD_START_PROGRAM)
                                    executer.StartProgram(executer.RawProgramXmls, executer.SearchPath, finished);
                                else
                                {
                                    string[] xmls = Directory.GetFiles(ctrl.PARAM, "rawprogram*.xml");
                                    // GetFiles returns full paths in no set order. Ordinal sorting
                                    // runs rawprogram0 before rawprogram1, though rawprogram10
                                    // sorts before rawprogram2.
                                    Array.Sort(xmls, StringComparer.Ordinal);
                                    executer.StartProgram(xmls, ctrl.PARAM, finished);
                                }
                            }
                            catch (Exception ex)
                            {
                                return new RemoteResponse(ctrl.PID, RemoteError.ERR_START_FAIL, ex.Message);
                            }
                            break;
                        case RemoteCommand.CMD_SHOW_UI:
                            // Show and Hide are queued to the window thread, so the reply is sent
                            // before the window changes.
                            mainForm.BeginInvoke(new Action(mainForm.Show));
                            break;
                        case RemoteCommand.CMD_HIDE_UI:
                            mainForm.BeginInvoke(new Action(mainForm.Hide));
                            break;
                        default:
                            return new RemoteResponse(ctrl.PID, RemoteError.ERR_INVOKE_FAIL, "Unknown command: " + ctrl.CMD);
                    }
                    return new RemoteResponse(ctrl.PID, RemoteError.NO_ERROR);
                }
                catch (Exception ex)
                {
                    return new RemoteResponse(ctrl.PID, RemoteError.ERR_INVOKE_FAIL, ex.Message);
                }
            };
            ServiceHost host = new ServiceHost(service);
            host.AddServiceEndpoint(typeof(IQFILWCFService), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + (8731 + processIndex) + "/QFIL");
            host.Open();
            return host;
        }
    }
}
