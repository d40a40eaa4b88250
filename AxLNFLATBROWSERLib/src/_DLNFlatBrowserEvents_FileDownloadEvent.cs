/*
 * Carries the cancel flag of a FileDownload event as a public field that handlers can read and
 * assign.
 */
namespace AxLNFLATBROWSERLib {
using Marshal = System.Runtime.InteropServices.Marshal;
using System.Runtime.InteropServices;
using System.Windows.Forms;

public class _DLNFlatBrowserEvents_FileDownloadEvent {
	public bool cancel;

	public _DLNFlatBrowserEvents_FileDownloadEvent(bool cancel) {
		this.cancel = cancel;
	}
}
}
