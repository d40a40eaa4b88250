/*
 * Holds the object and the cancel flag passed with a NewWindow2 event in public fields that
 * handlers can read or assign.
 */
namespace AxLNFLATBROWSERLib {
using Marshal = System.Runtime.InteropServices.Marshal;
using System.Runtime.InteropServices;
using System.Windows.Forms;

public class _DLNFlatBrowserEvents_NewWindow2Event {
	public object ppDisp;

	public bool cancel;

	public _DLNFlatBrowserEvents_NewWindow2Event(object ppDisp, bool cancel) {
		this.ppDisp = ppDisp;
		this.cancel = cancel;
	}
}
}
