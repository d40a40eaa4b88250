/*
 * Receives callbacks through the control's _DLLUpdateCTRLEvents interface and forwards each one to
 * the owning AxLLUpdateCTRL wrapper, with XML documentation warnings suppressed for the file.
 * Every callback packs its arguments into an event object, or a plain EventArgs when there are
 * none, and passes it to the parent's matching Raise method with the parent as sender, so handlers
 * see the wrapper rather than this sink. Only OnNewDomain carries data back to the caller.
 */
#pragma warning disable 1591

namespace AxLLUPDATECTRLLib {
    
    
    /// <summary>
    /// ClassInterfaceType.None stops COM from generating a class interface, so COM callers reach
    /// this object only through the event interface it implements.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class AxLLUpdateCTRLEventMulticaster : LLUPDATECTRLLib._DLLUpdateCTRLEvents {
        
        /// <summary>
        /// Set once in the constructor and used by every callback, so a null parent makes each
        /// callback throw NullReferenceException.
        /// </summary>
        private AxLLUpdateCTRL parent;
        
        public AxLLUpdateCTRLEventMulticaster(AxLLUpdateCTRL parent) {
            this.parent = parent;
        }
        
        public virtual void OnBeginFile(int idOrder, object fileName) {
            _DLLUpdateCTRLEvents_OnBeginFileEvent e = new _DLLUpdateCTRLEvents_OnBeginFileEvent(idOrder, fileName);
            this.parent.RaiseOnOnBeginFile(parent, e);
        }
        
        public virtual void OnAllCompleted(int totalBytesDone) {
            _DLLUpdateCTRLEvents_OnAllCompletedEvent e = new _DLLUpdateCTRLEvents_OnAllCompletedEvent(totalBytesDone);
            this.parent.RaiseOnOnAllCompleted(parent, e);
        }
        
        public virtual void OnEndFile(int idOrder, object fileName, object error, object fileDataArray) {
            _DLLUpdateCTRLEvents_OnEndFileEvent e = new _DLLUpdateCTRLEvents_OnEndFileEvent(idOrder, fileName, error, fileDataArray);
            this.parent.RaiseOnOnEndFile(parent, e);
        }
        
        public virtual void OnProgress(int idOrder) {
            _DLLUpdateCTRLEvents_OnProgressEvent e = new _DLLUpdateCTRLEvents_OnProgressEvent(idOrder);
            this.parent.RaiseOnOnProgress(parent, e);
        }
        
        public virtual void OnURLVerified(string uRL, string iNFO) {
            _DLLUpdateCTRLEvents_OnURLVerifiedEvent e = new _DLLUpdateCTRLEvents_OnURLVerifiedEvent(uRL, iNFO);
            this.parent.RaiseOnOnURLVerified(parent, e);
        }
        
        public virtual void URLVerifyCompleted() {
            System.EventArgs e = new System.EventArgs();
            this.parent.RaiseOnURLVerifyCompleted(parent, e);
        }
        
        public virtual void OnBeforeOpen(string uRL) {
            _DLLUpdateCTRLEvents_OnBeforeOpenEvent e = new _DLLUpdateCTRLEvents_OnBeforeOpenEvent(uRL);
            this.parent.RaiseOnOnBeforeOpen(parent, e);
        }
        
        public virtual void OnDomainPage(string domain, string uRL, object uRLs, object emails, string title, object metas, string fullText) {
            _DLLUpdateCTRLEvents_OnDomainPageEvent e = new _DLLUpdateCTRLEvents_OnDomainPageEvent(domain, uRL, uRLs, emails, title, metas, fullText);
            this.parent.RaiseOnOnDomainPage(parent, e);
        }
        
        public virtual void OnNewDomain(string domain, string uRL, ref object cancel) {
            _DLLUpdateCTRLEvents_OnNewDomainEvent e = new _DLLUpdateCTRLEvents_OnNewDomainEvent(domain, uRL, cancel);
            this.parent.RaiseOnOnNewDomain(parent, e);
            // The cancel value is copied into the event object before handlers run and is read
            // back afterward, so a handler that sets e.cancel changes the ref argument returned to
            // the control.
            cancel = e.cancel;
        }
    }
}

#pragma warning restore 1591
