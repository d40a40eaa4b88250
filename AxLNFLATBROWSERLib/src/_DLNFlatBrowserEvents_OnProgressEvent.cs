/*
 * Holds the two integer values of an OnProgress event, pr and max, in public fields that the
 * constructor sets.
 */
namespace AxLNFLATBROWSERLib {
using Marshal = System.Runtime.InteropServices.Marshal;
using System.Runtime.InteropServices;
using System.Windows.Forms;

public class _DLNFlatBrowserEvents_OnProgressEvent {
	public int pr;

	public int max;

	public _DLNFlatBrowserEvents_OnProgressEvent(int pr, int max) {
		this.pr = pr;
		this.max = max;
	}
}
}
