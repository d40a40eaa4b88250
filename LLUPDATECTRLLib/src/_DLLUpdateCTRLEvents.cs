/*
 * Declares the dispatch interface the component calls back through and maps it onto .NET events.
 * The ComEventInterface attribute ties _DLLUpdateCTRLEvents_Event to an event provider, and each
 * delegate type repeats the matching callback's parameters in the same order. Handlers receive
 * their parameters as input only, except Cancel on OnNewDomain, which is passed by reference.
 */
namespace LLUPDATECTRLLib;

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// Outgoing event interface. The component raises these
/// through IDispatch by DispId, so a sink answers only to DispIds that match the component's own.
/// </summary>
[ComImport]
[Guid("9a390248-088d-4c3c-97fb-fdd1d3dea9af")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
[TypeLibType(TypeLibTypeFlags.FDispatchable)]
public interface _DLLUpdateCTRLEvents
{
	/// <summary>
	/// IdOrder is an int here and in OnEndFile and OnProgress, the same type GetInfo takes as its
	/// first argument. FileName arrives as a VARIANT, so its runtime type depends on what the
	/// component sends.
	/// </summary>
	[DispId(1)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	void OnBeginFile(int IdOrder, [MarshalAs(UnmanagedType.Struct)] object FileName);

	[DispId(2)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	void OnAllCompleted(int totalBytesDone);

	/// <summary>
	/// Error and FileDataArray arrive as objects unwrapped from VARIANTs; a handler should test
	/// their runtime type before casting, since the signature fixes none.
	/// </summary>
	[DispId(3)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	void OnEndFile(int IdOrder, [MarshalAs(UnmanagedType.Struct)] object FileName, [MarshalAs(UnmanagedType.Struct)] object Error, [MarshalAs(UnmanagedType.Struct)] object FileDataArray);

	[DispId(4)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	void OnProgress(int IdOrder);

	[DispId(5)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	void OnURLVerified([MarshalAs(UnmanagedType.BStr)] string URL, [MarshalAs(UnmanagedType.BStr)] string INFO);

	[DispId(6)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	void URLVerifyCompleted();

	[DispId(7)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	void OnBeforeOpen([MarshalAs(UnmanagedType.BStr)] string URL);

	/// <summary>
	/// URLs, Emails and Metas are VARIANTs, not strings, so a handler receives them as object and
	/// must check what they hold; the other four parameters are BSTRs marshaled to string.
	/// </summary>
	[DispId(8)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	void OnDomainPage([MarshalAs(UnmanagedType.BStr)] string Domain, [MarshalAs(UnmanagedType.BStr)] string URL, [MarshalAs(UnmanagedType.Struct)] object URLs, [MarshalAs(UnmanagedType.Struct)] object Emails, [MarshalAs(UnmanagedType.BStr)] string Title, [MarshalAs(UnmanagedType.Struct)] object Metas, [MarshalAs(UnmanagedType.BStr)] string FullText);

	/// <summary>
	/// Cancel is a VARIANT passed by reference, so a value stored in it during the callback can
	/// travel back to the component when the call returns.
	/// </summary>
	[DispId(9)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	void OnNewDomain([MarshalAs(UnmanagedType.BStr)] string Domain, [MarshalAs(UnmanagedType.BStr)] string URL, [MarshalAs(UnmanagedType.Struct)] ref object Cancel);
}

/// <summary>
/// The events of _DLLUpdateCTRLEvents as .NET events; the event provider advises a sink helper for
/// each handler added.
/// </summary>
[ComVisible(false)]
[ComEventInterface(typeof(_DLLUpdateCTRLEvents), typeof(_DLLUpdateCTRLEvents_EventProvider))]
[TypeLibType(TypeLibTypeFlags.FHidden)]
public interface _DLLUpdateCTRLEvents_Event
{
	/// <summary>
	/// Subscribing with += on this interface goes through the provider named in ComEventInterface,
	/// not through a field on the COM object.
	/// </summary>
	event _DLLUpdateCTRLEvents_OnBeginFileEventHandler OnBeginFile;
	event _DLLUpdateCTRLEvents_OnAllCompletedEventHandler OnAllCompleted;
	event _DLLUpdateCTRLEvents_OnEndFileEventHandler OnEndFile;
	event _DLLUpdateCTRLEvents_OnProgressEventHandler OnProgress;
	event _DLLUpdateCTRLEvents_OnURLVerifiedEventHandler OnURLVerified;
	event _DLLUpdateCTRLEvents_URLVerifyCompletedEventHandler URLVerifyCompleted;
	event _DLLUpdateCTRLEvents_OnBeforeOpenEventHandler OnBeforeOpen;
	event _DLLUpdateCTRLEvents_OnDomainPageEventHandler OnDomainPage;
	event _DLLUpdateCTRLEvents_OnNewDomainEventHandler OnNewDomain;
}

/// <summary>
/// ComVisible(false) keeps these delegates out of any exported type library, so they serve only
/// managed handlers of the events.
/// </summary>
[ComVisible(false)]
public delegate void _DLLUpdateCTRLEvents_OnAllCompletedEventHandler(int totalBytesDone);

[ComVisible(false)]
public delegate void _DLLUpdateCTRLEvents_OnBeforeOpenEventHandler([In] [MarshalAs(UnmanagedType.BStr)] string URL);

[ComVisible(false)]
public delegate void _DLLUpdateCTRLEvents_OnBeginFileEventHandler(int IdOrder, [In] [MarshalAs(UnmanagedType.Struct)] object FileName);

[ComVisible(false)]
public delegate void _DLLUpdateCTRLEvents_OnDomainPageEventHandler([In] [MarshalAs(UnmanagedType.BStr)] string Domain, [In] [MarshalAs(UnmanagedType.BStr)] string URL, [In] [MarshalAs(UnmanagedType.Struct)] object URLs, [In] [MarshalAs(UnmanagedType.Struct)] object Emails, [In] [MarshalAs(UnmanagedType.BStr)] string Title, [In] [MarshalAs(UnmanagedType.Struct)] object Metas, [In] [MarshalAs(UnmanagedType.BStr)] string FullText);

[ComVisible(false)]
public delegate void _DLLUpdateCTRLEvents_OnEndFileEventHandler(int IdOrder, [In] [MarshalAs(UnmanagedType.Struct)] object FileName, [In] [MarshalAs(UnmanagedType.Struct)] object Error, [In] [MarshalAs(UnmanagedType.Struct)] object FileDataArray);

/// <summary>
/// Cancel is the only delegate parameter without [In], and it is ref, so an assignment inside the
/// handler is visible to whoever invoked the delegate.
/// </summary>
[ComVisible(false)]
public delegate void _DLLUpdateCTRLEvents_OnNewDomainEventHandler([In] [MarshalAs(UnmanagedType.BStr)] string Domain, [In] [MarshalAs(UnmanagedType.BStr)] string URL, [MarshalAs(UnmanagedType.Struct)] ref object Cancel);

[ComVisible(false)]
public delegate void _DLLUpdateCTRLEvents_OnProgressEventHandler(int IdOrder);

[ComVisible(false)]
public delegate void _DLLUpdateCTRLEvents_OnURLVerifiedEventHandler([In] [MarshalAs(UnmanagedType.BStr)] string URL, [In] [MarshalAs(UnmanagedType.BStr)] string INFO);

/// <summary>
/// Takes no arguments, matching the callback with DispId 6.
/// </summary>
[ComVisible(false)]
public delegate void _DLLUpdateCTRLEvents_URLVerifyCompletedEventHandler();
