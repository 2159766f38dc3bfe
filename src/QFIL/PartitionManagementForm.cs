/*
 * Shows the device's partitions per LUN with their byte address ranges and lets the user choose
 * which ones go into the executer's comma-separated BackupRestorePartitions string. The executer's
 * ConfigBackupRestorePartitions event fills the table and opens the dialog modally. Rows whose
 * "LUN:label" already appears in that string are remembered by index, reselected once the form is
 * shown, and OK writes the current selection back in the same format.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using QFIL.QualCtrl;
using QFIL.GUI;
using System.Linq;

namespace QFIL
{
    public class PartitionManagementForm : QualForm
    {
        private IContainer components;
        private QualButton btnOK;
        private QualLabel lblPartitionManagement;
        private QFILTable dgvPartitionManagement;

        /// <summary>
        /// Table row indices filled by UpdatePartition and read by the Shown handler; they only
        /// hold while the table is not refilled in between.
        /// </summary>
        List<int> selectedRows = new List<int>();
        QFILExecuter executer;
        public PartitionManagementForm(QFILExecuter e)
        {
            this.executer = e;
            // The handler refills the table and then blocks in ShowDialog until the user closes
            // the form.
            executer.ConfigBackupRestorePartitions += new EventHandler(ShowBackupRestore);
            InitializeComponent();
            dgvPartitionManagement.ReadOnly = false;
            dgvPartitionManagement.ClearTable();

            // Three columns: LUN, label and address range, matching the three cells each row gets
            // in UpdatePartition; btnOK_Click reads cells 0 and 1.
            string colsRead = "LUN;10;Label;40";
            colsRead += ";Address In Phone;50";
            dgvPartitionManagement.SetColumns(colsRead);

            // Replaces the RowHeaderSelect mode set in InitializeComponent, so any click selects
            // whole rows for SelectedRows.
            dgvPartitionManagement.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PartitionManagementForm));
            this.btnOK = new QualButton();
            this.lblPartitionManagement = new QualLabel();
            this.dgvPartitionManagement = new QFILTable();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Anchor = AnchorStyles.Bottom;
            this.btnOK.ButtonColorType = QualButton.QualButtonType.Blue;
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(269, 297);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(136, 29);
            this.btnOK.TabIndex = 61;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = false;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // lblPartitionManagement
            // 
            this.lblPartitionManagement.AutoSize = true;
            this.lblPartitionManagement.FlatStyle = FlatStyle.System;
            this.lblPartitionManagement.LabelFontMode = QualLabel.QualLabelMode.Normal;
            this.lblPartitionManagement.Location = new Point(12, 37);
            this.lblPartitionManagement.Name = "lblPartitionManagement";
            this.lblPartitionManagement.Size = new Size(110, 13);
            this.lblPartitionManagement.TabIndex = 63;
            this.lblPartitionManagement.Text = "Partition Management";
            // 
            // dgvPartitionManagement
            // 
            this.dgvPartitionManagement.Location = new Point(15, 67);
            this.dgvPartitionManagement.MultiSelect = true;
            this.dgvPartitionManagement.Name = "dgvPartitionManagement";
            this.dgvPartitionManagement.SelectionMode = DataGridViewSelectionMode.RowHeaderSelect;
            this.dgvPartitionManagement.ShowInnerButton = true;
            this.dgvPartitionManagement.Size = new Size(647, 211);
            this.dgvPartitionManagement.TabIndex = 73;
            // 
            // PartitionManagementForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(674, 338);
            this.Controls.Add(this.dgvPartitionManagement);
            this.Controls.Add(this.lblPartitionManagement);
            this.Controls.Add(this.btnOK);
            this.Name = "PartitionManagementForm";
            this.Text = "Form1";
            this.Shown += new EventHandler(this.PartitionManagementForm_Shown);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.lblPartitionManagement, 0);
            this.Controls.SetChildIndex(this.dgvPartitionManagement, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private bool isPartitionSelected(uint lunIndex, string label)
        {
            // Exact match on "lun:label" entries, so "0:boot" does not match "0:boot_a".
            string[] sel = this.executer.BackupRestorePartitions.Split(new char[] {','});
            if (sel.Contains(lunIndex.ToString() + ":" + label))
                return true;
            else
                return false;
        }
        public void UpdatePartition()
        {
            dgvPartitionManagement.ClearData();

            selectedRows.Clear();

            foreach (uint key in executer.Partitions.Keys)
            {
                foreach (GPTParser.partition_info_t partition in executer.Partitions[key])
                {
                    List<string> gRow = new List<string>();
                    gRow.Add(key.ToString());
                    gRow.Add(partition.PartitionName);

                    // eMMC uses 512-byte sectors: LBA 34 to 35 gives 00004400~000047FF; UFS uses
                    // 4096. Any other type throws and stops the whole fill.
                    if (executer.DeviceType.ToLower() == "emmc")
                        gRow.Add(String.Format("{0:X8}~{1:X8}",
                                                partition.StartingLBA * 512,
                                                (partition.EndingLBA * 512) + 511));

                    else if (executer.DeviceType.ToLower() == "ufs")
                        gRow.Add(String.Format("{0:X8}~{1:X8}",
                                                partition.StartingLBA * 4096,
                                                (partition.EndingLBA * 4096) + 4095));

                    else
                        throw new Exception("Fail to get sector size for " + executer.DeviceType);

                    dgvPartitionManagement.AddRow(gRow);
                    // RowCount - 1 is the index of the row just added.
                    if (isPartitionSelected(key, partition.PartitionName))
                        selectedRows.Add(dgvPartitionManagement.RowCount - 1);
                }
            }
        }
        public void ShowBackupRestore(object obj, EventArgs e)
        {
            this.UpdatePartition();
            this.ShowDialog();
        }
        private void btnOK_Click(object sender, EventArgs e)
        {
            string str = "";
            foreach (DataGridViewRow row in dgvPartitionManagement.SelectedRows)
            {
                 if(str != "")
                      str += ",";
                 // Builds e.g. "0:boot,1:modem"; no selection stores an empty string.
                 str += row.Cells[0].Value + ":" + row.Cells[1].Value;
            }
            this.executer.BackupRestorePartitions = str;
        }

        private void PartitionManagementForm_Shown(object sender, EventArgs e)
        {
            // Clears any default selection so only the remembered rows are selected.
            this.dgvPartitionManagement.ClearSelection();
            foreach (int i in selectedRows)
            {
                dgvPartitionManagement.SelectRow(i);
            }
        }
    }
}
