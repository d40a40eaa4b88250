/*
 * Wraps a COM ActiveX control in a Windows Forms AxHost so it can sit on a form and be called from
 * .NET code. Once AxHost has created the control, AttachInterfaces stores its typed interface in
 * ocx, and every property and method then forwards straight to ocx. Each of them throws
 * InvalidActiveXStateException while ocx is null. CreateSink attaches an event multicaster to the
 * control's connection point. The internal RaiseOn methods pass each event to the handlers kept in
 * one delegate field per event, which callers add and remove through the public events. The
 * delegates and the small classes at the end give each event its handler signature and carry its
 * arguments as public fields.
 */
namespace AxLLUPDATECTRLLib {
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Drawing.Design;

    /// <summary>
    /// Wrapper class for 'LLUPDATECTRLLib._DLLUpdateCTRL' activeX control.
    /// </summary>
    [DefaultEvent("OnBeginFile"), DesignTimeVisible(true)]
    [AxHost.ClsidAttribute("{f5e8a5bd-2aea-4a17-90bb-20d8fa3a359a}")]
    public class AxLLUpdateCTRL : AxHost {
        /// <summary>
        /// Typed interface of the live control. It is null until AttachInterfaces succeeds, and
        /// every forwarding property and method checks it before use.
        /// </summary>
        private LLUPDATECTRLLib._DLLUpdateCTRL ocx;
        /// <summary>
        /// Sink object handed to the connection point in CreateSink. It is constructed with a
        /// reference to this wrapper, and a new one replaces the old each time CreateSink runs.
        /// </summary>
        private AxLLUpdateCTRLEventMulticaster eventMulticaster;
        /// <summary>
        /// Handle for the connection made in CreateSink, which DetachSink disconnects. It stays
        /// null if CreateSink failed before assigning it.
        /// </summary>
        private ConnectionPointCookie cookie;
        
        /// <summary>
        /// Backing delegate for OnBeginFile. Each field in this group holds the combined handler
        /// list for one public event, is null while no handler is attached, and is read by the
        /// matching RaiseOn method.
        /// </summary>
        private _DLLUpdateCTRLEvents_OnBeginFileEventHandler _DLLUpdateCTRLEvent_onBeginFileEvent;
        private _DLLUpdateCTRLEvents_OnAllCompletedEventHandler _DLLUpdateCTRLEvent_onAllCompletedEvent;
        private _DLLUpdateCTRLEvents_OnEndFileEventHandler _DLLUpdateCTRLEvent_onEndFileEvent;
        private _DLLUpdateCTRLEvents_OnProgressEventHandler _DLLUpdateCTRLEvent_onProgressEvent;
        private _DLLUpdateCTRLEvents_OnURLVerifiedEventHandler _DLLUpdateCTRLEvent_onURLVerifiedEvent;
        /// <summary>
        /// URLVerifyCompleted carries no data of its own, so it uses the plain System.EventHandler
        /// with EventArgs instead of a dedicated delegate and argument class.
        /// </summary>
        private System.EventHandler _DLLUpdateCTRLEvent_onURLVerifyCompletedEvent;
        private _DLLUpdateCTRLEvents_OnBeforeOpenEventHandler _DLLUpdateCTRLEvent_onBeforeOpenEvent;
        private _DLLUpdateCTRLEvents_OnDomainPageEventHandler _DLLUpdateCTRLEvent_onDomainPageEvent;
        private _DLLUpdateCTRLEvents_OnNewDomainEventHandler _DLLUpdateCTRLEvent_onNewDomainEvent;
        
        /// <summary>
        /// The CLSID string given to AxHost selects which COM class gets created. It matches the
        /// ClsidAttribute on the class, and the two must change together.
        /// </summary>
        public AxLLUpdateCTRL() : 
                base("f5e8a5bd-2aea-4a17-90bb-20d8fa3a359a") {
        }
        
        /// <summary>
        /// _DLLUpdateCTRL NumberDownloadEngines.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(1)]
        public virtual int NumberDownloadEngines {
            // Marked Hidden, so the designer never writes this property into form initialization
            // code; it has to be set in code once the control exists.
            get {
                // Checking ocx first means a read before the control is created, or after
                // AttachInterfaces failed, throws InvalidActiveXStateException naming the property
                // and the get kind, instead of a NullReferenceException.
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("NumberDownloadEngines", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // The value is read from the control on every access; the wrapper keeps no copy,
                // so the control stays the only owner of this setting.
                return this.ocx.NumberDownloadEngines;
            }
            set {
                if ((this.ocx == null)) {
                    // A write before the control exists reports PropertySet, so a failed write can
                    // be told apart from a failed read.
                    throw new AxHost.InvalidActiveXStateException("NumberDownloadEngines", AxHost.ActiveXInvokeKind.PropertySet);
                }
                // The int goes to the control unchanged. Any range check, including on zero or
                // negative values, is left to the control.
                this.ocx.NumberDownloadEngines = value;
            }
        }
        
        /// <summary>
        /// _DLLUpdateCTRL TimeOut.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(2)]
        public virtual int TimeOut {
            get {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("TimeOut", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Like NumberDownloadEngines, this is fetched live from the control; its units and
                // limits are defined there, not here.
                return this.ocx.TimeOut;
            }
            set {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("TimeOut", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.TimeOut = value;
            }
        }
        
        /// <summary>
        /// _DLLUpdateCTRL MetaTags.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(3)]
        public virtual object MetaTags {
            get {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("MetaTags", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Typed object, so the caller receives whatever the control returns, already
                // marshaled from COM. Check the runtime type before casting it.
                return this.ocx.MetaTags;
            }
            set {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("MetaTags", AxHost.ActiveXInvokeKind.PropertySet);
                }
                // Any value is accepted here and sent on as a COM VARIANT; whether the control
                // accepts that type is decided by the control.
                this.ocx.MetaTags = value;
            }
        }
        
        /// <summary>
        /// _DLLUpdateCTRL OnBeginFile.
        /// </summary>
        public event _DLLUpdateCTRLEvents_OnBeginFileEventHandler OnBeginFile {
            // Synchronized makes add and remove lock this instance. Two threads subscribing at
            // once then cannot lose a handler by overwriting each other's combined delegate.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                // Delegate.Combine returns a new list with value appended. A null value leaves the
                // list unchanged, and adding the same handler twice makes it run twice per event.
                this._DLLUpdateCTRLEvent_onBeginFileEvent = ((_DLLUpdateCTRLEvents_OnBeginFileEventHandler)(System.Delegate.Combine(this._DLLUpdateCTRLEvent_onBeginFileEvent, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                // Delegate.Remove drops the last matching occurrence and ignores handlers that are
                // not present. Removing the only handler sets the field back to null, which is
                // what the RaiseOn null check relies on.
                this._DLLUpdateCTRLEvent_onBeginFileEvent = ((_DLLUpdateCTRLEvents_OnBeginFileEventHandler)(System.Delegate.Remove(this._DLLUpdateCTRLEvent_onBeginFileEvent, value)));
            }
        }
        
        /// <summary>
        /// _DLLUpdateCTRL OnAllCompleted.
        /// </summary>
        public event _DLLUpdateCTRLEvents_OnAllCompletedEventHandler OnAllCompleted {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                // Handlers are given a _DLLUpdateCTRLEvents_OnAllCompletedEvent, whose only field
                // is totalBytesDone.
                this._DLLUpdateCTRLEvent_onAllCompletedEvent = ((_DLLUpdateCTRLEvents_OnAllCompletedEventHandler)(System.Delegate.Combine(this._DLLUpdateCTRLEvent_onAllCompletedEvent, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._DLLUpdateCTRLEvent_onAllCompletedEvent = ((_DLLUpdateCTRLEvents_OnAllCompletedEventHandler)(System.Delegate.Remove(this._DLLUpdateCTRLEvent_onAllCompletedEvent, value)));
            }
        }
        
        /// <summary>
        /// _DLLUpdateCTRL OnEndFile.
        /// </summary>
        public event _DLLUpdateCTRLEvents_OnEndFileEventHandler OnEndFile {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                // Handlers are given idOrder, fileName, error and fileDataArray in one
                // _DLLUpdateCTRLEvents_OnEndFileEvent object.
                this._DLLUpdateCTRLEvent_onEndFileEvent = ((_DLLUpdateCTRLEvents_OnEndFileEventHandler)(System.Delegate.Combine(this._DLLUpdateCTRLEvent_onEndFileEvent, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._DLLUpdateCTRLEvent_onEndFileEvent = ((_DLLUpdateCTRLEvents_OnEndFileEventHandler)(System.Delegate.Remove(this._DLLUpdateCTRLEvent_onEndFileEvent, value)));
            }
        }
        
        /// <summary>
        /// _DLLUpdateCTRL OnProgress.
        /// </summary>
        public event _DLLUpdateCTRLEvents_OnProgressEventHandler OnProgress {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                // Handlers here get only idOrder, so any further detail has to be fetched from the
                // control, for example through GetInfo.
                this._DLLUpdateCTRLEvent_onProgressEvent = ((_DLLUpdateCTRLEvents_OnProgressEventHandler)(System.Delegate.Combine(this._DLLUpdateCTRLEvent_onProgressEvent, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._DLLUpdateCTRLEvent_onProgressEvent = ((_DLLUpdateCTRLEvents_OnProgressEventHandler)(System.Delegate.Remove(this._DLLUpdateCTRLEvent_onProgressEvent, value)));
            }
        }
        
        /// <summary>
        /// _DLLUpdateCTRL OnURLVerified.
        /// </summary>
        public event _DLLUpdateCTRLEvents_OnURLVerifiedEventHandler OnURLVerified {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                // The argument object carries two plain strings, uRL and iNFO.
                this._DLLUpdateCTRLEvent_onURLVerifiedEvent = ((_DLLUpdateCTRLEvents_OnURLVerifiedEventHandler)(System.Delegate.Combine(this._DLLUpdateCTRLEvent_onURLVerifiedEvent, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._DLLUpdateCTRLEvent_onURLVerifiedEvent = ((_DLLUpdateCTRLEvents_OnURLVerifiedEventHandler)(System.Delegate.Remove(this._DLLUpdateCTRLEvent_onURLVerifiedEvent, value)));
            }
        }
        
        /// <summary>
        /// _DLLUpdateCTRL URLVerifyCompleted.
        /// </summary>
        public event System.EventHandler URLVerifyCompleted {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                // Uses the same locked Combine pattern, but with System.EventHandler, so any
                // ordinary EventHandler method can subscribe.
                this._DLLUpdateCTRLEvent_onURLVerifyCompletedEvent = ((System.EventHandler)(System.Delegate.Combine(this._DLLUpdateCTRLEvent_onURLVerifyCompletedEvent, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._DLLUpdateCTRLEvent_onURLVerifyCompletedEvent = ((System.EventHandler)(System.Delegate.Remove(this._DLLUpdateCTRLEvent_onURLVerifyCompletedEvent, value)));
            }
        }
        
        /// <summary>
        /// _DLLUpdateCTRL OnBeforeOpen.
        /// </summary>
        public event _DLLUpdateCTRLEvents_OnBeforeOpenEventHandler OnBeforeOpen {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                // Handlers receive only the uRL string.
                this._DLLUpdateCTRLEvent_onBeforeOpenEvent = ((_DLLUpdateCTRLEvents_OnBeforeOpenEventHandler)(System.Delegate.Combine(this._DLLUpdateCTRLEvent_onBeforeOpenEvent, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._DLLUpdateCTRLEvent_onBeforeOpenEvent = ((_DLLUpdateCTRLEvents_OnBeforeOpenEventHandler)(System.Delegate.Remove(this._DLLUpdateCTRLEvent_onBeforeOpenEvent, value)));
            }
        }
        
        /// <summary>
        /// _DLLUpdateCTRL OnDomainPage.
        /// </summary>
        public event _DLLUpdateCTRLEvents_OnDomainPageEventHandler OnDomainPage {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                // This event carries the most data of any, seven fields, several of them typed
                // object.
                this._DLLUpdateCTRLEvent_onDomainPageEvent = ((_DLLUpdateCTRLEvents_OnDomainPageEventHandler)(System.Delegate.Combine(this._DLLUpdateCTRLEvent_onDomainPageEvent, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._DLLUpdateCTRLEvent_onDomainPageEvent = ((_DLLUpdateCTRLEvents_OnDomainPageEventHandler)(System.Delegate.Remove(this._DLLUpdateCTRLEvent_onDomainPageEvent, value)));
            }
        }
        
        /// <summary>
        /// _DLLUpdateCTRL OnNewDomain.
        /// </summary>
        public event _DLLUpdateCTRLEvents_OnNewDomainEventHandler OnNewDomain {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                // The argument object includes a public, writable cancel field.
                this._DLLUpdateCTRLEvent_onNewDomainEvent = ((_DLLUpdateCTRLEvents_OnNewDomainEventHandler)(System.Delegate.Combine(this._DLLUpdateCTRLEvent_onNewDomainEvent, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._DLLUpdateCTRLEvent_onNewDomainEvent = ((_DLLUpdateCTRLEvents_OnNewDomainEventHandler)(System.Delegate.Remove(this._DLLUpdateCTRLEvent_onNewDomainEvent, value)));
            }
        }
        
        /// <summary>
        /// _DLLUpdateCTRL DownloadFile.
        /// </summary>
        public virtual object DownloadFile(object fromURL, object toFile) {
            // Every method follows the same guard: with no live control, it throws
            // InvalidActiveXStateException with MethodInvoke and never reaches the COM call.
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("DownloadFile", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // fromURL and toFile are typed object, so they travel as VARIANTs. Strings or other
            // types are all accepted here and interpreted by the control.
            object returnValue = this.ocx.DownloadFile(fromURL, toFile);
            // The cast to object has no effect; the result is returned exactly as marshaled from
            // the control.
            return ((object)(returnValue));
        }
        
        /// <summary>
        /// _DLLUpdateCTRL GetInfo.
        /// </summary>
        public virtual object GetInfo(int idOrder, object type) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("GetInfo", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Both arguments pass through unchanged, and the result is whatever the control
            // returns, boxed as object.
            object returnValue = this.ocx.GetInfo(idOrder, type);
            return ((object)(returnValue));
        }
        
        /// <summary>
        /// _DLLUpdateCTRL MakeString.
        /// </summary>
        public virtual string MakeString(object fd) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("MakeString", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // fd is sent as a VARIANT, and the control's COM string comes back already converted
            // to a .NET string.
            string returnValue = this.ocx.MakeString(fd);
            return returnValue;
        }
        
        /// <summary>
        /// _DLLUpdateCTRL Stop.
        /// </summary>
        public virtual void Stop() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("Stop", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // The call runs synchronously on the control and returns nothing; what it does to work
            // in progress is up to the control.
            this.ocx.Stop();
        }
        
        /// <summary>
        /// _DLLUpdateCTRL GetCount.
        /// </summary>
        public virtual int GetCount() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("GetCount", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // The count comes straight from the control on each call, so two calls can differ if
            // the control's state changes in between.
            int returnValue = this.ocx.GetCount();
            return returnValue;
        }
        
        /// <summary>
        /// _DLLUpdateCTRL VerifyURL.
        /// </summary>
        public virtual void VerifyURL(string uRL) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("VerifyURL", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // The URL string is forwarded unchanged, and this call returns no value.
            this.ocx.VerifyURL(uRL);
        }
        
        /// <summary>
        /// _DLLUpdateCTRL ScanDomain.
        /// </summary>
        public virtual void ScanDomain(string startURL, int maximumPages) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ScanDomain", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // maximumPages is not checked here, so zero or negative values reach the control as
            // given.
            this.ocx.ScanDomain(startURL, maximumPages);
        }
        
        /// <summary>
        /// _DLLUpdateCTRL GetNumberDomains.
        /// </summary>
        public virtual int GetNumberDomains() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("GetNumberDomains", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Like GetCount, this is queried live, with nothing cached in the wrapper.
            int returnValue = this.ocx.GetNumberDomains();
            return returnValue;
        }
        
        /// <summary>
        /// _DLLUpdateCTRL SetUsedDomain.
        /// </summary>
        public virtual void SetUsedDomain(string domain, bool asURL) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SetUsedDomain", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // asURL is bool here but object in DeleteUsedDomain. The types follow the control's
            // interface, so the two calls do not accept the same argument types.
            this.ocx.SetUsedDomain(domain, asURL);
        }
        
        /// <summary>
        /// _DLLUpdateCTRL ParseVerifyInfo.
        /// </summary>
        public virtual int ParseVerifyInfo(string baseURL, string iNFO, ref object oK, ref string location, ref string type) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ParseVerifyInfo", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // The three ref arguments are the caller's own variables, so whatever the control
            // writes into oK, location and type is visible to the caller after the call, alongside
            // the int result.
            int returnValue = this.ocx.ParseVerifyInfo(baseURL, iNFO, ref oK, ref location, ref type);
            return returnValue;
        }
        
        /// <summary>
        /// _DLLUpdateCTRL DeleteUsedDomain.
        /// </summary>
        public virtual void DeleteUsedDomain(string domain, object asURL) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("DeleteUsedDomain", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // asURL is passed as a VARIANT, so a bool or any other boxed value is accepted here.
            this.ocx.DeleteUsedDomain(domain, asURL);
        }
        
        /// <summary>
        /// _DLLUpdateCTRL DownloadAndParse.
        /// </summary>
        public virtual int DownloadAndParse(string uRL) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("DownloadAndParse", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Returns the control's int result unchanged; the wrapper gives its values no meaning.
            int returnValue = this.ocx.DownloadAndParse(uRL);
            return returnValue;
        }
        
        /// <summary>
        /// Creates the connection point sink.
        /// </summary>
        protected override void CreateSink() {
            // The cookie is built on ocx, so this relies on AttachInterfaces having set it
            // beforehand. Any failure is caught and dropped, which leaves properties and methods
            // working but no events arriving.
            try {
                this.eventMulticaster = new AxLLUpdateCTRLEventMulticaster(this);
                // ConnectionPointCookie advises the multicaster on the control's connection point
                // for the _DLLUpdateCTRLEvents interface. From then on, the control's events are
                // delivered to the multicaster until Disconnect.
                this.cookie = new AxHost.ConnectionPointCookie(this.ocx, this.eventMulticaster, typeof(LLUPDATECTRLLib._DLLUpdateCTRLEvents));
            }
            catch (System.Exception ) {
            }
        }
        
        /// <summary>
        /// Detaches the event sink.
        /// </summary>
        protected override void DetachSink() {
            try {
                // If CreateSink failed, cookie is null and the resulting exception is caught here,
                // so detaching never throws.
                this.cookie.Disconnect();
            }
            catch (System.Exception ) {
            }
        }
        
        /// <summary>
        /// Attaches the interface of the underlying control.
        /// </summary>
        protected override void AttachInterfaces() {
            try {
                // GetOcx returns the underlying control object, and the cast asks it for the
                // _DLLUpdateCTRL interface. If that fails, the exception is swallowed, ocx stays
                // null, and every property and method throws InvalidActiveXStateException
                // afterwards.
                this.ocx = ((LLUPDATECTRLLib._DLLUpdateCTRL)(this.GetOcx()));
            }
            catch (System.Exception ) {
            }
        }
        
        /// <summary>
        /// Internal, so only code inside this assembly can raise the event. Handlers run in the
        /// order they were added, with the same sender and e, and nothing happens when none is
        /// attached.
        /// </summary>
        internal void RaiseOnOnBeginFile(object sender, _DLLUpdateCTRLEvents_OnBeginFileEvent e) {
            if ((this._DLLUpdateCTRLEvent_onBeginFileEvent != null)) {
                this._DLLUpdateCTRLEvent_onBeginFileEvent(sender, e);
            }
        }
        
        /// <summary>
        /// A handler that throws stops the remaining handlers in the list, and the exception
        /// propagates to the caller of this method.
        /// </summary>
        internal void RaiseOnOnAllCompleted(object sender, _DLLUpdateCTRLEvents_OnAllCompletedEvent e) {
            if ((this._DLLUpdateCTRLEvent_onAllCompletedEvent != null)) {
                this._DLLUpdateCTRLEvent_onAllCompletedEvent(sender, e);
            }
        }
        
        /// <summary>
        /// All handlers share one argument object, so changes one handler makes to its public
        /// fields are seen by the handlers after it.
        /// </summary>
        internal void RaiseOnOnEndFile(object sender, _DLLUpdateCTRLEvents_OnEndFileEvent e) {
            if ((this._DLLUpdateCTRLEvent_onEndFileEvent != null)) {
                this._DLLUpdateCTRLEvent_onEndFileEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Runs on whatever thread calls it; the wrapper does no marshaling to the UI thread
        /// itself.
        /// </summary>
        internal void RaiseOnOnProgress(object sender, _DLLUpdateCTRLEvents_OnProgressEvent e) {
            if ((this._DLLUpdateCTRLEvent_onProgressEvent != null)) {
                this._DLLUpdateCTRLEvent_onProgressEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Same null check and in-order invocation as the other RaiseOn methods.
        /// </summary>
        internal void RaiseOnOnURLVerified(object sender, _DLLUpdateCTRLEvents_OnURLVerifiedEvent e) {
            if ((this._DLLUpdateCTRLEvent_onURLVerifiedEvent != null)) {
                this._DLLUpdateCTRLEvent_onURLVerifiedEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Named after the event without the extra On, unlike its siblings; sender and EventArgs
        /// are passed through untouched.
        /// </summary>
        internal void RaiseOnURLVerifyCompleted(object sender, System.EventArgs e) {
            if ((this._DLLUpdateCTRLEvent_onURLVerifyCompletedEvent != null)) {
                this._DLLUpdateCTRLEvent_onURLVerifyCompletedEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Handlers receive the same uRL string the caller supplied in e.
        /// </summary>
        internal void RaiseOnOnBeforeOpen(object sender, _DLLUpdateCTRLEvents_OnBeforeOpenEvent e) {
            if ((this._DLLUpdateCTRLEvent_onBeforeOpenEvent != null)) {
                this._DLLUpdateCTRLEvent_onBeforeOpenEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Passes the full argument object, including its object-typed lists, to every handler
        /// without copying it.
        /// </summary>
        internal void RaiseOnOnDomainPage(object sender, _DLLUpdateCTRLEvents_OnDomainPageEvent e) {
            if ((this._DLLUpdateCTRLEvent_onDomainPageEvent != null)) {
                this._DLLUpdateCTRLEvent_onDomainPageEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Because e is shared across handlers, a handler later in the list sees any value an
        /// earlier one stored in e.cancel.
        /// </summary>
        internal void RaiseOnOnNewDomain(object sender, _DLLUpdateCTRLEvents_OnNewDomainEvent e) {
            if ((this._DLLUpdateCTRLEvent_onNewDomainEvent != null)) {
                this._DLLUpdateCTRLEvent_onNewDomainEvent(sender, e);
            }
        }
    }
    
    /// <summary>
    ///_DLLUpdateCTRLEvents_OnBeginFileEvent delegate.
    /// </summary>
    public delegate void _DLLUpdateCTRLEvents_OnBeginFileEventHandler(object sender, _DLLUpdateCTRLEvents_OnBeginFileEvent e);
    /// <summary>
    ///_DLLUpdateCTRLEvents_OnAllCompletedEvent delegate.
    /// </summary>
    public delegate void _DLLUpdateCTRLEvents_OnAllCompletedEventHandler(object sender, _DLLUpdateCTRLEvents_OnAllCompletedEvent e);
    /// <summary>
    ///_DLLUpdateCTRLEvents_OnEndFileEvent delegate.
    /// </summary>
    public delegate void _DLLUpdateCTRLEvents_OnEndFileEventHandler(object sender, _DLLUpdateCTRLEvents_OnEndFileEvent e);
    /// <summary>
    ///_DLLUpdateCTRLEvents_OnProgressEvent delegate.
    /// </summary>
    public delegate void _DLLUpdateCTRLEvents_OnProgressEventHandler(object sender, _DLLUpdateCTRLEvents_OnProgressEvent e);
    /// <summary>
    ///_DLLUpdateCTRLEvents_OnURLVerifiedEvent delegate.
    /// </summary>
    public delegate void _DLLUpdateCTRLEvents_OnURLVerifiedEventHandler(object sender, _DLLUpdateCTRLEvents_OnURLVerifiedEvent e);
    /// <summary>
    ///_DLLUpdateCTRLEvents_OnBeforeOpenEvent delegate.
    /// </summary>
    public delegate void _DLLUpdateCTRLEvents_OnBeforeOpenEventHandler(object sender, _DLLUpdateCTRLEvents_OnBeforeOpenEvent e);
    /// <summary>
    ///_DLLUpdateCTRLEvents_OnDomainPageEvent delegate.
    /// </summary>
    public delegate void _DLLUpdateCTRLEvents_OnDomainPageEventHandler(object sender, _DLLUpdateCTRLEvents_OnDomainPageEvent e);
    /// <summary>
    ///_DLLUpdateCTRLEvents_OnNewDomainEvent delegate.
    /// </summary>
    public delegate void _DLLUpdateCTRLEvents_OnNewDomainEventHandler(object sender, _DLLUpdateCTRLEvents_OnNewDomainEvent e);
    
    /// <summary>
    ///_DLLUpdateCTRLEvents_OnBeginFileEvent.
    /// </summary>
    public class _DLLUpdateCTRLEvents_OnBeginFileEvent {
        
        /// <summary>
        /// Public mutable fields with no validation; the constructor only copies what it receives.
        /// </summary>
        public int idOrder;
        
        /// <summary>
        /// Typed object, so handlers should check its runtime type before casting it to a string.
        /// </summary>
        public object fileName;
        
        public _DLLUpdateCTRLEvents_OnBeginFileEvent(int idOrder, object fileName) {
            this.idOrder = idOrder;
            this.fileName = fileName;
        }
    }
    
    /// <summary>
    ///_DLLUpdateCTRLEvents_OnAllCompletedEvent.
    /// </summary>
    public class _DLLUpdateCTRLEvents_OnAllCompletedEvent {
        
        /// <summary>
        /// Held as an int, so it can only carry values up to int.MaxValue.
        /// </summary>
        public int totalBytesDone;
        
        public _DLLUpdateCTRLEvents_OnAllCompletedEvent(int totalBytesDone) {
            this.totalBytesDone = totalBytesDone;
        }
    }
    
    /// <summary>
    ///_DLLUpdateCTRLEvents_OnEndFileEvent.
    /// </summary>
    public class _DLLUpdateCTRLEvents_OnEndFileEvent {
        
        public int idOrder;
        
        public object fileName;
        
        /// <summary>
        /// Stored as given; this class does not interpret it or decide what counts as an error.
        /// </summary>
        public object error;
        
        /// <summary>
        /// Kept as object, so array contents and element type depend on what was passed in.
        /// </summary>
        public object fileDataArray;
        
        public _DLLUpdateCTRLEvents_OnEndFileEvent(int idOrder, object fileName, object error, object fileDataArray) {
            this.idOrder = idOrder;
            this.fileName = fileName;
            this.error = error;
            this.fileDataArray = fileDataArray;
        }
    }
    
    /// <summary>
    ///_DLLUpdateCTRLEvents_OnProgressEvent.
    /// </summary>
    public class _DLLUpdateCTRLEvents_OnProgressEvent {
        
        /// <summary>
        /// The only field, set once by the constructor.
        /// </summary>
        public int idOrder;
        
        public _DLLUpdateCTRLEvents_OnProgressEvent(int idOrder) {
            this.idOrder = idOrder;
        }
    }
    
    /// <summary>
    ///_DLLUpdateCTRLEvents_OnURLVerifiedEvent.
    /// </summary>
    public class _DLLUpdateCTRLEvents_OnURLVerifiedEvent {
        
        /// <summary>
        /// Both fields are plain strings, unlike most fields in these classes, so no runtime type
        /// check is needed.
        /// </summary>
        public string uRL;
        
        public string iNFO;
        
        public _DLLUpdateCTRLEvents_OnURLVerifiedEvent(string uRL, string iNFO) {
            this.uRL = uRL;
            this.iNFO = iNFO;
        }
    }
    
    /// <summary>
    ///_DLLUpdateCTRLEvents_OnBeforeOpenEvent.
    /// </summary>
    public class _DLLUpdateCTRLEvents_OnBeforeOpenEvent {
        
        public string uRL;
        
        public _DLLUpdateCTRLEvents_OnBeforeOpenEvent(string uRL) {
            this.uRL = uRL;
        }
    }
    
    /// <summary>
    ///_DLLUpdateCTRLEvents_OnDomainPageEvent.
    /// </summary>
    public class _DLLUpdateCTRLEvents_OnDomainPageEvent {
        
        /// <summary>
        /// domain, uRL, title and fullText are strings; the other three fields are object.
        /// </summary>
        public string domain;
        
        public string uRL;
        
        /// <summary>
        /// uRLs, emails and metas are typed object, so their shape has to be checked at runtime
        /// before use.
        /// </summary>
        public object uRLs;
        
        public object emails;
        
        public string title;
        
        public object metas;
        
        public string fullText;
        
        public _DLLUpdateCTRLEvents_OnDomainPageEvent(string domain, string uRL, object uRLs, object emails, string title, object metas, string fullText) {
            this.domain = domain;
            this.uRL = uRL;
            this.uRLs = uRLs;
            this.emails = emails;
            this.title = title;
            this.metas = metas;
            this.fullText = fullText;
        }
    }
    
    /// <summary>
    ///_DLLUpdateCTRLEvents_OnNewDomainEvent.
    /// </summary>
    public class _DLLUpdateCTRLEvents_OnNewDomainEvent {
        
        public string domain;
        
        public string uRL;
        
        /// <summary>
        /// Stored as given and left writable. Whether a changed value is read back after the
        /// handlers run is not decided by this class.
        /// </summary>
        public object cancel;
        
        public _DLLUpdateCTRLEvents_OnNewDomainEvent(string domain, string uRL, object cancel) {
            this.domain = domain;
            this.uRL = uRL;
            this.cancel = cancel;
        }
    }
}
