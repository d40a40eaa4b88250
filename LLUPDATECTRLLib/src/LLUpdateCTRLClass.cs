/*
 * Exposes a COM control to managed code as a class whose members have no managed bodies. The GUID,
 * together with ComImport, tells the runtime which COM class to create, and each extern property,
 * method and event is routed to that object through the interfaces the class lists. Callers set
 * NumberDownloadEngines, TimeOut or MetaTags, call the download, verify and domain methods, and
 * subscribe to the nine events declared from the source interface named in ComSourceInterfaces.
 */
namespace LLUPDATECTRLLib {
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using ComTypes = System.Runtime.InteropServices.ComTypes;

    /// <summary>
    /// ComSourceInterfaces takes a double-null-terminated list of source interface names, which the
    /// runtime uses to wire up the events. ClassInterface None means no automatic class interface
    /// is produced, so callers see only the listed interfaces. FCanCreate allows creation with new.
    /// </summary>
    [ComImport, Guid("F5E8A5BD-2AEA-4A17-90BB-20D8FA3A359A"), TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FControl), ClassInterface(ClassInterfaceType.None), ComSourceInterfaces("LLUPDATECTRLLib._DLLUpdateCTRLEvents\0\0")]
    public class LLUpdateCTRLClass : _DLLUpdateCTRL, LLUpdateCTRL, _DLLUpdateCTRLEvents_Event {
        /// <summary>
        /// Each DispId must match the dispatch ID that the COM object assigns to the member.
        /// Changing a number would send the call to a different member.
        /// </summary>
        [DispId(1)]
        public virtual extern int NumberDownloadEngines { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }

        [DispId(2)]
        public virtual extern int TimeOut { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }

        /// <summary>
        /// For an object, UnmanagedType.Struct marshals as a VARIANT, so any value that fits in a
        /// VARIANT can be passed or returned.
        /// </summary>
        [DispId(3)]
        public virtual extern object MetaTags { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: MarshalAs(UnmanagedType.Struct)] set; }

        /// <summary>
        /// Adding or removing a handler on these extern events is done by the runtime, which
        /// connects the handler to the matching method of the source interface.
        /// </summary>
        public virtual extern event _DLLUpdateCTRLEvents_OnBeginFileEventHandler OnBeginFile;
        public virtual extern event _DLLUpdateCTRLEvents_OnAllCompletedEventHandler OnAllCompleted;
        public virtual extern event _DLLUpdateCTRLEvents_OnEndFileEventHandler OnEndFile;
        public virtual extern event _DLLUpdateCTRLEvents_OnProgressEventHandler OnProgress;
        public virtual extern event _DLLUpdateCTRLEvents_OnURLVerifiedEventHandler OnURLVerified;
        public virtual extern event _DLLUpdateCTRLEvents_URLVerifyCompletedEventHandler URLVerifyCompleted;
        public virtual extern event _DLLUpdateCTRLEvents_OnBeforeOpenEventHandler OnBeforeOpen;
        public virtual extern event _DLLUpdateCTRLEvents_OnDomainPageEventHandler OnDomainPage;
        public virtual extern event _DLLUpdateCTRLEvents_OnNewDomainEventHandler OnNewDomain;

        /// <summary>
        /// PreserveSig keeps the declared signature. Both arguments go across as VARIANTs, and the
        /// result comes back as a VARIANT in an object.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(4)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object DownloadFile([MarshalAs(UnmanagedType.Struct)] object fromURL, [MarshalAs(UnmanagedType.Struct)] object toFile);

        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(5)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object GetInfo(int IdOrder, [MarshalAs(UnmanagedType.Struct)] object type);

        /// <summary>
        /// The VARIANT argument goes in, and the result comes back as a BSTR, which the runtime
        /// turns into a managed string.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(6)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string MakeString([MarshalAs(UnmanagedType.Struct)] object fd);

        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(7)]
        public virtual extern void Stop();

        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(8)]
        public virtual extern int GetCount();

        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(9)]
        public virtual extern void VerifyURL([MarshalAs(UnmanagedType.BStr)] string URL);

        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(10)]
        public virtual extern void ScanDomain([MarshalAs(UnmanagedType.BStr)] string StartURL, int MaximumPages);

        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(11)]
        public virtual extern int GetNumberDomains();

        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(12)]
        public virtual extern void SetUsedDomain([MarshalAs(UnmanagedType.BStr)] string Domain, bool AsURL);

        /// <summary>
        /// OK, Location and type are passed by reference so the COM side can write values back into
        /// them. Because they are ref parameters, C# requires callers to assign them before the
        /// call.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(13)]
        public virtual extern int ParseVerifyInfo([MarshalAs(UnmanagedType.BStr)] string BaseURL, [MarshalAs(UnmanagedType.BStr)] string INFO, [MarshalAs(UnmanagedType.Struct)] ref object OK, [MarshalAs(UnmanagedType.BStr)] ref string Location, [MarshalAs(UnmanagedType.BStr)] ref string type);

        /// <summary>
        /// Unlike SetUsedDomain, which takes a bool, AsURL here is a VARIANT, so callers pass it as
        /// an object.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(14)]
        public virtual extern void DeleteUsedDomain([MarshalAs(UnmanagedType.BStr)] string Domain, [MarshalAs(UnmanagedType.Struct)] object AsURL);

        /// <summary>
        /// The URL is sent as a BSTR, and the int result is returned as declared.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(15)]
        public virtual extern int DownloadAndParse([MarshalAs(UnmanagedType.BStr)] string URL);
    }
}
