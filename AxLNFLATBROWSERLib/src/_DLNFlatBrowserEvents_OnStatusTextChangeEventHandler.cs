namespace AxLNFLATBROWSERLib {
using Microsoft.Win32;
using System.Windows.Forms;

/// <devdoc>
///    Represents the method that will handle the _DLNFlatBrowserEvents OnStatusTextChange event of a AxLNFlatBrowser.
/// </devdoc>
public delegate void _DLNFlatBrowserEvents_OnStatusTextChangeEventHandler(object sender, AxLNFLATBROWSERLib._DLNFlatBrowserEvents_OnStatusTextChangeEvent e);
}
