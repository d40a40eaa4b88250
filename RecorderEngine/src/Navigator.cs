/*
 * Replays a recorded list of navigations in a hosted browser control on a worker thread, one item
 * at a time. Play copies the template list into a queue and starts player. For each item, player
 * asks for parameters and patches the URL, post data or cookies. It then runs a script, replays a
 * DOM event on a parsed page, or calls Navigate2. The player blocks on go_next, which
 * OnDocumentComplete sets after it parses the loaded page into a MainDocument and adds it to
 * documentElems; form replays look their elements up in those cached documents, and
 * CreateActionNavigate builds the form items that this replay consumes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using SHDocVw;
using mshtml;
using Veldaren.WebCracker;
using UserActionsEngine;
using OleContInterop;

namespace RecorderEngine
{
	/// <summary>
	/// Drives playback for one browser control, whose events are attached in the constructor and,
	/// for the length of a run, by player.
	/// </summary>
	public class Navigator
	{
		private bool inPlay;
		/// <summary>
		/// Template list given by SetNavigations; Play copies it into qnavigations, but the same
		/// item objects are played, so performParams and the trace updates rewrite their Url,
		/// PostDataString and Cookies in place.
		/// </summary>
		private ArrayList navigations;
		/// <summary>
		/// Synchronized so that AddNavigation can enqueue from another thread while player
		/// dequeues.
		/// </summary>
		private Queue qnavigations;
		public event OnBeforeNavigate BeforeNav;
		public event OnDocumentComplete DocComplete;
		public event OnPlayingComplete StopPlaying;
		public event OnBeforePlayItem BeforePlItem;
		public event OnBeforeAskParam BeforeAskParam;
		public event OnLogging Logging;
		public event OnAfterParseDocument ParsedDocument;
		WebBrowserClass webBrowser;
		public Thread playerThr;
		private DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2E;
		private DWebBrowserEvents2_DocumentCompleteEventHandler DocumentCompleteE;
		private DWebBrowserEvents2_NavigateComplete2EventHandler NavigateCompleteE;
		private int innav;
		private int innavframes;
		public bool EnableLogging;
		private ArrayList navs;
		/// <summary>
		/// Auto-reset handshake: player resets it before an item and waits on it;
		/// OnDocumentComplete, the javascript branch and ClearWaiter set it.
		/// </summary>
		AutoResetEvent go_next;
		/// <summary>
		/// Answers to apply during playback: regular answers kept from the upfront batch in
		/// buildParams and every on-request ask, consumed per item by performParams; Play clears
		/// it.
		/// </summary>
		ArrayList navParams;
		/// <summary>
		/// Item currently being played, handed to DocComplete and ParsedDocument subscribers.
		/// </summary>
		Navigate curNav;
		/// <summary>
		/// One parsed MainDocument per completed page or frame load, newest last; form replays
		/// search it from the end, and Stop, Back and ClearDocumentsCache empty it.
		/// </summary>
		ArrayList	documentElems;
		/// <summary>
		/// Guards the creation of MainDocument objects against the document lookup in player.
		/// </summary>
		private object syncMDoc;
		MainDocument docForNext;
		public MainDocument DocForNext
		{
			get{ return docForNext; }
		}
		public bool SafeNextDoc;
		public bool SafeNextDocAll;
		public bool ReturnToDoc;
		public bool TraceHidden;
		public bool TraceCookies;
		public SortedList CookPostHidden;
		/// <summary>
		/// True when the template list holds at least one FormNavigate.
		/// </summary>
		bool performUserAction;
		/// <summary>
		/// Shared by OnDocumentComplete and the end-of-round StopPlaying call so that neither runs
		/// while the other does.
		/// </summary>
		object syncparsing;
		/// <summary>
		/// Builds the synchronized queue and document list and an unsignaled go_next event for
		/// player.
		/// </summary>
		public Navigator(WebBrowserClass webBrowser)
		{
			this.webBrowser = webBrowser;
			navigations = new ArrayList();
			qnavigations = Queue.Synchronized(new Queue());
			navParams = new ArrayList();
			navs = new ArrayList();
			documentElems = ArrayList.Synchronized(new ArrayList());
			syncMDoc = new object();
			syncparsing = new object();
			go_next = new AutoResetEvent(false);
			CookPostHidden = new SortedList();
			// Attached by player() for the time of a playback.
			BeforeNavigate2E = new DWebBrowserEvents2_BeforeNavigate2EventHandler(OnBeforeNavigate2);
			DocumentCompleteE = new DWebBrowserEvents2_DocumentCompleteEventHandler(OnDocumentComplete);
			NavigateCompleteE = new DWebBrowserEvents2_NavigateComplete2EventHandler(OnNavigate2Complete);
			// The logging handlers stay attached; they log only while playing with EnableLogging.
			webBrowser.BeforeNavigate2 += new DWebBrowserEvents2_BeforeNavigate2EventHandler(webBrowser_BeforeNavigate2);
			webBrowser.NavigateComplete2 += new DWebBrowserEvents2_NavigateComplete2EventHandler(webBrowser_NavigateComplete2);
			webBrowser.DocumentComplete += new DWebBrowserEvents2_DocumentCompleteEventHandler(webBrowser_DocumentComplete);
		}
		public bool InPlay
		{
			get{ return inPlay; }
		}
		/// <summary>
		/// Keeps the caller's list itself, not a copy, so changes the caller makes to it later show
		/// up in the next Play.
		/// </summary>
		public void SetNavigations(ArrayList navs)
		{
			navigations = navs;
			performUserAction = false;

			foreach(Navigate navItem in navs)
			{
				if(navItem is FormNavigate)
				{
					performUserAction = true;
					break;
				}
			}
		}
		/// <summary>
		/// Raises the upfront asks for this single item at once, on the calling thread through
		/// BeforeAskParam, before the item is queued behind those already waiting.
		/// </summary>
		public void AddNavigation(Navigate navItem)
		{
			buildParams(new ArrayList(new Navigate[]{navItem}));
			qnavigations.Enqueue(navItem);
		}
		/// <summary>
		/// Refills the queue from the template list, drops earlier answers, signals go_next and
		/// starts a new player thread.
		/// </summary>
		public void Play()
		{
			qnavigations.Clear();
			navParams.Clear();
			foreach(Navigate navItem in navigations)
			{
				qnavigations.Enqueue(navItem);
			}
			inPlay = true;
			go_next.Set();
			playerThr = new Thread(new ThreadStart(player));
			playerThr.Start();
		}
		/// <summary>
		/// Clears inPlay first so logging and parsing stop, then interrupts and aborts the player
		/// thread; failures of either call, such as a NullReferenceException when no thread was
		/// ever started, are swallowed.
		/// </summary>
		public void Stop()
		{
			inPlay = false;
			try{playerThr.Interrupt();}catch{}
			try{playerThr.Abort();}catch{}
			// An aborted player thread does not reach its own detaching of these handlers.
			webBrowser.BeforeNavigate2 -= BeforeNavigate2E;
			webBrowser.DocumentComplete -= DocumentCompleteE;
			webBrowser.NavigateComplete2 -= NavigateCompleteE;
			documentElems.Clear();
		}
		/// <summary>
		/// Empties the cache before going back, so form replays afterwards search only documents
		/// parsed from then on.
		/// </summary>
		public void Back()
		{
			documentElems.Clear();
			webBrowser.GoBack();
		}
		/// <summary>
		/// Set by ClearWaiter; player's polling loop clears it and stops waiting for the page.
		/// </summary>
		bool skipNavigation;
		public void ClearDocumentsCache()
		{
			documentElems.Clear();
		}
		/// <summary>
		/// Releases a player blocked in go_next.WaitOne and also ends the readiness polling that
		/// follows, so playback moves on without the page finishing.
		/// </summary>
		public void ClearWaiter()
		{
			go_next.Set();
			skipNavigation = true;
		}


		/// <summary>
		/// Finds the recorded value of every ask of every given item. It looks in the query string,
		/// then the post data, then the cookies, and each later source overwrites the earlier one,
		/// so a name found in both query and cookie takes the cookie value. A form item whose form
		/// data holds the name gets an AskParamFormData instead. OnQuery asks are marked OnReq and
		/// stored for performParams; the rest are raised together in one BeforeAskParam call.
		/// </summary>
		private void buildParams(ArrayList xnavigations)
		{
			ArrayList asks = new ArrayList();
			foreach(Navigate navItem in xnavigations)
			{
				foreach(string str in navItem.Asks.Keys)
				{
					AskParamItem apItem = (AskParamItem)navItem.Asks[str];
					string val = string.Empty;
					WebCracker wc = new WebCracker(navItem.Url);
					AskParam askItem = null;
					IGetProcessor igp = wc;
					if(igp.IsVariableExist(str))
					{
						// Only the first value is used when a variable occurs more than once.
						val = igp.GetVariableValue(str)[0];
					}
					if(navItem.PostDataString != null)
					{
						IPostProcessor ipp = wc;
						ipp.SetData(navItem.PostDataString);
						if(ipp.IsVariableExist(str))
						{
							val = ipp.GetVariableValue(str)[0];
						}
					}
					if(navItem.Cookies != null)
					{
						ICookieProcessor icp = wc;
						icp.SetData(navItem.Cookies);
						if(icp.IsVariableExist(str))
						{
							val = icp.GetVariableValue(str)[0];
						}
					}
					if(navItem is FormNavigate)
					{
						if(((FormNavigate)navItem).FormData != null)
						{
							FormDataContainer[]fdList = ((FormNavigate)navItem).FormData;
							foreach(FormDataContainer fdItem in fdList)
							{
								FormDataItem fdFItem = fdItem.FindFormDataItem(str);
								if(fdFItem != null)
								{
									askItem = new AskParamFormData(navItem, apItem.Question, fdFItem);
									break;
								}
							}
						}
					}
					if(askItem == null)
					{
						askItem = new AskParamRegular(navItem, str, apItem.Question, val);
					}
					if(apItem.OnQuery == false)
					{
						asks.Add(askItem);
					}
					else
					{
						askItem.OnReq = true;
						navParams.Add(askItem);
					}
				}
			}
			if(asks.Count > 0)
			{
				AskParam[] iasks = new AskParam[asks.Count];
				int j = 0;
				foreach(AskParam askitem in asks)
				{
					iasks[j++] = askitem;
				}
				if(this.BeforeAskParam != null)
				{
					BeforeAskParam(this, iasks);
				}
				// After the batch only regular asks whose Value is not null are kept; form-data
				// asks answered here are dropped, and a handler can drop a regular ask by setting
				// its Value to null.
				foreach(AskParam askitem in iasks)
				{
					if(askitem is AskParamRegular && ((AskParamRegular)askitem).Value != null)
					{
						navParams.Add(askitem);
					}
				}
			}
		}
		/// <summary>
		/// Applies the stored answers of one item just before it plays. The item's on-request asks
		/// are first raised as one BeforeAskParam batch so a handler can fill them in. Each regular
		/// answer is then written to the first place its variable exists: the query string, which
		/// rebuilds Url, else the post data, else the cookies. A name found in the query is not
		/// also written to the post data or cookies.
		/// </summary>
		private void performParams(Navigate navItem)
		{
			ArrayList asks = new ArrayList();
			foreach(AskParam apItem in navParams)
			{
				if(apItem.NavItem == navItem && apItem.OnReq == true)
				{
					asks.Add(apItem);
				}
			}
			if(asks.Count > 0)
			{
				AskParam[] iasks = new AskParam[asks.Count];
				for(int i = 0; i < asks.Count; i++)
				{
					iasks[i] = (AskParam)asks[i];
				}
				if(BeforeAskParam != null)
				{
					BeforeAskParam(this, iasks);
				}
			}

			foreach(AskParam apItem in navParams)
			{
				if(apItem.NavItem == navItem)
				{
					if(apItem is AskParamRegular)
					{
						string varName = ((AskParamRegular)apItem).Variable;
						string value = ((AskParamRegular)apItem).Value;
						WebCracker wc = new WebCracker(navItem.Url);
						IGetProcessor igp = wc;
						if(igp.IsVariableExist(varName))
						{
							igp.SetVariableValue(varName, value);
							navItem.Url = wc.AbsoluteUri;
						}
						else
						{
							if(navItem.PostDataString != null)
							{
								IPostProcessor ipp = wc;
								ipp.SetData(navItem.PostDataString);
								if(ipp.IsVariableExist(varName))
								{
									ipp.SetVariableValue(varName, value);
									navItem.PostDataString = ipp.GetData();
									// Skips the cookie step for this answer once the post data
									// held the variable.
									continue;
								}
							}
							if(navItem.Cookies != null)
							{
								ICookieProcessor icp = wc;
								icp.SetData(navItem.Cookies);
								if(icp.IsVariableExist(varName))
								{
									icp.SetVariableValue(varName, value);
									navItem.Cookies = icp.GetData();
								}
							}
						}
					}
					else if(navItem is FormNavigate)
					{
						FormDataContainer[]fdList = ((FormNavigate)navItem).FormData;
					}
				}
			}
		}
		/// <summary>
		/// Decides whether the loaded page counts as ready: the document and its body must exist
		/// and its state must be complete or loading. With frames present, every frame must also be
		/// complete. A frame that throws UnauthorizedAccessException counts as ready, while any
		/// other error from checkframes counts as not ready. An error while reading the frame list
		/// counts as ready, and an error reading the top document counts as not ready.
		/// </summary>
		private bool checkComplete()
		{
			try
			{
				HTMLDocument htDoc = (HTMLDocument)webBrowser.Document;
				if(htDoc == null || htDoc.body == null
					|| (htDoc.readyState != "complete" && htDoc.readyState != "loading"))
				{
					return false;
				}
				try
				{
					if(htDoc.frames != null && htDoc.frames.length > 0)
					{
						try
						{
							return checkframes(htDoc);
						}
						catch(Exception e)
						{
							if(e.GetType().FullName == "System.UnauthorizedAccessException")
							{
								return true;
							}
							return false;
						}
					}
					else
					{
						return true;
					}
				}
				catch
				{
					return true;
				}
			}
			catch(Exception e)
			{
				return false;
			}
		}
		/// <summary>
		/// Recursively requires every frame, at every depth, to have a document and a body in the
		/// complete state; the first frame that fails ends the check with false.
		/// </summary>
		private bool checkframes(mshtml.HTMLDocument htDoc)
		{
			if(htDoc.frames == null)
			{
				return true;
			}
			int len = htDoc.frames.length;
			object o;
			for(int i = 0; i < len; i ++)
			{
				// item takes the index by reference as an object, so the loop boxes it anew for
				// each frame.
				o = i;
				mshtml.IHTMLWindow2 el = (mshtml.IHTMLWindow2)htDoc.frames.item(ref o);
				if(el == null || el.document == null || el.document.body == null || el.document.readyState != "complete")
					return false;

				if(el.frames != null && el.frames.length > 0)
				{
					if(!checkframes((mshtml.HTMLDocument)el.document))
						return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Depth-first search for htDoc among startAt and the documents of the browsers embedded in
		/// it, reached through IOleContainer enumeration; a COM or cast failure under a node ends
		/// the search of that subtree with null.
		/// </summary>
		private mshtml.HTMLDocument findFrame(HTMLDocument htDoc, HTMLDocument startAt)
		{
			if(htDoc == startAt)
			{
				return startAt;
			}
			try
			{
				OleContInterop.IOleContainer cont = startAt as OleContInterop.IOleContainer;
				OleContInterop.IEnumUnknown puenmUnknown = null;
				cont.EnumObjects(1,out puenmUnknown);
				object vobj=null;
				uint fetched=0;
				SHDocVw.IWebBrowser2 wb2;
				HTMLDocument doc;
				do
				{
					// Fetches one object per call; fetched drops to 0 once the enumeration is
					// exhausted, which ends the loop.
					puenmUnknown.RemoteNext(1,out vobj,out fetched);
					if(fetched > 0)
					{
						wb2 = (IWebBrowser2)vobj;
						doc = findFrame(htDoc, wb2.Document as HTMLDocument);
						if(doc != null)
						{
							return doc;
						}
					}
				}while(fetched > 0);
			}
			catch
			{
			}
			return null;
		}
		/// <summary>
		/// Same walk as findFrame but matches on window name, checking a document before its
		/// children, so the first match in depth-first order wins; generated names such as "1.0"
		/// from MakeNamesPathed are found the same way.
		/// </summary>
		public static mshtml.HTMLDocument getNamedFrame(string frameName, mshtml.HTMLDocument rootItem)
		{
			if(rootItem.parentWindow != null && rootItem.parentWindow.name == frameName)
			{
				return rootItem;
			}
			else
			{
				try
				{
					OleContInterop.IOleContainer cont = rootItem as OleContInterop.IOleContainer;
					OleContInterop.IEnumUnknown puenmUnknown = null;
					cont.EnumObjects(1,out puenmUnknown);
					object vobj=null;
					uint fetched=0;
					SHDocVw.IWebBrowser2 wb2;
					mshtml.HTMLDocument retDoc;
					do
					{
						puenmUnknown.RemoteNext(1,out vobj,out fetched);
						if(fetched > 0)
						{
							wb2 = (IWebBrowser2)vobj;
							retDoc = getNamedFrame(frameName, wb2.Document as HTMLDocument);
							if(retDoc != null)
							{
								return retDoc;
							}
						}
					}while(fetched > 0);
				}
				catch
				{
				}
				return null;
			}
		}
		/// <summary>
		/// Picks the form the item was most likely sent from. Only forms whose action host occurs
		/// in the item's URL are considered, and the winner is the one with the most fields whose
		/// names appear among the item's query or post variables. For example, forms with 2 and 3
		/// matching fields give the second. On a tie the earlier form stays, and the result is null
		/// when no form has a match or any error occurs.
		/// </summary>
		internal static IHTMLFormElement getTargetForm(Navigate navItem, HTMLDocument formsCont)
		{
			IHTMLFormElement targForm = null;
			try
			{
				IGetProcessor queryVars = new WebCracker(navItem.Url);
				IPostProcessor postVars = new WebCracker();
				if(navItem.PostDataString != null)
				{
					postVars.SetData(navItem.PostDataString);
				}
				int maxCount = 0;
				IHTMLElementCollection forms = formsCont.forms;
				foreach(IHTMLFormElement form in forms)
				{
					WebCracker formac = new WebCracker(form.action);
					if(navItem.Url.IndexOf(formac.Host) >= 0)
					{
						int count = 0;
						// Names come only from input, textarea and select elements; for any other
						// element elName stays empty and is still looked up as an empty name.
						foreach(IHTMLElement el in form)
						{
							string elName = string.Empty;
							if("mshtml.HTMLInputElementClass" == el.GetType().ToString())
							{
								HTMLInputElementClass input = el as HTMLInputElementClass;
								elName = input.name;
							}
							if("mshtml.HTMLTextAreaElementClass" == el.GetType().ToString())
							{
								HTMLTextAreaElementClass input = el as HTMLTextAreaElementClass;
								elName = input.name;
							}
							if("mshtml.HTMLSelectElementClass" == el.GetType().ToString())
							{
								HTMLSelectElementClass input = el as HTMLSelectElementClass;
								elName = input.name;
							}
							if(queryVars.IsVariableExist(elName))
							{
								count ++;
							}
							else if(postVars.IsVariableExist(elName))
							{
								count ++;
							}
						}
						if(count > maxCount)
						{
							maxCount = count;
							targForm = form;
						}
					}
				}
			}
			catch{}
			return targForm;
		}
		/// <summary>
		/// Copies recorded form values onto the live controls under one form element: each input,
		/// textarea or select whose name has a recorded item gets that item's state according to
		/// its type. A failure on one control is swallowed and the walk goes on with the next.
		/// </summary>
		private void MakeFormDataUpdate(ElementItem formEl, FormDataContainer formData)
		{
			Hashtable ht = new Hashtable();
			foreach(IHTMLElement el in (IHTMLElementCollection)formEl.Node.all)
			{
				if(el is IHTMLInputElement || el is IHTMLTextAreaElement || el is IHTMLSelectElement)
				{
					try
					{
						string elName = string.Empty;
						string elValue = string.Empty;
						if(el is IHTMLSelectElement)
						{
							elName = ((IHTMLSelectElement)el).name;
						}
						else if(el is IHTMLInputElement)
						{
							elName = ((IHTMLInputElement)el).name;
						}
						else if(el is IHTMLTextAreaElement)
						{
							elName = ((IHTMLTextAreaElement)el).name;
						}
						FormDataItem fdItem = formData.FindFormDataItem(elName);
						if(fdItem != null)
						{           			
							if(el is IHTMLInputElement && 
								(((IHTMLInputElement)el).type.ToLower() == "radio" || ((IHTMLInputElement)el).type.ToLower() == "checkbox"))
							{
								IHTMLInputElement iel = (IHTMLInputElement)el;
								// For a radio button, the recorded option with this button's value
								// sets its checked state.
								if((iel.type.ToLower() == "radio") && (fdItem is FormDataRadio))
								{
									FormDataRadioItem rItem = ((FormDataRadio)fdItem).FindItem(iel.value);
									iel.@checked = rItem.Checked;
								}
								else if((iel.type.ToLower() == "checkbox") && (fdItem is FormDataCheckbox) && fdItem.VariableValue.Length > 0)
								{
									// The box value is the text after the last '=' in the recorded
									// VariableValue, so "agree=yes" matches a box whose value is
									// yes; only that box receives the recorded Checked state.
									string[]vals = fdItem.VariableValue.Split('=');
									if(vals.Length > 0)
									{
										if(vals[vals.Length - 1].ToString() == iel.value)
										{
											iel.@checked = ((FormDataCheckbox)fdItem).Checked;
										}
									}
								}
							}
							else if(el is IHTMLTextAreaElement && fdItem is FormDataRegular)
							{
									((IHTMLTextAreaElement)el).value = ((FormDataRegular)fdItem).Value;
							}
							else if(el is IHTMLSelectElement && fdItem is FormDataSelect)
							{
								// Each option is selected or cleared to match the recorded option
								// with the same value.
								for(int i = 0; i < ((IHTMLSelectElement)el).length; i++)
								{
									IHTMLOptionElement oel = (IHTMLOptionElement)((IHTMLSelectElement)el).item(i, i);
									FormDataOption opI = ((FormDataSelect)fdItem).FindItem(oel.value);
									oel.selected = opI.Selected;
								}
							}
							else if(fdItem is FormDataRegular)
							{
								((IHTMLInputElement)el).value = ((FormDataRegular)fdItem).Value;
							}
						}
					}
					catch(Exception e)
					{
					}
				}
			}
		}
		/// <summary>
		/// Refreshes recorded hidden-field values from the live target form before a plain
		/// navigation is replayed. A hidden input whose name exists in the query gets its current
		/// value written there, and otherwise into the post data. Url and PostDataString are
		/// rebuilt in either case.
		/// </summary>
		private void MakeRequestDataUpdate(Navigate navItem, IHTMLFormElement targForm)
		{
			IGetProcessor queryVars = new WebCracker(navItem.Url);
			IPostProcessor postVars = new WebCracker();
			if(navItem.PostDataString != null)
			{
				postVars.SetData(navItem.PostDataString);
			}
			foreach(IHTMLElement el in targForm)
			{
				if(el.GetType().ToString() == "mshtml.HTMLInputElementClass")
				{
					HTMLInputElementClass input = el as HTMLInputElementClass;
					if(input.type == "hidden")
					{
						if(queryVars.IsVariableExist(input.name))
						{
							queryVars.SetVariableValue(input.name, input.value);
						}
						else if(postVars.IsVariableExist(input.name))
						{
							postVars.SetVariableValue(input.name, input.value);
						}
					}
				}
			}
			navItem.Url = ((WebCracker)queryVars).AbsoluteUri;
			navItem.PostDataString = postVars.GetData();
		}
		/// <summary>
		/// Refreshes the item's recorded cookies with the browser's current cookies for its URL.
		/// Only names the item already holds are overwritten, and cookies the host adds are not
		/// taken over. Any failure leaves the item's cookies as they were, because they are written
		/// back only at the end.
		/// </summary>
		private void MakeCookiesUpdate(Navigate navItem)
		{
			try
			{
				if(navItem.Cookies != null)
				{
					string cStr = Recorder.getCookies(navItem.Url);
					ICookieProcessor navItemCook = new WebCracker();
					navItemCook.SetData(navItem.Cookies);
					ICookieProcessor hostCook = new WebCracker();
					hostCook.SetData(cStr);
					foreach(string varName in hostCook.GetVariableNames())
					{
						if(navItemCook.IsVariableExist(varName))
						{
							navItemCook.SetVariableValue(varName, hostCook.GetVariableValue(varName)[0]);
						}
					}
					navItem.Cookies = navItemCook.GetData();
				}
			}
			catch
			{
			}
		}
		/// <summary>
		/// Names every unnamed frame window after its position: the children of the top document
		/// get "0", "1", and so on, and the second child of frame "1" gets "1.1". Frames that
		/// already carry a name keep it, but their children are still numbered from the generated
		/// positional path. A failure stops the numbering of the remaining siblings at that level.
		/// </summary>
		private void MakeNamesPathed(HTMLDocument startAt, string parentPath)
		{
			try
			{
				OleContInterop.IOleContainer cont = startAt as OleContInterop.IOleContainer;
				OleContInterop.IEnumUnknown puenmUnknown = null;
				cont.EnumObjects(1,out puenmUnknown);
				object vobj=null;
				uint fetched=0;
				int childCount = 0;
				while(true)
				{
					puenmUnknown.RemoteNext(1,out vobj,out fetched);
					if(fetched <= 0)
					{
						break;
					}
					SHDocVw.IWebBrowser2 wb2 = (IWebBrowser2)vobj;
					HTMLDocument doc = (HTMLDocument)wb2.Document;
					string myPath = parentPath + "." + childCount;
					// The top call passes an empty parent path, which yields ".0"; dropping the
					// leading dot gives "0".
					if(myPath[0] == '.')
					{
						myPath = myPath.Substring(1);
					}
					if(doc.parentWindow.name == null || doc.parentWindow.name.Length <= 0)
					{
						doc.parentWindow.name = myPath;
					}
					MakeNamesPathed(doc, myPath);
					childCount ++;
				}
			}
			catch
			{
			}
		}
		/// <summary>
		/// Body of the playback thread. Each round sets go_next, swaps a local file page for a
		/// blank one, raises the upfront asks for the whole template list and then plays the queue.
		/// When the queue ends, StopPlaying decides what happens next: KillThread, or having no
		/// subscriber, ends playback. Otherwise another round starts and plays whatever has been
		/// queued since, for example through AddNavigation.
		/// </summary>
		private void player()
		{
			webBrowser.BeforeNavigate2 += BeforeNavigate2E;
			webBrowser.DocumentComplete += DocumentCompleteE;
			webBrowser.NavigateComplete2 += NavigateCompleteE;
			bool skipNav = false;
			while(true)
			{
				go_next.Set();
				if(webBrowser.LocationURL.StartsWith("file://"))
				{
					object o = null;
					webBrowser.Navigate("about:blank", ref o, ref o, ref o, ref o);
				}
				try
				{
				
					buildParams(navigations);
					Navigate navItem = null;
					// Queue.Dequeue throws InvalidOperationException on an empty queue, so the
					// inner loop ends through the surrounding catch rather than through the null
					// test; an exception escaping any item ends the round the same way.
					while((navItem = (Navigate)qnavigations.Dequeue()) != null)
					{
						curNav = navItem;
						// Processes pending window messages of this thread before the item starts.
						System.Windows.Forms.Application.DoEvents();
						go_next.Reset();
						innav = 0;
						bool cancel = false;
						// Answers are applied before BeforePlItem, so the handler sees the final
						// URL and data and can still cancel the item.
						performParams(navItem);
						if(BeforePlItem != null)
						{
							OnBeforeItemEventArg evArg = new OnBeforeItemEventArg(navItem, cancel);
							BeforePlItem(this, evArg);
							cancel = evArg.Cancel;
						}
						if(cancel == false)
						{
							String frameName = null;
							// Unnamed frames are numbered again for every item, so recorded frame
							// paths and names can be resolved against the current page; errors are
							// ignored.
							try
							{
								MakeNamesPathed((HTMLDocument)webBrowser.Document, "");
							}
							catch{}
							if(navItem is FrameNamedNavigate)
							{
								frameName = ((FrameNamedNavigate)navItem).FrameName;
							}
							else if(navItem is FramePathNavigate)
							{
								MakeNamesPathed((HTMLDocument)webBrowser.Document, "");
								// Recorded frame paths use ':' where generated names use '.', so
								// "1:0" becomes "1.0" and matches the frame numbered by
								// MakeNamesPathed.
								frameName = ((FramePathNavigate)navItem).FramePath.Replace(":", ".");
							}
							// Hidden-field tracing skips form items, whose values are replayed
							// from FormData instead; plain items use the top document, and frame
							// items use the frame found by name.
							if(TraceHidden && webBrowser.Document != null && !(navItem is FormNavigate))
							{
								try
								{
									HTMLDocument formsCont = null;
									if(navItem is RegularNavigate)
									{
										formsCont = (HTMLDocument)webBrowser.Document;
									}
									else
									{
										formsCont = getNamedFrame(frameName, (HTMLDocument)webBrowser.Document);
									}
									IHTMLFormElement targForm = getTargetForm(navItem, formsCont);
									if(targForm != null)
									{
										MakeRequestDataUpdate(navItem, targForm);
									}
								}
								catch
								{}
							}
							if(TraceCookies)
							{
								MakeCookiesUpdate(navItem);
							}
							// A javascript: URL is run as script in the target window rather than
							// navigated; because no document load may follow, go_next is set at
							// once so the wait below does not block.
							if(navItem.Url.ToLower().IndexOf("javascript:") == 0 && webBrowser.Document != null)
							{
								try
								{
									HTMLDocument doc = null;
									if(navItem is RegularNavigate)
									{
										doc = (HTMLDocument)webBrowser.Document;
									}
									else
									{
										doc = getNamedFrame(frameName, (HTMLDocument)webBrowser.Document);
									}
									doc.parentWindow.execScript(navItem.Url, "javascript");
								}
								catch
								{
								}
								go_next.Set();
							}
							else 
							{
								if(navItem is FormNavigate)
								{
									try
									{
										FormNavigate formNavItem = (FormNavigate)navItem;
										// Splits the element path at the first "::" into a frame
										// part and the element path, putting the separator back on
										// the second part; "1.0::x" gives "1.0" and "::x". A path
										// with no separator leaves a single part, so the indexing
										// throws and the catch below sets skipNav.
										string[] parts = new Regex("::").Split(formNavItem.ElementPath, 2);
										parts[1] = "::" + parts[1];
										MainDocument mainD = null;
										lock(syncMDoc)
										{
											// With no frame part the top document is wanted: a
											// single cached document is used directly; otherwise
											// the newest one whose body is the browser's current
											// body is used, falling back to the oldest entry.
											if(parts[0].Length == 0)
											{
												if(documentElems.Count == 1)
												{
													mainD = (MainDocument)documentElems[0];
												}
												else
												{
													for(int i = documentElems.Count - 1; i >= 0; i--)
													{
														if(((HTMLDocument)webBrowser.Document).body == ((MainDocument)documentElems[i]).mainDoc.body)
														{
															mainD = (MainDocument)documentElems[i];
															break;
														}
													}
													if(mainD == null)
													{
														mainD = (MainDocument)documentElems[0];
													}
												}
											}
											else
											{
												// With a frame part, the newest cached document
												// whose FrameName equals it is used; when none
												// matches, no event is replayed.
												for(int i = documentElems.Count - 1; i >= 0; i--)
												{
													MainDocument curMainD = (MainDocument)documentElems[i];
													try
													{
														if(curMainD.FrameName == parts[0])
														{
															mainD = curMainD;
															break;
														}
													}
													catch{}
												}
											}
										}
										if(mainD != null)
										{
											// An element not found by its exact path falls back to
											// the best-scored match for the full element path.
											ElementItem formItem = mainD.GetItemFromPath(parts[1]);
											ElementItem eventEl = null;
											if(formItem == null)
											{
												formItem = mainD.GetBestScored(formNavItem.ElementPath);
											}
											// For onsubmit the event target is the enclosing form,
											// and for the other four types it is the element
											// itself.
											switch(formNavItem.EventType)
											{
												case "onclick":
												case "onchange":
												case "onmousedown":
												case "onmouseup":
												{
													eventEl = formItem;
													break;
												}
												case "onsubmit":
												{
													eventEl = MainDocument.GetFormByChild(formItem);
													break;
												}
											}
											try
											{
												// Each recorded form is located by path, then by
												// best score, then by form name, and its values are
												// written back before the event fires, so scripts
												// see the recorded input; an error for one form is
												// shown in a message box and the next form is tried.
												foreach(FormDataContainer fdEl in formNavItem.FormData)
												{
													try
													{
														ElementItem fItem = mainD.GetItemFromPath(fdEl.FormPath);
														if(fItem == null)
														{
															fItem = mainD.GetBestScored(fdEl.FormPath);
														}
														if(fItem == null) // try by name
														{
															ElementItem[] forms = MainDocument.GetForms(mainD.root);
															foreach(ElementItem ifrm in forms)
															{
																if(((IHTMLFormElement)ifrm.Node).name == fdEl.FormName)
																{
																	fItem = ifrm;
																	break;
																}
															}
														}
														if(fItem != null)
														{
															MakeFormDataUpdate(fItem, fdEl);
														}
													}
													catch(Exception e)
													{
														MessageBox.Show(e.Message);
													}
												}
											}
											catch{}

											// Clears any signal set while the form values were
											// being written, so only a load after the event
											// releases the wait.
											go_next.Reset();
											object eventParam = null;
											mshtml.IHTMLEventObj eventObj = ((mshtml.IHTMLDocument4)mainD.mainDoc).CreateEventObject(ref eventParam);
											object o = eventObj;
											// Replays the event: click calls click(); submit fires
											// the event and submits the form only when FireEvent
											// returns true; change only fires; mousedown and
											// mouseup fire and then click when FireEvent returns
											// true.
											switch(formNavItem.EventType.ToLower())
											{
												case "onclick":
												{
													eventEl.Node.click();
													break;
												}
												case "onsubmit":
												{
													if(((IHTMLElement3)eventEl.Node).FireEvent(formNavItem.EventType, ref o))
													{
														((IHTMLFormElement)eventEl.Node).submit();
													}
													break;
												}
												case "onchange":
												{
													((IHTMLElement3)eventEl.Node).FireEvent(formNavItem.EventType, ref o);
													break;
												}
												case "onmousedown":
												case "onmouseup":
												{
													if(((IHTMLElement3)eventEl.Node).FireEvent(formNavItem.EventType, ref o))
													{
														eventEl.Node.click();
													}
													break;
												}
											}
										}
									}
									catch(Exception e)
									{
										// A failed form replay skips the wait for this item, since
										// no load may have started.
										skipNav = true;
									}
								}
								else
								{
										{
											// Works on copies so that the header additions below
											// leave the stored item unchanged.
											string url = (string)navItem.Url.Clone();
											byte [] pdata = navItem.PostData != null ? (byte[])navItem.PostData.Clone() : null;
											string headers = navItem.Headers != null ? (string)navItem.Headers.Clone() : null;
											string cookies = navItem.Cookies != null ? (string)navItem.Cookies.Clone() : null;
											// Post data sent without headers gets a
											// form-urlencoded content type.
											if(pdata != null && headers == null)
											{
												headers = "Content-Type: application/x-www-form-urlencoded\r\n";
											}
											cancel = false;
											if(cancel)
											{
												continue;
											}
											// Non-empty recorded cookies are sent as a Cookie
											// header, appended to whatever headers exist.
											if(cookies != null && cookies.Length > 0)
											{
												headers = headers == null ? string.Empty : headers;
												headers = headers + "Cookie: " + navItem.Cookies + "\r\n";
											}
											{
												object ourl = url;
												// Pay attention - we eat frame name and feed it as target later
												object oframe = frameName;
												object oPost = pdata;
												object oheader = headers;
												go_next.Reset();
												object flags = 4;
												webBrowser.Navigate2(ref ourl, ref flags, ref oframe, ref oPost, ref oheader);
											}
										}
									}
								}
							if(!skipNav)
							{
								// Waits for OnDocumentComplete, then polls every 100 ms until the
								// control is idle and checkComplete accepts the page, unless
								// ClearWaiter asks to move on.
								go_next.WaitOne();
								while(webBrowser.ReadyState != tagREADYSTATE.READYSTATE_COMPLETE || !checkComplete() || webBrowser.Busy)
								{
									System.Threading.Thread.Sleep(100);
									System.Windows.Forms.Application.DoEvents();
									if(skipNavigation)
									{
										skipNavigation = false;
										break;
									}
								}
							}
							else
							{
								skipNav = false;
							}
						}
					}
				}
				catch
				{
				}
				// Taken under the parsing lock so the end-of-round decision is never made while a
				// document is being parsed.
				lock(syncparsing)
				{
					if(this.StopPlaying != null)
					{
						OnPlayingCompleteEventArg evArg = new OnPlayingCompleteEventArg(true);
						StopPlaying(this, evArg);
						if(evArg.KillThread)
							break;
					}
					else
					{
						break;
					}
				}
			}
			webBrowser.BeforeNavigate2 -= BeforeNavigate2E;
			webBrowser.DocumentComplete -= DocumentCompleteE;
			webBrowser.NavigateComplete2 -= NavigateCompleteE;
			Stop();
		}
		
		/// <summary>
		/// Raises BeforeNav with the request's URL, target frame, post data and headers plus the
		/// browser's current cookies for that URL; Cancel is not assigned here, so the navigation
		/// proceeds whatever the subscribers do.
		/// </summary>
		private void OnBeforeNavigate2(object pDisp, ref object url, ref object flags, ref object targetFrame, ref object postData, ref object headers, ref bool Cancel)
		{
			bool cancel = false;
			OnBeforeNavigateEventArg evArg = new OnBeforeNavigateEventArg((string)url, (string)targetFrame, (byte [])postData, Recorder.getCookies((string)url), (string)headers, cancel, null);
			if(BeforeNav != null)
			{
				BeforeNav(this, evArg);
			}
			innavframes++;
		}
		private void OnNavigate2Complete(object pDisp, ref object URL)
		{
		}
		/// <summary>
		/// Handles every document completion, frame loads included. DocComplete can veto parsing
		/// through doParse. The method then polls every 100 ms until the document is complete with
		/// a body. During playback it parses the page into a MainDocument, reports it through
		/// ParsedDocument and caches it. Setting go_next at the end releases the player, but a
		/// document reporting uninitialized returns early without setting it.
		/// </summary>
		private void OnDocumentComplete(object pDisp, ref object b)
		{
			lock(syncparsing)
			{
				SHDocVw.WebBrowser wb2 = (SHDocVw.WebBrowser)pDisp;
				HTMLDocument doc = (HTMLDocument)wb2.Document;
				MainDocument md = null;

				bool doParse = true;
				if(DocComplete != null)
				{
					string url = (string)b;
					DocComplete(this, curNav, wb2, ref doParse);
				}
				while(((DispHTMLDocument)doc).readyState != "complete" || ((DispHTMLDocument)doc).body == null)
				{
					if(((DispHTMLDocument)doc).readyState == "uninitialized"){return;}
					System.Threading.Thread.Sleep(100);
					System.Windows.Forms.Application.DoEvents();
				}
				if(inPlay)
				{
					if(doParse && doc != null)
					{
						lock(syncMDoc)
						{
							md = new MainDocument(doc);
						}
					}
				}
				if(md != null)
				{
					if(ParsedDocument != null)
					{
						ParsedDocument(this, new OnAfterParseDocumentEventArg(curNav, md));
					}
					documentElems.Add(md);
				}

				go_next.Set();
			}
		}
		/// <summary>
		/// Null becomes "&lt;null&gt;" and NUL characters are removed so that log lines stay
		/// readable.
		/// </summary>
		private string checkString(string data)
		{
			if(data == null)
			{
				return "<null>";
			}
			return data.Replace("\0", "");
		}
		private string checkString(object data)
		{
			if(data == null)
			{
				return "<null>";
			}
			return ((string)data).Replace("\0", "");
		}
		/// <summary>
		/// Post data bytes are turned into text with Navigate.GetString before the same cleanup.
		/// </summary>
		private string checkBytes(object data)
		{
			if(data == null)
			{
				return "<null>";
			}
			return Navigate.GetString((byte [])data).Replace("\0", "");
		}
		#region WebBrowser events
		/// <summary>
		/// Every logging handler in this region writes only while a Logging subscriber exists,
		/// playback is running and EnableLogging is set.
		/// </summary>
		private void webBrowser_BeforeNavigate(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Cancel)
		{
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "BeforeNavigate (Url: " + URL + "; Flags: " + Flags + "; TargetFrameName: " + checkString(TargetFrameName) + "; PostData: " + checkBytes(PostData) + "; Headers: " + checkString(Headers) + "; Cancel: " + Cancel + ")");
			}
		}
		private void webBrowser_BeforeNavigate2(object pDisp, ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers, ref bool Cancel)
		{
			// Cancels a navigation whose URL contains this fixed address unless some template
			// item's URL contains it too; the check runs whether or not playback is active.
			if(URL.ToString().ToLower().IndexOf("http://msdn.microsoft.com/library/default.asp?url") != -1)
			{
				Cancel = true;
				foreach(Navigate nav in navigations)
				{
					if(nav.Url.ToLower().IndexOf("http://msdn.microsoft.com/library/default.asp?url") != -1)
					{
						Cancel = false;
					}
				}
			}
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "BeforeNavigate2 (Url: " + checkString(URL) + "; Flags: " + (int)Flags + "; TargetFrameName: " + checkString(TargetFrameName) + "; PostData: " + checkBytes(PostData) + "; Headers: " + checkString(Headers) + "; Cancel: " + Cancel + ")");
			}
		}
		private void webBrowser_ClientToHostWindow(ref int CX, ref int CY)
		{
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "ClientToHostWindow (CX: " + CX + "; CY: " + CY + ")");
			}
		}
		private void webBrowser_CommandStateChange(int Command, bool Enable)
		{
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "CommandStateChange (Command: " + Command + "; Enable: " + Enable + ")");
			}
		}
		private void webBrowser_DocumentComplete(object pDisp, ref object URL)
		{
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "Document Complete (Url: " + checkString(URL) + ")");
			}
		}
		/// <summary>
		/// innav counts the downloads in progress; it is raised here and lowered in
		/// DownloadComplete.
		/// </summary>
		private void webBrowser_DownloadBegin()
		{
			innav++;
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "DownloadBegin");
			}
		}
		private void webBrowser_DownloadComplete()
		{
			innav--;
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "DownloadComplete");
			}
		}
		private void webBrowser_FileDownload(ref bool Cancel)
		{
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "FileDownload (Cancel: " + Cancel + ")");
			}
		}
		private void webBrowser_FrameBeforeNavigate(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Cancel)
		{
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "FrameBeforeNavigate (Url: " + URL + "; Flags: " + Flags + "; TargetFrameName: " + checkString(TargetFrameName) + "; PostData: " + checkBytes(PostData) + "; Headers: " + checkString(Headers) + "; Cancel: " + Cancel + ")");
			}
		}
		private void webBrowser_FrameNavigateComplete(string URL)
		{
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "FrameNavigateComplete (Url: " + URL + ")");
			}
		}
		private void webBrowser_FrameNewWindow(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Processed)
		{
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "FrameNewWindow (Url: " + URL + "; Flags: " + Flags + "; TargetFrameName: " + checkString(TargetFrameName) + "; PostData: " + checkBytes(PostData) + "; Headers: " + checkString(Headers) + "; Processed: " + Processed + ")");
			}
		}
		private void webBrowser_NavigateComplete(string URL)
		{
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "NavigateComplete (Url: " + URL + ")");
			}
		}
		private void webBrowser_NavigateComplete2(object pDisp, ref object URL)
		{
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "NavigateComplete2 (Url: " + checkString(URL) + ")");
			}
		}
		private void webBrowser_NavigateError(object pDisp, ref object URL, ref object Frame, ref object StatusCode, ref bool Cancel)
		{
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "NavigateError (Url: " + checkString(URL) + "; Frame: " + checkString(Frame) + "; StatusCode: " + (int)StatusCode + "; Cancel: " + Cancel + ")");
			}
		}
		private void webBrowser_NewWindow(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Processed)
		{
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "NewWindow (Url: " + checkString(URL) + "; Flags: " + Flags + "; TargetFrameName: " + checkString(TargetFrameName) + "; PostData: " + checkBytes(PostData) + "; Headers: " + checkString(Headers) + "; Processed: " + Processed + ")");
			}
		}
		private void webBrowser_NewWindow2(ref object ppDisp, ref bool Cancel)
		{
			// Every new-window request is cancelled before logging, so the log line always shows
			// Cancel as true.
			Cancel = true;
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "NewWindow2 (Cancel: " + Cancel + ")");
			}
		}
		private void webBrowser_OnFullScreen(bool FullScreen)
		{
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "OnFullScreen (FullScreen: " + FullScreen + ")");
			}
		}
		private void webBrowser_OnMenuBar(bool MenuBar)
		{
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "OnMenuBar (MenuBar: " + MenuBar + ")");
			}
		}
		private void webBrowser_OnQuit()
		{
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "Quit");
			}
		}
		private void webBrowser_OnStatusBar(bool StatusBar)
		{
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "OnStatusBar (StatusBar: " + StatusBar + ")");
			}
		}
		private void webBrowser_OnTheaterMode(bool TheaterMode)
		{
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "OnTheaterMode (TheaterMode: " + TheaterMode + ")");
			}
		}
		private void webBrowser_OnToolBar(bool ToolBar)
		{
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "OnToolBar (ToolBar: " + ToolBar + ")");
			}
		}
		private void webBrowser_OnVisible(bool Visible)
		{
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "OnVisible (Visible: " + Visible + ")");
			}
		}
		private void webBrowser_PrivacyImpactedStateChange(bool bImpacted)
		{
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "PrivacyImpactedStateChange (bImpacted: " + bImpacted + ")");
			}
		}
		private void webBrowser_ProgressChange(int Progress, int ProgressMax)
		{
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "ProgressChange (Progress: " + Progress + "; ProgressMax: " + ProgressMax + ")");
			}
		}
		private void webBrowser_PropertyChange(string szProperty)
		{
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "PropertyChange (szProperty: " + szProperty + ")");
			}
		}
		private void webBrowser_SetSecureLockIcon(int SecureLockIcon)
		{
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "SetSecureLockIcon (SecureLockIcon: " + SecureLockIcon + ")");
			}
		}
		private void webBrowser_StatusTextChange(string Text)
		{
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "StatusTextChange (Text: " + Text + ")");
			}
		}
		private void webBrowser_TitleChange(string Text)
		{
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "TitleChange (Text: " + Text + ")");
			}
		}
		private void webBrowser_UpdatePageStatus(object pDisp, ref object nPage, ref object fDone)
		{
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "UpdatePageStatus");
			}
		}
		private void webBrowser_WindowActivate()
		{
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "WindowActivate");
			}
		}
		private void webBrowser_WindowClosing(bool IsChildWindow, ref bool Cancel)
		{
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "WindowClosing (IsChildWindow: " + IsChildWindow + "; Cancel: " + Cancel + ")");
			}
		}
		private void webBrowser_WindowMove()
		{
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "WindowMove");
			}
		}
		private void webBrowser_WindowResize()
		{
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "WindowResize");
			}
		}
		private void webBrowser_WindowSetHeight(int Height)
		{
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "WindowSetHeight (Height: " + Height + ")");
			}
		}
		private void webBrowser_WindowSetLeft(int Left)
		{
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "WindowSetLeft (Left: " + Left + ")");
			}
		}
		private void webBrowser_WindowSetResizable(bool Resizable)
		{
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "WindowSetResizable (Resizable: " + Resizable + ")");
			}
		}
		private void webBrowser_WindowSetTop(int Top)
		{
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "WindowSetTop (Top: " + Top + ")");
			}
		}
		private void webBrowser_WindowSetWidth(int Width)
		{
			if(Logging != null && InPlay && EnableLogging)
			{
				Logging(this, "WindowSetWidth (Width: " + Width + ")");
			}
		}
		#endregion
		#region Form action navigation

		/// <summary>
		/// Builds a FormNavigate for a user action on iElem, parsing htDoc into mainDoc only when
		/// the caller passes none, so the caller can reuse that parse. It returns null when the
		/// element has none of the five handled event types. The element path is prefixed with the
		/// frame's window name or, for an unnamed window, with the path from Recorder.getFramePath.
		/// The data of every form from GetForms is stored with its path and name. The first event
		/// found in the order click, submit, change, mousedown, mouseup is chosen.
		/// </summary>
		public static FormNavigate CreateActionNavigate(mshtml.HTMLDocument htDoc, mshtml.IHTMLElement iElem, mshtml.HTMLDocument mnDoc, ref MainDocument mainDoc)
		{
			if(mainDoc == null)
			{
				mainDoc = new MainDocument(htDoc);
			}
			ElementItem Item = mainDoc.GetItemFromNode(iElem);
			if(Item.OnClick.ContainsEvent == false && Item.OnSubmit.ContainsEvent == false && Item.OnChange.ContainsEvent == false && Item.OnMouseDown.ContainsEvent == false && Item.OnMouseUp.ContainsEvent == false)
			{
				return null;
			}
			string frameName = string.Empty;
			try
			{
				if(mainDoc.mainDoc.parentWindow.name == null || mainDoc.mainDoc.parentWindow.name.Length <= 0)
				{
					frameName = Recorder.getFramePath(mainDoc.mainDoc, mnDoc);
				}
				else
				{
					frameName = mainDoc.mainDoc.parentWindow.name;
				}
				if(frameName == null)
				{
					frameName = string.Empty;
				}
			}
			catch{}
			FormNavigate fNav = new FormNavigate();
			// The frame name goes before the element path; player splits the two again at the
			// first "::".
			fNav.ElementPath = frameName + Item.Path;
			ElementItem[] forms = MainDocument.GetForms(Item);
			FormDataContainer [] formsData = new FormDataContainer [forms.Length];
			for(int i = 0; i < forms.Length; i ++)
			{
				formsData[i] = new FormDataContainer();
				forms[i].GetChildsFormData(formsData[i]);
				formsData[i].FormPath = forms[i].Path;
				formsData[i].FormName = ((IHTMLFormElement)forms[i].Node).name;
			}
			fNav.FormData = formsData;
			if(Item.OnClick.ContainsEvent)
			{
				fNav.EventType = "onclick";
			}
			else if(Item.OnSubmit.ContainsEvent)
			{
				fNav.EventType = "onsubmit";
			}
			else if(Item.OnChange.ContainsEvent)
			{
				fNav.EventType = "onchange";
			}
			else if(Item.OnMouseDown.ContainsEvent)
			{
				fNav.EventType = "onmousedown";
			}
			else if(Item.OnMouseUp.ContainsEvent)
			{
				fNav.EventType = "onmouseup";
			}
			// Url holds the event type, which never starts with javascript:, so player takes the
			// form branch for this item.
			fNav.Url = fNav.EventType;
			return fNav;
		}
		#endregion
	}
}
