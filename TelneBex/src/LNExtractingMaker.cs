/*
 * Lets the user mark which parts of a web page to extract: rows, a next-page element and per-row
 * columns. ShowPage replays recorded navigations in the shared browser through a Navigator,
 * cancelling every item after the stop navigation, and gathers each parsed document in
 * tempDocuments. When playback stops, those documents are loaded into the Rows and Next page
 * trees, page clicks are hooked, and any earlier ExtractingItem given to PrepareExist is restored
 * before the tabs replace the wait labels. Clicks in a tree or on the page highlight the element
 * in the browser, and Apply turns the current selection back into an ExtractingItem.
 */
#region Using directives

using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using SHDocVw;
using mshtml;
using UserActionsEngine;
using RecorderEngine;
using OleContInterop;
using IERecorder;


#endregion

namespace TelneBex
{
	/// <summary>
	/// Summary description for LNExtractingMaker.
	/// </summary>
	public class LNExtractingMaker : System.Windows.Forms.UserControl
	{
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tpRows;
        private System.Windows.Forms.TabPage tpNextPage;
        private System.Windows.Forms.TabPage tpColumns;
        private LNRecords lnRecords1;
        private LNNextPage lnNextPage1;
        private LNFields lnFields1;
        private System.Windows.Forms.Label lWait;
        private System.Windows.Forms.Label lDownloading;


        /// <summary>
        /// Browser set by ConnectWebBrowser; ShowPage and getDocumentByPath use it, so that call
        /// must come first.
        /// </summary>
        private SHDocVw.WebBrowserClass webAgent = null;
        /// <summary>
        /// The element currently painted as highlighted and its previous inline background color,
        /// kept so unhighlightBlock can put back what was there.
        /// </summary>
        private IHTMLElement highlighted = null;
        private string highlightedcolor = string.Empty;
        /// <summary>
        /// The navigation whose page is edited, set by ShowPage; once BeforePlItem has seen it,
        /// navigationReached is true and later items are cancelled.
        /// </summary>
        private Navigate stopAtNavigation = null;
        private bool navigationReached = false;


        /// <summary>
        /// Documents gathered by navigator_ParsedDocument; every lookup by frame name or by element
        /// searches this list.
        /// </summary>
        private ArrayList tempDocuments = new ArrayList();
        private Hashtable documents = new Hashtable();
        private Navigator navigator = null;
        private HTMLEventHandler htmlEvH = new HTMLEventHandler();
        /// <summary>
        /// Event connection per MainDocument, so a document parsed again is unadvised before being
        /// advised anew, and Dispose can unadvise them all.
        /// </summary>
        private Hashtable adviced = new Hashtable();
        /// <summary>
        /// Earlier extraction from PrepareExist, restored into the editors when playback stops if
        /// its ExtractionExist is true.
        /// </summary>
        private ExtractingItem existItem = null;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public LNExtractingMaker()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();


            // A click on a node in any of the three trees highlights that node's element in the
            // browser page.
            lnFields1.lnhtmLtree1.OnClickEvent += new OnClickEvent(ontreeclick);
            lnNextPage1.lnhtmLtree1.OnClickEvent += new OnClickEvent(ontreeclick);
            lnRecords1.lnhtmLtree1.OnClickEvent += new OnClickEvent(ontreeclick);

            // Page clicks reach this control through htmlEvH once parseDocuments has advised it on
            // a document.
            htmlEvH.OnClick += new onClick(htmlEvH_OnClick);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				// The documents stop delivering clicks to this control.
				foreach(advising advised in adviced.Values)
					if(advised.cookie != -1)
						advised.ConnectionPoint.Unadvise(advised.cookie);
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tpRows = new System.Windows.Forms.TabPage();
            this.lnRecords1 = new TelneBex.LNRecords();
            this.tpNextPage = new System.Windows.Forms.TabPage();
            this.lnNextPage1 = new TelneBex.LNNextPage();
            this.tpColumns = new System.Windows.Forms.TabPage();
            this.lnFields1 = new TelneBex.LNFields();
            this.lWait = new System.Windows.Forms.Label();
            this.lDownloading = new System.Windows.Forms.Label();
            this.tabControl1.SuspendLayout();
            this.tpRows.SuspendLayout();
            this.tpNextPage.SuspendLayout();
            this.tpColumns.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                      this.tpRows,
                                                                                      this.tpNextPage,
                                                                                      this.tpColumns});
            this.tabControl1.Location = new System.Drawing.Point(4, 4);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(280, 364);
            this.tabControl1.TabIndex = 0;
            this.tabControl1.Visible = false;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tpRows
            // 
            this.tpRows.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                 this.lnRecords1});
            this.tpRows.Location = new System.Drawing.Point(4, 22);
            this.tpRows.Name = "tpRows";
            this.tpRows.Size = new System.Drawing.Size(272, 338);
            this.tpRows.TabIndex = 0;
            this.tpRows.Text = "Rows";
            this.tpRows.SizeChanged += new System.EventHandler(this.tpRows_SizeChanged);
            // 
            // lnRecords1
            // 
            this.lnRecords1.Location = new System.Drawing.Point(2, 2);
            this.lnRecords1.Name = "lnRecords1";
            this.lnRecords1.Size = new System.Drawing.Size(268, 332);
            this.lnRecords1.TabIndex = 0;
            // 
            // tpNextPage
            // 
            this.tpNextPage.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                     this.lnNextPage1});
            this.tpNextPage.Location = new System.Drawing.Point(4, 22);
            this.tpNextPage.Name = "tpNextPage";
            this.tpNextPage.Size = new System.Drawing.Size(272, 338);
            this.tpNextPage.TabIndex = 1;
            this.tpNextPage.Text = "Next page action";
            this.tpNextPage.SizeChanged += new System.EventHandler(this.tpNextPage_SizeChanged);
            // 
            // lnNextPage1
            // 
            this.lnNextPage1.Location = new System.Drawing.Point(2, 2);
            this.lnNextPage1.Name = "lnNextPage1";
            this.lnNextPage1.Size = new System.Drawing.Size(268, 332);
            this.lnNextPage1.TabIndex = 0;
            // 
            // tpColumns
            // 
            this.tpColumns.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                    this.lnFields1});
            this.tpColumns.Location = new System.Drawing.Point(4, 22);
            this.tpColumns.Name = "tpColumns";
            this.tpColumns.Size = new System.Drawing.Size(272, 338);
            this.tpColumns.TabIndex = 2;
            this.tpColumns.Text = "Columns";
            this.tpColumns.SizeChanged += new System.EventHandler(this.tpColumns_SizeChanged);
            // 
            // lnFields1
            // 
            this.lnFields1.Location = new System.Drawing.Point(2, 2);
            this.lnFields1.Name = "lnFields1";
            this.lnFields1.Size = new System.Drawing.Size(268, 332);
            this.lnFields1.TabIndex = 0;
            this.lnFields1.VisibleChanged += new System.EventHandler(this.lnFields1_VisibleChanged);
            // 
            // lWait
            // 
            this.lWait.Font = new System.Drawing.Font("Arial", 12.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World, ((System.Byte)(204)));
            this.lWait.Location = new System.Drawing.Point(56, 164);
            this.lWait.Name = "lWait";
            this.lWait.Size = new System.Drawing.Size(200, 24);
            this.lWait.TabIndex = 1;
            this.lWait.Text = "Please wait";
            this.lWait.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lDownloading
            // 
            this.lDownloading.Font = new System.Drawing.Font("Arial", 12.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(204)));
            this.lDownloading.Location = new System.Drawing.Point(56, 116);
            this.lDownloading.Name = "lDownloading";
            this.lDownloading.Size = new System.Drawing.Size(200, 48);
            this.lDownloading.TabIndex = 1;
            this.lDownloading.Text = "Downloading and processing document.";
            this.lDownloading.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // LNExtractingMaker
            // 
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.lDownloading,
                                                                          this.lWait,
                                                                          this.tabControl1});
            this.Name = "LNExtractingMaker";
            this.Size = new System.Drawing.Size(288, 372);
            this.SizeChanged += new System.EventHandler(this.LNExtractingMaker_SizeChanged);
            this.tabControl1.ResumeLayout(false);
            this.tpRows.ResumeLayout(false);
            this.tpNextPage.ResumeLayout(false);
            this.tpColumns.ResumeLayout(false);
            this.ResumeLayout(false);
        }
		#endregion

        public void ConnectWebBrowser(SHDocVw.WebBrowserClass webAgent)
        {
            // The Columns editor is given the same browser.
            this.webAgent = webAgent;
            this.lnFields1.SetWebBrowser(this.webAgent);
        }
        public void PrepareExist(ExtractingItem exItem)
        {
            existItem = exItem;
        }

        public void ShowPage(ArrayList navigations, Navigate stopAt)
        {
            this.stopAtNavigation = stopAt;

            // A new Navigator is made on each call, bound to the browser set by ConnectWebBrowser.
            this.navigator = new Navigator(webAgent);
            navigator.SetNavigations(navigations);
            navigator.BeforePlItem += new OnBeforePlayItem(navigator_BeforePlItem);
            navigator.StopPlaying += new OnPlayingComplete(navigator_StopPlaying);
            navigator.DocComplete += new OnDocumentComplete(navigator_DocComplete);
            navigator.ParsedDocument += new OnAfterParseDocument(navigator_ParsedDocument);

            navigator.BeforeAskParam += new OnBeforeAskParam(navigator_BeforeAskParam);
            
            // Play starts the replay; the handlers above carry the rest of the work, ending in
            // navigator_StopPlaying.
            navigator.Play();
        }

		private void ontreeclick(object sender, ElementItem elemItem)
		{
            highlightBlock(elemItem.Node);
		}
        /// <summary>
        /// Selects the clicked page element in the tree of the open tab, then highlights it in the
        /// page.
        /// </summary>
        private void onclickhtml(IHTMLElement iElem)
        {
            if (tabControl1.SelectedTab == tpRows)
                lnRecords1.lnhtmLtree1.SelectItem(iElem);
            else 
                if (tabControl1.SelectedTab == tpNextPage)
                    lnNextPage1.lnhtmLtree1.SelectItem(iElem);
                else 
                    if (tabControl1.SelectedTab == tpColumns)
                        lnFields1.lnhtmLtree1.SelectItem(iElem);

            highlightBlock(iElem);
        }

        private void highlightBlock(IHTMLElement iElem)
        {
            // Only one element is highlighted at a time: the previous one gets its color back
            // first.
            unhighlightBlock();
            // Errors from the element are ignored; highlighted is set before any of them, so the
            // next call still tries to restore it.
            try
            {
                highlighted = iElem;
                // A background that is missing or not a string is kept as empty, so restoring sets
                // the inline color to empty.
                highlightedcolor = (iElem.style.backgroundColor != null && iElem.style.backgroundColor is string)
                    ? (string)iElem.style.backgroundColor : string.Empty;
                iElem.style.backgroundColor = "#FF7F50";
                iElem.scrollIntoView(true);
            }
            catch { }
        }
        private void unhighlightBlock()
        {
            try
            {
                if (highlighted != null)
                {
                    highlighted.style.backgroundColor = highlightedcolor;
                    highlighted = null;
                    highlightedcolor = string.Empty;
                }
            }
            catch { }
        }

        /// <summary>
        /// Runs before each replayed item. navigationReached is set only after the cancel check, so
        /// the stop item itself still plays and only the items after it are cancelled: for items A,
        /// B (stop), C, A and B play and C is cancelled.
        /// </summary>
        private void navigator_BeforePlItem(object sender, OnBeforeItemEventArg evArg)
        {
            if (navigationReached)
                evArg.Cancel = true;

            if (evArg.NavItem == stopAtNavigation)
                navigationReached = true;
        }

        private void navigator_StopPlaying(object sender, OnPlayingCompleteEventArg evArg)
        {
            // Playback ends on the navigator's thread: the editor is shown on the control's own.
            if (InvokeRequired) { Invoke(new OnPlayingComplete(navigator_StopPlaying), new object[] { sender, evArg }); return; }
            // Documents are loaded and clicks hooked before the restore below, since the restore
            // searches those documents.
            parseDocuments();

            
            // Restores only an extraction marked as made; Apply sets that mark.
            if (existItem != null && existItem.ExtractionExist)
            {
                lnRecords1.percent = existItem.RowPercent;

                try
                {
                    if (existItem.NextPagePath != null && existItem.NextPagePath.Length > 0)
                    {
                        ArrayList docs = new ArrayList();
                        // A stored path is the frame name, then "::" and the path inside that
                        // frame: for "main::a::b" the frame part is "main" and addpath is
                        // "::a::b", as the split with count 2 stops at the first separator. A path
                        // with no "::" makes the [1] index throw, which the catch below reports.
                        docs.AddRange(getDocumentByPath(Regex.Split(existItem.NextPagePath, "::")[0]));
                        string addpath = "::" + new Regex("::").Split(existItem.NextPagePath, 2)[1];
                        ElementItem elFound = null;
                        // Several documents can share a frame name; the first that holds the path
                        // is used.
                        foreach (MainDocument doc in docs)
                        {
                            elFound = doc.GetItemFromPath(addpath);
                            if (elFound != null)
                                break;
                        }

                        if (elFound != null)
                            lnNextPage1.SelectNextPage(elFound);
                    }

                    if (existItem.Rows != null)
                    {
                        bool someRowFound = false;
                        foreach (RowItem row in existItem.Rows)
                        {
                            ArrayList docs = new ArrayList();
                            docs.AddRange(getDocumentByPath(Regex.Split(row.RowPath, "::")[0]));
                            string addpath = "::" + new Regex("::").Split(row.RowPath, 2)[1];
                            ElementItem rowFound = null;
                            MainDocument rowDoc = null;
                            foreach (MainDocument doc in docs)
                            {
                                rowFound = doc.GetItemFromPath(addpath);
                                if (rowFound != null)
                                {
                                    rowDoc = doc;
                                    break;
                                }
                            }
                            if (rowFound != null)
                            {
                                someRowFound = true;
                                lnRecords1.CheckElement(rowFound);
                                
                                // Field paths are relative to their row, so each is appended to
                                // the row's in-frame path and searched only in the document where
                                // the row was found.
                                if (row.Fields != null && row.Fields.Length > 0)
                                {
                                    lnFields1.AddRow(rowFound);
                                    foreach (FieldItem field in row.Fields)
                                    {
                                        string fieldpath = addpath + field.RelativePath;
                                        ElementItem fieldFound = rowDoc.GetItemFromPath(fieldpath);
                                        if (fieldFound != null)
                                        {
                                            // The field is linked to the element and row found now
                                            // before the Columns editor receives it.
                                            field.ElItem = fieldFound;
                                            field.parentRow = rowFound;
                                            lnFields1.AddFieldItem(field, rowFound);
                                        }
                                    }
                                    
                                }
                            }
                        }
                        // Similar rows are checked once, after all stored rows are in place, and
                        // only if at least one of them was found.
                        if (someRowFound)
                            lnRecords1.CheckAllSimilars();
                    }

                    
                }
                catch (Exception ex)
                {
                    // Any failure while restoring is shown in a message box; the tabs are still
                    // shown below.
                    MessageBox.Show(ex.Message + ":::" + ex.StackTrace);
                }

            }
   

            // The wait labels give way to the tabs only here, so editing starts after the
            // documents are loaded.
            lWait.Visible = false;
            lDownloading.Visible = false;
            tabControl1.Visible = true;
        }

        /// <summary>
        /// Finds the live frame for the name in the browser's top document, reads its window name
        /// (empty if missing or unreadable) and returns every collected document with that
        /// FrameName, possibly none.
        /// </summary>
        private ArrayList getDocumentByPath(string path)
        {
            HTMLDocument doc = Navigator.getNamedFrame(path, (HTMLDocument)webAgent.Document);
            string framename = string.Empty;
            try 
            {
                framename = (((DispHTMLDocument)doc).parentWindow.name != null) ? ((DispHTMLDocument)doc).parentWindow.name : string.Empty;
            }
            catch {}
            
            ArrayList retList = new ArrayList();

            foreach (MainDocument htD in tempDocuments)
                if (htD.FrameName == framename)
                    retList.Add(htD);

            return retList;
        }

        /// <summary>
        /// Asks the navigator to parse only the page of the stop navigation, and processes pending
        /// window messages before parsing goes on.
        /// </summary>
        private void navigator_DocComplete(object sender, Navigate navItem, SHDocVw.WebBrowser webAgent, ref bool parseDocument)
        {
            if (stopAtNavigation == navItem)
            {
                parseDocument = true;
                Application.DoEvents();
            }

        }
        /// <summary>
        /// Loads each collected document into the Rows and Next page trees. Click events are hooked
        /// only on documents with no frames or with iframes, so a frameset with neither gets none.
        /// A failure on one document is shown and the loop goes on to the next.
        /// </summary>
        private void parseDocuments()
        {
            foreach (MainDocument htDoc in tempDocuments)
            {
                try
                {
                    string frameName = htDoc.FrameName;
                    lnRecords1.lnhtmLtree1.SetData(htDoc, frameName);
                    lnNextPage1.lnhtmLtree1.SetData(htDoc, frameName);


                    if (((DispHTMLDocument)htDoc.mainDoc).frames == null || ((DispHTMLDocument)htDoc.mainDoc).frames.length <= 0 ||
                        ((DispHTMLDocument)htDoc.mainDoc).getElementsByTagName("iframe").length > 0 )
                    {
                        advising advised;
                        // A document seen before is unadvised first so its clicks never arrive
                        // twice; cookie -1 marks a connection never made.
                        if (adviced.ContainsKey(htDoc))
                        {
                            advised = (advising)adviced[htDoc];
                            if (advised.cookie != -1)
                                advised.ConnectionPoint.Unadvise(advised.cookie);
                        }
                        else
                        {
                            advised = new advising();
                            advised.cookie = -1;
                        }


                        // Clicks arrive by advising htmlEvH on the document's HTMLDocumentEvents2
                        // connection point; the cookie is stored for the later Unadvise.
                        UCOMIConnectionPointContainer icpc = (UCOMIConnectionPointContainer)htDoc.mainDoc;
                        Guid guid = typeof(HTMLDocumentEvents2).GUID;
                        icpc.FindConnectionPoint(ref guid, out advised.ConnectionPoint);
                        advised.ConnectionPoint.Advise(htmlEvH, out advised.cookie);
                        adviced[htDoc] = advised;

                    }
                }
                catch(Exception ex)
                {
                    MessageBox.Show(ex.Message + " :: " + ex.StackTrace);
                }
            }

        }

        /// <summary>
        /// Searches depth first from startAt for the document whose window name equals htDoc's,
        /// recursing into each embedded object as a browser frame; returns null if none matches or
        /// any COM call throws.
        /// </summary>
        private HTMLDocument findFrame(HTMLDocument htDoc, HTMLDocument startAt)
        {
            if (((DispHTMLDocument)htDoc).parentWindow.name == ((DispHTMLDocument)startAt).parentWindow.name)
                return startAt;
            else
            {
                try
                {
                    IOleContainer cont = (IOleContainer)startAt;
                    IEnumUnknown Enum = null;
                    cont.EnumObjects(1, out Enum);
                    Object obj = null;
                    while (true)
                    {
                        uint fetched;
                        // Objects are fetched one at a time until the enumerator returns none.
                        Enum.RemoteNext(1, out obj, out fetched);
                        if (fetched > 0)
                        {
                            IWebBrowser2 frame = (IWebBrowser2)obj;
                            HTMLDocument found = findFrame(htDoc, (HTMLDocument)frame.Document);
                            if (found != null)
                                return found;
                        }
                        else
                            break;
                    }
                }
                catch{}

                return null;
            }
        }
        /// <summary>
        /// For the stop navigation, a document from the same window is removed first, so a reparsed
        /// frame replaces its older copy instead of adding a second one. Every parsed document is
        /// then added, whatever its navigation.
        /// </summary>
        private void navigator_ParsedDocument(object sender, OnAfterParseDocumentEventArg evArg)
        {
            if (stopAtNavigation == evArg.NavItem)
            {
                foreach (MainDocument htDoc in tempDocuments)
                    if (((DispHTMLDocument)htDoc.mainDoc).parentWindow == ((DispHTMLDocument)evArg.MainDoc.mainDoc).parentWindow)
                    {
                        tempDocuments.Remove(htDoc);
                        break;
                    }
            }
            tempDocuments.Add(evArg.MainDoc);
        }

        
        /// <summary>
        /// Passes clicks that have a source element to onclickhtml; always returns false.
        /// </summary>
        private bool htmlEvH_OnClick(IHTMLEventObj arg)
        {
            if (arg.srcElement != null)
                onclickhtml(arg.srcElement);
            return false;
        }

        /// <summary>
        /// Keeps the tabs 8 pixels smaller than the control: at the designer size 288x372 the tab
        /// control is 280x364.
        /// </summary>
        private void LNExtractingMaker_SizeChanged(object sender, System.EventArgs e)
        {
            Size s = tabControl1.Size;
            s.Width = this.Size.Width - 8;
            s.Height = this.Size.Height - 8;
            tabControl1.Size = s;
        }

        /// <summary>
        /// The editor is 4 narrower and 6 shorter than its page, so 272x338 gives 268x332; the next
        /// two handlers do the same for their pages.
        /// </summary>
        private void tpRows_SizeChanged(object sender, System.EventArgs e)
        {
            Size s = lnRecords1.Size;
            s.Width = tpRows.Size.Width - 4;
            s.Height = tpRows.Size.Height - 6;
            lnRecords1.Size = s;
        }

        private void tpNextPage_SizeChanged(object sender, System.EventArgs e)
        {
            Size s = lnNextPage1.Size;
            s.Width = tpNextPage.Size.Width - 4;
            s.Height = tpNextPage.Size.Height - 6;
            lnNextPage1.Size = s;
        }

        private void tpColumns_SizeChanged(object sender, System.EventArgs e)
        {
            Size s = lnFields1.Size;
            s.Width = tpColumns.Size.Width - 4;
            s.Height = tpColumns.Size.Height - 6;
            lnFields1.Size = s;
        }

        private void lnFields1_VisibleChanged(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Builds a new ExtractingItem from the current selection. Each checked row stores its
        /// frame name plus element path, the form the restore splits at "::", and the fields chosen
        /// for that row. A next-page element, if any, is stored the same way with its trimmed text.
        /// ExtractionExist is set so that this item, passed to PrepareExist, is restored.
        /// </summary>
        public ExtractingItem Apply()
        {
            ExtractingItem exItem = new ExtractingItem();
            exItem.NavItem = this.stopAtNavigation;
            ArrayList rowElements = this.lnRecords1.GetRows();
            RowItem[] rowitems = new RowItem[rowElements.Count];
            for (int i = 0; i < rowElements.Count; i++)
            {
                ElementItem elem = (ElementItem)rowElements[i];
                rowitems[i] = new RowItem();
                rowitems[i].RowPath = getDocumentByElement(elem).FrameName + elem.Path;
                rowitems[i].Fields = this.lnFields1.GetFieldItems(elem);
            }
            exItem.Rows = rowitems;
            exItem.RowPercent = lnRecords1.percent;

            if (lnNextPage1.NextPageElement != null)
            {
                exItem.NextPagePath = getDocumentByElement(lnNextPage1.NextPageElement).FrameName + lnNextPage1.NextPageElement.Path;
                if (lnNextPage1.NextPageElement.Node.innerText != null)
                    exItem.NextPageInner = lnNextPage1.NextPageElement.Node.innerText.Trim();
                else
                    exItem.NextPageInner = string.Empty;
            }
            exItem.ExtractionExist = true;
            return exItem;
        }

        /// <summary>
        /// Returns the first collected document containing the element, or null if none does.
        /// </summary>
        private MainDocument getDocumentByElement(ElementItem elItem)
        {
            foreach (MainDocument htDoc in tempDocuments)
            {
                if (htDoc.IsContains(elItem))
                    return htDoc;
            }

            return null;
        }

        /// <summary>
        /// Collects parameter values in a modal form before the navigator goes on; the form is
        /// disposed once closed.
        /// </summary>
        private void navigator_BeforeAskParam(object sender, AskParam[] askItem)
        {
            AskParamForm aForm = new AskParamForm(askItem);
            aForm.ShowDialog();
            aForm.Dispose();
        }

        /// <summary>
        /// Entering the Columns tab refills its row list from the rows checked in the Rows tree.
        /// With none checked, the Rows tab is selected again; that fires this handler again, but
        /// the Columns editor is then hidden so nothing repeats. The row percent is passed on
        /// either way.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (lnFields1.Visible)
            {
                ArrayList rows = lnRecords1.lnhtmLtree1.GetExtractionElements();
                if (rows != null && rows.Count > 0)
                {
                    lnFields1.ClearRows();
                    foreach (ElementItem row in rows)
                        lnFields1.AddRow(row);
                }
                else 
                {
                    tabControl1.SelectedTab = tpRows;
                    MessageBox.Show("Please select rows first");
                }

                this.lnFields1.Percent = lnRecords1.percent;
            }
        }
        /// <summary>
        /// One document's event connection: its connection point and the Advise cookie, which is -1
        /// until advised.
        /// </summary>
        private class advising
        {
            internal UCOMIConnectionPoint ConnectionPoint;
            internal int cookie;
        }
	}
}
