namespace AxLNFLATBROWSERLib {
using Microsoft.Win32;
using System.Windows.Forms;

/// <devdoc>
///    Represents the method that will handle the _DLNFlatBrowserEvents NewWindow2 event of a AxLNFlatBrowser.
/// </devdoc>
public delegate void _DLNFlatBrowserEvents_NewWindow2EventHandler(object sender, AxLNFLATBROWSERLib._DLNFlatBrowserEvents_NewWindow2Event e);
}
