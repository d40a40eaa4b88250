/*
 * Turns calls arriving on the LNFLATBROWSERLib._DLNFlatBrowserEvents event interface into managed
 * events on an AxLNFlatBrowser. Each method packs its arguments into an event object and passes it
 * to the matching Raise method on the parent. Afterwards, each by-ref argument is overwritten with
 * the event object's field, so any change a handler makes goes back to the caller.
 */
namespace AxLNFLATBROWSERLib {
    using System.Security.Permissions;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    /// <summary>
    ///<para>A managed event multicaster class that implements LNFLATBROWSERLib._DLNFlatBrowserEvents event sink.</para>
    ///</summary>
    public class AxLNFlatBrowserEventMulticaster : LNFLATBROWSERLib._DLNFlatBrowserEvents {
        /// <summary>
        /// Set once by the constructor; every method passes it to its Raise call as both target and
        /// sender.
        /// </summary>
        private AxLNFlatBrowser parent;
        public AxLNFlatBrowserEventMulticaster(AxLNFlatBrowser parent) {
            this.parent = parent;
        }
        public virtual void FileDownload(ref bool cancel) {
            _DLNFlatBrowserEvents_FileDownloadEvent e = new _DLNFlatBrowserEvents_FileDownloadEvent(cancel);
            parent.RaiseOnFileDownload(parent, e);
            // Runs after the handlers, so the caller receives any cancel value a handler assigned.
            cancel = e.cancel;
        }
        /// <summary>
        /// Both arguments are by value, so nothing is written back.
        /// </summary>
        public virtual void OnProgress(int pr, int max) {
            _DLNFlatBrowserEvents_OnProgressEvent e = new _DLNFlatBrowserEvents_OnProgressEvent(pr, max);
            parent.RaiseOnOnProgress(parent, e);
        }
        public virtual void DocumentComplete(object pDisp, ref object uRL) {
            _DLNFlatBrowserEvents_DocumentCompleteEvent e = new _DLNFlatBrowserEvents_DocumentCompleteEvent(pDisp, uRL);
            parent.RaiseOnDocumentComplete(parent, e);
            uRL = e.uRL;
        }
        public virtual void NavigateComplete2(object pDisp, ref object uRL) {
            _DLNFlatBrowserEvents_NavigateComplete2Event e = new _DLNFlatBrowserEvents_NavigateComplete2Event(pDisp, uRL);
            parent.RaiseOnNavigateComplete2(parent, e);
            uRL = e.uRL;
        }
        /// <summary>
        /// A handler may replace ppDisp as well as set cancel; both are copied back.
        /// </summary>
        public virtual void NewWindow2(ref object ppDisp, ref bool cancel) {
            _DLNFlatBrowserEvents_NewWindow2Event e = new _DLNFlatBrowserEvents_NewWindow2Event(ppDisp, cancel);
            parent.RaiseOnNewWindow2(parent, e);
            ppDisp = e.ppDisp;
            cancel = e.cancel;
        }
        /// <summary>
        /// pDisp is by value and never copied back; the other six by-ref arguments are reassigned
        /// from the event object after the handlers return.
        /// </summary>
        public virtual void OnBeforeNavigate2(object pDisp, ref object uRL, ref object flags, ref object targetFrameName, ref object postData, ref object headers, ref bool cancel) {
            _DLNFlatBrowserEvents_OnBeforeNavigate2Event e = new _DLNFlatBrowserEvents_OnBeforeNavigate2Event(pDisp, uRL, flags, targetFrameName, postData, headers, cancel);
            parent.RaiseOnOnBeforeNavigate2(parent, e);
            uRL = e.uRL;
            flags = e.flags;
            targetFrameName = e.targetFrameName;
            postData = e.postData;
            headers = e.headers;
            cancel = e.cancel;
        }
        /// <summary>
        /// The text is only reported; nothing returns to the caller.
        /// </summary>
        public virtual void OnStatusTextChange(string text) {
            _DLNFlatBrowserEvents_OnStatusTextChangeEvent e = new _DLNFlatBrowserEvents_OnStatusTextChangeEvent(text);
            parent.RaiseOnOnStatusTextChange(parent, e);
        }
    }
}
