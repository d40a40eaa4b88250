/*
 * Declares the late-bound COM dispatch interface of a control, plus one interface that joins it to
 * the control's events, so managed code can call the control and subscribe to its events through a
 * single reference. Every call goes through IDispatch::Invoke using the DispId on the member.
 * Parameters typed object cross as VARIANTs and string ones as BSTRs.
 */
namespace LLUPDATECTRLLib;

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[ComImport]
[Guid("5ea617fc-9ac2-4f59-97dc-b003468742cf")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
[TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
public interface _DLLUpdateCTRL
{
	/// <summary>
	/// The runtime binds by this DispId, not by the member name, so each number must stay equal to
	/// the component's own; a member can be renamed, but changing a number calls a different member
	/// or fails.
	/// </summary>
	[DispId(1)]
	int NumberDownloadEngines { get; set; }

	[DispId(2)]
	int TimeOut { get; set; }

	/// <summary>
	/// Both accessors marshal a VARIANT, so any value that converts to a VARIANT can be assigned,
	/// and a read returns whatever variant type the component hands back.
	/// </summary>
	[DispId(3)]
	object MetaTags { [return: MarshalAs(UnmanagedType.Struct)] get; [param: MarshalAs(UnmanagedType.Struct)] set; }

	[DispId(4)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	[return: MarshalAs(UnmanagedType.Struct)]
	object DownloadFile([MarshalAs(UnmanagedType.Struct)] object fromURL, [MarshalAs(UnmanagedType.Struct)] object toFile);

	[DispId(5)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	[return: MarshalAs(UnmanagedType.Struct)]
	object GetInfo(int IdOrder, [MarshalAs(UnmanagedType.Struct)] object type);

	[DispId(6)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	[return: MarshalAs(UnmanagedType.BStr)]
	string MakeString([MarshalAs(UnmanagedType.Struct)] object fd);

	[DispId(7)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	void Stop();

	[DispId(8)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	int GetCount();

	[DispId(9)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	void VerifyURL([MarshalAs(UnmanagedType.BStr)] string URL);

	[DispId(10)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	void ScanDomain([MarshalAs(UnmanagedType.BStr)] string StartURL, int MaximumPages);

	[DispId(11)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	int GetNumberDomains();

	[DispId(12)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	void SetUsedDomain([MarshalAs(UnmanagedType.BStr)] string Domain, bool AsURL);

	/// <summary>
	/// OK, Location and type are passed by reference, so the component can write into them, and C#
	/// requires each to be assigned before the call.
	/// </summary>
	[DispId(13)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	int ParseVerifyInfo([MarshalAs(UnmanagedType.BStr)] string BaseURL, [MarshalAs(UnmanagedType.BStr)] string INFO, [MarshalAs(UnmanagedType.Struct)] ref object OK, [MarshalAs(UnmanagedType.BStr)] ref string Location, [MarshalAs(UnmanagedType.BStr)] ref string type);

	/// <summary>
	/// Unlike SetUsedDomain, AsURL is a VARIANT here, so the variant type that reaches the
	/// component follows the boxed value the caller passes.
	/// </summary>
	[DispId(14)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	void DeleteUsedDomain([MarshalAs(UnmanagedType.BStr)] string Domain, [MarshalAs(UnmanagedType.Struct)] object AsURL);

	[DispId(15)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	int DownloadAndParse([MarshalAs(UnmanagedType.BStr)] string URL);
}

/// <summary>
/// The coclass interface: the control's dispinterface together with its events. No CoClass attribute,
/// so nothing can create the COM object (which needs the maker's control) with new.
/// </summary>
[ComImport]
[Guid("5ea617fc-9ac2-4f59-97dc-b003468742cf")]
public interface LLUpdateCTRL : _DLLUpdateCTRL, _DLLUpdateCTRLEvents_Event
{
}
