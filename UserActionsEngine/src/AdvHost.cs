/*
 * Implements the MSHTML host UI handler so that script calls to window.external reach a .NET
 * object supplied at construction. GetExternal hands that stored object back to MSHTML. Most other
 * callbacks do nothing or set their out values to null. TranslateAccelerator, ShowContextMenu and
 * TranslateUrl throw a COMException, so an error code, not success, goes back through COM.
 */
namespace UserActionsEngine
{	
	using MsHtmHstInterop;
	using System.Diagnostics.CodeAnalysis;
	using System.Runtime.InteropServices;
	using System;	
	using System.Xml.XPath;

	/// <summary>
	/// To catch window.external calls from JScript we need to host MsHtml in our Hosting containter.
	/// To do that we need to implement the IDocHostUIHandler interface and have interopped the MsHtmHst.dll
	/// type library.
	/// </summary>
	
	public class AdvHost : IDocHostUIHandler
	{
		/// <summary>
		/// Object returned to MSHTML as window.external; it is set only in the constructor.
		/// </summary>
		private object m_external;

		public  AdvHost(object aExternal)
		{
			this.m_external = aExternal;
		}
		
		#region IDocHostUIHandler methods

		public void EnableModeless(int fEnable)
		{
		}

		public void GetOptionKeyPath(out string pchKey, uint dw)
		{
			pchKey = null;
		}

		public void TranslateAccelerator(ref tagMSG lpmsg, ref System.Guid pguidCmdGroup, uint nCmdID)
		{
			// Throwing here makes the COM call return HRESULT 1 instead of success;
			// ShowContextMenu and TranslateUrl do the same.
			throw new COMException("", 1);
		}

		public void FilterDataObject(IDataObject pDO, out IDataObject ppDORet)
		{
			ppDORet = null;
		}

		public void OnFrameWindowActivate(int fActivate)
		{
		}

		public void UpdateUI()
		{
		}

		public void ShowContextMenu(uint dwID, ref tagPOINT ppt, object pcmdtReserved, object pdispReserved)
		{
			throw new COMException("", 1);
		}

		public void TranslateUrl(uint dwTranslate, ref ushort pchURLIn, System.IntPtr ppchURLOut)
		{
			throw new COMException("", 1);
		}

		public void ShowUI(uint dwID, IOleInPlaceActiveObject pActiveObject, IOleCommandTarget pCommandTarget, IOleInPlaceFrame pFrame, IOleInPlaceUIWindow pDoc)
		{
		}

		public void GetExternal(out object ppDispatch)
		{
			ppDispatch = this.m_external;
		}

		public void ResizeBorder(ref tagRECT prcBorder, IOleInPlaceUIWindow pUIWindow, int fRameWindow)
		{
		}

		public void GetDropTarget(IDropTarget pDropTarget, out IDropTarget ppDropTarget)
		{
			ppDropTarget = null;
		}

		public void GetHostInfo(ref _DOCHOSTUIINFO pInfo)
		{
		}

		public void HideUI()
		{
		}

		public void OnDocWindowActivate(int fActivate)
		{
		}

		#endregion
	}
}
