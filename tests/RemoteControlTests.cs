/*
 * Tests the remote-control service end to end. Each test instance hosts the service for its own
 * process index with a fresh executer and main window, connects as a duplex client that records
 * log and notify callbacks, and binds. Tests send commands and wait on program-end notifies. They
 * check binding rules, images written to device folders, the meta-build path, error codes and
 * window visibility. Dispose aborts the host to free the port.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Windows.Forms;
using QFIL;
using Xunit;

public class RemoteControlTests : IQFILServiceCallback, IDisposable
{
    // Each test hosts its own process index, so no two share a port.
    static int nextIndex = 40;
    /// <summary>
    /// xUnit makes an instance per test, so indexes run 40, 41, … and ports 8771, 8772, …
    /// </summary>
    int pid = nextIndex++;
    QFILExecuter executer = new QFILExecuter();
    MainForm main;
    ServiceHost host;
    IQFILWCFService client;
    /// <summary>
    /// Locked because log callbacks arrive on service threads while the test reads.
    /// </summary>
    List<string> logs = new List<string>();
    /// <summary>
    /// Lets ProgramEnd wait for a notify raised on the programming thread.
    /// </summary>
    BlockingCollection<RemoteNotify> notifies = new BlockingCollection<RemoteNotify>();

    public RemoteControlTests()
    {
        main = new MainForm(executer);
        host = Program.HostRemoteControl(pid, executer, main);
        client = Connect();
        Assert.Equal(RemoteError.NO_ERROR, client.BindQFILServer(pid).ERR);
    }

    IQFILWCFService Connect()
    {
        // This object is the callback for every client made here, so all clients report into the
        // same collections.
        return new DuplexChannelFactory<IQFILWCFService>(new InstanceContext(this), new NetTcpBinding(SecurityMode.None),
            "net.tcp://localhost:" + (8731 + pid) + "/QFIL").CreateChannel();
    }

    void IQFILServiceCallback.SendLog(RemoteLog log)
    {
        lock (logs)
            logs.Add(log.LOG);
    }

    void IQFILServiceCallback.SendNotify(RemoteNotify notify)
    {
        notifies.Add(notify);
    }

    public void Dispose()
    {
        host.Abort();
        main.Dispose();
    }

    RemoteError Send(RemoteCommand cmd, string param = "")
    {
        return client.SendQFILRemoteControl(new RemoteControl(pid, cmd, param)).ERR;
    }

    string ProgramEnd()
    {
        RemoteNotify notify;
        // Waits up to 10 seconds for the background run.
        Assert.True(notifies.TryTake(out notify, 10000));
        Assert.Equal(RemoteEvent.EVENT_PROGRAM_END, notify.EVENT);
        return notify.INFOMATION;
    }

    // A build folder: rawprogram<N>.xml for each group of (filename, lun, start_sector) triples,
    // and an image of the given bytes for each name in images.
    static string Build(string[][] xmls, params string[] images)
    {
        string dir = PartitionManagementTests.NewFolder();
        for (int i = 0; i < xmls.Length; i++)
        {
            // The triple ("boot.img", "0", "34") becomes <program filename="boot.img"
            // physical_partition_number="0" start_sector="34"/>.
            File.WriteAllText(Path.Combine(dir, "rawprogram" + i + ".xml"), "<data>" + string.Concat(Enumerable.Range(0, xmls[i].Length / 3)
                .Select(p => "<program filename=\"" + xmls[i][p * 3] + "\" physical_partition_number=\"" + xmls[i][p * 3 + 1] + "\" start_sector=\"" + xmls[i][p * 3 + 2] + "\"/>")) + "</data>");
        }
        foreach (string image in images)
            File.WriteAllText(Path.Combine(dir, image), image);
        return dir;
    }

    [Fact]
    public void OneClientAtATimeIsBound()
    {
        IQFILWCFService second = Connect();
        RemoteResponse refused = second.BindQFILServer(pid);
        Assert.Equal(RemoteError.ERR_BINDING_FAIL, refused.ERR);
        Assert.Equal("Server Already Bound", refused.MESSAGE);
        Assert.Equal(RemoteError.NO_ERROR, client.UnBindQFILServer(pid).ERR);
        // Unbinding twice fails the second time.
        Assert.Equal(RemoteError.ERR_BINDING_FAIL, client.UnBindQFILServer(pid).ERR);
        Assert.Equal(RemoteError.NO_ERROR, second.BindQFILServer(pid).ERR);
    }

    [Fact]
    public void ProgrammingWritesEachImageAtItsSectorAndReportsTheEnd()
    {
        string dev = PartitionManagementTests.NewFolder();
        PartitionManagementTests.WriteGpt(dev, 0, 512, "boot", 34, 35, "system", 40, 49);
        // The GPT goes at sector 0, an empty filename at sector 20, then boot at 34 and system at
        // 40.
        string build = Build(new[] { new[] { "gpt_main0.bin", "0", "0", "", "0", "20", "boot.img", "0", "34", "system.img", "0", "40" } }, "boot.img", "system.img");
        // The device folder has no lun0.bin until programming writes the GPT.
        File.Move(Path.Combine(dev, "lun0.bin"), Path.Combine(build, "gpt_main0.bin"));

        Assert.Equal(RemoteError.NO_ERROR, Send(RemoteCommand.CMD_SET_CONFIG, "DeviceType=emmc;SearchPath=" + build + ";Port=" + dev));
        Assert.Equal(RemoteError.NO_ERROR, Send(RemoteCommand.CMD_SET_CONFIG_XML, "rawprogram0.xml"));
        Assert.Equal(RemoteError.NO_ERROR, Send(RemoteCommand.CMD_START_PROGRAM));
        Assert.Equal("Passed", ProgramEnd());
        byte[] disk = File.ReadAllBytes(Path.Combine(dev, "lun0.bin"));
        // Sector 34 of 512 bytes is offset 17408.
        Assert.Equal("boot.img", System.Text.Encoding.ASCII.GetString(disk, 34 * 512, 8));
        Assert.Equal("system.img", System.Text.Encoding.ASCII.GetString(disk, 40 * 512, 10));
        // Three writes are logged for the four entries; the empty-filename entry adds none.
        lock (logs)
            Assert.Equal(3, logs.Count(l => l.StartsWith("Wrote ")));
        executer.ConfigPartitions();
        // Reading the table back shows that gpt_main0.bin landed at sector 0.
        Assert.Equal(new[] { "boot", "system" }, executer.Partitions[0].Select(p => p.PartitionName));
    }

    [Fact]
    public void MetaBuildProgramsEveryRawprogramInNameOrder()
    {
        string dev = PartitionManagementTests.NewFolder();
        // Both XMLs write to LUN 1, sector 2.
        string build = Build(new[] { new[] { "first.img", "1", "2" }, new[] { "second.img", "1", "2" } }, "first.img", "second.img");
        // No SearchPath is set: the meta command takes the folder from its parameter.
        executer.SetConfig("DeviceType=ufs;Port=" + dev);

        Assert.Equal(RemoteError.NO_ERROR, Send(RemoteCommand.CMD_START_PROGRAM_META, build));
        Assert.Equal("Passed", ProgramEnd());
        // second.img wins because rawprogram1 runs last; the offset is 2*4096 = 8192 for ufs.
        Assert.Equal("second.img", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(Path.Combine(dev, "lun1.bin")), 2 * 4096, 10));
    }

    [Fact]
    public void FailuresAreAnsweredOrReportedAtTheEnd()
    {
        // No XML is set yet, so the start fails at once.
        Assert.Equal(RemoteError.ERR_START_FAIL, Send(RemoteCommand.CMD_START_PROGRAM));
        Assert.Equal(RemoteError.ERR_INVOKE_FAIL, Send(RemoteCommand.CMD_SET_CONFIG, "Speed=1"));
        Assert.Equal(RemoteError.ERR_INVOKE_FAIL, Send(RemoteCommand.CMD_NULL));

        string build = Build(new[] { new[] { "missing.img", "0", "0" } });
        executer.SetConfig("Port=" + PartitionManagementTests.NewFolder() + ";SearchPath=" + build);
        executer.RawProgramXmls = new[] { "rawprogram0.xml" };
        // The start succeeds; the missing image shows only in the program-end text.
        Assert.Equal(RemoteError.NO_ERROR, Send(RemoteCommand.CMD_START_PROGRAM));
        Assert.Contains("missing.img", ProgramEnd());

        // A service built without handlers is expected to refuse with ERR_INVOKE_FAIL.
        QFILWCFService unhandled = new QFILWCFService(pid);
        Assert.Equal(RemoteError.ERR_INVOKE_FAIL, unhandled.SendQFILRemoteControl(new RemoteControl(pid, RemoteCommand.CMD_SHOW_UI)).ERR);
    }

    [Fact]
    public void ShowAndHideTheMainWindow()
    {
        main.Show();
        Assert.Equal(RemoteError.NO_ERROR, Send(RemoteCommand.CMD_HIDE_UI));
        // The reply comes before the queued Hide runs; DoEvents runs it on this thread, which made
        // the window.
        Application.DoEvents();
        Assert.False(main.Visible);
        Assert.Equal(RemoteError.NO_ERROR, Send(RemoteCommand.CMD_SHOW_UI));
        Application.DoEvents();
        Assert.True(main.Visible);
    }
}
