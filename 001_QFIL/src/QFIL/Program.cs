using System;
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

            int processIndex = args.Length > 0 ? int.Parse(args[0]) : 0;
            QFILExecuter executer = new QFILExecuter();
            MainForm mainForm = new MainForm(executer);
            new PartitionManagementForm(executer);

            try
            {
                if (args.Length > 1)
                    executer.SetConfig(args[1]);
            }
            catch (Exception ex)
            {
                mainForm.Log(ex.Message);
            }
            Application.Run(mainForm);
        }
    }
}
