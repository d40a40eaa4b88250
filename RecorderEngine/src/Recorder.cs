/*
 * Records a user's browsing in a hosted browser control as an ordered list of navigation objects.
 * The constructor subscribes to the browser's BeforeNavigate2 and DocumentComplete events.
 * OnBeforeNavigate2 decides whether a navigation came from a user action and builds a pending
 * curNav; OnDocumentComplete appends curNav to navigations once the page has loaded. With
 * TraceUserAction, each loaded document gets an event sink and an injected script, so clicks and
 * key presses reach Recorder_onclick and htmlEvH_OnKeyPressed, which remember the element and
 * build a script-action FormNavigate in lastJSNav. With EnableBlock, two background threads raise
 * BeforeBlock when a navigation starts and BeforeUnBlock when the page and its frames have
 * finished loading; every handler checks inRec, so nothing is recorded before StartRecording.
 */
using UserActionsEngine;

using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Threading;
using System.Web;

using mshtml;
using OleContInterop;
using SHDocVw;
using System.Text;
using System.Windows.Forms;
using RecorderEngine;

namespace RecorderEngine {
	public delegate void OnBeforeNavigate(object sender, OnBeforeNavigateEventArg e);
	public delegate void OnBeforeAddingNavigate(object sender, OnBeforeItemEventArg e);
	/// <summary>
	/// Raised from OnDocumentComplete with the navigation that was pending (possibly null) and the
	/// browser object of the frame or window that finished loading.
	/// </summary>
	public delegate void OnDocumentComplete(object sender, Navigate nav, SHDocVw.WebBrowser document, ref bool cancel);
	public delegate void OnBeforeBlock(object sender, BlockWindow block);
	public delegate void OnBeforeUnBlock(object sender, BlockWindow block);
	public delegate void OnLogging(object sender, string e);

	public class Recorder
	{
		/// <summary>
		/// Raised while recording for each navigation that reaches the URL stage. Handlers may
		/// rewrite the URL, frame name, post data, cookies and headers; any Cancel they set is
		/// written back to the browser's own cancel flag.
		/// </summary>
		public event OnBeforeNavigate BeforeNav;
		/// <summary>
		/// Raised just before a navigation or a script action is appended to the recorded list;
		/// setting Cancel on the argument keeps it out of the list.
		/// </summary>
		public event OnBeforeAddingNavigate BeforeAddNav;
		public event OnDocumentComplete DocComplete;
		/// <summary>
		/// Raised on the blocker background thread, not the UI thread, so handlers that touch the
		/// block window must marshal accordingly.
		/// </summary>
		public event OnBeforeBlock BeforeBlock;
		/// <summary>
		/// Raised on the unblocker background thread, and only while the block window is visible.
		/// </summary>
		public event OnBeforeUnBlock BeforeUnBlock;
		/// <summary>
		/// Raised by the webBrowser_* handlers, each of which requires a subscriber, an active
		/// recording and EnableLogging.
		/// </summary>
		public event OnLogging Logging;

        /// <summary>
        /// Injected into each hooked document by hangHandler. For select elements it wraps onchange
        /// so that document_onselectcustom runs and then the old handler. For input, button, a, td
        /// and span elements it moves any existing onclick into attachEvent and attaches the
        /// notifier beside it. Links with target _blank lose that attribute so they open in the
        /// same window. document_onselectcustom hands the current event to the host through
        /// window.external.FireCustomEvent and shows any error with alert.
        /// </summary>
        const string script =
            @"	
	
	myDocumentElements=document.getElementsByTagName('select');
	for (var i=1; i<=myDocumentElements.length;i++)
	{
		myMeta=myDocumentElements.item(i-1);
		var old = (myMeta.onchange) ? myMeta.onchange : function () {};
		myMeta.onchange = (function (old) { return function () {document_onselectcustom(); old()}; })(old);
	}

	myDocumentElements=document.getElementsByTagName('input');
	for (var i=1; i<=myDocumentElements.length;i++)
	{
	  myMeta=myDocumentElements.item(i-1);
      var old = (myMeta.onclick) ? myMeta.onclick : function () {};
      myMeta.onclick = null;
      myMeta.attachEvent('onclick', old);
      myMeta.attachEvent('onclick', function () {document_onselectcustom();});
	}

	myDocumentElements=document.getElementsByTagName('button');
	for (var i=1; i<=myDocumentElements.length;i++)
	{
	  myMeta=myDocumentElements.item(i-1);
      var old = (myMeta.onclick) ? myMeta.onclick : function () {};
      myMeta.onclick = null;
      myMeta.attachEvent('onclick', old);
      myMeta.attachEvent('onclick', function () {document_onselectcustom();});
	}

	myDocumentElements=document.getElementsByTagName('a');
	for (var i=1; i<=myDocumentElements.length;i++)
	{
	  myMeta=myDocumentElements.item(i-1);
	  if (myMeta.getAttribute('target')=='_blank')
          myMeta.removeAttribute('target');
      var old = (myMeta.onclick) ? myMeta.onclick : function () {};
      myMeta.onclick = null;
      myMeta.attachEvent('onclick', old);
      myMeta.attachEvent('onclick', function () {document_onselectcustom();});

//    var old2 = (myMeta.onmousedown) ? myMeta.onmousedown : function () {};
//	  if (old2!=null)
//    {
//	    myMeta.onmousedown = null;
//		myMeta.attachEvent('onmousedown', old);
//		myMeta.attachEvent('onmousedown', function () {document_onselectcustom();});
//	  }
	}

	myDocumentElements=document.getElementsByTagName('td');
	for (var i=1; i<=myDocumentElements.length;i++)
	{
	  myMeta=myDocumentElements.item(i-1);
      var old = (myMeta.onclick) ? myMeta.onclick : function () {};
	  if (old!=null)
      {
        myMeta.onclick = null;
        myMeta.attachEvent('onclick', old);
        myMeta.attachEvent('onclick', function () {document_onselectcustom();});
      }
	}

	myDocumentElements=document.getElementsByTagName('span');
	for (var i=1; i<=myDocumentElements.length;i++)
	{
	  myMeta=myDocumentElements.item(i-1);
      var old = (myMeta.onclick) ? myMeta.onclick : function () {};
	  if (old!=null)
      {
        myMeta.onclick = null;
        myMeta.attachEvent('onclick', old);
        myMeta.attachEvent('onclick', function () {document_onselectcustom();});
      }
	}

	function document_onselectcustom() {
		try {
			//window.external.FireCustomEvent('change',null,event.srcElement,null);
			window.external.FireCustomEvent(event);
		} catch (ew) {
			alert('another error' + ew.message);
		}
		return true;
	}
";


		/// <summary>
		/// The top-level browser control. Its Document is the root for every frame-path lookup, and
		/// its events drive the recorder.
		/// </summary>
		private WebBrowserClass webBrowser;
        /// <summary>
        /// The recorded navigations, in the order they were added. GetNavigations hands out this
        /// same instance.
        /// </summary>
        private ArrayList navigations;
        /// <summary>
        /// Created by the first StartRecording that has EnableBlock set, then reused by later
        /// recordings. Its loop never ends, and the thread is marked background so it does not keep
        /// the process alive.
        /// </summary>
        private Thread unblockThr;
        private Thread blockThr;
        /// <summary>
        /// Count of downloads in flight. It is raised by webBrowser_DownloadBegin and lowered by
        /// webBrowser_DownloadComplete under syncBlock, and the unblocker waits for it to be zero.
        /// </summary>
        private int innav;
		/// <summary>
		/// Auto-reset events: each Set releases one WaitOne and then clears itself.
		/// OnBeforeNavigate2 signals block and OnDocumentComplete signals unblock.
		/// </summary>
		private AutoResetEvent block;
		private AutoResetEvent unblock;

		/// <summary>
		/// Held in fields so removeHandlers can detach the same delegate instances that the
		/// constructor attached.
		/// </summary>
		private DWebBrowserEvents2_DocumentCompleteEventHandler DocumentCompleteE;
		private DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2E;
		/// <summary>
		/// Navigation built by OnBeforeNavigate2 and waiting for DocumentComplete. It is only set
		/// while null, so the first allowed navigation after a page load is the one kept.
		/// </summary>
		private Navigate curNav;
		/// <summary>
		/// Script action built from the last clicked or keyed element that has event handlers.
		/// OnBeforeNavigate2 records it in place of the navigation when the focused element matches
		/// it.
		/// </summary>
		private FormNavigate lastJSNav;
		/// <summary>
		/// Last clicked or keyed element that can start a navigation (link, submit or image input,
		/// button, area). OnBeforeNavigate2 reads it and then clears it, so each click is used
		/// once.
		/// </summary>
		private IHTMLElement lastAccessed;
		/// <summary>
		/// MainDocument wrappers for every hooked document, guarded by syncMDoc. They are searched
		/// to map a DOM element to an ElementItem, and the list is emptied by StopRecording.
		/// </summary>
		private ArrayList documentElems;
		private object syncMDoc;
		/// <summary>
		/// Sink advised on each document's HTMLDocumentEvents2 connection point. It forwards clicks
		/// and key presses to this class.
		/// </summary>
		private HTMLEventHandler htmlEvH;
		/// <summary>
		/// Maps each hooked document to its connection point and advise cookie, so re-hooking a
		/// document first unadvises the old sink.
		/// </summary>
		private Hashtable adviced;
		/// <summary>
		/// Created lazily by the first navigation seen while recording with EnableBlock. It is
		/// shared by both background threads.
		/// </summary>
		private BlockWindow blockWnd;
		private object syncBlock;
		/// <summary>
		/// Set by StartRecording and cleared after the first OnBeforeNavigate2, so the first
		/// navigation is accepted without a preceding click.
		/// </summary>
		private bool thisisfirstNavigate;
		// A block window is asked for and not yet shown and closed.
		private volatile bool blockPending;
        private CatchEvents catchEvts;
		public LoggingEngine recLog;
		/// <summary>
		/// Running trace of clicked tag names, plus the "0 " and "1 " markers written by
		/// createLastJSNav. It is reset when a script action is recorded.
		/// </summary>
		private string debugg;
		private Hashtable advhosts;
		/// <summary>
		/// The document's focused element captured at click time. OnBeforeNavigate2 compares it
		/// with the focused element at navigation time.
		/// </summary>
		private IHTMLElement lastActiveElement;

		/// <summary>
		/// Subscribes two handlers to each of BeforeNavigate2 and DocumentComplete: one set does
		/// the recording, the other only logs. The log file goes to the user's temp directory.
		/// Nothing is recorded until StartRecording sets inRec.
		/// </summary>
		public Recorder(WebBrowserClass webBrowser) {
			this.webBrowser = webBrowser;
			navigations = new ArrayList();
			block = new AutoResetEvent(false);
			unblock = new AutoResetEvent(false);
			documentElems = new ArrayList();
			syncMDoc = new object();
			syncBlock = new object();
			adviced = new Hashtable();
			advhosts = new Hashtable();
			debugg = String.Empty;
			catchEvts = new CatchEvents();
			recLog = new LoggingEngine(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "RecorderEngine.rec.log"));
			htmlEvH = new HTMLEventHandler();
			htmlEvH.OnClick += new onClick(Recorder_onclick);
			htmlEvH.OnKeyPressed += new onKeyPressed(htmlEvH_OnKeyPressed);
			DocumentCompleteE = new DWebBrowserEvents2_DocumentCompleteEventHandler(OnDocumentComplete);
			BeforeNavigate2E = new DWebBrowserEvents2_BeforeNavigate2EventHandler(OnBeforeNavigate2);
			this.webBrowser.DocumentComplete += DocumentCompleteE;
			this.webBrowser.BeforeNavigate2 += BeforeNavigate2E;
			// The logging handlers log only while recording with EnableLogging.
			this.webBrowser.BeforeNavigate2 += new DWebBrowserEvents2_BeforeNavigate2EventHandler(webBrowser_BeforeNavigate2);
			this.webBrowser.NavigateComplete2 += new DWebBrowserEvents2_NavigateComplete2EventHandler(webBrowser_NavigateComplete2);
			this.webBrowser.DocumentComplete += new DWebBrowserEvents2_DocumentCompleteEventHandler(webBrowser_DocumentComplete);
		}

		/// <summary>
		/// Pairs a connection point with the cookie returned by Advise, so the sink can later be
		/// removed with Unadvise. A cookie of -1 means nothing is advised yet.
		/// </summary>
		class advising {
			internal UCOMIConnectionPoint icp;
			internal int cookie;
		}

		// Internet Explorer's cookie store is the stand-in browser's cookie jar.
		static bool InternetGetCookie(string url, string cookieName, StringBuilder cookieData, ref int size) {
			Uri uri;
			string cookies = Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps) ? WebBrowserClass.Cookies.GetCookieHeader(uri) : string.Empty;
			cookieData.Append(cookies);
			return cookies.Length > 0;
		}

		/// <summary>
		/// When the current page has frames and TraceFrameset is set, keeps only the most recent
		/// RegularNavigate, so a new recording starts from the page holding the frameset. For
		/// example, [Regular A, Regular D, FramePath E] becomes [D]. Without frames, without
		/// TraceFrameset, or with no RegularNavigate in the list, the list is simply cleared.
		/// </summary>
		private void checkFrameSet() {
			if (webBrowser.Document != null
				&& ((IHTMLDocument2)webBrowser.Document).frames != null
				&& ((IHTMLDocument2)webBrowser.Document).frames.length > 0
				&& TraceFrameset) {
				for (int i = navigations.Count; i>0; i--) {
					Navigate tmp = (Navigate)navigations[i-1];
					if (tmp is RegularNavigate) {
						navigations.Clear();
						navigations.Add(tmp);
						return;
					}
				}
			}
			navigations.Clear();
		}

		public void StartRecording() {
			// Set before the threads start, because their loops only wait while recording is on.
			inRec = true;
			thisisfirstNavigate = true;
            checkFrameSet();
			if (EnableBlock) {
				if (blockThr == null) {
					blockThr = new Thread(new ThreadStart(blocker));
					blockThr.IsBackground = true;
					blockThr.Start();
				}
				if (unblockThr == null) {
					unblockThr = new Thread(new ThreadStart(unblocker));
					unblockThr.IsBackground = true;
					unblockThr.Start();
				}
			}
			// Drops signals left from an earlier recording, so neither thread fires for a
			// navigation that happened before this call.
			unblock.Reset();
			block.Reset();
		}

		/// <summary>
		/// Leaves navigations intact so GetNavigations still returns the result. The threads are
		/// not stopped; once their current wait ends, they idle in 100 ms sleeps while inRec is
		/// false.
		/// </summary>
		public void StopRecording() {
			inRec = false;
			lastJSNav = null;
			documentElems.Clear();
		}

		/// <summary>
		/// Returns the live list rather than a copy, so a later StartRecording clears or trims what
		/// the caller holds.
		/// </summary>
		public ArrayList GetNavigations() {
			return this.navigations;
		}

		/// <summary>
		/// Loops forever. Each Set of block during a recording wakes it once to raise BeforeBlock
		/// with the shared window; it then clears blockPending so the unblocker stops waiting for
		/// that window. Exceptions from handlers are swallowed.
		/// </summary>
		private void blocker() {
			while (true) {
				try {
					if (this.InRec) {
						block.WaitOne();
						if (this.BeforeBlock != null) {
							this.BeforeBlock(this, this.blockWnd);
						}
						this.blockPending = false;
					}
				} catch {}
				
				Thread.Sleep(100);
			}
		}

		/// <summary>
		/// Background loop woken by OnDocumentComplete. After waking it polls every 200 ms until
		/// four things hold: the browser reports complete, every frame has a body (checkComplete),
		/// no download is in flight (innav == 0), and a block window asked for is shown (a page may
		/// load before it shows). Only then does it raise BeforeUnBlock, and only if the block
		/// window is visible. Exceptions in a single poll are swallowed so the
		/// wait simply tries again.
		/// </summary>
		private void unblocker() {
			while (true) {
				try {
					if (this.inRec) {
						unblock.WaitOne();
						while (true) {
							try {
								if (this.webBrowser.ReadyState>=tagREADYSTATE.READYSTATE_COMPLETE
									&& checkComplete()
									&& innav == 0
									&& !(this.blockPending && !this.blockWnd.Visible)) {
									if (this.blockWnd !=null
										&& this.blockWnd.Visible
										&& this.BeforeUnBlock != null) {
										this.BeforeUnBlock(this, this.blockWnd);
									}
									break;
								}
							} catch {}
					
							// DoEvents pumps messages of this background thread's own queue; the
							// 200 ms sleep bounds how often the page state is polled.
							Application.DoEvents();
							Thread.Sleep(200);
						}
					}
				} catch {}

				Thread.Sleep(100);
			}
		}

		/// <summary>
		/// Detaches only the recording handlers; the logging handlers attached in the constructor
		/// stay subscribed.
		/// </summary>
		private void removeHandlers() {
			this.webBrowser.DocumentComplete -= DocumentCompleteE;
			this.webBrowser.BeforeNavigate2 -= BeforeNavigate2E;
		}

		/// <summary>
		/// Fires for the top document and for each frame; pDisp is the browser object of the one
		/// that finished. In order, it notifies DocComplete, lets BeforeAddNav veto, appends
		/// curNav, resets the pending state and hooks the document for user-action tracing.
		/// </summary>
		private void OnDocumentComplete(object pDisp, ref object b) {
			SHDocVw.WebBrowser webBrowser = (SHDocVw.WebBrowser)pDisp;
			HTMLDocument mainDoc = (HTMLDocument)webBrowser.Document;

			// Wakes the unblocker, which then waits for the whole page, frames included, to finish
			// loading. It is woken first: the handlers below may pump messages and so show the block
			// window (modal) before they return.
			if (EnableBlock) {
				unblock.Set();
			}

			bool dummy;

			if (this.DocComplete != null && this.inRec) {
				dummy = false;
				this.DocComplete(this, this.curNav, webBrowser, ref dummy);
			}

			bool allow = true;
			if (this.BeforeAddNav !=null
				&& this.curNav != null
				&& this.inRec) {
				// The argument starts with Cancel false, since allow is true at this point.
				OnBeforeItemEventArg onDoc = new OnBeforeItemEventArg(this.curNav, !allow);
				this.BeforeAddNav(this, onDoc);
				allow = !onDoc.Cancel;
			}

            if (InRec)
            {
                if (allow && curNav != null)
                {
                    navigations.Add(curNav);
                }
            }

            // Cleared even when nothing was recorded or recording is off, because
            // OnBeforeNavigate2 only fills curNav while it is null.
            curNav = null;
			// A pending script action is not carried over to match against the next page.
			lastJSNav = null;
			if (inRec && this.TraceUserAction) {
				try {
					if (webBrowser.Document != null) {
						HTMLDocument doc=(HTMLDocument)webBrowser.Document;
						hangHandler(doc);
					}
				} catch {}
			}
		}

		/// <summary>
		/// Only documents without frames, or with iframes, are hooked with the sink and the script;
		/// a plain frameset document is only wrapped. The loop returns at once while the document
		/// is uninitialized or loading. For any other state, such as interactive, it sleeps 100 ms
		/// and pumps messages until the document is complete and has a body.
		/// </summary>
		private void hangHandler(HTMLDocument mainDoc) {
			if (mainDoc.frames==null
				|| mainDoc.frames.length<=0
				|| mainDoc.getElementsByTagName("iframe").length > 0) {

				while (true) {
					if (mainDoc.readyState=="uninitialized" || mainDoc.readyState=="loading") {
						return;
					} else if (mainDoc.readyState=="complete"
						&& mainDoc.body!=null) {
						break;
					}

					Thread.Sleep(100);
					Application.DoEvents();
				}

				advising adv;
				// Unadvising the old cookie first keeps a re-completed document from delivering
				// each event to the sink twice.
				if (this.adviced.ContainsKey(mainDoc)) {
					adv = (advising)this.adviced[mainDoc];

					if (adv.cookie!=-1) {
						adv.icp.Unadvise(adv.cookie);
					}
				}  else {
					adv = new advising();
					adv.cookie = -1;
				}

				UCOMIConnectionPointContainer cpc = (UCOMIConnectionPointContainer)mainDoc;
				Guid tmp = typeof(HTMLDocumentEvents2).GUID;
				cpc.FindConnectionPoint(ref tmp, out adv.icp);
				adv.icp.Advise(htmlEvH, out adv.cookie);
				adviced[mainDoc] = adv;
			}

			// Swaps in the instance of this document that is reached by walking down from the top
			// document.
			mainDoc = findFrame(mainDoc, (HTMLDocument)this.webBrowser.Document);

			lock (this.syncMDoc) {
				this.documentElems.Add(new MainDocument(mainDoc));
			}


			if (mainDoc.frames == null
				|| mainDoc.frames.length <= 0
				|| mainDoc.getElementsByTagName("iframe").length > 0) {
				try {
					// Script and UI handler errors are ignored, so a document that refuses them
					// stays wrapped but unhooked.
					mainDoc.parentWindow.execScript(script, "javascript");

					MsHtmHstInterop.ICustomDoc icd = (MsHtmHstInterop.ICustomDoc)mainDoc;
					icd.SetUIHandler((MsHtmHstInterop.IDocHostUIHandler)new AdvHost(catchEvts));
				} catch (Exception) {
				}
			} 
		}

		/// <summary>
		/// Looks up elem in the hooked documents. Returns true only when lastJSNav exists and its
		/// ElementPath equals the element's root prefix plus path, the same concatenation
		/// createLastJSNav stores, meaning the focused element is the one whose script action was
		/// captured.
		/// </summary>
		private bool checkForActive(IHTMLElement elem) {
			ElementItem res=null;
			lock (this.syncMDoc) {
				foreach (MainDocument md in this.documentElems) {
					res = md.GetItemFromNode(elem);
					if (res!=null) {
						break;
					}
				}
			}

			if (res == null || lastJSNav==null) {
				return false;
			}

			if (this.lastJSNav.ElementPath == this.getPathRoot(res)+res.Path) {
				return true;
			} else {
				return false;
			}
		}

		/// <summary>
		/// Runs before every navigation in the top window or any frame. It requests the block
		/// window, records a matched script action and returns, or else decides from the last click
		/// whether the navigation is user-made. It then finds the frame path or target name, builds
		/// a Navigate and keeps it as curNav if allowed. The logging string collects a letter and
		/// digit for each branch taken.
		/// </summary>
		private void OnBeforeNavigate2(object pDisp, ref object url,
			ref object flags, ref object targetFrame,
			ref object postData, ref object headers,
			ref bool Cancel) {

			bool allow = true;

			string framePath=null, frameName=null;
			string uri = (string)url;

			SHDocVw.WebBrowser webBrowser = (SHDocVw.WebBrowser)pDisp;
			HTMLDocument inDoc = (HTMLDocument)webBrowser.Document;

			string logging = string.Empty;

			// blockPending is set before block is signalled, so the unblocker holds back until the
			// window has actually been shown. No signal is sent while the window is already
			// visible, so a burst of navigations raises BeforeBlock only once.
			if (this.inRec
				&& EnableBlock) {
				if (this.blockWnd==null) {
					this.blockWnd = new BlockWindow();
				}
				if (this.blockWnd!=null
					&& !this.blockWnd.Visible) {
					this.blockPending = true;
					this.block.Set();
				}
			}

			try {
				if (TraceUserAction
					&& this.inRec
					&& this.checkForActive(inDoc.activeElement)) {
				
					// The Contains check records a script action once, even when it triggers
					// several navigations. The return below leaves curNav empty, so the navigation
					// it caused is not recorded as well; Cancel is untouched, so the browser still
					// navigates.
					if (allow && !this.navigations.Contains(lastJSNav)) {
						if (this.BeforeAddNav != null && this.inRec) {
							OnBeforeItemEventArg onDoc = new OnBeforeItemEventArg(this.lastJSNav, !allow);
							this.BeforeAddNav(this, onDoc);
							allow = !onDoc.Cancel;
						}
						if (allow) {
							lock (this.debugg) {
								this.debugg = String.Empty;
								this.navigations.Add(lastJSNav);
							}
						}
					}

					allow=false;
					return;
				}
			} catch {}

			logging+=((allow)?"1":"0")+"A";

			try {
				// A navigation is accepted without a click when there is no top document, no
				// focused element or body, the top location is about:blank, the navigating frame's
				// own document has an empty referrer, or this is the first navigation of the
				// recording. The referrer test uses the local frame browser; the other tests use
				// the top control.
				if (this.webBrowser.Document == null
					|| ((HTMLDocument)this.webBrowser.Document).activeElement==null
					|| ((HTMLDocument)this.webBrowser.Document).body == null
					|| this.webBrowser.LocationURL=="about:blank"
					|| ((webBrowser.Document != null)
					&& ((HTMLDocument)webBrowser.Document).referrer!=null
					&& ((HTMLDocument)webBrowser.Document).referrer.Length==0)
					|| this.thisisfirstNavigate
					) {
					logging+="1";
				} else {
				
					logging+="2";
					if (this.lastAccessed!=null && allow!=false) {
					
						IHTMLAnchorElement anchElem = getAnchorElement(lastAccessed);
						if (anchElem!=null && anchElem.target!=null && anchElem.target.Length>0) {
							// A link whose target names another window, other than _top, _parent
							// or _self, produces a navigation elsewhere. It is not recorded as a
							// navigation of this frame.
							if (anchElem.target != inDoc.parentWindow.name && anchElem.target.ToLower()!="_top" && anchElem.target.ToLower()!="_parent" && anchElem.target.ToLower()!="_self") {
								logging += "3";
								allow = false;
							} else {
								logging += "4";
							}
						} else {
                            // For a clicked button, input or area, the navigation counts only if
                            // the focused element is the clicked element or one of its ancestors,
                            // or is the same element that had focus at click time. Example: a
                            // submit input that still has focus passes checkIdentic at the first
                            // step.
                            if (!checkIdentic(lastAccessed, inDoc.activeElement) && lastActiveElement != inDoc.activeElement) {
								allow=false;
								logging+="5("+inDoc.activeElement.tagName+"!="+lastAccessed.tagName+")";
								logging+="6"+inDoc.activeElement.tagName+"!="+lastActiveElement.tagName+")";
							}
						}
					} else {
						logging+="6";
						allow=false;
					}
				}
			} catch (Exception) {
				logging+="7";
			}
			this.thisisfirstNavigate=false;

			logging+="B";

			// Both are cleared on every navigation, so one click can authorise at most one
			// navigation.
			this.lastAccessed = null;
			this.lastActiveElement = null;

			// No target, _top, _parent, _self or an empty target means the navigation happens in the
			// document that raised it. That document is located by its index path from the top
			// document. If the lookup throws, the navigation is not recorded.
			if (targetFrame==null
				|| (string)targetFrame=="_top"
				|| (string)targetFrame=="_parent"
				|| (string)targetFrame=="_self"
				|| (string)targetFrame==string.Empty) {
				if (this.webBrowser.Document!=null) {
                    try {
                        logging += "1";
                        framePath = getFramePath(inDoc, (HTMLDocument)this.webBrowser.Document);
                    } catch {
                        logging += "2";
                        allow = false;
                    }
				}
			} else if (targetFrame!=null
				&& (string)targetFrame!="_top"
				&& (string)targetFrame!="_parent"
				&& (string)targetFrame!="_self"
				&& (string)targetFrame!=string.Empty) {
				logging+="3";
				frameName = (string)targetFrame;
			}

			logging+="C"+(allow?"1":"0");

			// For the top document, getFramePath returns null because it searches only child
			// frames, and inDoc is the top document, so a top-level navigation passes here and
			// becomes a RegularNavigate. A frame whose path could not be found and that has no
			// target name is not recorded.
			if (framePath==null 
				&& frameName==null
				&& this.webBrowser.Document!=null
				&& this.webBrowser.Document!=inDoc) {
				allow=false;
			}

			logging+="D"+(allow?"1":"0");

			// Cookies are read for the URL as requested, before BeforeNav handlers can rewrite it.
			string cookies = getCookies((string)url);

			string head = null;
			if (headers!=null && ((string)headers)!=string.Empty) {
				head = (string)headers;
			}

			byte[] pd = null;
			if (postData!=null) {
				pd = (byte[])postData;
			}

			// Raised whether or not the navigation is allowed. Whether curNav is set below depends
			// only on allow; the Cancel from handlers goes back to the browser.
			if (this.BeforeNav != null && this.inRec) {
				OnBeforeNavigateEventArg onDoc = new OnBeforeNavigateEventArg(uri, frameName, pd, cookies, head, Cancel, null);
				this.BeforeNav(this, onDoc);
				uri = onDoc.Url;
				frameName = onDoc.FrameName;
				pd = onDoc.PostData;
				cookies = onDoc.Cookies;
				head = onDoc.Headers;
				Cancel = onDoc.Cancel;
			}

			Navigate newNav;
			// A named target takes precedence over a frame path, and neither gives a plain
			// RegularNavigate.
			if (frameName!=null) {
				newNav = new FrameNamedNavigate();
				((FrameNamedNavigate)newNav).FrameName = frameName;
			} else if (framePath!=null) {
				newNav = new FramePathNavigate();
				((FramePathNavigate)newNav).FramePath = framePath;
			} else {
				newNav = new RegularNavigate();
			}

			// about:blank navigations are never stored.
			if (uri!="about:blank") {

				newNav.Url = uri;
				newNav.Cookies = cookies;
				newNav.Headers = head;
				newNav.PostData = pd;

				// While a navigation is pending, redirects and further frame loads before
				// DocumentComplete do not replace it.
				if (allow && this.curNav==null) {
					this.curNav = newNav;

					this.recLog.LogReceiver(null, "> Navigation: URL:"+newNav.Url+", POST: "+newNav.PostDataString+", COOKIES:"+newNav.Cookies+"\n");
				}
			}
		}

		/// <summary>
		/// Returns the cookie header for the URL, or null when there is none. Example: for
		/// "about:blank" both calls return false with datasize still 256, so the result is null.
		/// </summary>
		internal static string getCookies(string uri) {
			// Определить требуемую длину
			int datasize = 256;
			StringBuilder cookieData = new StringBuilder(datasize);
			if (!InternetGetCookie(uri, null, cookieData, ref datasize)) {
				if (datasize < 0)
					return null;

				// Выделить требуемый размер памяти
				cookieData = new StringBuilder(datasize);
				if (!InternetGetCookie(uri, null, cookieData, ref datasize))
					return null;
			}
			return cookieData.ToString();
		} 

		/// <summary>
		/// Depth-first search through the browser objects embedded in startAt, returning a
		/// dot-separated index path or null. startAt itself is never matched. Example: target G1 is
		/// the second frame inside the second top frame; at i=1 the recursion returns "1", giving
		/// "1.1". Any exception, such as a non-browser embedding failing the cast, ends the search
		/// with null.
		/// </summary>
		internal static string getFramePath(HTMLDocument htDoc, HTMLDocument startAt) {
			try {
				IOleContainer oleCont = (IOleContainer)startAt;
				IEnumUnknown unk = null;
				oleCont.EnumObjects(1, out unk);
				object unkObj = null;
				uint tmp;
				int i = 0;
				while (true) {
					// RemoteNext reports the number of objects fetched; zero means the enumeration
					// is finished.
					unk.RemoteNext(1, out unkObj, out tmp);
					if (tmp <= 0) break;

					IWebBrowser2 wb = (IWebBrowser2)unkObj;
					if (htDoc == (HTMLDocument)wb.Document) {
						return i+"";
					} else {
						string curPath = getFramePath(htDoc, (HTMLDocument)wb.Document);
						if (curPath!=null) {
							return i+"."+curPath;
						}
					}

					i++;
				}
			} catch {}
			
			return null;
		}


		/// <summary>
		/// Collects every nested frame document in depth-first pre-order, not including mainDoc
		/// itself. On an exception it returns what was gathered so far.
		/// </summary>
		private ArrayList getAllFrames(HTMLDocument mainDoc) {
			ArrayList res = new ArrayList();

			try {
				IOleContainer oleCont = (IOleContainer)mainDoc;
				IEnumUnknown unk = null;
				oleCont.EnumObjects(1, out unk);
				object unkObj = null;
				while (true) {
					uint tmp;
					unk.RemoteNext(1, out unkObj, out tmp);
					if (tmp <= 0) break;

					IWebBrowser2 wb = (IWebBrowser2)unkObj;
					res.Add((HTMLDocument)wb.Document);
					res.AddRange(this.getAllFrames((HTMLDocument)wb.Document));
				}
			} catch {}
			
			return res;
		}

		public bool InRec {
			get { return inRec; }
		}

		/// <summary>
		/// Called by the sink for every click in a hooked document, and always returns true so the
		/// event is not stopped. It remembers navigation-capable elements for OnBeforeNavigate2,
		/// then maps the element to an ElementItem and builds lastJSNav if that element has event
		/// handlers.
		/// </summary>
		private bool Recorder_onclick(IHTMLEventObj pEvtObj) {
			try {
			
				if (pEvtObj.srcElement != null || this.documentElems != null) {
					if (getAnchorElement(pEvtObj.srcElement) != null || (pEvtObj.srcElement is IHTMLInputElement
					   && (((IHTMLInputElement)pEvtObj.srcElement).type.ToLower() == "submit" 
						   || ((IHTMLInputElement)pEvtObj.srcElement).type.ToLower() == "image")
					   || pEvtObj.srcElement is IHTMLButtonElement
                       || pEvtObj.srcElement is IHTMLAreaElement))
					{
						lastAccessed = pEvtObj.srcElement;
						this.lastActiveElement = ((HTMLDocument)pEvtObj.srcElement.document).activeElement;
					}
					this.debugg += pEvtObj.srcElement.tagName + " ";

					IHTMLElement ie = pEvtObj.srcElement;
					// A click on an image or text inside a link is attributed to the enclosing
					// anchor, so its href and path are used and it becomes lastAccessed.
					if (getAnchorElement(pEvtObj.srcElement) != null) {
						ie = (IHTMLElement)getAnchorElement(pEvtObj.srcElement);
						lastAccessed = ie;
					}

					ElementItem elemItem=null;
					lock (this.syncMDoc) {
						foreach (MainDocument md in this.documentElems) {
							elemItem = md.GetItemFromNode(ie);
							if (elemItem != null) {
								createLastJSNav(elemItem, null);

								// Break required because
								// HTML Body element may be included in
								// more than 1 MainDocument elements
								break;
							}
						}
					}
				}
			} catch (Exception) {
			}

			return true;
		}

		/// <summary>
		/// Prefix that identifies which document holds the element: the frame's window name when it
		/// has one, otherwise its index path from the top document. Examples: a frame named "menu"
		/// gives "menu", an unnamed second frame gives "1", and the top document gives an empty
		/// string because getFramePath returns null for it.
		/// </summary>
		private string getPathRoot(ElementItem elemItem) {
			string basePath = String.Empty;
			lock (this.syncMDoc) {
				foreach (MainDocument md in this.documentElems) {
					try {
						if (md!=null && md.IsContains(elemItem)) {
							try {
								if (md.mainDoc.parentWindow.name!=null
									&& md.mainDoc.parentWindow.name.Length>0) {
									basePath = md.mainDoc.parentWindow.name;
								} else {

									basePath = getFramePath(md.mainDoc, (HTMLDocument)this.webBrowser.Document);
								}

								if (basePath == null) {
									basePath=String.Empty;
								}
							} catch {}
							break;
						}

					} catch {}
				}
			}
			return basePath;
		}

		/// <summary>
		/// Builds a FormNavigate only when the element has at least one of the five handlers;
		/// otherwise lastJSNav keeps its previous value. The event type is the argument if given,
		/// else the first handler present in the order onclick, onsubmit, onchange, onmousedown,
		/// onmouseup. Form data is taken from every form that GetForms returns for the element.
		/// </summary>
		private void createLastJSNav(ElementItem elemItem, string eventType) {
			if (!elemItem.OnClick.ContainsEvent
				&& !elemItem.OnSubmit.ContainsEvent
				&& !elemItem.OnChange.ContainsEvent
				&& !elemItem.OnMouseDown.ContainsEvent
				&& !elemItem.OnMouseUp.ContainsEvent) {
				this.debugg+="0 ";
				return;
			}
			this.debugg+="1 ";

			string basePath=getPathRoot(elemItem);
			FormNavigate fn = new FormNavigate();

			fn.ElementPath = basePath+elemItem.Path;

			ElementItem[] theForms = MainDocument.GetForms(elemItem);
			FormDataContainer[] formsData = new FormDataContainer[theForms.Length];

			for (int i=0; i<theForms.Length;i++) {
				formsData[i] = new FormDataContainer();
				theForms[i].GetChildsFormData(formsData[i]);
				formsData[i].FormPath=theForms[i].Path;
				formsData[i].FormName = ((IHTMLFormElement)theForms[i].Node).name;
			}

			fn.FormData = formsData;

			if (eventType != null) {
				fn.EventType = eventType;
			} else if (elemItem.OnClick.ContainsEvent) {
				fn.EventType = "onclick";
			} else if (elemItem.OnSubmit.ContainsEvent) {
				fn.EventType = "onsubmit";
			} else if (elemItem.OnChange.ContainsEvent) {
				fn.EventType = "onchange";
			} else if (elemItem.OnMouseDown.ContainsEvent) {
				fn.EventType = "onmousedown";
			} else if (elemItem.OnMouseUp.ContainsEvent) {
				fn.EventType = "onmouseup";
			}

			if (elemItem.Node is IHTMLAnchorElement) {
				// An anchor's href becomes the Url unless it ends with "#" or starts with
				// "javascript"; those use the event name instead. Example: "javascript:go()" gives
				// Url "onclick". The length check of more than 9 guards the 10-character
				// Substring.
				if ((((IHTMLAnchorElement)elemItem.Node).href.Length > 0  
					&& ((IHTMLAnchorElement)elemItem.Node).href.EndsWith("#"))
					|| (((IHTMLAnchorElement)elemItem.Node).href.Length > 9  
					&& ((IHTMLAnchorElement)elemItem.Node).href.Substring(0, 10) == "javascript")) {
					fn.Url = fn.EventType;
				} else {
					fn.Url = ((IHTMLAnchorElement)elemItem.Node).href;
				}
			} else {
				fn.Url = fn.EventType;
			}

			this.lastJSNav = fn;
		}

		/// <summary>
		/// Same construction as createLastJSNav, but the result is returned rather than stored. It
		/// returns null for an element without handlers and does not touch lastJSNav or debugg.
		/// </summary>
		private FormNavigate createFormNavigate(ElementItem elemItem, string eventType) {
			if (!elemItem.OnClick.ContainsEvent
				&& !elemItem.OnSubmit.ContainsEvent
				&& !elemItem.OnChange.ContainsEvent
				&& !elemItem.OnMouseDown.ContainsEvent
				&& !elemItem.OnMouseUp.ContainsEvent) {
				return null;
			}


			string basePath=getPathRoot(elemItem);
			FormNavigate fn = new FormNavigate();

			fn.ElementPath = basePath+elemItem.Path;

			ElementItem[] theForms = MainDocument.GetForms(elemItem);
			FormDataContainer[] formsData = new FormDataContainer[theForms.Length];

			for (int i=0; i<theForms.Length;i++) {
				formsData[i] = new FormDataContainer();
				theForms[i].GetChildsFormData(formsData[i]);
				formsData[i].FormPath=theForms[i].Path;
				formsData[i].FormName = ((IHTMLFormElement)theForms[i].Node).name;
			}

			fn.FormData = formsData;

			if (eventType != null) {
				fn.EventType = eventType;
			} else if (elemItem.OnClick.ContainsEvent) {
				fn.EventType = "onclick";
			} else if (elemItem.OnSubmit.ContainsEvent) {
				fn.EventType = "onsubmit";
			} else if (elemItem.OnChange.ContainsEvent) {
				fn.EventType = "onchange";
			} else if (elemItem.OnMouseDown.ContainsEvent) {
				fn.EventType = "onmousedown";
			} else if (elemItem.OnMouseUp.ContainsEvent) {
				fn.EventType = "onmouseup";
			}

			if (elemItem.Node is IHTMLAnchorElement) {
				if ((((IHTMLAnchorElement)elemItem.Node).href.Length > 0  
					&& ((IHTMLAnchorElement)elemItem.Node).href.EndsWith("#"))
					|| (((IHTMLAnchorElement)elemItem.Node).href.Length > 9  
					&& ((IHTMLAnchorElement)elemItem.Node).href.Substring(0, 10) == "javascript")) {
					fn.Url = fn.EventType;
				} else {
					fn.Url = ((IHTMLAnchorElement)elemItem.Node).href;
				}
			} else {
				fn.Url = fn.EventType;
			}

			return fn;
		}

		/// <summary>
		/// Prefers onsubmit, then onclick, then onchange. The search stops at the first document
		/// that knows the element, returning null if none of these three handlers is present.
		/// </summary>
		public FormNavigate CreateCustomFormNavigate(IHTMLElement ielem) {
			foreach (MainDocument md in this.documentElems) {
				ElementItem elemItem = md.GetItemFromNode(ielem);
				if (elemItem != null) {
					if (elemItem.OnSubmit.ContainsEvent) {
						return createFormNavigate(elemItem, "onsubmit");
					} else if (elemItem.OnClick.ContainsEvent) {
						return createFormNavigate(elemItem, "onclick");
					} else if (elemItem.OnChange.ContainsEvent) {
						return createFormNavigate(elemItem, "onchange");
					} else {
						break;
					}
				}
			}
			return null;
		}


		/// <summary>
		/// Keyboard counterpart of Recorder_onclick, and it also returns true. Enter in a text or
		/// password input also counts as a navigation-capable action. The action chosen is onsubmit
		/// on Enter or Space, onclick on Enter, and onchange on any key. Example: typing "a" in a
		/// field with only onchange builds lastJSNav with "onchange". Unlike clicks, no enclosing
		/// anchor is substituted.
		/// </summary>
		private bool htmlEvH_OnKeyPressed(IHTMLEventObj arg) {
			try {
			 
				if (arg.srcElement != null || this.documentElems != null) {
					if (getAnchorElement(arg.srcElement) != null || (arg.srcElement is IHTMLInputElement
                       && (((IHTMLInputElement)arg.srcElement).type.ToLower() == "submit"
                           || ((IHTMLInputElement)arg.srcElement).type.ToLower() == "image")
					   || arg.srcElement is IHTMLButtonElement
                       || arg.srcElement is IHTMLAreaElement
                       || (arg.keyCode == (int)Keys.Enter && arg.srcElement is IHTMLInputElement && 
                            (((IHTMLInputElement)arg.srcElement).type.ToLower() == "text"
                            || ((IHTMLInputElement)arg.srcElement).type.ToLower() == "password"))))
					{
						lastAccessed = arg.srcElement;
						this.lastActiveElement = ((HTMLDocument)arg.srcElement.document).activeElement;
					}

					ElementItem elemItem=null;
					lock (this.syncMDoc) {
						foreach (MainDocument md in this.documentElems) {
							elemItem = md.GetItemFromNode(arg.srcElement);
							if (elemItem != null) {
								if (elemItem.OnSubmit.ContainsEvent
									&& (arg.keyCode == (int)Keys.Enter || arg.keyCode == (int)Keys.Space)) {
									createLastJSNav(elemItem, "onsubmit");
								} else if (elemItem.OnClick.ContainsEvent
									&& arg.keyCode == (int)Keys.Enter) {
									createLastJSNav(elemItem, "onclick");
								} else if (elemItem.OnChange.ContainsEvent) {
									createLastJSNav(elemItem, "onchange");
								}

								// Break required because
								// HTML Body element may be included in
								// more than 1 MainDocument elements
								break;
							}
						}
					}
				}
		   } catch {}

			return true;
		}

		private void htmlEvH_OnMouse(IHTMLEventObj arg) {
	   }

		/// <summary>
		/// True when the top document has a body, its readyState is complete or loading, and, for a
		/// frameset, every frame at every depth has a body. UnauthorizedAccessException from the
		/// frame walk counts as complete, any other exception there counts as incomplete, and an
		/// exception before the walk counts as complete.
		/// </summary>
		private bool checkComplete() {
			HTMLDocument mainDoc = (HTMLDocument)this.webBrowser.Document;
			if (mainDoc!=null
				&& mainDoc.body != null
				&& (mainDoc.readyState=="complete" || mainDoc.readyState=="loading")) {
				
				try {
					if (mainDoc.frames != null
						&& mainDoc.frames.length>0) {

						try {
							return this.checkframes((HTMLDocument)this.webBrowser.Document);
						} catch (Exception e) {
							if (e.GetType().FullName == "System.UnauthorizedAccessException") {
								return true;
							} else {
								return false;
							}
						}
					} else {
						return true;
					}
				} catch {
					return true;
				}
			} else {
				return false;
			}
		}

		/// <summary>
		/// Each frame must have a document with a body; the walk recurses only into frames that
		/// contain frames of their own.
		/// </summary>
		private bool checkframes(HTMLDocument htDoc) {
			if (htDoc.frames == null) {
				return true;
			}

			int len = htDoc.frames.length;
			for (int i=0; i<len;i++) {
				object varResults = i;
				IHTMLWindow2 ifr = (IHTMLWindow2)htDoc.frames.item(ref varResults);

				if (ifr == null
					|| ifr.document == null
					|| ifr.document.body == null) {
					return false;
				} else if ((ifr.frames != null)
					&& ifr.frames.length>0
					&& !this.checkframes((HTMLDocument)ifr.document)) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns the instance, found depth-first under startAt, that compares equal to htDoc; it
		/// returns startAt when they are equal and null when nothing matches or the walk throws.
		/// </summary>
		private HTMLDocument findFrame(HTMLDocument htDoc, HTMLDocument startAt) {
			if (htDoc == startAt) {
				return startAt;
			}

			try {
				IOleContainer oleCont = (IOleContainer)startAt;
				IEnumUnknown unk = null;
				oleCont.EnumObjects(1, out unk);
				object unkObj = null;
				while (true) {
					uint tmp;
					unk.RemoteNext(1, out unkObj, out tmp);
					if (tmp <= 0) break;

					IWebBrowser2 wb = (IWebBrowser2)unkObj;

					HTMLDocument res = this.findFrame(htDoc, (HTMLDocument)wb.Document);
					if (res!=null) {
						return res;
					}
				}
			} catch {}
			
			return null;
		}

		/// <summary>
		/// Walks up the parent chain until it reaches an anchor, returning null at the root.
		/// </summary>
		private IHTMLAnchorElement getAnchorElement(IHTMLElement ielem) {
			if (ielem is IHTMLAnchorElement) {
				return (IHTMLAnchorElement)ielem;
			} else if (ielem.parentElement!=null) {
				return this.getAnchorElement(ielem.parentElement);
			} else {
				return null;
			}
		}

		/// <summary>
		/// True when cur is accesed itself or one of its ancestors.
		/// </summary>
		private bool checkIdentic(IHTMLElement accesed, IHTMLElement cur) {
			if (accesed == cur) {
				return true;
			} else if (accesed.parentElement!=null) {
				return this.checkIdentic(accesed.parentElement, cur);
			} else {
				return false;
			}
		}

		/// <summary>
		/// Log formatting helpers: null becomes "&lt;null&gt;" and NUL characters are removed.
		/// </summary>
		private string checkString(string data) {
			if (data==null) {
				return "<null>";
			} else {
				return data.Replace("\0", "");
			}
		}

		private string checkString(object data) {
			if (data==null) {
				return "<null>";
			} else {
				return ((string)data).Replace("\0", "");
			}
		}
		private string checkBytes(object data) {
			if (data==null) {
				return "<null>";
			} else {
				// Post data bytes are decoded with Navigate.GetString before NUL characters are
				// stripped.
				return Navigate.GetString((byte[])data).Replace("\0", "");
			}
		}


		/// <summary>
		/// Each webBrowser_* handler from here on formats its event arguments into one line and
		/// raises Logging. It does so only when Logging has subscribers, recording is on and
		/// EnableLogging is set.
		/// </summary>
		private void webBrowser_BeforeNavigate(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Cancel) {
			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "BeforeNavigate (Url: "+URL
					+"; Flags: "+Flags
					+"; TargetFrameName: "+checkString(TargetFrameName)
					+"; PostData: "+checkBytes(PostData)
					+"; Headers: "+checkString(Headers)
					+"; Cancel: "+Cancel
					+")");
			}
		}

		private void webBrowser_BeforeNavigate2(object pDisp, ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers, ref bool Cancel) {
			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "BeforeNavigate2 (Url: "+checkString(URL)
					+"; Flags: "+((int)Flags)
					+"; TargetFrameName: "+checkString(TargetFrameName)
					+"; PostData: "+checkBytes(PostData)
					+"; Headers: "+checkString(Headers)
					+"; Cancel: "+Cancel
					+")");
			}
		}

		private void webBrowser_ClientToHostWindow(ref int CX, ref int CY) {
			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "ClientToHostWindow (CX: "+CX
					+"; CY: "+CY
					+")");
			}
		}

		private void webBrowser_CommandStateChange(int Command, bool Enable) {
			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "CommandStateChange (Command: "+Command
					+"; Enable: "+Enable
					+")");
			}
		}

		private void webBrowser_DocumentComplete(object pDisp, ref object URL) {
			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "Document Complete (Url: "+checkString(URL)
					+")");
			}
		}

		/// <summary>
		/// The counter changes even when logging is off, because the unblocker relies on it.
		/// </summary>
		private void webBrowser_DownloadBegin() {
			lock (this.syncBlock) {
				this.innav++;
			}

			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "DownloadBegin");
			}
		}

		/// <summary>
		/// Must pair with DownloadBegin, so that innav returns to zero and the unblocker can
		/// finish.
		/// </summary>
		private void webBrowser_DownloadComplete() {
			lock (this.syncBlock) {
				this.innav--;
			}

			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "DownloadComplete");
			}
		}

		private void webBrowser_FileDownload(ref bool Cancel) {
			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "FileDownload (Cancel: "+Cancel
					+")");
			}
		}

		private void webBrowser_FrameBeforeNavigate(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Cancel) {
			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "FrameBeforeNavigate (Url: "+URL
					+"; Flags: "+Flags
					+"; TargetFrameName: "+checkString(TargetFrameName)
					+"; PostData: "+checkBytes(PostData)
					+"; Headers: "+checkString(Headers)
					+"; Cancel: "+Cancel
					+")");
			}
		}

		private void webBrowser_FrameNavigateComplete(string URL) {
			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "FrameNavigateComplete (Url: "+URL
					+")");
			}
		}

		private void webBrowser_FrameNewWindow(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Processed) {
			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "FrameNewWindow (Url: "+URL
					+"; Flags: "+Flags
					+"; TargetFrameName: "+checkString(TargetFrameName)
					+"; PostData: "+checkBytes(PostData)
					+"; Headers: "+checkString(Headers)
					+"; Processed: "+Processed
					+")");
			}
		}

		private void webBrowser_NavigateComplete(string URL) {
			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "NavigateComplete (Url: "+URL
					+")");
			}
		}

		private void webBrowser_NavigateComplete2(object pDisp, ref object URL) {
			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "NavigateComplete2 (Url: "+checkString(URL)
					+")");
			}
		}

		private void webBrowser_NavigateError(object pDisp, ref object URL, ref object Frame, ref object StatusCode, ref bool Cancel) {
			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "NavigateError (Url: "+checkString(URL)
					+"; Frame: "+checkString(Frame)
					+"; StatusCode: "+((int)StatusCode)
					+"; Cancel: "+Cancel
					+")");
			}
		}

		private void webBrowser_NewWindow(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Processed) {
			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "NewWindow (Url: "+checkString(URL)
					+"; Flags: "+Flags
					+"; TargetFrameName: "+checkString(TargetFrameName)
					+"; PostData: "+checkBytes(PostData)
					+"; Headers: "+checkString(Headers)
					+"; Processed: "+Processed
					+")");
			}
		}

		private void webBrowser_NewWindow2(ref object ppDisp, ref bool Cancel) {
			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "NewWindow2 (Cancel: "+Cancel
					+")");
			}
		}

		private void webBrowser_OnFullScreen(bool FullScreen) {
			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "OnFullScreen (FullScreen: "+FullScreen
					+")");
			}
		}

		private void webBrowser_OnMenuBar(bool MenuBar) {
			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "OnMenuBar (MenuBar: "+MenuBar
					+")");
			}
		}

		private void webBrowser_OnQuit() {
			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "Quit");
			}
		}

		private void webBrowser_OnStatusBar(bool StatusBar) {
			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "OnStatusBar (StatusBar: "+StatusBar
					+")");
			}
		}

		private void webBrowser_OnTheaterMode(bool TheaterMode) {
			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "OnTheaterMode (TheaterMode: "+TheaterMode
					+")");
			}
		}

		private void webBrowser_OnToolBar(bool ToolBar) {
			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "OnToolBar (ToolBar: "+ToolBar
					+")");
			}
		}

		private void webBrowser_OnVisible(bool Visible) {
			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "OnVisible (Visible: "+Visible
					+")");
			}
		}

		private void webBrowser_PrivacyImpactedStateChange(bool bImpacted) {
			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "PrivacyImpactedStateChange (bImpacted: "+bImpacted
					+")");
			}
		}

		private void webBrowser_ProgressChange(int Progress, int ProgressMax) {
			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "ProgressChange (Progress: "+Progress
					+"; ProgressMax: "+ProgressMax
					+")");
			}
		}

		private void webBrowser_PropertyChange(string szProperty) {
			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "PropertyChange (szProperty: "+szProperty
					+")");
			}
		}

		private void webBrowser_SetSecureLockIcon(int SecureLockIcon) {
			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "SetSecureLockIcon (SecureLockIcon: "+SecureLockIcon
					+")");
			}
		}

		private void webBrowser_StatusTextChange(string Text) {
		}

		private void webBrowser_TitleChange(string Text) {
		}

		private void webBrowser_UpdatePageStatus(object pDisp, ref object nPage, ref object fDone) {
			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "UpdatePageStatus");
			}
		}

		private void webBrowser_WindowActivate() {
			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "WindowActivate");
			}
		}

		private void webBrowser_WindowClosing(bool IsChildWindow, ref bool Cancel) {
			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "WindowClosing (IsChildWindow: "+IsChildWindow
					+"; Cancel: "+Cancel
					+")");
			}
		}

		private void webBrowser_WindowMove() {
			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "WindowMove");
			}
		}

		private void webBrowser_WindowResize() {
			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "WindowResize");
			}
		}

		private void webBrowser_WindowSetHeight(int Height) {
			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "WindowSetHeight (Height: "+Height
					+")");
			}
		}

		private void webBrowser_WindowSetLeft(int Left) {
			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "WindowSetLeft (Left: "+Left
					+")");
			}
		}

		private void webBrowser_WindowSetResizable(bool Resizable) {
			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "WindowSetResizable (Resizable: "+Resizable
					+")");
			}
		}

		private void webBrowser_WindowSetTop(int Top) {
			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "WindowSetTop (Top: "+Top
					+")");
			}
		}

		private void webBrowser_WindowSetWidth(int Width) {
			if (this.Logging !=null
				&& this.InRec
				&& this.EnableLogging) {
				this.Logging(this, "WindowSetWidth (Width: "+Width
					+")");
			}
		}

        /// <summary>
        /// Read on each event, so changes take effect immediately. TraceFrameset drives
        /// checkFrameSet and TraceUserAction drives document hooking and script-action matching.
        /// EnableBlock is read by StartRecording to create the threads and on each event to signal
        /// them.
        /// </summary>
        public bool TraceFrameset, TraceUserAction, EnableBlock, EnableLogging;
        /// <summary>
        /// Written on the calling thread and read by both background threads without a lock.
        /// </summary>
        private bool inRec;
    }
}
