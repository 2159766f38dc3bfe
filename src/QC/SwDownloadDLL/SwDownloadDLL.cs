using System;
using System.IO;
using QC.QMSLPhone;
using System.Xml.XPath;

namespace QC.SwDownloadDLL{
    /// <summary>
    /// Handler signature for text progress and status messages; sender raises the event.
    /// </summary>
    public delegate void SwDownloadEventHandler(object sender, string information);

    /// <summary>
    /// Writes the files that a rawprogram XML names onto the device, each at start_sector x the
    /// sector size on its LUN.
    /// </summary>
    public class SwDownload
    {
        Phone phone;
        uint sectorSize;

        public event SwDownloadEventHandler StatusMessage;

        public SwDownload(Phone phone, uint sectorSize)
        {
            this.phone = phone;
            this.sectorSize = sectorSize;
        }

        /// <summary>
        /// Returns null when every file was written, else the failure's text.
        /// </summary>
        public string Download(string rawProgramXml, string imageFolder)
        {
            try
            {
                foreach (XPathNavigator program in new XPathDocument(rawProgramXml).CreateNavigator().Select("//program"))
                {
                    string filename = program.GetAttribute("filename", "");
                    if (filename == "")
                        continue;
                    uint lun = uint.Parse(program.GetAttribute("physical_partition_number", ""));
                    ulong sector = ulong.Parse(program.GetAttribute("start_sector", ""));
                    phone.Write(lun, sector * sectorSize, File.ReadAllBytes(Path.Combine(imageFolder, filename)));
                    Report("Wrote " + filename + " to LUN " + lun + " at sector " + sector);
                }
                return null;
            }
            catch (Exception ex)
            {
                Report("Download failed: " + ex.Message);
                return ex.Message;
            }
        }

        void Report(string information)
        {
            if (StatusMessage != null)
                StatusMessage(this, information);
        }
    }
}
