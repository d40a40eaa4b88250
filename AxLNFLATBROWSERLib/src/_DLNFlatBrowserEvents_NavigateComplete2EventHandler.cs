namespace AxLNFLATBROWSERLib {
using Microsoft.Win32;
using System.Windows.Forms;

/// <devdoc>
///    Represents the method that will handle the _DLNFlatBrowserEvents NavigateComplete2 event of a AxLNFlatBrowser.
/// </devdoc>
public delegate void _DLNFlatBrowserEvents_NavigateComplete2EventHandler(object sender, AxLNFLATBROWSERLib._DLNFlatBrowserEvents_NavigateComplete2Event e);
}
