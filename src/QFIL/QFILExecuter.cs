/*
 * Holds the flashing settings and drives the device. The settings pick the device type and port,
 * and the device type fixes the sector size. ConfigPartitions reads each LUN's GPT into Partitions
 * and then raises its event. StartProgram writes the rawprogram XMLs on a background thread and
 * reports through a callback. Download status messages are re-raised as StatusMessage for the
 * window and the remote service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using QC.QMSLPhone;
using QC.SwDownloadDLL;

namespace QFIL
{
    public class QFILExecuter
    {
        public string DeviceType = "emmc";
        public string SearchPath = "";
        public string Port = "";
        public string[] RawProgramXmls = new string[0];
        /// <summary>
        /// Other code keeps comma-separated "lun:name" items here, e.g. "0:modem,0:sbl1".
        /// </summary>
        public string BackupRestorePartitions = "";
        public Dictionary<uint, List<GPTParser.partition_info_t>> Partitions = new Dictionary<uint, List<GPTParser.partition_info_t>>();

        public event EventHandler ConfigBackupRestorePartitions;
        public event SwDownloadEventHandler StatusMessage;

        /// <summary>
        /// Applies "Name=Value;..." settings text; an unknown name is an error.
        /// </summary>
        public void SetConfig(string settings)
        {
            // Empty items are skipped, names and values are trimmed, and a missing '=' gives an
            // empty value; names are case-sensitive.
            foreach (string pair in settings.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] nv = pair.Split(new char[] { '=' }, 2);
                string value = nv.Length > 1 ? nv[1].Trim() : "";
                switch (nv[0].Trim())
                {
                    case "DeviceType": DeviceType = value; break;
                    case "SearchPath": SearchPath = value; break;
                    case "Port": Port = value; break;
                    // Earlier items stay applied: "Port=x;Speed=1" sets Port, then throws.
                    default: throw new ArgumentException("Unknown setting: " + nv[0]);
                }
            }
        }

        public uint SectorSize
        {
            get
            {
                if (DeviceType.ToLower() == "emmc")
                    return 512;
                if (DeviceType.ToLower() == "ufs")
                    return 4096;
                throw new Exception("Fail to get sector size for " + DeviceType);
            }
        }

        Phone OpenPhone()
        {
            if (Port == "")
                throw new Exception("No port set");
            return new Phone(Port);
        }

        /// <summary>
        /// Reads each LUN's GPT into Partitions (eMMC: LUN 0; UFS: LUNs 0 to 7) and raises
        /// ConfigBackupRestorePartitions.
        /// </summary>
        public void ConfigPartitions()
        {
            // The sector size is read first, so an unknown device type throws before the phone
            // opens or Partitions is cleared.
            uint sectorSize = SectorSize;
            Phone phone = OpenPhone();
            Partitions.Clear();
            // 4096-byte sectors mean UFS with LUNs 0 to 7; 512 means eMMC with LUN 0 only.
            for (uint lun = 0; lun < (sectorSize == 4096 ? 8 : 1); lun++)
            {
                List<GPTParser.partition_info_t> list = GPTParser.ReadPartitions(phone, lun, sectorSize);
                // A LUN without the signature gets no key, so the keys can skip, e.g. 0 and 2.
                if (list != null)
                    Partitions[lun] = list;
            }
            if (ConfigBackupRestorePartitions != null)
                ConfigBackupRestorePartitions(this, EventArgs.Empty);
        }

        /// <summary>
        /// Programs the rawprogram XMLs (a relative name is found in imageFolder) with the images
        /// from imageFolder, on a background thread; throws when the run cannot start. finished gets
        /// null when every file was written, else the failure's text.
        /// </summary>
        public void StartProgram(string[] xmls, string imageFolder, Action<string> finished)
        {
            if (xmls.Length == 0)
                throw new Exception("No rawprogram XML set");
            // OpenPhone runs before SectorSize, so with no port and an unknown type, "No port set"
            // is the error thrown.
            SwDownload download = new SwDownload(OpenPhone(), SectorSize);
            download.StatusMessage += (sender, information) => StatusMessage?.Invoke(this, information);
            Thread run = new Thread(() =>
            {
                string error = null;
                // After the first failure the later files are skipped, and finished gets that
                // first error.
                foreach (string xml in xmls)
                {
                    if (error == null)
                        error = download.Download(Path.Combine(imageFolder, xml), imageFolder);
                }
                finished(error);
            });
            // A background thread does not keep the process alive after the window closes.
            run.IsBackground = true;
            run.Start();
        }
    }
}
