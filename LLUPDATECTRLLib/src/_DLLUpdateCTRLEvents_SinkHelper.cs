/*
 * Receives event calls from the COM control through _DLLUpdateCTRLEvents and forwards each one to
 * its own delegate field. When that field is null, the call does nothing. Whichever delegates sit
 * in these public fields decide what managed code runs. m_dwCookie is kept alongside them and
 * starts at zero.
 */
namespace LLUPDATECTRLLib {
    using System.Runtime.InteropServices;
    using ComTypes = System.Runtime.InteropServices.ComTypes;

    /// <summary>
    /// ClassInterface None exposes only _DLLUpdateCTRLEvents to COM. FHidden marks the type as
    /// hidden in the type library.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class _DLLUpdateCTRLEvents_SinkHelper : _DLLUpdateCTRLEvents {
        /// <summary>
        /// Each method reads its field when the event arrives, so a replaced or combined delegate
        /// takes effect on the next event.
        /// </summary>
        public _DLLUpdateCTRLEvents_OnBeginFileEventHandler m_OnBeginFileDelegate;
        
        public _DLLUpdateCTRLEvents_OnAllCompletedEventHandler m_OnAllCompletedDelegate;
        
        public _DLLUpdateCTRLEvents_OnEndFileEventHandler m_OnEndFileDelegate;
        
        public _DLLUpdateCTRLEvents_OnProgressEventHandler m_OnProgressDelegate;
        
        public _DLLUpdateCTRLEvents_OnURLVerifiedEventHandler m_OnURLVerifiedDelegate;
        
        public _DLLUpdateCTRLEvents_URLVerifyCompletedEventHandler m_URLVerifyCompletedDelegate;
        
        public _DLLUpdateCTRLEvents_OnBeforeOpenEventHandler m_OnBeforeOpenDelegate;
        
        public _DLLUpdateCTRLEvents_OnDomainPageEventHandler m_OnDomainPageDelegate;
        
        public _DLLUpdateCTRLEvents_OnNewDomainEventHandler m_OnNewDomainDelegate;
        
        /// <summary>
        /// This is a public int that the constructor sets to zero.
        /// </summary>
        public int m_dwCookie;
        
        public void OnBeginFile(int a, object b) {
            // Without this check, invoking a null delegate would throw a NullReferenceException
            // inside the callback. With it, an event that has no subscriber is ignored.
            if ((this.m_OnBeginFileDelegate != null)) {
                this.m_OnBeginFileDelegate(a, b);
            }
        }
        
        public void OnAllCompleted(int a) {
            if ((this.m_OnAllCompletedDelegate != null)) {
                this.m_OnAllCompletedDelegate(a);
            }
        }
        
        public void OnEndFile(int a, object b, object c, object d) {
            if ((this.m_OnEndFileDelegate != null)) {
                this.m_OnEndFileDelegate(a, b, c, d);
            }
        }
        
        public void OnProgress(int a) {
            if ((this.m_OnProgressDelegate != null)) {
                this.m_OnProgressDelegate(a);
            }
        }
        
        public void OnURLVerified(string a, string b) {
            if ((this.m_OnURLVerifiedDelegate != null)) {
                this.m_OnURLVerifiedDelegate(a, b);
            }
        }
        
        public void URLVerifyCompleted() {
            if ((this.m_URLVerifyCompletedDelegate != null)) {
                this.m_URLVerifyCompletedDelegate();
            }
        }
        
        public void OnBeforeOpen(string a) {
            if ((this.m_OnBeforeOpenDelegate != null)) {
                this.m_OnBeforeOpenDelegate(a);
            }
        }
        
        /// <summary>
        /// All seven arguments are passed to the delegate in the same order and unchanged.
        /// </summary>
        public void OnDomainPage(string a, string b, object c, object d, string e, object f, string g) {
            if ((this.m_OnDomainPageDelegate != null)) {
                this.m_OnDomainPageDelegate(a, b, c, d, e, f, g);
            }
        }
        
        /// <summary>
        /// c is passed by reference into the delegate, so a value the handler assigns reaches this
        /// method's own ref parameter and from there the caller.
        /// </summary>
        public void OnNewDomain(string a, string b, ref object c) {
            if ((this.m_OnNewDomainDelegate != null)) {
                this.m_OnNewDomainDelegate(a, b, ref c);
            }
        }
        
        /// <summary>
        /// Because the constructor is internal, only code in this assembly can create a sink. These
        /// assignments repeat the default values: null for every delegate and zero for the cookie.
        /// </summary>
        internal _DLLUpdateCTRLEvents_SinkHelper() {
            this.m_dwCookie = 0;
            this.m_OnBeginFileDelegate = null;
            this.m_OnAllCompletedDelegate = null;
            this.m_OnEndFileDelegate = null;
            this.m_OnProgressDelegate = null;
            this.m_OnURLVerifiedDelegate = null;
            this.m_URLVerifyCompletedDelegate = null;
            this.m_OnBeforeOpenDelegate = null;
            this.m_OnDomainPageDelegate = null;
            this.m_OnNewDomainDelegate = null;
        }
    }
}
