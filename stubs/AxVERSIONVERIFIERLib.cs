// Stand-in for AxVERSIONVERIFIERLib, the aximp-made wrapper of the VersionVerifier ActiveX control that
// VeldarenExtractingCreator's window holds: AxVersionVerifier, written in the pattern of
// AxLLUPDATECTRLLib.AxLLUpdateCTRL, over the stand-in host AxVERSIONVERIFIERLib.AxHost and the
// stand-in server VERSIONVERIFIERLib.VersionVerifierServer.
namespace AxVERSIONVERIFIERLib {
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Wrapper class for 'VERSIONVERIFIERLib._DVersionVerifier' activeX control.
    /// </summary>
    [DefaultEvent("OnNewVersion"), DesignTimeVisible(true)]
    [AxHost.ClsidAttribute("{7978b70c-9d34-4a8d-9290-01e4163e0ce5}")]
    public class AxVersionVerifier : AxHost {
        private VERSIONVERIFIERLib._DVersionVerifier ocx;
        private AxVersionVerifierEventMulticaster eventMulticaster;
        private ConnectionPointCookie cookie;

        /// <summary>
        /// Unlike the aximp-made wrapper, whose AxHost creates the registered COM control, this
        /// base looks in this assembly for a class whose Guid equals this CLSID and instantiates it
        /// at EndInit or when the window is made; with no such class it throws a COMException
        /// before AttachInterfaces runs.
        /// </summary>
        public AxVersionVerifier() :
                base("7978b70c-9d34-4a8d-9290-01e4163e0ce5") {
        }

        /// <summary>
        /// _DVersionVerifier OnNewVersion.
        /// </summary>
        public event _DVersionVerifierEvents_OnNewVersionEventHandler OnNewVersion;

        /// <summary>
        /// _DVersionVerifier CheckUpdates.
        /// </summary>
        public virtual void CheckUpdates(string localXMLPath) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("CheckUpdates", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.CheckUpdates(localXMLPath);
        }

        protected override void CreateSink() {
            try {
                this.eventMulticaster = new AxVersionVerifierEventMulticaster(this);
                this.cookie = new AxHost.ConnectionPointCookie(this.ocx, this.eventMulticaster, typeof(VERSIONVERIFIERLib._DVersionVerifierEvents));
            }
            catch (System.Exception ) {
            }
        }

        protected override void DetachSink() {
            try {
                this.cookie.Disconnect();
            }
            catch (System.Exception ) {
            }
        }

        protected override void AttachInterfaces() {
            try {
                this.ocx = ((VERSIONVERIFIERLib._DVersionVerifier)(this.GetOcx()));
            }
            catch (System.Exception ) {
            }
        }

        internal void RaiseOnOnNewVersion(object sender, _DVersionVerifierEvents_OnNewVersionEvent e) {
            if ((this.OnNewVersion != null)) {
                this.OnNewVersion(sender, e);
            }
        }
    }

    /// <summary>
    ///_DVersionVerifierEvents_OnNewVersionEvent delegate.
    /// </summary>
    public delegate void _DVersionVerifierEvents_OnNewVersionEventHandler(object sender, _DVersionVerifierEvents_OnNewVersionEvent e);

    /// <summary>
    ///_DVersionVerifierEvents_OnNewVersionEvent.
    /// </summary>
    public class _DVersionVerifierEvents_OnNewVersionEvent {

        public string remoteNewVersion;

        public string localOldVersion;

        public _DVersionVerifierEvents_OnNewVersionEvent(string remoteNewVersion, string localOldVersion) {
            this.remoteNewVersion = remoteNewVersion;
            this.localOldVersion = localOldVersion;
        }
    }

    /// <summary>
    /// Receives the control's events and raises them on the wrapper, with the wrapper as sender.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class AxVersionVerifierEventMulticaster : VERSIONVERIFIERLib._DVersionVerifierEvents {

        private AxVersionVerifier parent;

        public AxVersionVerifierEventMulticaster(AxVersionVerifier parent) {
            this.parent = parent;
        }

        public virtual void OnNewVersion(string remoteNewVersion, string localOldVersion) {
            _DVersionVerifierEvents_OnNewVersionEvent e = new _DVersionVerifierEvents_OnNewVersionEvent(remoteNewVersion, localOldVersion);
            this.parent.RaiseOnOnNewVersion(parent, e);
        }
    }
}
