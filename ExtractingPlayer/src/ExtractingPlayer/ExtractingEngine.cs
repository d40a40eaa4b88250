/*
 * Runs a scraping job in a COM web browser through a RecorderEngine.Navigator. It first replays
 * the navigations that come before the first item with an extraction. Then it works page by page:
 * it collects the parsed documents, groups similar rows, turns the fields into key/value rows and
 * raises them through AddResultItem, with progress reported on AddStatusItem. RunExtractor drives
 * ExtractItem. ExtractItem keeps per-item state in a ReExtr, queues next-page clicks and recurses
 * into detail pages. The navigator's event handlers share navigationInProgress, parseDoc,
 * documents and lastAction with the wait loops, which poll them while pumping Windows messages.
 * LoadExtractions must run before RunExtractor.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using RecorderEngine;
using UserActionsEngine;
using ADODB;
using mshtml;
using System.Net;

namespace ExtractingPlayer
{
	/// <summary>
	/// Holds an HttpWebRequest created from the given URL; the Uri constructor throws if the string
	/// is not a valid absolute URI.
	/// </summary>
	public class aWebRequest
	{
		HttpWebRequest hwr = null;
		public aWebRequest(string url)
		{
			hwr = (HttpWebRequest)WebRequest.Create(new Uri(url));
		}
	}
	public partial class ExtractingEngine
	{
		#region events
		// result event
		private OnResultItem OnResultItem;
		/// <summary>
		/// The Synchronized accessors lock the instance while the delegate is combined or removed,
		/// so subscribing from another thread does not race; raising sites check the private field
		/// for null first.
		/// </summary>
		public event OnResultItem AddResultItem
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add 
			{
				OnResultItem += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove 
			{
				OnResultItem -= value;
			}
		}
		// status event
		private OnStatusItem OnStatusItem;
		/// <summary>
		/// Status messages from every wait loop, retry and navigator handler go out through this
		/// event.
		/// </summary>
		public event OnStatusItem AddStatusItem
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add 
			{
				OnStatusItem += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove 
			{
				OnStatusItem -= value;
			}
		}
		#endregion

		#region properties
		// web browser
		private SHDocVw.WebBrowserClass webAgent = null;
		// navigating engine
		private RecorderEngine.Navigator navigator = null;
		// extracting items
		private ArrayList extractions = new ArrayList();
		/// <summary>
		/// Filled by LoadExtractions; Delay and OutputDirectory are read during extraction.
		/// </summary>
		public Veldaren.ExtractingCreator.ProjectSettings prjSettings = new Veldaren.ExtractingCreator.ProjectSettings();
		// documents
		private ArrayList documents = new ArrayList();
		/// <summary>
		/// Rebuilt as a new list on each getDocumentForPath call, so a list returned earlier is not
		/// changed later.
		/// </summary>
		private ArrayList MainDocuments = new ArrayList();
		// looking for documents
		private bool parseDoc;
		// player flags
		private bool extractingInProcess = false;
		/// <summary>
		/// Set by prepareForPlay and cleared only in navigator_StopPlaying; both wait methods poll
		/// it.
		/// </summary>
		private bool navigationInProgress = false;
		// next page load
		private bool recordNextPage = false;
		/// <summary>
		/// The navigation whose document must be parsed; DocComplete and ParsedDocument compare
		/// against it by reference.
		/// </summary>
		private RecorderEngine.Navigate pauseAt = null;
		private bool asked = false;
		// start extracting time
		private DateTime lastAction = DateTime.Now;
		// extracting parameters
		private Hashtable parameters = new Hashtable();
		// trial version
		private bool canSave = false;
		// terninate
		public bool terminate = false;
		// special parsing 
		private Navigate lastNextPage = null;
		/// <summary>
		/// Set when a next-page click is queued; the next pass compares its first row with
		/// the previous page's first row (the item's resultTest) and stops once the page stops changing.
		/// </summary>
		private bool needToTest = false;
		/// <summary>
		/// Makes sure only the first matching request in a next-page pass is captured into
		/// lastNextPage.
		/// </summary>
		private bool recordedNextPage = false;
		/// <summary>
		/// The URL that navigator_BeforeNav compares requests with when capturing lastNextPage.
		/// </summary>
		private string navExtUrl = "";
		#endregion

		#region constructors
		/// <summary>
		/// set extracting player settings
		/// </summary>
		public ExtractingEngine(SHDocVw.WebBrowserClass webAgent, Hashtable parameters, bool canSave)
		{
			// web agent
			this.webAgent = webAgent;
			// the player
			this.navigator = new RecorderEngine.Navigator(this.webAgent);
			// extracting parameter
			this.parameters = parameters;
			// When canSave is false, rows are still raised as results, but files are not
			// downloaded and the status messages say so.
			this.canSave = canSave;
			// subscribe to events
			this.navigator.BeforeNav += new RecorderEngine.OnBeforeNavigate(navigator_BeforeNav);
			this.navigator.BeforeAskParam += new RecorderEngine.OnBeforeAskParam(navigator_BeforeAskParam);
			this.navigator.BeforePlItem += new RecorderEngine.OnBeforePlayItem(navigator_BeforePlItem);
			// These handlers are the only places that end the waits: StopPlaying clears
			// navigationInProgress and parseDoc, and ParsedDocument fills documents.
			this.navigator.DocComplete += new RecorderEngine.OnDocumentComplete(navigator_DocComplete);
			this.navigator.ParsedDocument += new RecorderEngine.OnAfterParseDocument(navigator_ParsedDocument);
			this.navigator.StopPlaying += new RecorderEngine.OnPlayingComplete(navigator_StopPlaying);
			this.navigator.Logging += new RecorderEngine.OnLogging(navigator_Logging);
		}
		#endregion

		#region load Extraction
		/// <summary>
		/// load extraction
		/// </summary>
		public ArrayList LoadExtractions(string filename)
		{
			// load
			this.extractions = TelneBex.SavingEngine.Load(filename, this.prjSettings);
			// the project file keeps the delay between navigations (seconds) as DelayNavigation
			int.TryParse(this.prjSettings.DelayNavigation, out this.prjSettings.Delay);
			// Flattens the fields of all loaded items, in load order. If DelayNavigation does not
			// parse, TryParse leaves Delay at 0, so there is no pause between queries.
			ArrayList ret = new ArrayList();
			foreach (TelneBex.ExtractingItem itm in extractions)
				ret.AddRange(TelneBex.logic.GetFields(itm));
			return ret;
		}
		#endregion

		#region properties
		/// <summary>
		/// Exposes the navigator's player thread to this assembly.
		/// </summary>
		internal System.Threading.Thread NavigatorThread
		{
			get
			{
				return this.navigator.playerThr;
			}
		}
		/// <summary>
		/// RunExtractor's loops test terminate, not this flag, so Stop does not interrupt them.
		/// </summary>
		public void Stop()
		{
			// The player ends itself at its next pass once no extraction keeps it (navigator_StopPlaying):
			// aborting it while it loops over its empty queue now and then aborts Mono's whole runtime.
			extractingInProcess = false;
		}

		#endregion

		#region RunExtractor
		/// <summary>
		/// Runs synchronously on the calling thread, pumping messages inside the waits, until the
		/// first item with an extraction is done or terminate is set.
		/// </summary>
		public void RunExtractor()
		{
			extractingInProcess = true;

			// first we need to navigate ( no AW)
			// to find all needed documents
			ArrayList navs = new ArrayList();
			TelneBex.ExtractingItem exi = null;
			// Example: for items [A, B, C, D] where only C has an extraction, navs becomes
			// [A.NavItem, B.NavItem] and exi becomes C. Items after C are reached only through
			// ExtractItem's IndexOf+1 detail lookup.
			foreach (TelneBex.ExtractingItem ext in extractions)
			{
				if (!ext.ExtractionExist)
					navs.Add(ext.NavItem);
				else
				{
					exi = ext;
					break;
				}
			}
			// Silent mode keeps the browser from showing dialogs when the first replayed
			// navigation, or the extraction item, is https.
			if ( (navs.Count > 0 && ((RecorderEngine.Navigate)navs[0]).Url.StartsWith("https")) || ( exi != null && exi.NavItem.Url.StartsWith("https")))
				this.webAgent.Silent = true;
			else
				this.webAgent.Silent = false;
			this.navigator.SetNavigations(navs);	
			#region preparing
			bool OK = false;
			// Replays the leading navigations until StopPlaying ends them. On a 20-minute timeout
			// the waiter is cleared and the whole set is played again.
			do
			{
				if (terminate)
				{
					// we are on going to quit
					break;
				}
				prepareForPlay();
				// clear AW 
				navigator.ClearWaiter();
				navigator.Play();
				try
				{
					waitForNavigationComplete();
					OK = true;
				}
				catch
				{
					if (OnStatusItem != null)
						OnStatusItem(this, "timeout elapsed, trying again");
					navigator.ClearWaiter();
				}
			}
			while (!OK);
			#endregion

			// extraction get info
			Hashtable outerrow = new Hashtable();
			if (exi != null)
				navExtUrl = (exi.NavItem.Url);
			// Seeding npNavs with the item's own NavItem makes the first pass run in next-page
			// mode, so navigator_BeforeNav captures that request into lastNextPage for later
			// replays.
			ReExtr rext = new ReExtr();
			rext.extItem = exi;
			if (exi != null)
				rext.npNavs.Add(exi.NavItem);
			bool isFirst = true;
			// we got our document 
			if (exi != null)
			{
				// Each call handles one page. The loop ends when ExtractItem sets finished; the
				// first call skips the delay.
				do
				{
					if (terminate)
						return;
					ExtractItem(rext, outerrow, isFirst);
					isFirst = false;
				}
				while (!rext.finished);
			}
			// end of navigation stuff: the player ends itself (see Stop)
			extractingInProcess = false;
		}

		/// <summary>
		/// Holds one item's state across its page passes. Detail pages get their own instance, so
		/// their resultTest stays apart from the list's.
		/// </summary>
		class ReExtr 
		{ 
			public TelneBex.ExtractingItem extItem = null;
			/// <summary>
			/// Only the first entry is played in a pass; an empty list means the item's own NavItem
			/// is played.
			/// </summary>
			public ArrayList npNavs = new ArrayList();
			public bool finished = false;
			/// <summary>
			/// Set for a detail item that was entered by a click. At the end of its pass, the
			/// played click is dropped and the browser goes Back instead of finishing. The next
			/// pass then replays the list navigation and ends with finished set.
			/// </summary>
			public bool FromBelow = false;
			// the rows of this item's last page (a detail page's rows are kept apart from its list's)
			public ArrayList resultTest = new ArrayList();

		}
		/// <summary>
		/// One pass: navigate and wait, gather documents, group rows, build rows, then raise them
		/// or recurse, download files, and finally queue a next page or finish. On terminate it
		/// returns without setting finished; callers test terminate too.
		/// </summary>
		void ExtractItem(ReExtr rext , Hashtable outerrow, bool isFirst)
		{
			TelneBex.ExtractingItem extItem = rext.extItem ;
			#region navigation
			// nav to item
			bool OK = false;

			do
			{
				if (terminate)
					return;

				if (rext.npNavs.Count>0)
				{
					// recordNextPage makes navigator_BeforeNav capture the first matching request
					// of this pass into lastNextPage.
					recordNextPage = true;
					recordedNextPage = false;
					prepareForPlay((RecorderEngine.Navigate) rext.npNavs[0]);
				}
				else
				{
					recordNextPage = false;
					prepareForPlay(extItem);
				}
				
				// delay between queries
				if (!isFirst) 
				{
					// Polls in 500 ms steps, so the wait is Delay seconds rounded up to the next
					// half second. For example, Delay 3 waits about 3 s, and Delay 0 does not
					// wait.
					DateTime dt = DateTime.Now.AddSeconds(prjSettings.Delay);
					while (dt > DateTime.Now)
						System.Threading.Thread.Sleep(500);
				}
				navigator.TraceCookies = false;
				navigator.TraceHidden = false;
				if (rext.npNavs.Count>0)
					navigator.AddNavigation((RecorderEngine.Navigate) rext.npNavs[0]);							
				else
					navigator.AddNavigation(extItem.NavItem);
				try
				{
					// When the item pages by a recorded path without next-page text, the 40-second
					// wait is used.
					if ( extItem.NextPagePath != null && extItem.NextPagePath.Length > 0 && extItem.NextPageInner.Length == 0 )
						waitForNavigationCompleteFNP();
					else
						waitForNavigationComplete();
					OK = true;
				}
				catch
				{
					// In that mode a timeout is reported as "done": the rest of the pass works on
					// a fresh empty ExtractingItem with no queued navigations. Other timeouts
					// clear the waiter and replay the navigation.
					if ( extItem.NextPagePath != null && extItem.NextPagePath.Length > 0 && extItem.NextPageInner.Length == 0 )
					{
						if (this.OnStatusItem != null)
							OnStatusItem(this, "done");
						navigator.ClearWaiter();
						extItem = new TelneBex.ExtractingItem();
						rext.npNavs.Clear();
						OK = true;

					}
					else
					{
						if (this.OnStatusItem != null)
							OnStatusItem(this, "timeout elapsed, trying again");
						navigator.ClearWaiter();
						navigator.Play();
					}
				}
			}
			while (!OK);

			#endregion
			
			navigator.TraceCookies = false;
			navigator.TraceHidden = false;

			// The break leaves only the inner loop, so splitBy ends up as the first BelowDepends
			// field of the last row that has one.
			TelneBex.FieldItem splitBy = null;
			if (extItem.Rows != null && extItem.Rows.Length>0)
			{
				foreach (TelneBex.RowItem extRow in extItem.Rows)
				{
					if (extRow.Fields != null && extRow.Fields.Length>0)
					{
						foreach (TelneBex.FieldItem fieldItem in extRow.Fields)
						{
							if (fieldItem.BelowDepends)
							{
								splitBy = fieldItem;
								break;
							}
						}
					}
				}

				// extract

				#region looking for rows
				// aggregat rows by path and percent
				ArrayList arrRowElements = new ArrayList();
				ArrayList arrRowDefs = new ArrayList();
				foreach(TelneBex.RowItem extRow in extItem.Rows)
				{
					ArrayList docs = new ArrayList();
					// RowPath holds a document part before the first "::" and an element path
					// after it. For example, "f::table.0::tr.1" gives "f" and "::table.0::tr.1".
					// RowPath must contain "::".
					string elPath = Regex.Split(extRow.RowPath, "::")[0];
					// getDocumentForPath does not use its argument: it returns every document
					// collected for the current navigation.
					docs.AddRange(getDocumentForPath(elPath));
					string rowPath = "::" + new Regex("::").Split(extRow.RowPath, 2, 0)[1];
					// find rows
					if (docs.Count>0)
					{
						foreach(MainDocument mainDoc in docs)
						{
							// A row found in several documents is added once per document, keeping
							// arrRowElements and arrRowDefs aligned by index.
							ElementItem fndItem = mainDoc.GetItemFromPath(rowPath);
							if (fndItem != null)
							{
								arrRowElements.Add(fndItem);
								arrRowDefs.Add(extRow);
							}
						}
					}
				}
				ArrayList allTDs = new ArrayList ();
				try
				{
					// Each group returned is read as one element per row definition, with index k
					// matched to arrRowDefs[k]. Any exception leaves allTDs empty, so the page
					// gives no rows.
					allTDs = new TelneBex.OldParser(arrRowElements, extItem.RowPercent).GetSimilarRows();
				}
				catch {}
				ArrayList retvals = new ArrayList();
				ArrayList trItems = new ArrayList();
				string belowPath = "";
				foreach (ArrayList arr in allTDs)
				{
					Hashtable retTab = new Hashtable();
					// the row element that holds the BelowDepends field: its path plus belowPath is the detail click
					ElementItem trItem = null;
					for (int k = 0 ; k < arr.Count ; k++)
					{
						TelneBex.RowItem rtm = (TelneBex.RowItem) arrRowDefs[k];
						ElementItem fndEl = (ElementItem) arr[k];
						if (rtm.Fields != null && rtm.Fields.Length>0)
						{
							foreach (TelneBex.FieldItem fi in rtm.Fields)
							{
								// Field elements are looked up by appending the field's
								// RelativePath to the row element's path.
								ElementItem itm = fndEl.FindElement(fndEl.Path + fi.RelativePath);
								if (fi != null)
								{
									Hashtable intRet = TelneBex.logic.GetText(fi, itm);
									// Remembers the row element and relative path that later form
									// the detail click's ElementPath.
									if (fi.BelowDepends)
									{
										belowPath = fi.RelativePath;
										trItem = fndEl;
									}
									foreach (string key in intRet.Keys)
										retTab[key] = intRet[key];
								}
							}
						}
					}
					trItems.Add(trItem);
					retvals.Add(retTab);
				}
				#endregion
				// needToTest is set when a next-page click was queued. If this page's first row
				// has the same key count and equal string values as the previous page's first row,
				// the page did not change and the item finishes. An empty row list on either side
				// counts as changed.
				if (needToTest)
				{					
					bool OKTests = true;

					if (retvals.Count > 0 && rext.resultTest.Count > 0)
					{
						if ( ((System.Collections.Hashtable)retvals[0]).Count == ((System.Collections.Hashtable)rext.resultTest[0]).Count)
						{
							foreach (object key in ((System.Collections.Hashtable)retvals[0]).Keys)
							{
								if (Convert.ToString(((System.Collections.Hashtable)retvals[0])[key])!=Convert.ToString(((System.Collections.Hashtable)rext.resultTest[0])[key]))
								{
									OKTests = false;
									break;
								}
							}
						}
						else
							OKTests = false;
					}
					else
						OKTests = false;

					if (OKTests)
					{
						rext.finished=true;
						return;
					}
					needToTest=false;
				}
				// Kept for the next pass's comparison.
				rext.resultTest = new ArrayList();
				rext.resultTest .AddRange(retvals);

				// number of added rows
				int added = 0;
				// An empty page clears outerrow, so values from earlier rows are not carried
				// forward.
				if (retvals.Count==0)
					outerrow.Clear();

				int ii = 0;
				// outerrow accumulates values: this row's keys overwrite older ones, and keys set
				// by a list row stay in place while its detail page is extracted. ii indexes
				// trItems in step with retvals.
				foreach (Hashtable row in retvals )
				{
					if (terminate)
						return;
					
					#region add current row to the outer row
					foreach (string key in row.Keys)
						outerrow[key] = row[key];
					#endregion					
					#region next page stuff
					if (splitBy!=null)
					{
						// nav to see for this record, only if nav desined
						string href =(string) outerrow[splitBy.Name];
						if (href != null)
						{
							#region navine and extracting below
							// Only hrefs that start with javascript:, end in '#' or are absolute
							// http(s) lead to a detail page; other values are passed over. The
							// detail item is the next entry in extractions, which must exist.
							if (href.StartsWith("javascript:") ||
								href.EndsWith("#") ||
								href.StartsWith("http://") ||
								href.StartsWith("https://"))
							{
								// we need to change the nav item to enter this page
								// now well nav, and extract
								TelneBex.ExtractingItem extItmNav = (TelneBex.ExtractingItem) extractions[ extractions.IndexOf (extItem) +1];

								ReExtr rextInter = new ReExtr();
								rextInter.extItem = extItmNav;
								// A form-style detail item becomes a click on the row's element,
								// followed by the list item's navigation, restored from
								// lastNextPage when it was captured. Both NavItems are changed in
								// place.
								if (extItmNav.NavItem is RecorderEngine.FormNavigate)
								{
									((FormNavigate)extItmNav.NavItem).ElementPath = ((ElementItem)trItems[ii]).Path + belowPath;
									rextInter.npNavs.Add(extItmNav.NavItem);
									TelneBex.ExtractingItem extItmHere = (TelneBex.ExtractingItem) extractions[ extractions.IndexOf (extItem)];
									rextInter.FromBelow = true;
									if (lastNextPage!=null)
									{
										extItmHere.NavItem.Headers = lastNextPage.Headers;
										extItmHere.NavItem.PostData = lastNextPage.PostData;
										extItmHere.NavItem.Cookies = lastNextPage.Cookies;
										if (lastNextPage.Url!=null && lastNextPage.Url.Length>0)
											extItmHere.NavItem.Url = lastNextPage.Url;

									}
									rextInter.npNavs.Add(extItmHere.NavItem);
								}
								else
								{
									// Otherwise the detail item's NavItem is replaced by a
									// navigation to href, keeping the frame name for frame
									// navigations. For two specific hosts a fixed Referer header
									// is added.
									if (extItmNav.NavItem is RecorderEngine.FrameNamedNavigate)
									{
										string prevFrame = ((RecorderEngine.FrameNamedNavigate) extItmNav.NavItem).FrameName;
										extItmNav.NavItem = new FrameNamedNavigate(href);
										((RecorderEngine.FrameNamedNavigate) extItmNav.NavItem).FrameName = prevFrame;
										if (href.IndexOf("nrdssearch.realtors.org")!=-1)
										{
											// special nav
											extItmNav.NavItem.Headers = "Referer: http://www.realtor.org/rodesign.nsf/pages/FS_FREALTOR?OpenDocument";

										}
									}
									else
									{
										extItmNav.NavItem = new RecorderEngine.RegularNavigate(href);
										if (href.IndexOf("www.vsv-asg.ch")!=-1)
										{
											// special nav
											extItmNav.NavItem.Headers ="Referer: http://www.vsv-asg.ch/htm/htm_f/activ_members.htm";

										}
									}
								}
								// extract for this path
								do
								{
									if (terminate)
										return;

									// The recursion shares outerrow, so detail rows carry the list
									// row's fields as well.
									ExtractItem(rextInter, outerrow, false);
								}
								while (!rextInter.finished);
							}
							#endregion	
						}										
					}
					else
					{
						#region adding to table
						// A row is dropped once its blank fields exceed half the field count,
						// using integer division. For example, with 5 fields Max is 2: 3 blank
						// fields drop the row, 2 keep it. Values must be strings for the cast
						// below. With no subscriber, the row is still counted as added.
						bool okToAdd = true;
						if (terminate)
							return;
						if (OnResultItem != null)
						{
							ResultItem[] ritms = new ResultItem[outerrow.Count];
							int ind = 0;
							int blankFields = 0;
							int Max = ritms.Length/2;
							foreach (string key in outerrow.Keys)
							{
								ritms[ind] = new ResultItem();
								ritms[ind].Key = key;
								ritms[ind].Value = (string) outerrow[key];
								if (
									ritms[ind].Value == null || 
									ritms[ind].Value.Length == 0 ||
									ritms[ind].Value.Trim() == null ||
									ritms[ind].Value.Trim().Length == 0)
								{
									blankFields ++;
								}
								ind ++;
								if (blankFields > Max)
									okToAdd = false;
							}
							// sending result
							if (okToAdd)
							{
								if (terminate)
									return;
								OnResultItem(this, ritms);
								if (terminate)
									return;
							}
						}

						if (okToAdd)
							added ++;
						#endregion
					}
					#endregion
					if (terminate)
						return;
					#region if we can , download
					try
					{
						// can we carry on with download?
						foreach ( TelneBex.RowItem extRow in extItem.Rows )
						{
							// store it?
							foreach( TelneBex.FieldItem fieldItem in extRow.Fields)
							{
								if (fieldItem.DownloadAsFile)
								{
									string getText = (string) outerrow[fieldItem.Name];
									if ( getText.StartsWith("http://"))
									{
										string fileName = prjSettings.OutputDirectory + "\\" + Path.ChangeExtension( new Veldaren.WebCracker.WebCracker(getText).GetServerModule(), fieldItem.FileExtension).Replace("http://", string.Empty).Replace("/", "-").Replace("\\", "-").Replace(":", string.Empty).Replace("?", string.Empty);
										if ( canSave )
										{
											// download using WebClient 
											System.Net.WebClient web = new System.Net.WebClient();
											web.DownloadFile(getText, fileName);									
											// send an event
											if (OnStatusItem != null)
											{
												OnStatusItem(this, fileName + " saved on disk");
												if (terminate)
													return;
											}
										}
										else
										{
											// send an event
											if (OnStatusItem != null)
											{
												OnStatusItem(this, "Trial version, " + fileName + " not saved on disk");
												if (terminate)
													return;
											}
										}
									}
								}
							}
						}
					}
					catch {}
					#endregion
					ii ++;
					if (terminate)
						return;
				}
				if (terminate)
					return;
				// Reports the count only when at least one row was added.
				if (canSave)
				{
					if (OnStatusItem != null && added > 0)
						OnStatusItem(this, added + " rows added");
				}
				else
				{
					if (OnStatusItem != null && added > 0)
						OnStatusItem(this, added + " rows added. Trial version, rows not saved to disk");
				}
			}
			if (terminate)
				return;
			#region i have a NP
			if (extItem.NextPagePath!=null && extItem.NextPagePath.Length>0)
			{
				#region naviagte to , only if splitBy is removed and satitifes conditions
				extItem.NavItem.Asks.Clear();
				// After detail navigation the browser is on another page, so the list page is
				// replayed first, using the captured request when there is one, retrying after
				// each timeout.
				if (splitBy != null)
				{
					OK = false;
					do
					{
						if (terminate)
							return;
						if (lastNextPage != null)
						{
							extItem.NavItem.Headers =lastNextPage.Headers;
							extItem.NavItem.PostData =lastNextPage.PostData;
							extItem.NavItem.Cookies = lastNextPage.Cookies;
							if (lastNextPage.Url!=null && lastNextPage.Url.Length>0)
								extItem.NavItem.Url = lastNextPage.Url;

						}
						prepareForPlay(extItem);
						navigator.TraceCookies = false;
						navigator.TraceHidden = false;

						DateTime dt = DateTime.Now.AddSeconds(prjSettings.Delay);
						while (dt > DateTime.Now)
							System.Threading.Thread.Sleep(500);
						navigator.AddNavigation(extItem.NavItem);
						try
						{
							waitForNavigationComplete();

							OK = true;
						}
						catch
						{
							if (this.OnStatusItem != null)
								OnStatusItem(this, "timeout elapsed, trying again");

							navigator.ClearWaiter();

							navigator.Play();
						}
					}
					while (!OK);
				}
				#endregion
				// still on this doc
				MainDocument mainDoc = null;
				ElementItem nextEl = null;
				// Stops at the first document with a next element; otherwise mainDoc is left as
				// the last document examined.
				foreach( UserActionsEngine.MainDocument itm in getDocumentForPath(extItem.NextPagePath))
				{
					if (terminate)
						return;

					if (itm != null)
					{
						nextEl = findNextPageItem(itm, extItem);
						mainDoc = itm;
						if (nextEl!=null)
							break;
					}
				}

				// Queues a click on the found element as the only navigation for the next pass and
				// returns with finished unset, so the caller runs another pass.
				if (nextEl!=null)
				{
					// we got our item going
					RecorderEngine.FormNavigate fn = new RecorderEngine.FormNavigate();
					fn.ElementPath = mainDoc.FrameName + nextEl.Path;
					fn.FormData = null;
					fn.EventType = "onclick";
					fn.Url = "onclick";
					needToTest = true;
					navExtUrl = (extItem.NavItem.Url);
					// extract
					rext.npNavs.Clear();
					rext.npNavs.Add(fn);
					return;
				}
				else
				{
					// Without next-page text, the recorded path is clicked even though it was not
					// found. The 40-second wait in the next pass treats a missing page as the end.
					if (extItem.NextPageInner.Length==0 && mainDoc != null)
					{
						RecorderEngine.FormNavigate fn = new RecorderEngine.FormNavigate();
						fn.ElementPath = mainDoc.FrameName + extItem.NextPagePath;
						fn.FormData = null;
						fn.EventType = "onclick";
						fn.Url = "onclick";
						needToTest = true;
						navExtUrl = (extItem.NavItem.Url);
						// extract
						rext.npNavs.Clear();
						rext.npNavs.Add(fn);
						return;
					}
				}
			}
			#endregion

			// Any other item ends here, because no next page was queued.
			if (rext.FromBelow)
			{
				rext.FromBelow=false;
				if (rext.npNavs.Count>0)
					rext.npNavs.RemoveAt(0);
				navigator.Back();
			}
			else
				rext.finished = true;
		}
		/// <summary>
		/// Tries the recorded path first; the fallback rewrite changes NextPagePath permanently.
		/// With NextPageInner set, it collects the matching clickable elements and returns the sole
		/// match, else the recorded element if it is among them, else the first match. It returns
		/// null when nothing matches.
		/// </summary>
		private ElementItem findNextPageItem(MainDocument mainDoc, TelneBex.ExtractingItem extItem)
		{
			if (terminate)
				return null;

			if (mainDoc != null)
			{
				ElementItem fnd = mainDoc.GetItemFromPath("::" + new Regex("::").Split(extItem.NextPagePath, 2)[1]);
				if (fnd == null)
				{
					if (extItem.NextPagePath.IndexOf("::td.3::NEXT.0")!=-1)
					{
						extItem.NextPagePath = extItem.NextPagePath.Replace("::td.3::NEXT.0", "::td.5::NEXT.0");
						fnd = mainDoc.GetItemFromPath("::" + new Regex("::").Split(extItem.NextPagePath, 2)[1]);
					}
				}

				ArrayList arrx = new ArrayList();
				if (extItem.NextPageInner.Length>0)				
					arrx = getAllSimilarNextPage(mainDoc.root, extItem);
				else
					return fnd;// return fnd because we don't care;

				if (arrx.Count == 1)
					return (ElementItem) arrx[0];
				else
				{
					if (fnd != null && arrx.Contains(fnd))
						return fnd;
					else
					{
						if (arrx.Count > 0)
							return (ElementItem) arrx[0];
					}							
				}
			}
			return null;
		}
		/// <summary>
		/// Walks the element tree depth-first, adding each element before its children, so matches
		/// come in document order. An element matches when it can be navigated and its trimmed text
		/// equals NextPageInner, or when both its text and NextPageInner contain "next".
		/// </summary>
		private ArrayList getAllSimilarNextPage(ElementItem startAt, TelneBex.ExtractingItem extItem)
		{
			ArrayList arr = new ArrayList();
			if (TelneBex.logic.CanNavigate(startAt) )
				if (startAt.Node.innerText != null && startAt.Node.innerText.Trim() == extItem.NextPageInner)
					arr.Add(startAt);
				else
					if (startAt.Node.innerText != null && startAt.Node.innerText.Trim().IndexOf("next") != -1 && extItem.NextPageInner.IndexOf("next") != -1)
						arr.Add(startAt);
			if (startAt.Childs != null && startAt.Childs.Length>0)
			{
				foreach (ElementItem el in startAt.Childs)
					arr.AddRange(getAllSimilarNextPage(el, extItem));
			}
			return arr;
		}
		#endregion

		#region player plugs
		/// <summary>
		/// Clearing documents means the waits see only documents from the coming navigation. The
		/// overloads that take an argument also set pauseAt; passing null keeps the previous one.
		/// </summary>
		private void prepareForPlay()
		{
			#region cleanning up
			// clean up
			this.documents.Clear();
			// flags
			this.navigationInProgress = true;
			// for exceptions
			this.lastAction = DateTime.Now;
			#endregion
		}
		private void prepareForPlay(TelneBex.ExtractingItem extItem)
		{
			#region cleanning up
			// clean up
			this.documents.Clear();
			if (extItem!= null)
				this.pauseAt = extItem.NavItem;
			// flags
			this.navigationInProgress = true;
			// for exceptions
			this.lastAction = DateTime.Now;
			#endregion
		}
		private void prepareForPlay(RecorderEngine.Navigate navItem)
		{
			#region cleanning up
			// clean up
			this.documents.Clear();
			if (navItem!= null)
				this.pauseAt = navItem;
			// flags
			this.navigationInProgress = true;
			// for exceptions
			this.lastAction = DateTime.Now;
			#endregion
		}

		/// <summary>
		/// The 20-minute limit counts from lastAction, which every navigator handler refreshes, so
		/// it measures inactivity rather than total time.
		/// </summary>
		private void waitForNavigationComplete()
		{
			// set the timeout counter
			this.lastAction = DateTime.Now;
			// waiting
			while (this.navigationInProgress)
			{
				// check for timeout
				Thread.Sleep(100);
				Application.DoEvents();
				if (lastAction.AddMinutes(20) < DateTime.Now)
					throw new Exception("timeout");
			}
		}
		/// <summary>
		/// The same wait with a 40-second inactivity limit, used where a timeout means there is no
		/// further page.
		/// </summary>
		private void waitForNavigationCompleteFNP()
		{
			// set the timeout counter
			this.lastAction = DateTime.Now;
			// waiting
			while (this.navigationInProgress)
			{
				// check for timeout
				Thread.Sleep(100);
				Application.DoEvents();
				if (lastAction.AddSeconds(40) < DateTime.Now)
					throw new Exception("timeout");
			}
		}

		// get active documnet for path
		private ArrayList getDocumentForPath(string elementPath)
		{
			// Waits for at least one document, then keeps merging newly parsed documents until
			// StopPlaying clears parseDoc. Returns null if an exception occurs.
			try
			{
				// set the timeout counter
				this.lastAction = DateTime.Now;
				// waiting for documents, 20 minutes at most from here (the idle player's passes keep
				// pushing lastAction on); a navigation that gave none by then gives no documents
				DateTime waitUntil = DateTime.Now.AddMinutes(20);
				while (documents.Count == 0)
				{
					Thread.Sleep(100);
					Application.DoEvents();
					if (waitUntil < DateTime.Now)
						return new ArrayList();
				}

				this.parseDoc = true;
				this.MainDocuments = new ArrayList();
				// At least once: the player may end parseDoc before the first look at the documents.
				do
				{
					Thread.Sleep(100);

					// Locks the same SyncRoot as navigator_ParsedDocument, so the list is not
					// changed while it is being copied.
					lock (documents.SyncRoot)
					{
						foreach (UserActionsEngine.MainDocument dcs in documents)
							if (!MainDocuments.Contains(dcs))
								MainDocuments.Add(dcs);
					}
				}
				while (this.parseDoc);
				return MainDocuments;
			}
			catch{}

			return null;
		}
		#endregion

		#region player events
		// before palying playback item event
		private void navigator_BeforePlItem(object sender, RecorderEngine.OnBeforeItemEventArg evArg)
		{			
			// set the timeout counter
			this.lastAction = DateTime.Now;
			// send event
			if (this.OnStatusItem != null)
			{
				if (evArg.NavItem is RecorderEngine.FormNavigate)
					this.OnStatusItem(this, "performs user action: " + ((RecorderEngine.FormNavigate)evArg.NavItem).EventType);		
				else
					this.OnStatusItem(this, "gettings: " + evArg.NavItem.Url);				
			}
		}
		// doc complete
		private void navigator_DocComplete(object sender, RecorderEngine.Navigate navItem, SHDocVw.WebBrowser webAgent, ref bool parseDocument)
		{
			// set the timeout counter
			this.lastAction = DateTime.Now;
			// we need to parse document to store it
			if (this.pauseAt == navItem)
			{
				// Only the pauseAt navigation's document is requested for parsing.
				parseDocument = true;
				Application.DoEvents();
			}
		}
		private void navigator_ParsedDocument(object sender, RecorderEngine.OnAfterParseDocumentEventArg evArg)
		{
			// set the timeout counter
			this.lastAction = DateTime.Now;
			// storing documents
			if (this.pauseAt == evArg.NavItem)
			{
                if (this.OnStatusItem != null)
					this.OnStatusItem(this, "parsing document..");
				// Keeps one document per browser window: a reloaded frame replaces its earlier
				// document instead of adding a second one.
				lock (documents.SyncRoot)
				{
					foreach (UserActionsEngine.MainDocument dcs in documents)
					{
						if (((DispHTMLDocument)dcs.mainDoc).parentWindow == ((DispHTMLDocument)evArg.MainDoc.mainDoc).parentWindow)
						{
							documents.Remove(dcs);
							break;
						}
					}
					this.documents.Add(evArg.MainDoc);
				}
				if (this.OnStatusItem != null)
					this.OnStatusItem(this, "parsing done");
			}
		}
		// stop playing event
		private void navigator_StopPlaying(object sender, RecorderEngine.OnPlayingCompleteEventArg evArg)
		{
			// set the timeout counter
			this.lastAction = DateTime.Now;
			// keep running before killing the thread?
			if (this.extractingInProcess)
				evArg.KillThread = false;
			// stop looking for documents
			this.parseDoc = false;
			// flags
			this.navigationInProgress = false;
		}
		// before navigation
		private void navigator_BeforeNav(object sender, OnBeforeNavigateEventArg evArg)
		{
			if (recordNextPage)
			{
				if (!recordedNextPage)
				{					
					if (evArg.Url .IndexOf('/') != -1 && navExtUrl.IndexOf('/') !=-1)
					{
						if (evArg.Url.Split('/')[0] == navExtUrl.Split('/')[0])
						{
							lastNextPage = new FormNavigate();
							lastNextPage.Url = evArg.Url;
							lastNextPage.PostData = evArg.PostData;
							lastNextPage.Cookies = evArg.Cookies;
							lastNextPage.Headers = evArg.Headers;
							recordedNextPage = true;
						}
					}
					else					
						if (evArg.Url == navExtUrl || (navExtUrl.Length>0 && navExtUrl == "onclick"))
						{
							lastNextPage = new FormNavigate();
							lastNextPage.Url = evArg.Url;
							lastNextPage.PostData = evArg.PostData;
							lastNextPage.Cookies = evArg.Cookies;
							lastNextPage.Headers = evArg.Headers;
							recordedNextPage = true;
						}
				}
			}
			// we don't use cache for documents
			navigator.ClearDocumentsCache();
			// set the timeout counter
			this.lastAction = DateTime.Now;
		}
		// logging
		private void navigator_Logging(object sender, string logStr)
		{
			// set the timeout counter
			this.lastAction = DateTime.Now;
			// Forwards navigator log lines to status subscribers.
			if (this.OnStatusItem != null)
				this.OnStatusItem(this, logStr);
		}
		#endregion
	}
}
