namespace AxLNFLATBROWSERLib {
using Microsoft.Win32;
using System.Windows.Forms;

/// <devdoc>
///    Represents the method that will handle the _DLNFlatBrowserEvents OnProgress event of a AxLNFlatBrowser.
/// </devdoc>
public delegate void _DLNFlatBrowserEvents_OnProgressEventHandler(object sender, AxLNFLATBROWSERLib._DLNFlatBrowserEvents_OnProgressEvent e);
}
