/*
 * Builds device folders with WriteGpt and drives the executer and partition dialog against them.
 * Clicking the main window's button must list the used entries, preselect the saved partitions and
 * save the new selection. UFS must read every LUN that has a GPT. Errors must reach the log or be
 * thrown. The assembly attribute runs all tests one after another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using QFIL;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PartitionManagementTests
{
    // Writes a GPT into <dir>/lun<N>.bin: header at LBA 1, entries at LBA 2; a null name leaves
    // an unused (all-zero) entry.
    internal static void WriteGpt(string dir, uint lun, int sector, params object[] parts)
    {
        // LBA 0 is left zero, the header is at LBA 1, then 128 bytes follow per triple: 512-byte
        // sectors and three triples give 1024 + 384 bytes.
        byte[] disk = new byte[sector * 2 + 128 * parts.Length / 3];
        Encoding.ASCII.GetBytes("EFI PART").CopyTo(disk, sector);
        BitConverter.GetBytes(2UL).CopyTo(disk, sector + 72);
        BitConverter.GetBytes(parts.Length / 3).CopyTo(disk, sector + 80);
        BitConverter.GetBytes(128).CopyTo(disk, sector + 84);
        for (int i = 0; i < parts.Length / 3; i++)
        {
            int e = sector * 2 + i * 128;
            if (parts[i * 3] == null)
                continue;
            // A nonzero type GUID byte marks the entry as used, since GPTParser skips all-zero
            // type GUIDs.
            disk[e] = 1;
            BitConverter.GetBytes(Convert.ToUInt64(parts[i * 3 + 1])).CopyTo(disk, e + 32);
            BitConverter.GetBytes(Convert.ToUInt64(parts[i * 3 + 2])).CopyTo(disk, e + 40);
            // The name is UTF-16 at offset 56; the zeros after it end the name when parsed.
            Encoding.Unicode.GetBytes((string)parts[i * 3]).CopyTo(disk, e + 56);
        }
        File.WriteAllBytes(Path.Combine(dir, "lun" + lun + ".bin"), disk);
    }

    internal static string NewFolder()
    {
        return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
    }

    /// <summary>
    /// Each row's cells are joined with '|', e.g. "0|sbl1|00004400~000047FF".
    /// </summary>
    static List<string> Rows(DataGridView grid, bool selectedOnly)
    {
        return grid.Rows.Cast<DataGridViewRow>().Where(r => !selectedOnly || r.Selected)
            .Select(r => string.Join("|", r.Cells.Cast<DataGridViewCell>().Select(c => c.Value))).ToList();
    }

    [Fact]
    public void PartitionManagementListsPreselectsAndSavesTheSelection()
    {
        string dev = NewFolder();
        // sbl1 at LBA 34 to 35, an unused entry, then modem at 36 to 99.
        WriteGpt(dev, 0, 512, "sbl1", 34, 35, null, 0, 0, "modem", 36, 99);
        QFILExecuter executer = new QFILExecuter();
        executer.SetConfig("DeviceType=emmc;Port=" + dev);
        executer.BackupRestorePartitions = "0:modem";
        MainForm main = new MainForm(executer);
        PartitionManagementForm dialog = new PartitionManagementForm(executer);
        DataGridView grid = (DataGridView)dialog.Controls["dgvPartitionManagement"];
        List<string> shown = null, selected = null;
        // The click blocks while the dialog is open, so the rows are read from its Shown event.
        dialog.Shown += (s, e) =>
        {
            shown = Rows(grid, false);
            selected = Rows(grid, true);
            grid.Rows[0].Selected = true;
            // Closed once the Shown event is over, as a user's click would.
            dialog.BeginInvoke(new Action(((Button)dialog.Controls["btnOK"]).PerformClick));
        };
        main.Show();
        Button button = (Button)main.Controls["btnPartitionManagement"];

        button.PerformClick();
        // Ranges are hex byte offsets: sbl1 runs from 34*512 = 0x4400 to 36*512-1 = 0x47FF, and
        // modem from 0x4800 to 100*512-1 = 0xC7FF.
        Assert.Equal(new[] { "0|sbl1|00004400~000047FF", "0|modem|00004800~0000C7FF" }, shown);
        Assert.Equal(new[] { "0|modem|00004800~0000C7FF" }, selected);
        // Sorted because the saved order is not checked.
        Assert.Equal(new[] { "0:modem", "0:sbl1" }, executer.BackupRestorePartitions.Split(',').OrderBy(x => x));

        button.PerformClick();
        // The second opening preselects both saved partitions.
        Assert.Equal(2, selected.Count);
        main.Close();
    }

    [Fact]
    public void UfsListsEveryLunWithAGptIn4096ByteSectors()
    {
        string dev = NewFolder();
        // xbl at 6 to 10 gives 6*4096 = 0x6000 to 11*4096-1 = 0xAFFF.
        WriteGpt(dev, 0, 4096, "xbl", 6, 10);
        WriteGpt(dev, 2, 4096, "efs", 8, 9);
        // The all-zero LUN 3 has no signature, so it gets no key.
        File.WriteAllBytes(Path.Combine(dev, "lun3.bin"), new byte[16384]);
        QFILExecuter executer = new QFILExecuter();
        // Upper case still gives 4096, because SectorSize lowers the case.
        executer.SetConfig("DeviceType=UFS;Port=" + dev);
        executer.ConfigPartitions();
        Assert.Equal(new uint[] { 0, 2 }, executer.Partitions.Keys.OrderBy(k => k));

        PartitionManagementForm dialog = new PartitionManagementForm(executer);
        dialog.UpdatePartition();
        Assert.Equal(new[] { "0|xbl|00006000~0000AFFF", "2|efs|00008000~00009FFF" },
            Rows((DataGridView)dialog.Controls["dgvPartitionManagement"], false).OrderBy(r => r));
    }

    [Fact]
    public void FailuresAreWrittenToTheLog()
    {
        string dev = NewFolder();
        WriteGpt(dev, 0, 512, "sbl1", 34, 35);
        QFILExecuter executer = new QFILExecuter();
        MainForm main = new MainForm(executer);
        PartitionManagementForm dialog = new PartitionManagementForm(executer);
        main.Show();
        Button button = (Button)main.Controls["btnPartitionManagement"];

        // The port is still empty, so the log gets "No port set".
        button.PerformClick();
        executer.SetConfig("DeviceType=nand;Port=" + dev);
        // nand fails at SectorSize before the port is used.
        button.PerformClick();
        Assert.Equal("No port set" + Environment.NewLine + "Fail to get sector size for nand", main.Controls["txtLog"].Text.Trim());

        // The dialog refuses a device type that changed after the partitions were read.
        executer.DeviceType = "emmc";
        executer.Partitions.Clear();
        executer.Partitions[0] = new List<GPTParser.partition_info_t> { new GPTParser.partition_info_t() };
        executer.DeviceType = "nand";
        // Assert.Throws wants exactly Exception, the type SectorSize throws.
        Assert.Throws<Exception>(() => dialog.UpdatePartition());
        Assert.Throws<ArgumentException>(() => executer.SetConfig("Speed=1"));
        main.Close();
    }
}
