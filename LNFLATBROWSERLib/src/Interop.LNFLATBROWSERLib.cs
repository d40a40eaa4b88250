/*
 * Declares .NET interop types for a COM browser control. One dispinterface carries four properties
 * and two methods, and another carries seven event callbacks. Both are matched to their COM
 * members by DispId. LNFlatBrowserClass exposes the properties, methods and events directly, and
 * LNFlatBrowser combines the property interface with a .NET event interface. When COM raises an
 * event, it calls the sink helper through the events dispinterface, and the sink forwards the
 * arguments to the matching public delegate field, doing nothing when that field is null.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace LNFLATBROWSERLib
{
    /// <summary>
    /// ClassInterface None means no class interface is produced, so COM sees this object only
    /// through the interfaces it implements, here the events dispinterface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _DLNFlatBrowserEvents_SinkHelper : _DLNFlatBrowserEvents
    {
        /// <summary>
        /// Each event has one public delegate field, all null after construction; an event whose
        /// field stays null is received and dropped.
        /// </summary>
        public _DLNFlatBrowserEvents_FileDownloadEventHandler m_FileDownloadDelegate;
        public _DLNFlatBrowserEvents_OnProgressEventHandler m_OnProgressDelegate;
        public _DLNFlatBrowserEvents_DocumentCompleteEventHandler m_DocumentCompleteDelegate;
        public _DLNFlatBrowserEvents_NavigateComplete2EventHandler m_NavigateComplete2Delegate;
        public _DLNFlatBrowserEvents_NewWindow2EventHandler m_NewWindow2Delegate;
        public _DLNFlatBrowserEvents_OnBeforeNavigate2EventHandler m_OnBeforeNavigate2Delegate;
        public _DLNFlatBrowserEvents_OnStatusTextChangeEventHandler m_OnStatusTextChangeDelegate;
        public int m_dwCookie;

        public void FileDownload(ref bool a)
        {
            // Reading the field once into a local means another thread clearing it between the
            // null test and the call cannot cause a NullReferenceException.
            var handler = m_FileDownloadDelegate;
            if (handler != null)
            {
                // Because a is passed on by ref, a value the handler assigns is written back to
                // the COM caller; with no handler, a goes back unchanged.
                handler(ref a);
            }
        }

        public void OnProgress(int a, int b)
        {
            var handler = m_OnProgressDelegate;
            if (handler != null)
            {
                handler(a, b);
            }
        }

        /// <summary>
        /// The first argument goes to the handler by value and the second by ref, so the handler
        /// can replace only b.
        /// </summary>
        public void DocumentComplete(object a, ref object b)
        {
            var handler = m_DocumentCompleteDelegate;
            if (handler != null)
            {
                handler(a, ref b);
            }
        }

        public void NavigateComplete2(object a, ref object b)
        {
            var handler = m_NavigateComplete2Delegate;
            if (handler != null)
            {
                handler(a, ref b);
            }
        }

        /// <summary>
        /// Both arguments are passed by ref, so the handler can replace the object in a as well as
        /// set the flag in b, and both go back to the caller.
        /// </summary>
        public void NewWindow2(ref object a, ref bool b)
        {
            var handler = m_NewWindow2Delegate;
            if (handler != null)
            {
                handler(ref a, ref b);
            }
        }

        /// <summary>
        /// Only a is passed by value; changes the handler makes to any of b through g flow back to
        /// the COM caller.
        /// </summary>
        public void OnBeforeNavigate2(object a, ref object b, ref object c, ref object d, ref object e, ref object f, ref bool g)
        {
            var handler = m_OnBeforeNavigate2Delegate;
            if (handler != null)
            {
                handler(a, ref b, ref c, ref d, ref e, ref f, ref g);
            }
        }

        /// <summary>
        /// The text is passed by value, so nothing returns to the caller from this event.
        /// </summary>
        public void OnStatusTextChange(string a)
        {
            var handler = m_OnStatusTextChangeDelegate;
            if (handler != null)
            {
                handler(a);
            }
        }

        /// <summary>
        /// Being internal, only code in this assembly can create a sink; the explicit assignments
        /// give the same values the fields would have by default.
        /// </summary>
        internal _DLNFlatBrowserEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_FileDownloadDelegate = null;
            m_OnProgressDelegate = null;
            m_DocumentCompleteDelegate = null;
            m_NavigateComplete2Delegate = null;
            m_NewWindow2Delegate = null;
            m_OnBeforeNavigate2Delegate = null;
            m_OnStatusTextChangeDelegate = null;
        }
    }

    /// <summary>
    /// ComSourceInterfaces names the events interface as this class's source interface; its string
    /// is a null-separated list ended by a double null. Members are extern, so each call is carried
    /// out by the runtime against the COM object.
    /// </summary>
    [ComImport, TypeLibType((short)34), Guid("1EA41CB9-3E8D-43C4-961F-637F83B8D72B"), ClassInterface((short)0), ComSourceInterfaces("LNFLATBROWSERLib._DLNFlatBrowserEvents\0\0")]
    public class LNFlatBrowserClass : _DLNFlatBrowser, LNFlatBrowser, _DLNFlatBrowserEvents_Event
    {
        /// <summary>
        /// The DispIds 1 to 6 used here must stay equal to those of _DLNFlatBrowser, since
        /// IDispatch finds members by these numbers.
        /// </summary>
        [DispId(1)]
        public virtual extern string defaultLocation { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(2)]
        public virtual extern int flags { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }

        [DispId(3)]
        public virtual extern bool menu { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }

        [DispId(4)]
        public virtual extern int Ambient { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }

        /// <summary>
        /// These events are extern with no body, so no C# code here handles adding or removing a
        /// handler.
        /// </summary>
        public virtual extern event _DLNFlatBrowserEvents_OnStatusTextChangeEventHandler OnStatusTextChange;
        public virtual extern event _DLNFlatBrowserEvents_OnBeforeNavigate2EventHandler OnBeforeNavigate2;
        public virtual extern event _DLNFlatBrowserEvents_NewWindow2EventHandler NewWindow2;
        public virtual extern event _DLNFlatBrowserEvents_NavigateComplete2EventHandler NavigateComplete2;
        public virtual extern event _DLNFlatBrowserEvents_DocumentCompleteEventHandler DocumentComplete;
        public virtual extern event _DLNFlatBrowserEvents_OnProgressEventHandler OnProgress;
        public virtual extern event _DLNFlatBrowserEvents_FileDownloadEventHandler FileDownload;

        /// <summary>
        /// The result is marshalled from an IDispatch pointer to object, so callers reach it only
        /// through late binding or a cast.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(5)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        public virtual extern object GetBrowser();

        /// <summary>
        /// The name is marshalled as a BSTR, the COM length-prefixed string.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(6)]
        public virtual extern void SetTemplate([MarshalAs(UnmanagedType.BStr)] string name);
    }

    /// <summary>
    /// InterfaceType 2 is InterfaceIsIDispatch: calls go through IDispatch by DispId rather than by
    /// vtable order. Its Guid is the same as LNFlatBrowser's, so both name one COM interface.
    /// </summary>
    [ComImport, Guid("78076B6D-985A-45F4-8077-A201557DE218"), TypeLibType((short)4112), InterfaceType((short)2)]
    public interface _DLNFlatBrowser
    {
        [DispId(1)]
        string defaultLocation { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(2)]
        int flags { get; set; }

        [DispId(3)]
        bool menu { get; set; }

        [DispId(4)]
        int Ambient { get; set; }

        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(5)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetBrowser();

        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(6)]
        void SetTemplate([MarshalAs(UnmanagedType.BStr)] string name);
    }

    /// <summary>
    /// The sink implements this dispinterface; DispIds 1 to 7 tell the runtime which method a
    /// raised event maps to, so they must match what the control sends.
    /// </summary>
    [ComImport, TypeLibType((short)4096), InterfaceType((short)2), Guid("EAA3F086-BF9C-403A-8D97-28B6C4DCB98B")]
    public interface _DLNFlatBrowserEvents
    {
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(1)]
        void OnStatusTextChange([MarshalAs(UnmanagedType.BStr)] string Text);

        /// <summary>
        /// The Struct marshalling means each ref object is carried as a VARIANT, and its by-ref
        /// form lets the callee's changes return to the event source.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(2)]
        void OnBeforeNavigate2([MarshalAs(UnmanagedType.IDispatch)] object pDisp, [MarshalAs(UnmanagedType.Struct)] ref object URL, [MarshalAs(UnmanagedType.Struct)] ref object flags, [MarshalAs(UnmanagedType.Struct)] ref object TargetFrameName, [MarshalAs(UnmanagedType.Struct)] ref object PostData, [MarshalAs(UnmanagedType.Struct)] ref object Headers, ref bool Cancel);

        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(3)]
        void NewWindow2([MarshalAs(UnmanagedType.IDispatch)] ref object ppDisp, ref bool Cancel);

        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(4)]
        void NavigateComplete2([MarshalAs(UnmanagedType.IDispatch)] object pDisp, [MarshalAs(UnmanagedType.Struct)] ref object URL);

        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(5)]
        void DocumentComplete([MarshalAs(UnmanagedType.IDispatch)] object pDisp, [MarshalAs(UnmanagedType.Struct)] ref object URL);

        /// <summary>
        /// Both counts are plain ints passed by value.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(6)]
        void OnProgress(int pr, int max);

        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(7)]
        void FileDownload(ref bool Cancel);
    }

    /// <summary>
    /// The coclass interface. No CoClass attribute, so nothing can create the COM object (which needs
    /// the maker's control) with new.
    /// </summary>
    [ComImport, Guid("78076B6D-985A-45F4-8077-A201557DE218")]
    public interface LNFlatBrowser : _DLNFlatBrowser, _DLNFlatBrowserEvents_Event
    {
    }

    /// <summary>
    /// The events of _DLNFlatBrowserEvents as .NET events.
    /// </summary>
    [ComVisible(false), TypeLibType((short)16)]
    public interface _DLNFlatBrowserEvents_Event
    {
        /// <summary>
        /// The seven events mirror the event dispinterface one for one, each typed by the delegate
        /// with that method's exact signature; ComVisible false keeps this interface out of COM.
        /// </summary>
        event _DLNFlatBrowserEvents_OnStatusTextChangeEventHandler OnStatusTextChange;
        event _DLNFlatBrowserEvents_OnBeforeNavigate2EventHandler OnBeforeNavigate2;
        event _DLNFlatBrowserEvents_NewWindow2EventHandler NewWindow2;
        event _DLNFlatBrowserEvents_NavigateComplete2EventHandler NavigateComplete2;
        event _DLNFlatBrowserEvents_DocumentCompleteEventHandler DocumentComplete;
        event _DLNFlatBrowserEvents_OnProgressEventHandler OnProgress;
        event _DLNFlatBrowserEvents_FileDownloadEventHandler FileDownload;
    }

    /// <summary>
    /// Each delegate repeats its dispinterface method's parameters, ref modifiers and MarshalAs
    /// settings, so the sink can forward arguments to it unchanged.
    /// </summary>
    [ComVisible(false)]
    public delegate void _DLNFlatBrowserEvents_OnStatusTextChangeEventHandler([MarshalAs(UnmanagedType.BStr)] string Text);

    [ComVisible(false)]
    public delegate void _DLNFlatBrowserEvents_OnProgressEventHandler(int pr, int max);

    /// <summary>
    /// The six ref parameters here are the ones through which a handler's changes reach the COM
    /// caller.
    /// </summary>
    [ComVisible(false)]
    public delegate void _DLNFlatBrowserEvents_OnBeforeNavigate2EventHandler([MarshalAs(UnmanagedType.IDispatch)] object pDisp, [MarshalAs(UnmanagedType.Struct)] ref object URL, [MarshalAs(UnmanagedType.Struct)] ref object flags, [MarshalAs(UnmanagedType.Struct)] ref object TargetFrameName, [MarshalAs(UnmanagedType.Struct)] ref object PostData, [MarshalAs(UnmanagedType.Struct)] ref object Headers, ref bool Cancel);

    [ComVisible(false)]
    public delegate void _DLNFlatBrowserEvents_NewWindow2EventHandler([MarshalAs(UnmanagedType.IDispatch)] ref object ppDisp, ref bool Cancel);

    [ComVisible(false)]
    public delegate void _DLNFlatBrowserEvents_NavigateComplete2EventHandler([MarshalAs(UnmanagedType.IDispatch)] object pDisp, [MarshalAs(UnmanagedType.Struct)] ref object URL);

    [ComVisible(false)]
    public delegate void _DLNFlatBrowserEvents_DocumentCompleteEventHandler([MarshalAs(UnmanagedType.IDispatch)] object pDisp, [MarshalAs(UnmanagedType.Struct)] ref object URL);

    /// <summary>
    /// The single ref bool is the only way a FileDownload handler sends a value back.
    /// </summary>
    [ComVisible(false)]
    public delegate void _DLNFlatBrowserEvents_FileDownloadEventHandler(ref bool Cancel);
}
