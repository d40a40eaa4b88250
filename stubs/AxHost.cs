// Stand-in for System.Windows.Forms.AxHost, the host of ActiveX controls: under Mono it can make no
// window and create no COM control. StandIns.ActiveXHost is a plain Control with ISupportInitialize; it
// keeps OcxState without reading it, creates the managed stand-in server registered in this assembly
// under the wrapper's CLSID (a class carrying that Guid) at EndInit or when its window is made, then
// runs the wrapper's AttachInterfaces and CreateSink; DetachSink runs when it is disposed.
// Each wrapper's namespace gets a class AxHost deriving from it: the compiler finds it before
// System.Windows.Forms.AxHost, so the aximp-style wrappers stay as written.
// StandIns.ConnectionPointServer is the connection point of a stand-in server, where wrappers advise
// their event sinks.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;

namespace StandIns
{
    public class ActiveXHost : Control, ISupportInitialize
    {
        private readonly Guid clsid;
        private object instance;

        protected ActiveXHost(string clsid)
        {
            this.clsid = new Guid(clsid);
        }

        /// <summary>
        /// The control's saved state from the form's resources: kept, never read.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Windows.Forms.AxHost.State OcxState { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            CreateInstance();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            CreateInstance();
            base.OnHandleCreated(e);
        }

        public object GetOcx()
        {
            return instance;
        }

        protected virtual void AttachInterfaces()
        {
        }

        protected virtual void CreateSink()
        {
        }

        protected virtual void DetachSink()
        {
        }

        private void CreateInstance()
        {
            if (instance != null)
                return;
            foreach (Type t in typeof(ActiveXHost).Assembly.GetTypes())
                if (t.IsClass && t.IsDefined(typeof(GuidAttribute), false) && t.GUID == clsid)
                    instance = Activator.CreateInstance(t);
            if (instance == null)
                throw new COMException("Class not registered: " + clsid.ToString("B"), unchecked((int)0x80040154));
            AttachInterfaces();
            CreateSink();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && instance != null)
            {
                DetachSink();
                instance = null;
            }
            base.Dispose(disposing);
        }

        [AttributeUsage(AttributeTargets.Class, Inherited = false)]
        public sealed class ClsidAttribute : Attribute
        {
            private readonly string val;

            public ClsidAttribute(string clsid)
            {
                val = clsid;
            }

            public string Value
            {
                get { return val; }
            }
        }

        public enum ActiveXInvokeKind
        {
            MethodInvoke,
            PropertyGet,
            PropertySet
        }

        /// <summary>
        /// Thrown by a wrapper's member used before the control is created.
        /// </summary>
        public class InvalidActiveXStateException : Exception
        {
            public InvalidActiveXStateException(string name, ActiveXInvokeKind kind)
                : base("The ActiveX control is not created yet: " + kind + " of " + name + " is not possible.")
            {
            }
        }

        /// <summary>
        /// Advises the sink at the source's connection point for the event interface; Disconnect
        /// unadvises it.
        /// </summary>
        public class ConnectionPointCookie
        {
            private IConnectionPoint point;
            private int cookie;

            public ConnectionPointCookie(object source, object sink, Type eventInterface)
            {
                Guid iid = eventInterface.GUID;
                ((IConnectionPointContainer)source).FindConnectionPoint(ref iid, out point);
                point.Advise(sink, out cookie);
            }

            public void Disconnect()
            {
                if (point != null)
                {
                    point.Unadvise(cookie);
                    point = null;
                }
            }
        }
    }

    /// <summary>
    /// A stand-in server with one connection point, for its event interface.
    /// </summary>
    public class ConnectionPointServer : IConnectionPointContainer, IConnectionPoint
    {
        private readonly Type events;
        private readonly Dictionary<int, object> sinks = new Dictionary<int, object>();
        private int lastCookie;

        protected ConnectionPointServer(Type events)
        {
            this.events = events;
        }

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            if (riid != events.GUID)
                throw new ArgumentException("No connection point for " + riid.ToString("B"));
            ppCP = this;
        }

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum)
        {
            throw new NotSupportedException();
        }

        public void GetConnectionInterface(out Guid pIID)
        {
            pIID = events.GUID;
        }

        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC)
        {
            ppCPC = this;
        }

        public void Advise(object pUnkSink, out int pdwCookie)
        {
            if (!events.IsInstanceOfType(pUnkSink))
                throw new InvalidCastException("The sink does not implement " + events.FullName);
            pdwCookie = ++lastCookie;
            sinks[pdwCookie] = pUnkSink;
        }

        public void Unadvise(int dwCookie)
        {
            sinks.Remove(dwCookie);
        }

        public void EnumConnections(out IEnumConnections ppEnum)
        {
            throw new NotSupportedException();
        }
    }
}

namespace AxLLUPDATECTRLLib
{
    public class AxHost : StandIns.ActiveXHost
    {
        // The download engine has no user interface: at run time its host shows nothing.
        protected AxHost(string clsid) : base(clsid)
        {
            Visible = false;
        }
    }
}

namespace AxLNFLATBROWSERLib
{
    public class AxHost : StandIns.ActiveXHost
    {
        protected AxHost(string clsid) : base(clsid)
        {
        }
    }
}

namespace AxVERSIONVERIFIERLib
{
    public class AxHost : StandIns.ActiveXHost
    {
        protected AxHost(string clsid) : base(clsid)
        {
        }
    }
}
