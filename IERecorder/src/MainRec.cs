/*
 * A vertical browser side panel that records a run of page navigations, lists them in a tree, and
 * plays them back once or many times. The shared state is the navigations list. Recording, loading
 * and the multiple run wizard each replace it. BuildTree mirrors it into trMain, and each node's
 * Tag holds its Navigate item, so view, edit and delete act on the list through those tags. The
 * recorder and player engines are built in MainRec_ExplorerAttached. Player, multiple run and
 * blocking events reach the panel through Invoke. needToSave and bSave.Enabled together track
 * whether the list has unsaved changes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using System.Web;
using System.Threading;
using Microsoft.Win32;
using BandObjectLib;
using RecorderEngine;
using UserActionsEngine;


namespace IERecorder
{
	/// <summary>
	/// Summary description for MainRec.
	/// </summary>
	[Guid("CA912B52-95F4-4f7d-8767-601481164F3F"),
	BandObject("IE Recorder", BandObjectStyle.Vertical, HelpText="Records and plays navigations")]
	public class MainRec : BandObject
	{
		/// <summary>
		/// The current steps, as Navigate items. Recording, load and the wizard replace the whole
		/// list. Tree node Tags point at its items, so deletion finds an item by reference.
		/// </summary>
		ArrayList navigations = new ArrayList();
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button bPlay;
		private System.Windows.Forms.Button bRec;
		private System.Windows.Forms.Button bOptions;
		private System.Windows.Forms.TreeView trMain;
		private System.Windows.Forms.Button bLoad;
		private System.Windows.Forms.Button bSave;
		private System.Windows.Forms.Button bClose;
		/// <summary>
		/// This instance saves and reloads the settings and keeps the recent file list. The
		/// settings themselves are read through the static ConfigurationKeeper.appSet.
		/// </summary>
		ConfigurationKeeper confKeep = new ConfigurationKeeper();
		/// <summary>
		/// Set after recording or an edit; cleared by load, save and close. StopPlaying reads it to
		/// turn save back on, because playback disables save.
		/// </summary>
		bool needToSave = false;
		
		Navigator navEng;
		Recorder recEng;
		LoggingEngine recLog;
		LoggingEngine playLog;
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.StatusBarPanel stMode;
		private System.Windows.Forms.StatusBarPanel stHelp;
		private System.Windows.Forms.StatusBarPanel stCount;
		private System.Windows.Forms.ContextMenu conEdit;
		private System.Windows.Forms.MenuItem mEdit;
		private System.Windows.Forms.MenuItem mView;
		internal System.Windows.Forms.ImageList imgIcs;
		private System.Windows.Forms.MenuItem mServEdit;
		private System.Windows.Forms.MenuItem mDelete;
		private System.Windows.Forms.Button bRecent;
		private System.Windows.Forms.Button bDelete;
		private System.Windows.Forms.Button bView;
		private System.Windows.Forms.Button bEdit;
		private System.Windows.Forms.Button bMultiple;

		/// <summary>
		/// The navigator handlers are held in fields so bMultiple_Click can detach two of them and
		/// mrn_OnStop can attach the same ones again.
		/// </summary>
		OnPlayingComplete onPlayingComplete;
		OnBeforeNavigate onBeforeNavigate;
		OnBeforePlayItem onBeforePlayItem;
		OnDocumentComplete onDocumentComplete;
		OnBeforeAskParam onBeforeAskParam;
		OnLogging onLogging;
		/// <summary>
		/// Wraps navEng for repeated runs and is built together with it in
		/// MainRec_ExplorerAttached.
		/// </summary>
		MultiRunNavigator mrn;


		/// <summary>
		/// Save, close and play start disabled because there are no steps yet. The logs folder is
		/// made under the application path, and rec.log and play.log are opened. They must exist
		/// before MainRec_ExplorerAttached, which subscribes their LogReceiver methods. The
		/// parameterless constructor repeats these steps, so a change here belongs in both.
		/// </summary>
		public MainRec(IContainer container)
		{
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			container.Add(this);
			InitializeComponent();
			bSave.Enabled = false;
			bClose.Enabled = false;
			bPlay.Enabled = false;
			
			//Set the Title in the Explorer Bar
			this.Title += " "+this.ProductVersion;
			if(!Directory.Exists( ConfigurationKeeper.appSet.pathApplication + @"\logs" ))
			{
				Directory.CreateDirectory( ConfigurationKeeper.appSet.pathApplication + @"\logs" );
			}
			recLog  = new LoggingEngine( ConfigurationKeeper.appSet.pathApplication + @"\logs\rec.log" );
			playLog = new LoggingEngine( ConfigurationKeeper.appSet.pathApplication + @"\logs\play.log" );

		}
		public MainRec()
		{
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			InitializeComponent();

			bSave.Enabled = false;
			bClose.Enabled = false;
			bPlay.Enabled = false;
			
			//Set the Title in the Explorer Bar
			this.Title += " "+this.ProductVersion;
			if(!Directory.Exists( ConfigurationKeeper.appSet.pathApplication + @"\logs" ))
			{
				Directory.CreateDirectory( ConfigurationKeeper.appSet.pathApplication + @"\logs" );
			}
			recLog  = new LoggingEngine( ConfigurationKeeper.appSet.pathApplication + @"\logs\rec.log" );
			playLog = new LoggingEngine( ConfigurationKeeper.appSet.pathApplication + @"\logs\play.log" );
		}
		/// <summary>
		/// components owns the image list, so the list is released here along with the panel.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainRec));
			this.bPlay = new System.Windows.Forms.Button();
			this.imgIcs = new System.Windows.Forms.ImageList(this.components);
			this.bRec = new System.Windows.Forms.Button();
			this.bOptions = new System.Windows.Forms.Button();
			this.bLoad = new System.Windows.Forms.Button();
			this.bSave = new System.Windows.Forms.Button();
			this.bClose = new System.Windows.Forms.Button();
			this.trMain = new System.Windows.Forms.TreeView();
			this.conEdit = new System.Windows.Forms.ContextMenu();
			this.mEdit = new System.Windows.Forms.MenuItem();
			this.mView = new System.Windows.Forms.MenuItem();
			this.mServEdit = new System.Windows.Forms.MenuItem();
			this.mDelete = new System.Windows.Forms.MenuItem();
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.stMode = new System.Windows.Forms.StatusBarPanel();
			this.stCount = new System.Windows.Forms.StatusBarPanel();
			this.stHelp = new System.Windows.Forms.StatusBarPanel();
			this.bRecent = new System.Windows.Forms.Button();
			this.bDelete = new System.Windows.Forms.Button();
			this.bView = new System.Windows.Forms.Button();
			this.bEdit = new System.Windows.Forms.Button();
			this.bMultiple = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.stMode)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.stCount)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.stHelp)).BeginInit();
			this.SuspendLayout();
			// 
			// bPlay
			// 
			this.bPlay.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.bPlay.ImageIndex = 4;
			this.bPlay.ImageList = this.imgIcs;
			this.bPlay.Location = new System.Drawing.Point(72, 2);
			this.bPlay.Name = "bPlay";
			this.bPlay.Size = new System.Drawing.Size(58, 20);
			this.bPlay.TabIndex = 0;
			this.bPlay.Text = "     play";
			this.bPlay.Click += new System.EventHandler(this.bPlay_Click);
			this.bPlay.MouseEnter += new System.EventHandler(this.bPlay_MouseEnter);
			this.bPlay.MouseLeave += new System.EventHandler(this.trMain_MouseLeave);
			// 
			// imgIcs
			// 
			this.imgIcs.ImageSize = new System.Drawing.Size(16, 16);
			this.imgIcs.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgIcs.ImageStream")));
			this.imgIcs.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// bRec
			// 
			this.bRec.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.bRec.ImageIndex = 7;
			this.bRec.ImageList = this.imgIcs;
			this.bRec.Location = new System.Drawing.Point(4, 2);
			this.bRec.Name = "bRec";
			this.bRec.Size = new System.Drawing.Size(64, 20);
			this.bRec.TabIndex = 0;
			this.bRec.Text = "rec";
			this.bRec.Click += new System.EventHandler(this.bRec_Click);
			this.bRec.MouseEnter += new System.EventHandler(this.bRec_MouseEnter);
			this.bRec.MouseLeave += new System.EventHandler(this.trMain_MouseLeave);
			// 
			// bOptions
			// 
			this.bOptions.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.bOptions.ImageIndex = 1;
			this.bOptions.ImageList = this.imgIcs;
			this.bOptions.Location = new System.Drawing.Point(148, 1);
			this.bOptions.Name = "bOptions";
			this.bOptions.Size = new System.Drawing.Size(64, 20);
			this.bOptions.TabIndex = 0;
			this.bOptions.Text = "      options";
			this.bOptions.Click += new System.EventHandler(this.bOptions_Click);
			this.bOptions.MouseEnter += new System.EventHandler(this.bOptions_MouseEnter);
			this.bOptions.MouseLeave += new System.EventHandler(this.trMain_MouseLeave);
			// 
			// bLoad
			// 
			this.bLoad.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.bLoad.ImageIndex = 3;
			this.bLoad.ImageList = this.imgIcs;
			this.bLoad.Location = new System.Drawing.Point(72, 24);
			this.bLoad.Name = "bLoad";
			this.bLoad.Size = new System.Drawing.Size(58, 20);
			this.bLoad.TabIndex = 0;
			this.bLoad.Text = "    load";
			this.bLoad.Click += new System.EventHandler(this.bLoad_Click);
			this.bLoad.MouseEnter += new System.EventHandler(this.bLoad_MouseEnter);
			this.bLoad.MouseLeave += new System.EventHandler(this.trMain_MouseLeave);
			// 
			// bSave
			// 
			this.bSave.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.bSave.ImageIndex = 6;
			this.bSave.ImageList = this.imgIcs;
			this.bSave.Location = new System.Drawing.Point(148, 24);
			this.bSave.Name = "bSave";
			this.bSave.Size = new System.Drawing.Size(64, 20);
			this.bSave.TabIndex = 0;
			this.bSave.Text = "    save";
			this.bSave.Click += new System.EventHandler(this.bSave_Click);
			this.bSave.MouseEnter += new System.EventHandler(this.bSave_MouseEnter);
			this.bSave.MouseLeave += new System.EventHandler(this.trMain_MouseLeave);
			// 
			// bClose
			// 
			this.bClose.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.bClose.ImageIndex = 0;
			this.bClose.ImageList = this.imgIcs;
			this.bClose.Location = new System.Drawing.Point(3, 24);
			this.bClose.Name = "bClose";
			this.bClose.Size = new System.Drawing.Size(65, 20);
			this.bClose.TabIndex = 0;
			this.bClose.Text = "    close";
			this.bClose.Click += new System.EventHandler(this.bClose_Click);
			this.bClose.MouseEnter += new System.EventHandler(this.bClose_MouseEnter);
			this.bClose.MouseLeave += new System.EventHandler(this.trMain_MouseLeave);
			// 
			// trMain
			// 
			this.trMain.ContextMenu = this.conEdit;
			this.trMain.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.trMain.HideSelection = false;
			this.trMain.ImageIndex = -1;
			this.trMain.Location = new System.Drawing.Point(0, 48);
			this.trMain.Name = "trMain";
			this.trMain.SelectedImageIndex = -1;
			this.trMain.Size = new System.Drawing.Size(216, 120);
			this.trMain.TabIndex = 10;
			this.trMain.MouseDown += new System.Windows.Forms.MouseEventHandler(this.trMain_MouseDown);
			this.trMain.MouseEnter += new System.EventHandler(this.trMain_MouseEnter);
			this.trMain.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.trMain_AfterSelect);
			this.trMain.MouseLeave += new System.EventHandler(this.trMain_MouseLeave);
			// 
			// conEdit
			// 
			this.conEdit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.mEdit,
																					this.mView,
																					this.mServEdit,
																					this.mDelete});
			this.conEdit.Popup += new System.EventHandler(this.conEdit_Popup);
			// 
			// mEdit
			// 
			this.mEdit.Index = 0;
			this.mEdit.Text = "edit1";
			// 
			// mView
			// 
			this.mView.Index = 1;
			this.mView.Text = "view";
			this.mView.Click += new System.EventHandler(this.mView_Click);
			// 
			// mServEdit
			// 
			this.mServEdit.Index = 2;
			this.mServEdit.Text = "edit";
			this.mServEdit.Click += new System.EventHandler(this.mServEdit_Click);
			// 
			// mDelete
			// 
			this.mDelete.Index = 3;
			this.mDelete.Text = "delete";
			this.mDelete.Click += new System.EventHandler(this.mDelete_Click);
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 194);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																						  this.stMode,
																						  this.stCount,
																						  this.stHelp});
			this.statusBar1.ShowPanels = true;
			this.statusBar1.Size = new System.Drawing.Size(228, 22);
			this.statusBar1.SizingGrip = false;
			this.statusBar1.TabIndex = 5;
			// 
			// stMode
			// 
			this.stMode.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.stMode.Text = " idle ";
			this.stMode.ToolTipText = "Mode";
			this.stMode.Width = 55;
			// 
			// stCount
			// 
			this.stCount.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.stCount.Text = "0";
			this.stCount.ToolTipText = "Count";
			this.stCount.Width = 35;
			// 
			// stHelp
			// 
			this.stHelp.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.stHelp.ToolTipText = "Help";
			this.stHelp.Width = 140;
			// 
			// bRecent
			// 
			this.bRecent.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.bRecent.ImageIndex = 13;
			this.bRecent.ImageList = this.imgIcs;
			this.bRecent.Location = new System.Drawing.Point(130, 24);
			this.bRecent.Name = "bRecent";
			this.bRecent.Size = new System.Drawing.Size(16, 20);
			this.bRecent.TabIndex = 11;
			this.bRecent.Click += new System.EventHandler(this.bRecent_Click);
			this.bRecent.MouseEnter += new System.EventHandler(this.bRecent_MouseEnter);
			this.bRecent.MouseLeave += new System.EventHandler(this.trMain_MouseLeave);
			// 
			// bDelete
			// 
			this.bDelete.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.bDelete.ImageIndex = 12;
			this.bDelete.ImageList = this.imgIcs;
			this.bDelete.Location = new System.Drawing.Point(144, 172);
			this.bDelete.Name = "bDelete";
			this.bDelete.Size = new System.Drawing.Size(68, 20);
			this.bDelete.TabIndex = 0;
			this.bDelete.Text = "      delete";
			this.bDelete.Visible = false;
			this.bDelete.Click += new System.EventHandler(this.bDelete_Click);
			// 
			// bView
			// 
			this.bView.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.bView.ImageIndex = 9;
			this.bView.ImageList = this.imgIcs;
			this.bView.Location = new System.Drawing.Point(4, 172);
			this.bView.Name = "bView";
			this.bView.Size = new System.Drawing.Size(68, 20);
			this.bView.TabIndex = 0;
			this.bView.Text = "    view";
			this.bView.Visible = false;
			this.bView.Click += new System.EventHandler(this.bView_Click);
			// 
			// bEdit
			// 
			this.bEdit.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.bEdit.ImageIndex = 11;
			this.bEdit.ImageList = this.imgIcs;
			this.bEdit.Location = new System.Drawing.Point(76, 172);
			this.bEdit.Name = "bEdit";
			this.bEdit.Size = new System.Drawing.Size(64, 20);
			this.bEdit.TabIndex = 0;
			this.bEdit.Text = "   edit";
			this.bEdit.Visible = false;
			this.bEdit.Click += new System.EventHandler(this.bEdit_Click);
			// 
			// bMultiple
			// 
			this.bMultiple.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.bMultiple.ImageIndex = 14;
			this.bMultiple.ImageList = this.imgIcs;
			this.bMultiple.Location = new System.Drawing.Point(130, 2);
			this.bMultiple.Name = "bMultiple";
			this.bMultiple.Size = new System.Drawing.Size(16, 20);
			this.bMultiple.TabIndex = 11;
			this.bMultiple.Click += new System.EventHandler(this.bMultiple_Click);
			this.bMultiple.MouseEnter += new System.EventHandler(this.bMultiple_MouseEnter);
			this.bMultiple.MouseLeave += new System.EventHandler(this.trMain_MouseLeave);
			// 
			// MainRec
			// 
			this.Controls.Add(this.bRecent);
			this.Controls.Add(this.statusBar1);
			this.Controls.Add(this.trMain);
			this.Controls.Add(this.bPlay);
			this.Controls.Add(this.bRec);
			this.Controls.Add(this.bOptions);
			this.Controls.Add(this.bLoad);
			this.Controls.Add(this.bSave);
			this.Controls.Add(this.bClose);
			this.Controls.Add(this.bDelete);
			this.Controls.Add(this.bView);
			this.Controls.Add(this.bEdit);
			this.Controls.Add(this.bMultiple);
			this.MinSize = new System.Drawing.Size(232, 214);
			this.Name = "MainRec";
			this.Size = new System.Drawing.Size(228, 216);
			this.Title = "Veldaren IE Recorder";
			this.ExplorerAttached += new System.EventHandler(this.MainRec_ExplorerAttached);
			this.SizeChanged += new System.EventHandler(this.MainRec_SizeChanged);
			((System.ComponentModel.ISupportInitialize)(this.stMode)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.stCount)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.stHelp)).EndInit();
			this.ResumeLayout(false);

		}
		#region "Events"
		/// <summary>
		/// The browser is only reachable from here on, so both engines are created now. Recorded
		/// items reach the tree live through BeforeAddItem, and blocking windows go through
		/// recEng_BeforeBlock and recEng_BeforeUnBlock. Recorder messages go to rec.log. The
		/// navigator gets its own handlers and play.log.
		/// </summary>
		private void MainRec_ExplorerAttached(object sender, System.EventArgs e)
		{
			recEng  = new Recorder(this.Explorer);
			recEng.BeforeAddNav	+= new OnBeforeAddingNavigate(this.BeforeAddItem);
			recEng.BeforeNav	+= new OnBeforeNavigate(this.recEng_BeforeNav);
			recEng.DocComplete	+= new OnDocumentComplete(this.recEng_DocComplete);
			recEng.BeforeBlock	+= new OnBeforeBlock(recEng_BeforeBlock);
			recEng.BeforeUnBlock+= new OnBeforeUnBlock(recEng_BeforeUnBlock);
			recEng.Logging		+= new OnLogging(recLog.LogReceiver);
			navEng  = new Navigator(this.Explorer);
			mrn = new MultiRunNavigator(navEng);
			mrn.OnStop += new OnEmptyEvent(mrn_OnStop);
			onPlayingComplete	= new OnPlayingComplete(StopPlaying);
			onBeforeNavigate	= new OnBeforeNavigate(navEng_BeforeNav);
			onBeforePlayItem	= new OnBeforePlayItem(navEng_BeforePlItem);
			onDocumentComplete	= new OnDocumentComplete(navEng_DocComplete);
			onBeforeAskParam	= new OnBeforeAskParam(navEng_BeforeAskParam);
			onLogging			= new OnLogging(playLog.LogReceiver);
			navEng.StopPlaying += onPlayingComplete;
			navEng.BeforeNav   += onBeforeNavigate;
			navEng.BeforePlItem+= onBeforePlayItem;
			navEng.DocComplete += onDocumentComplete;
			navEng.BeforeAskParam += onBeforeAskParam;
			navEng.Logging		+= onLogging;
		}
		//Anchor the treeview on resize
		private void MainRec_SizeChanged(object sender, System.EventArgs e)
		{
			// 72 pixels leave room for the two button rows above and the status bar below,
			// 92 while the view, edit and delete row is shown, as in trMain_AfterSelect.
			trMain.Height = this.Height-(trMain.SelectedNode != null ? 92 : 72);
			// The view, edit and delete row sits 42 pixels above the bottom, just over the 22
			// pixel status bar.
			bView.Location = new Point(bView.Location.X,Height-42);
			bEdit.Location= new Point(bEdit.Location.X,Height-42);
			bDelete.Location= new Point(bDelete.Location.X,Height-42);
		}
		private void bLoad_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.RestoreDirectory = true;
			ofd.Filter = "Recorder saves|*.xml";
			if(ofd.ShowDialog()==DialogResult.OK)
			{
				load(ofd.FileName);
			}
		}
		/// <summary>
		/// A loaded list counts as saved. Record, load and recent stay off until close, so only one
		/// list is open at a time.
		/// </summary>
		private void load( string filename )
		{
			navigations	= RecorderEngine.SavingEngine.Load(filename);
			bLoad.Enabled  = false;
			bRecent.Enabled = false;
			bRec.Enabled  = false;
			bPlay.Enabled = true;
			bClose.Enabled = true;
			needToSave = false;
			this.BuildTree();
		}
		/// <summary>
		/// Nothing changes on cancel, and bSave stays enabled; bClose_Click relies on that. A saved
		/// file is added to the recent list.
		/// </summary>
		private void bSave_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog sfd = new SaveFileDialog();
			sfd.CheckPathExists= true;
			sfd.DefaultExt= "xml";
			sfd.Filter= "Recorder saves|*.xml";
			sfd.RestoreDirectory= true;
			if(sfd.ShowDialog() == DialogResult.OK)
			{
				SavingEngine.Save(sfd.FileName,navigations);
				bSave.Enabled=false;
				needToSave = false;
				confKeep.AddRecent(sfd.FileName);
			}
		}
		/// <summary>
		/// InRec decides which way the button toggles. On stop, the recorded list is taken over and
		/// record stays off until close. An empty recording closes at once. Its count is 0, so
		/// bClose_Click asks nothing.
		/// </summary>
		private void bRec_Click(object sender, System.EventArgs e)
		{
			//weather to stop recording or not
			if(recEng.InRec)
			{
				bRec.ImageIndex=7;
				recEng.StopRecording();
				navigations = recEng.GetNavigations();
				bClose.Enabled =true;
				bSave.Enabled=true;
				bRec.Text="rec";
				bRec.Enabled= false;
				bOptions.Enabled=true;
				needToSave = true;
				this.stMode.Text="idle";
				if(navigations.Count > 0)
				{
					bPlay.Enabled = true;
					BuildTree();
				}
				else this.bClose_Click(null,null);

			}
			else
			{
				bRec.ImageIndex=8;
				bRec.Text="stop";
				bLoad.Enabled=false;
				bRecent.Enabled=false;
				bOptions.Enabled=false;

				this.stMode.Text="recording";
				// The settings are copied from appSet at every start, so option changes apply to
				// the next recording. Options stay disabled while recording.
				recEng.TraceFrameset	= ConfigurationKeeper.appSet.TraceFrameset;
				recEng.TraceUserAction	= ConfigurationKeeper.appSet.TraceUserAction;
				recEng.EnableBlock		= ConfigurationKeeper.appSet.EnableBlock;
				recEng.EnableLogging	= ConfigurationKeeper.appSet.EnableLogging;
				recEng.StartRecording();
			}
		}
		/// <summary>
		/// A save is offered only when there are unsaved steps. Answering no, or saving
		/// successfully, clears the list and puts every button back to the idle state.
		/// </summary>
		private void bClose_Click(object sender, System.EventArgs e)
		{
			if(bSave.Enabled == true && navigations.Count > 0)
			{
				if(MessageBox.Show("Do you want to save navigations before close it?","save",MessageBoxButtons.YesNo)==DialogResult.Yes)
				{
					bSave_Click(null,null);
					// A cancelled save dialog leaves save enabled: the steps stay open.
					if(bSave.Enabled)
						return;
				}
			}
			navigations.Clear();
			this.BuildTree();
			bRec.Enabled = true;
			bLoad.Enabled= true;
			bRecent.Enabled=true;
			bSave.Enabled = false;
			bClose.Enabled = false;
			bPlay.Enabled = false;
			needToSave = false;
			this.stCount.Text="0";
			// The handler only reads trMain.SelectedNode. After the tree is cleared nothing is
			// selected, so the edit row is hidden and the tree gets its full height.
			trMain_AfterSelect(this,null);
		}
		/// <summary>
		/// InPlay decides the direction. SetNavigations must come before Play, so the navigator
		/// plays the current list. A manual stop resets the controls through StopPlaying directly.
		/// </summary>
		private void bPlay_Click(object sender, System.EventArgs e)
		{
			if(!navEng.InPlay)
			{
				bPlay.ImageIndex=8;
				navEng.TraceHidden		= ConfigurationKeeper.appSet.TraceHidden;
				navEng.TraceCookies		= ConfigurationKeeper.appSet.TraceCookies;
				navEng.EnableLogging	= ConfigurationKeeper.appSet.EnableLogging;

				navEng.SetNavigations(navigations);
				navEng.Play();
				this.stMode.Text="playing";
				bPlay.Text="stop";
				bSave.Enabled = false;
				bClose.Enabled = false;
				bOptions.Enabled=false;

			}
			else
			{
				navEng.Stop();
				this.StopPlaying(this,new OnPlayingCompleteEventArg(true));
			}
		}
		private void StopPlaying(object sender, OnPlayingCompleteEventArg evArg)
		{
			// The navigator raises this on its player thread: the controls change on the panel's.
			if(this.InvokeRequired)
			{
				this.Invoke(new OnPlayingComplete(StopPlaying), new object[]{sender, evArg});
				return;
			}
			// KillThread is set on the argument before the controls go back to idle. Save returns
			// only if the list still has unsaved changes, and the bold marker is cleared from the
			// tree.
			evArg.KillThread = true;
			bPlay.ImageIndex=4;
			bPlay.Text="play";
			if(needToSave)
				bSave.Enabled=true;
			bClose.Enabled =true;
			bOptions.Enabled=true;
			this.stMode.Text="idle";
			ClearTreeColor();
		}
		/// <summary>
		/// Adds one node for each recorded item while recording, and form submissions get an
		/// "action: " prefix. The counter is parsed from stCount, which BuildTree and bClose_Click
		/// always leave holding a number. When recording stops, BuildTree rebuilds these nodes with
		/// their tags.
		/// </summary>
		private void BeforeAddItem( object sender, OnBeforeItemEventArg evArg)
		{
			TreeNode tn = null;
			if(evArg.NavItem is FormNavigate)
				tn = new TreeNode("action: "+evArg.NavItem.Url);
			else
				tn = new TreeNode(evArg.NavItem.Url);
			
			trMain.Nodes.Add(tn);
			int count = int.Parse(stCount.Text);
			count++;
			stCount.Text=count.ToString();
		}
		private void recEng_BeforeNav(object sender, OnBeforeNavigateEventArg evArg)
		{
		}
		private void recEng_DocComplete( object sender, Navigate navItem, SHDocVw.WebBrowser webAgent,ref bool parseDocument)
		{	
		}
		private void navEng_BeforeNav(object sender, OnBeforeNavigateEventArg evArg)
		{
		}
		/// <summary>
		/// The node whose Tag equals the item about to play is selected and bolded on the panel's
		/// thread, and the player thread waits in Invoke meanwhile. The delay then runs on the
		/// player thread. For example, PlayingDelay 2 sleeps 2000 ms before each item without
		/// freezing the panel.
		/// </summary>
		private void navEng_BeforePlItem( object sender, OnBeforeItemEventArg evArg)
		{
			// Raised on the navigator's player thread: the tree is marked on the panel's thread,
			// and the delay is waited on the player thread.
			this.Invoke(new MethodInvoker(delegate
			{
				ClearTreeColor();
				foreach(TreeNode tn in trMain.Nodes)
					if(((Navigate)tn.Tag).Equals(evArg.NavItem))
					{
						trMain.SelectedNode = tn;
						this.HighlightTreeNode(tn);
						break;
					}
			}));
			//Delay the Playing if necessary
			if(ConfigurationKeeper.appSet.PlayingDelay>0)
				Thread.Sleep(ConfigurationKeeper.appSet.PlayingDelay*1000);
		}
		private void navEng_DocComplete( object sender, Navigate navItem, SHDocVw.WebBrowser webAgent,ref bool parseDocument)
		{	
		}
		#endregion
		/// <summary>
		/// Rebuilds every node in list order, tags each one with its item, and shows the list
		/// count. The tree must be rebuilt whenever the list is replaced.
		/// </summary>
		private void BuildTree()
		{
			trMain.Nodes.Clear();
			foreach(Navigate Nav in navigations)
			{
				TreeNode tn = null;
				if(Nav is FormNavigate)
					tn = new TreeNode("action: "+Nav.Url);
				else
					tn = new TreeNode(Nav.Url);
				tn.Tag = Nav;
				trMain.Nodes.Add(tn);
			}
			stCount.Text = navigations.Count.ToString();
		}
		private void trMain_MouseEnter(object sender, System.EventArgs e)
		{
			stHelp.Text="Right button to edit";
		}
		private void trMain_MouseLeave(object sender, System.EventArgs e)
		{
			stHelp.Text="";
		}
		/// <summary>
		/// Top level nodes get view, edit and delete. Child nodes show only the first edit item.
		/// With nothing selected, the items are turned off and the edit row is hidden.
		/// </summary>
		private void conEdit_Popup(object sender, System.EventArgs e)
		{
			mEdit.Visible = true;mView.Visible = true;mServEdit.Visible = true;mDelete.Visible = true;
			if(trMain.SelectedNode == null)
			{
				mEdit.Enabled = false;mView.Enabled = false;mServEdit.Visible = false;mDelete.Enabled = false;
				trMain_AfterSelect(this,null);
			}
			else
			{
				mEdit.Enabled = true;mView.Enabled = true;mServEdit.Enabled = true;mDelete.Enabled = true;
				if(trMain.SelectedNode.Parent == null)
					mEdit.Visible = false;
				else
				{
					mView.Visible = false;mServEdit.Visible = false;mDelete.Visible=false;
				}
			}
		}
		/// <summary>
		/// A right click selects the node under the cursor, so the context menu acts on it.
		/// Clicking empty space gives null, which clears the selection.
		/// </summary>
		private void trMain_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				if(e.Button == System.Windows.Forms.MouseButtons.Right)
					trMain.SelectedNode = trMain.GetNodeAt(e.X,e.Y);
			}
			catch
			{}
			return;
		}
		private void mView_Click(object sender, System.EventArgs e)
		{
				if(trMain.SelectedNode != null)
				{
					NavigationView nv = new NavigationView((Navigate)trMain.SelectedNode.Tag);
					nv.ShowDialog();
				}
				return;
		}
		private void bPlay_MouseEnter(object sender, System.EventArgs e)
		{
			stHelp.Text="Plays navigations";
		}
		private void bRec_MouseEnter(object sender, System.EventArgs e)
		{
			stHelp.Text="Records navigations";
		}
		private void bOptions_MouseEnter(object sender, System.EventArgs e)
		{
			this.stHelp.Text="Configure recorder";
		}
		private void bClose_MouseEnter(object sender, System.EventArgs e)
		{
			stHelp.Text= "Closes current navigations";
		}
		private void bLoad_MouseEnter(object sender, System.EventArgs e)
		{
			stHelp.Text="Loads saved navigations";
		}
		private void bSave_MouseEnter(object sender, System.EventArgs e)
		{
			stHelp.Text="Saves recorded navigations";
		}
		private void bOptions_Click(object sender, System.EventArgs e)
		{
			Settings sett = new Settings(ConfigurationKeeper.appSet);
			if(sett.ShowDialog()==DialogResult.OK)
			{
				confKeep.Save();
			}
			else
			{
				confKeep.Load();
			}

		}
		/// <summary>
		/// Undoes HighlightTreeNode for every node. The bold font it created is disposed, and the
		/// padding it appended is trimmed off, so the two methods must stay paired.
		/// </summary>
		private void ClearTreeColor()
		{
			foreach(TreeNode tn in trMain.Nodes)
			{
				// The bold font HighlightTreeNode made for the node is released.
				if(tn.NodeFont != null && tn.NodeFont != trMain.Font)
					tn.NodeFont.Dispose();
				tn.NodeFont = trMain.Font;
				tn.Text = tn.Text.Trim();
			}
		}
		/// <summary>
		/// Every call creates a new Font, which ClearTreeColor releases. The trailing spaces are
		/// removed again by Trim.
		/// </summary>
		private void HighlightTreeNode(TreeNode tn)
		{
			tn.NodeFont = new Font("Microsoft Sans Serif",8.25f,FontStyle.Bold,GraphicsUnit.Point,((System.Byte)(204)));
			tn.Text += "        ";
		}
		/// <summary>
		/// The editor is chosen by the item's type. For a plain navigation, the node text is read
		/// again from the item's Url whatever the dialog returns. Only an OK result marks the list
		/// unsaved.
		/// </summary>
		private void mServEdit_Click(object sender, System.EventArgs e)
		{
			if(trMain.SelectedNode != null)
			{
				Navigate nav = (Navigate)trMain.SelectedNode.Tag;
				DialogResult dr;
				if(nav is FormNavigate)
				{
					NavEditorForm nef = new NavEditorForm((FormNavigate)nav);
					dr = nef.ShowDialog();
				}
				else
				{
					NavEditorCons nec = new NavEditorCons(nav);
					dr = nec.ShowDialog();
					this.trMain.SelectedNode.Text = ((Navigate)this.trMain.SelectedNode.Tag).Url;
				}
				if(dr == DialogResult.OK)
				{
					this.needToSave = true;
					this.bSave.Enabled = true;
				}
			}
		}
		
		/// <summary>
		/// The player thread waits inside Invoke until the parameter dialog closes. The dialog
		/// result is ignored.
		/// </summary>
		private void navEng_BeforeAskParam(object sender, AskParam[] askItem)
		{
			// Asked on the player thread: the dialog is shown on the panel's thread.
			if(this.InvokeRequired)
			{
				this.Invoke(new OnBeforeAskParam(navEng_BeforeAskParam), new object[]{sender, askItem});
				return;
			}
			AskParamForm apf = new AskParamForm(askItem);
			//no dialogResult available, we always wanna close
			apf.ShowDialog();
		}

		/// <summary>
		/// The node's Tag is removed from the list by reference, and then the node is removed from
		/// the tree. The list counts as changed afterwards.
		/// </summary>
		private void mDelete_Click(object sender, System.EventArgs e)
		{
			try
			{
				navigations.Remove(trMain.SelectedNode.Tag);
				trMain.Nodes.Remove(trMain.SelectedNode);
				this.needToSave  = true;
				this.bSave.Enabled= true;
			}
			catch
			{}
			return;
		}

		/// <summary>
		/// A selection shows the edit row, and the tree shrinks by 92 pixels instead of 72 to make
		/// room. For a child node only edit stays enabled.
		/// </summary>
		private void trMain_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if(trMain.SelectedNode != null)
			{
				bView.Visible=true;
				bEdit.Visible=true;
				bDelete.Visible = true;
				trMain.Height = this.Height-92;
				bView.Enabled=true;
				bEdit.Enabled=true;
				bDelete.Enabled=true;
				if(trMain.SelectedNode.Parent!=null)
				{
					bView.Enabled=false;
					bDelete.Enabled=false;
				}
			}
			else
			{
				bView.Visible=false;
				bEdit.Visible=false;
				bDelete.Visible = false;
				trMain.Height = this.Height-72;
			}
		}

		private void bEdit_Click(object sender, System.EventArgs e)
		{
			this.mServEdit_Click(this,null);
		}

		private void bView_Click(object sender, System.EventArgs e)
		{
			this.mView_Click(this,null);
		}

		private void bDelete_Click(object sender, System.EventArgs e)
		{
			this.mDelete_Click(this,null);
		}
		private void bRecent_MouseEnter(object sender, System.EventArgs e)
		{
			stHelp.Text="Recent Files";
		}
		private void bRecent_Click(object sender, System.EventArgs e)
		{
			ContextMenu menu = makeMenu();
			// The menu opens 130 pixels left of the recent button, which sits at the right edge of
			// the panel.
			menu.Show(this.bRecent,new Point(this.bRecent.Location.X-130,bRecent.Location.Y));
		}

		/// <summary>
		/// Each recent entry is a number, a space, then a path. Splitting at the first space only
		/// keeps paths that contain spaces whole. For example, "2 C:\my saves\a.xml" becomes the
		/// item "2. a.xml".
		/// </summary>
		private ContextMenu makeMenu()
		{
			ContextMenu cm = new ContextMenu();
			string[] recentFiles = this.confKeep.GetRecent();
			MenuItem mi;
			foreach(string curRF in recentFiles)
			{
				mi = new MenuItem();
				mi.Text = curRF.Split(new char[]{' '},2)[0]+". "+Path.GetFileName(curRF.Split(new char[]{' '},2)[1]);
				mi.Click += new System.EventHandler(this.mi_Click);
				cm.MenuItems.Add(mi);    
			}
			return cm;
		}

		/// <summary>
		/// The number is read back from the item text: "2. a.xml" gives "2." and then 2. The
		/// matching entry is found in a fresh GetRecent list, and its full path is loaded.
		/// </summary>
		private void mi_Click(object sender, System.EventArgs e)
		{
			string mitext = ((MenuItem)sender).Text;
			//Get the NUMBER
			int menuNum = int.Parse(mitext.Split(' ')[0].Replace(".",""));
			string[] recentFiles = this.confKeep.GetRecent();
			foreach(string curRF in recentFiles)
			{
				int curNum = int.Parse(curRF.Split(' ')[0]);
				if( curNum == menuNum )
				{
					string filename = curRF.Split(new char[]{' '},2)[1];
					this.load(filename);
					break; //by the way we already have the filename. This is the file.
				}
				
			}
			return;
		}

		private void bMultiple_MouseEnter(object sender, System.EventArgs e)
		{
			stHelp.Text="Multiple Run";
		}

		/// <summary>
		/// The run parameters from the wizard, handed to the multiple run player with the steps.
		/// </summary>
		private ArrayList mparams = null;
		/// <summary>
		/// The wizard returns both the steps and the parameters, and the panel then switches to the
		/// playing state. StopPlaying and BeforeAskParam are detached from navEng so that single
		/// run handling stays out of the multiple run. mrn_OnStop attaches them again.
		/// </summary>
		private void bMultiple_Click(object sender, System.EventArgs e)
		{
			//
			// activate Multiple Run
			// 
			MultipleRunWizard mrw = new MultipleRunWizard(navigations);
			if(mrw.ShowDialog()==DialogResult.OK)
			{
				navigations  = mrw.mNavigations1.navigations;
				this.BuildTree();
				mparams      = mrw.mParams1.param;
				bLoad.Enabled  = false;
				bRecent.Enabled= false;
				bRec.Enabled   = false;
				bPlay.Enabled  = true;
				bClose.Enabled = true;
				needToSave = false;
				bPlay.ImageIndex=8;
				this.stMode.Text="playing";
				bPlay.Text="stop";
				bSave.Enabled = false;
				bClose.Enabled = false;
				bOptions.Enabled=false;
				//we detach their handlers, because we are already using ours
				navEng.StopPlaying		-= onPlayingComplete;
				navEng.BeforeAskParam	-= onBeforeAskParam;

				navEng.TraceHidden		= ConfigurationKeeper.appSet.TraceHidden;
				navEng.TraceCookies		= ConfigurationKeeper.appSet.TraceCookies;
				navEng.EnableLogging	= ConfigurationKeeper.appSet.EnableLogging;

				mrn.Play(navigations,mparams);
			}
		}

		#region "BlockWindow Methods"
		/// <summary>
		/// These delegates let the recorder's blocking window be shown and closed on the panel's
		/// thread. The caller waits in Invoke until ShowDialog returns.
		/// </summary>
		private delegate DialogResult showBlock();
		private delegate void showUnBlock();
		private void recEng_BeforeBlock(object sender, BlockWindow blockWnd)
		{
			this.Invoke(new showBlock(blockWnd.ShowDialog));
		}
		private void recEng_BeforeUnBlock(object sender, BlockWindow blockWnd)
		{
			this.Invoke(new showUnBlock(blockWnd.Close));
		}
		#endregion

		/// <summary>
		/// Runs when the multiple run ends. It restores the two navigator handlers first, so the
		/// next single play is reported again, and then returns the controls to idle.
		/// </summary>
		private void mrn_OnStop(object sender)
		{
			// Raised on the multiple run's own thread: the controls change on the panel's.
			if(this.InvokeRequired)
			{
				this.Invoke(new OnEmptyEvent(mrn_OnStop), new object[]{sender});
				return;
			}
			navEng.StopPlaying		+= onPlayingComplete;
			navEng.BeforeAskParam	+= onBeforeAskParam;
			//navigation end, reset to stopped state
			bLoad.Enabled= true;
			bRecent.Enabled  = true;
			bPlay.Enabled = true;
			bClose.Enabled = true;
			needToSave = false;
			bPlay.ImageIndex=4;
			bPlay.Text="play";
			if(needToSave)
				bSave.Enabled=true;
			bOptions.Enabled=true;
			this.stMode.Text="idle";
		}
	}
}
