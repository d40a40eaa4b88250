/*
 * Holds the two values passed with a NavigateComplete2 event, stored unchanged in public fields
 * for handlers to read.
 */
namespace AxLNFLATBROWSERLib {
using Marshal = System.Runtime.InteropServices.Marshal;
using System.Runtime.InteropServices;
using System.Windows.Forms;

public class _DLNFlatBrowserEvents_NavigateComplete2Event {
	public object pDisp;

	public object uRL;

	public _DLNFlatBrowserEvents_NavigateComplete2Event(object pDisp, object uRL) {
		this.pDisp = pDisp;
		this.uRL = uRL;
	}
}
}
