namespace AxLNFLATBROWSERLib {
using Microsoft.Win32;
using System.Windows.Forms;

/// <devdoc>
///    Represents the method that will handle the _DLNFlatBrowserEvents FileDownload event of a AxLNFlatBrowser.
/// </devdoc>
public delegate void _DLNFlatBrowserEvents_FileDownloadEventHandler(object sender, AxLNFLATBROWSERLib._DLNFlatBrowserEvents_FileDownloadEvent e);
}
