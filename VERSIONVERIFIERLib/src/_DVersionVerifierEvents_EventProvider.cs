/*
 * Bridges a COM connection point to a .NET event: each handler added to OnNewVersion gets its own
 * sink helper advised on the source's connection point, and removing the handler unadvises that
 * helper. The connection point is looked up from the constructor's container on the first add and
 * released when the last helper is removed, so a later add looks it up again. Add and remove lock
 * on the instance, which guards the shared point and list.
 */
namespace VERSIONVERIFIERLib {
    using System;

    internal sealed partial class _DVersionVerifierEvents_EventProvider : _DVersionVerifierEvents_Event, System.IDisposable {
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Advised sink helpers in add order; null before the first add and after the last remove.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        private void Init() {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pointTemp = null;
            System.Guid guidTemp;
            // These 16 bytes form the ID of the outgoing event interface that FindConnectionPoint
            // looks up.
            byte[] bytes = new byte[] {((byte)(25)), ((byte)(212)), ((byte)(32)), ((byte)(85)), ((byte)(255)), ((byte)(2)), ((byte)(231)), ((byte)(66)), ((byte)(132)), ((byte)(61)), ((byte)(250)), ((byte)(246)), ((byte)(202)), ((byte)(116)), ((byte)(171)), ((byte)(101))};
            guidTemp = new System.Guid(bytes);
            this.m_ConnectionPointContainer.FindConnectionPoint(ref guidTemp, out pointTemp);
            this.m_ConnectionPoint = ((System.Runtime.InteropServices.ComTypes.IConnectionPoint)(pointTemp));
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        public void add_OnNewVersion(_DVersionVerifierEvents_OnNewVersionEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _DVersionVerifierEvents_SinkHelper helper = new _DVersionVerifierEvents_SinkHelper();
                int cookie = 0;
                // Advise returns the cookie that Unadvise needs later, so it is kept on the
                // helper.
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_OnNewVersionDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }

        public void remove_OnNewVersion(_DVersionVerifierEvents_OnNewVersionEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int cnt = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt)) {
                        do {
                            _DVersionVerifierEvents_SinkHelper helper = ((_DVersionVerifierEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            // Only the first matching helper is removed, so a handler added twice
                            // needs two removes, and one never added changes nothing.
                            if (((helper.m_OnNewVersionDelegate != null) 
                                        && (helper.m_OnNewVersionDelegate.Equals(handler) == true))) {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                // cnt was read before RemoveAt, so 1 means the list is now empty.
                                // With two handlers, the first remove keeps the point and the
                                // second releases it.
                                if ((cnt == 1)) {
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        // The interface's event, carried by the add_/remove_ pair above.
        event _DVersionVerifierEvents_OnNewVersionEventHandler _DVersionVerifierEvents_Event.OnNewVersion { add { add_OnNewVersion(value); } remove { remove_OnNewVersion(value); } }

        public _DVersionVerifierEvents_EventProvider(object container) {
            // The cast throws if the container lacks IConnectionPointContainer.
            this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(container));
        }
         
        public void Dispose() {
            // Only suppresses finalization; advised helpers stay subscribed until removed.
            System.GC.SuppressFinalize(this);
        }
    }
}
