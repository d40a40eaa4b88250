/*
 * Hosts a COM control, identified by one CLSID, inside a Windows Forms AxHost and exposes its four
 * properties, two methods and seven events to .NET code. AttachInterfaces casts the created
 * control to its dispatch interface and stores it in ocx. Every property and method forwards to
 * ocx and throws InvalidActiveXStateException while it is null. CreateSink wraps this control in
 * an event multicaster and connects it to the control's event interface through a connection point
 * cookie, which DetachSink later disconnects. The internal Raise methods pass each event object on
 * to the matching public event.
 */
using AxHost = System.Windows.Forms.AxHost;
using Marshal = System.Runtime.InteropServices.Marshal;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace AxLNFLATBROWSERLib
{
[DefaultEvent("OnStatusTextChange")]
[AxHost.ClsidAttribute("{1ea41cb9-3e8d-43c4-961f-637f83b8d72b}")]
[DesignTimeVisible(true)]
public class AxLNFlatBrowser : AxHost
{
	/// <summary>
	/// Stays null until AttachInterfaces succeeds, and stays null if the cast fails, so every
	/// member below then throws.
	/// </summary>
	private LNFLATBROWSERLib._DLNFlatBrowser ocx = null;

	private AxLNFlatBrowserEventMulticaster eventMulticaster;
	/// <summary>
	/// Kept so that DetachSink disconnects the same connection that CreateSink made.
	/// </summary>
	private AxHost.ConnectionPointCookie cookie;

	/// <summary>
	/// Must pass the same CLSID as the ClsidAttribute above, written without braces.
	/// </summary>
	public AxLNFlatBrowser(): base("1ea41cb9-3e8d-43c4-961f-637f83b8d72b")
	{
	}

	/// <summary>
	/// Hidden keeps the designer from writing this value into generated code. The getter and setter
	/// reach the live control and throw when none is attached.
	/// </summary>
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DispId(1)]
	public virtual string defaultLocation
	{
		get
		{
			if (ocx == null)
				throw new AxHost.InvalidActiveXStateException("defaultLocation", AxHost.ActiveXInvokeKind.PropertyGet);
			return ocx.defaultLocation;
		}
		set
		{
			if (ocx == null)
				throw new AxHost.InvalidActiveXStateException("defaultLocation", AxHost.ActiveXInvokeKind.PropertySet);
			ocx.defaultLocation = value;
		}
	}

	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DispId(2)]
	public virtual int flags
	{
		get
		{
			if (ocx == null)
				throw new AxHost.InvalidActiveXStateException("flags", AxHost.ActiveXInvokeKind.PropertyGet);
			return ocx.flags;
		}
		set
		{
			if (ocx == null)
				throw new AxHost.InvalidActiveXStateException("flags", AxHost.ActiveXInvokeKind.PropertySet);
			ocx.flags = value;
		}
	}

	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DispId(3)]
	public virtual bool menu
	{
		get
		{
			if (ocx == null)
				throw new AxHost.InvalidActiveXStateException("menu", AxHost.ActiveXInvokeKind.PropertyGet);
			return ocx.menu;
		}
		set
		{
			if (ocx == null)
				throw new AxHost.InvalidActiveXStateException("menu", AxHost.ActiveXInvokeKind.PropertySet);
			ocx.menu = value;
		}
	}

	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DispId(4)]
	public virtual int Ambient
	{
		get
		{
			if (ocx == null)
				throw new AxHost.InvalidActiveXStateException("Ambient", AxHost.ActiveXInvokeKind.PropertyGet);
			return ocx.Ambient;
		}
		set
		{
			if (ocx == null)
				throw new AxHost.InvalidActiveXStateException("Ambient", AxHost.ActiveXInvokeKind.PropertySet);
			ocx.Ambient = value;
		}
	}

	/// <summary>
	/// Only this class can invoke these events, which it does through the matching internal Raise
	/// methods below.
	/// </summary>
	public event _DLNFlatBrowserEvents_FileDownloadEventHandler FileDownload;
	public event _DLNFlatBrowserEvents_OnProgressEventHandler OnProgress;
	public event _DLNFlatBrowserEvents_DocumentCompleteEventHandler DocumentComplete;
	public event _DLNFlatBrowserEvents_NavigateComplete2EventHandler NavigateComplete2;
	public event _DLNFlatBrowserEvents_NewWindow2EventHandler NewWindow2;
	public event _DLNFlatBrowserEvents_OnBeforeNavigate2EventHandler OnBeforeNavigate2;
	public event _DLNFlatBrowserEvents_OnStatusTextChangeEventHandler OnStatusTextChange;
	public virtual void SetTemplate(string name)
	{
		if (ocx == null)
			throw new AxHost.InvalidActiveXStateException("SetTemplate", AxHost.ActiveXInvokeKind.MethodInvoke);
		ocx.SetTemplate(name);
	}

	/// <summary>
	/// Returns whatever the control hands back, typed as object, so callers must cast it.
	/// </summary>
	public virtual object GetBrowser()
	{
		if (ocx == null)
			throw new AxHost.InvalidActiveXStateException("GetBrowser", AxHost.ActiveXInvokeKind.MethodInvoke);
		return ocx.GetBrowser();
	}

	/// <summary>
	/// Passes ocx, so this only connects if AttachInterfaces has already set it. Any failure is
	/// swallowed and leaves cookie null, so no events arrive through this sink.
	/// </summary>
	protected override void CreateSink()
	{
		try 
		{
			eventMulticaster = new AxLNFlatBrowserEventMulticaster(this);
			cookie = new AxHost.ConnectionPointCookie(ocx, eventMulticaster, typeof(LNFLATBROWSERLib._DLNFlatBrowserEvents));
		}
		catch 
		{
		}
	}

	/// <summary>
	/// If CreateSink failed, cookie is null and the resulting exception is caught, so detaching
	/// never throws.
	/// </summary>
	protected override void DetachSink()
	{
		try 
		{
			cookie.Disconnect();
		}
		catch 
		{
		}
	}

	protected override void AttachInterfaces()
	{
		try 
		{
			// GetOcx returns the created COM object. Casting it to the dispatch interface lets the
			// wrappers above call it directly.
			ocx = (LNFLATBROWSERLib._DLNFlatBrowser) GetOcx();
		}
		catch
		{
		}
	}

	/// <summary>
	/// The null check skips the call when nobody has subscribed, because an event with no handlers
	/// is null.
	/// </summary>
	internal void RaiseOnFileDownload(object sender, _DLNFlatBrowserEvents_FileDownloadEvent e)
	{
		if (FileDownload != null) FileDownload(sender, e);
	}

	internal void RaiseOnOnProgress(object sender, _DLNFlatBrowserEvents_OnProgressEvent e)
	{
		if (OnProgress != null) OnProgress(sender, e);
	}

	internal void RaiseOnDocumentComplete(object sender, _DLNFlatBrowserEvents_DocumentCompleteEvent e)
	{
		if (DocumentComplete != null) DocumentComplete(sender, e);
	}

	internal void RaiseOnNavigateComplete2(object sender, _DLNFlatBrowserEvents_NavigateComplete2Event e)
	{
		if (NavigateComplete2 != null) NavigateComplete2(sender, e);
	}

	internal void RaiseOnNewWindow2(object sender, _DLNFlatBrowserEvents_NewWindow2Event e)
	{
		if (NewWindow2 != null) NewWindow2(sender, e);
	}

	internal void RaiseOnOnBeforeNavigate2(object sender, _DLNFlatBrowserEvents_OnBeforeNavigate2Event e)
	{
		if (OnBeforeNavigate2 != null) OnBeforeNavigate2(sender, e);
	}

	internal void RaiseOnOnStatusTextChange(object sender, _DLNFlatBrowserEvents_OnStatusTextChangeEvent e)
	{
		if (OnStatusTextChange != null) OnStatusTextChange(sender, e);
	}
}
}
