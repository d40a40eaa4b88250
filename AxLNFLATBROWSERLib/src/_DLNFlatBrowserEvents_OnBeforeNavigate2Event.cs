/*
 * Carries the seven values of an OnBeforeNavigate2 event: six untyped objects and a bool cancel
 * flag. The constructor copies them into public fields of the same names, which handlers can read
 * or assign.
 */
namespace AxLNFLATBROWSERLib {
using Marshal = System.Runtime.InteropServices.Marshal;
using System.Runtime.InteropServices;
using System.Windows.Forms;

public class _DLNFlatBrowserEvents_OnBeforeNavigate2Event {
	public object pDisp;

	public object uRL;

	public object flags;

	public object targetFrameName;

	public object postData;

	public object headers;

	public bool cancel;

	public _DLNFlatBrowserEvents_OnBeforeNavigate2Event(object pDisp, object uRL, object flags, object targetFrameName, object postData, object headers, bool cancel) {
		this.pDisp = pDisp;
		this.uRL = uRL;
		this.flags = flags;
		this.targetFrameName = targetFrameName;
		this.postData = postData;
		this.headers = headers;
		this.cancel = cancel;
	}
}
}
