/*
 * The main window: a read-only log and a button that reads the device's partition tables through
 * the shared executer. Executer status messages and any exception from that button become log
 * lines, and Log may be called from any thread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QFIL.QualCtrl;

namespace QFIL
{
    public class MainForm : QualForm
    {
        private TextBox txtLog;
        private QualButton btnPartitionManagement;

        QFILExecuter executer;
        public MainForm(QFILExecuter e)
        {
            this.executer = e;
            executer.StatusMessage += (sender, information) => Log(information);
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.txtLog = new TextBox();
            this.btnPartitionManagement = new QualButton();
            this.SuspendLayout();
            // 
            // txtLog
            // 
            this.txtLog.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.txtLog.Location = new Point(12, 12);
            this.txtLog.Multiline = true;
            this.txtLog.Name = "txtLog";
            this.txtLog.ReadOnly = true;
            this.txtLog.ScrollBars = ScrollBars.Vertical;
            this.txtLog.Size = new Size(560, 300);
            this.txtLog.TabIndex = 0;
            // 
            // btnPartitionManagement
            // 
            this.btnPartitionManagement.Anchor = AnchorStyles.Bottom;
            this.btnPartitionManagement.Location = new Point(224, 322);
            this.btnPartitionManagement.Name = "btnPartitionManagement";
            this.btnPartitionManagement.Size = new Size(136, 29);
            this.btnPartitionManagement.TabIndex = 1;
            this.btnPartitionManagement.Text = "Partition Management";
            this.btnPartitionManagement.Click += new EventHandler(this.btnPartitionManagement_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(584, 361);
            this.Controls.Add(this.txtLog);
            this.Controls.Add(this.btnPartitionManagement);
            this.Name = "MainForm";
            this.Text = "QFIL";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Appends a line to the log, on the window's own thread.
        /// </summary>
        public void Log(string text)
        {
            if (this.InvokeRequired)
                this.BeginInvoke(new Action<string>(Log), text);
            else
                txtLog.AppendText(text + Environment.NewLine);
        }

        private void btnPartitionManagement_Click(object sender, EventArgs e)
        {
            try
            {
                // This runs on the window thread, so the partition-read handlers run here too;
                // errors such as "No port set" land in the log.
                executer.ConfigPartitions();
            }
            catch (Exception ex)
            {
                Log(ex.Message);
            }
        }
    }
}
