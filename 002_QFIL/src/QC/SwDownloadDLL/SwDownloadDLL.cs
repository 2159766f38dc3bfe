using QC.QMSLPhone;
using System.Xml.XPath;

namespace QC.SwDownloadDLL{
    /// <summary>
    /// Handler signature for text progress and status messages; sender raises the event.
    /// </summary>
    public delegate void SwDownloadEventHandler(object sender, string information);
}
