/*
 * Declares the managed side of a COM version-checking component, with the missing-XML-comment
 * warning CS1591 switched off until the restore at the end. Callers use
 * _DVersionVerifier.CheckUpdates with a local XML path, and the component reports a newer version
 * by firing OnNewVersion through the _DVersionVerifierEvents source interface.
 * _DVersionVerifierEvents_Event exposes that callback as a .NET event. The sink helper implements
 * the source interface and passes each call on to one stored delegate.
 */
#pragma warning disable 1591

namespace VERSIONVERIFIERLib
{
    
    
    /// <summary>
    /// _DVersionVerifierEvents_SinkHelper
    /// </summary>
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public sealed class _DVersionVerifierEvents_SinkHelper : _DVersionVerifierEvents
    {
        
        /// <summary>
        /// This is the one handler that OnNewVersion forwards to; null means nobody is listening.
        /// </summary>
        public _DVersionVerifierEvents_OnNewVersionEventHandler m_OnNewVersionDelegate;
        
        /// <summary>
        /// The constructor sets this to 0; none of the methods here read it.
        /// </summary>
        public int m_dwCookie;
        
        /// <summary>
        /// COM calls this through _DVersionVerifierEvents with DispId 1, and both version strings
        /// go on to the delegate unchanged.
        /// </summary>
        public void OnNewVersion(string RemoteNewVersion, string LocalOldVersion)
        {
            // With no delegate set, the event is dropped without any error instead of throwing a
            // NullReferenceException.
            if ((this.m_OnNewVersionDelegate != null))
            {
                this.m_OnNewVersionDelegate(RemoteNewVersion, LocalOldVersion);
            }
        }
        
        /// <summary>
        /// Being internal, only this assembly can create a sink, and each sink starts with no
        /// handler and a zero cookie.
        /// </summary>
        internal _DVersionVerifierEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_OnNewVersionDelegate = null;
        }
    }

    /// <summary>
    /// VersionVerifierClass
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("7978B70C-9D34-4A8D-9290-01E4163E0CE5")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((System.Int16)(34)))]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComSourceInterfacesAttribute("VERSIONVERIFIERLib._DVersionVerifierEvents\0\0")]
    public class VersionVerifierClass : _DVersionVerifier, VersionVerifier, _DVersionVerifierEvents_Event
    {
        
        /// <summary>
        /// InternalCall means the runtime supplies the body and routes the call to the COM object.
        /// DispId 2 must match _DVersionVerifier.CheckUpdates, because a dispatch call is matched
        /// by that number and not by its name.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.InternalCall | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig))]
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        public virtual extern void CheckUpdates([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string LocalXMLPath);
        
        /// <summary>
        /// The runtime handles adding and removing handlers for this extern event, using the event
        /// interface declared by _DVersionVerifierEvents_Event.
        /// </summary>
        public virtual extern event _DVersionVerifierEvents_OnNewVersionEventHandler OnNewVersion;
    }
    
    /// <summary>
    /// VersionVerifier: the coclass interface. No CoClass attribute, so nothing can create the COM
    /// object (which needs the maker's control) with new.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("9D0D3DDA-99EE-4EF2-B184-528E10160780")]
    public interface VersionVerifier : _DVersionVerifier, _DVersionVerifierEvents_Event
    {
    }
    
    /// <summary>
    /// _DVersionVerifierEvents_Event: the events of _DVersionVerifierEvents as .NET events.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    [System.Runtime.InteropServices.ComEventInterfaceAttribute(typeof(_DVersionVerifierEvents), typeof(_DVersionVerifierEvents_EventProvider))]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public interface _DVersionVerifierEvents_Event
    {
        /// <summary>
        /// ComEventInterfaceAttribute pairs this event with the _DVersionVerifierEvents source
        /// interface, so a handler added here receives that interface's OnNewVersion calls.
        /// </summary>
        event _DVersionVerifierEvents_OnNewVersionEventHandler OnNewVersion;
    }
    
    /// <summary>
    /// _DVersionVerifier
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("9D0D3DDA-99EE-4EF2-B184-528E10160780")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((System.Int16)(4112)))]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(((short)(2)))]
    public interface _DVersionVerifier
    {
        
        /// <summary>
        /// InterfaceType 2 (InterfaceIsIDispatch) makes this a pure dispatch interface, so the call
        /// goes through IDispatch with DispId 2 and the string is passed as a BSTR.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.InternalCall | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig))]
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        void CheckUpdates([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string LocalXMLPath);
    }
    
    /// <summary>
    /// _DVersionVerifierEvents
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(((short)(2)))]
    [System.Runtime.InteropServices.GuidAttribute("5520D419-02FF-42E7-843D-FAF6CA74AB65")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((System.Int16)(0x1000)))]
    public interface _DVersionVerifierEvents
    {
        
        /// <summary>
        /// The component raises this with DispId 1, and the sink helper implements it. Both
        /// arguments come in as BSTRs and reach .NET as strings.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.InternalCall | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig))]
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        void OnNewVersion([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string RemoteNewVersion, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string LocalOldVersion);
    }
    
    /// <summary>
    /// _DVersionVerifierEvents_OnNewVersionEventHandler
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DVersionVerifierEvents_OnNewVersionEventHandler([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string RemoteNewVersion, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string LocalOldVersion);
}
#pragma warning restore 1591
