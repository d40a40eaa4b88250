/*
 * Runs a step-by-step wizard that builds a web extraction project. The user chooses a project,
 * records browser navigations, defines extraction fields, checks how pages depend on each other,
 * and sets the output file. bNext_Click and bBack_Click move through the FormState steps, showing
 * one page control at a time. They pass the shared navigations, extractions and prjSett lists from
 * page to page. bSave_Click writes the project through SavingEngine. Unhandled UI-thread
 * exceptions can be reported by posting a form through a hidden browser control.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Reflection;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Threading;
using SHDocVw;
using Microsoft.Win32;

using RecorderEngine;

using TelneBex;

using UserActionsEngine;

using System.Xml;
using CaldaVio;


namespace Veldaren.ExtractingCreator
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button bNext;
		private System.Windows.Forms.Button bCancel;
		private System.Windows.Forms.Button bBack;
		private System.Windows.Forms.Button bSave;
		private SelectFile selectFile1;
		private Extractor extractor1;
		private ExtraLogic extraLogic1;
		private Download download1;
		private Output output1;
		private DownloadVideoFile dvf;

		/// <summary>
		/// Steps of the wizard. bNext_Click moves through them in the order ChooseFile, Recorder,
		/// ExtractingCreator, ExtraLogic, Download, Settings, Finished, which is not the order
		/// declared here; the code only switches on the names, never on the numeric values.
		/// </summary>
		enum FormState
		{
			ChooseFile,
			Recorder,
			ExtractingCreator,
			ExtraLogic,
			Download,
			Finished,
			Settings
		}

		/// <summary>
		/// Only bNext_Click and bBack_Click change the step, and each change also swaps which page
		/// control is visible, so the two must stay in step.
		/// </summary>
		FormState state = FormState.ChooseFile;

		/// <summary>
		/// Static so that the static ConvertNavsToString can read the recorded navigations while an
		/// exception is being reported.
		/// </summary>
		private static Recorder recorder1;

		/// <summary>
		/// Navigate items in the order they were recorded; after the Recorder step, extractions
		/// holds one ExtractingItem per entry, in the same order.
		/// </summary>
		System.Collections.ArrayList navigations = new System.Collections.ArrayList();
		System.Collections.ArrayList extractions = new System.Collections.ArrayList();
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Filled from a loaded project, or left at its defaults for a new one; bSave_Click copies
		/// the output page values into it just before saving.
		/// </summary>
		ProjectSettings prjSett = new ProjectSettings();

		/// <summary>
		/// Makes the first Next on the ChooseFile page load the selection even if
		/// selectFile1.Changed is still false, for example after a command-line open.
		/// </summary>
		private bool firstRun = true;
		/// <summary>
		/// Registration line added to error reports; static because the exception handler is
		/// static.
		/// </summary>
		static string keycode = "";
		private System.Windows.Forms.Button bRegister;
		private Finished Finished;

		/// <summary>
		/// Hidden browser used only to post error reports; static for the same reason as recorder1.
		/// </summary>
		private static AxSHDocVw.AxWebBrowser axWB;
		private CaldaVio.Registration registrator;
		private System.Windows.Forms.Button button1;
		private AxLLUPDATECTRLLib.AxLLUpdateCTRL axLLUpdateCTRL1;
		private AxVERSIONVERIFIERLib.AxVersionVerifier axVersionVerifier1;
		private System.Windows.Forms.Button btnWatch;
		/// <summary>
		/// Tutorial video for the current page, set on page changes and used by btnWatch_Click; it
		/// is empty until the Recorder step enables the Watch button.
		/// </summary>
		private string VideoFile = "";

		public Form1(string[] args)
		{
			// Must run first, because every later line reads or writes designer-created controls.
			InitializeComponent();

			registrator = new CaldaVio.Registration("4572-6A", "all", 15, 50);
			// The Register button stays visible only while registrator.CanSave is false.
			bRegister.Visible = !registrator.CanSave;
			if (registrator.CanSave)
			{
				keycode = "Registered: yes";
				keycode = keycode + "\nKey: " + registrator.rg.license.key;
			}
			else
				keycode = "Registered: no";

			// A first argument is taken as an existing project path. bNext_Click is then called to
			// jump straight to the Recorder step, and because firstRun is still true, it loads the
			// same file again in its ChooseFile branch.
			if (args != null && args.Length > 0)
			{
				selectFile1.rbProject.Checked = true;
				selectFile1.tExist.Text = args[0];
				selectFile1.extractions = TelneBex.SavingEngine.Load(selectFile1.tExist.Text, selectFile1.projSett);
				selectFile1.tDescription.Text = selectFile1.projSett.Description;
				bNext_Click(bNext, null);
			}

			// The update check reads vwt.xml from the executable's folder; a newer version raises
			// OnNewVersion.
			string versionFile = Path.GetDirectoryName(Application.ExecutablePath) + "\\vwt.xml";
			axVersionVerifier1.CheckUpdates(versionFile);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		// Application Entry Point
		[STAThread]
		static void Main(string[] args)
		{
			// Attached before Application.Run so that exceptions on the UI thread reach the report
			// dialog.
			Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);

			Application.Run(new Form1(args));
		}

		/// <summary>
		/// Each case checks the current page, copies its data into the shared fields, hands that
		/// data to the next page and swaps visibility. When a check fails, a message is shown and
		/// state is left unchanged.
		/// </summary>
		private void bNext_Click(object sender, System.EventArgs e)
		{
			switch(state)
			{
				case FormState.ChooseFile:

					// Nested if without braces: the first else belongs to the inner test (nothing
					// chosen), and the last else to the outer test (selection unchanged, so the
					// loaded data is kept and Save is enabled).
					if (selectFile1.Changed || firstRun)
						if ((selectFile1.radioButton1.Checked 
							&& selectFile1.tNew.Text.Length > 0)
							|| (selectFile1.rbProject.Checked 
							&& selectFile1.tExist.Text.Length > 0))
						{
							if(selectFile1.rbProject.Checked)
							{
								// Load fills projSett and returns the extraction items;
								// navigations is then rebuilt from each item's NavItem, so the
								// recorder starts with the saved sequence.
								selectFile1.extractions = TelneBex.SavingEngine.Load(selectFile1.tExist.Text, selectFile1.projSett);
								selectFile1.tDescription.Text = selectFile1.projSett.Description;	
								extractions = selectFile1.extractions;
								prjSett = selectFile1.projSett;

								navigations.Clear();
								foreach(ExtractingItem ei in extractions)
								{
									// FrameNamedNavigate items whose Url contains one fixed host
									// get a fixed Referer header before they are handed to the
									// recorder.
									if(ei.NavItem is FrameNamedNavigate)
										if(ei.NavItem.Url.IndexOf("nrdssearch.realtors.org") != -1)
											ei.NavItem.Headers = "Referer: http://www.realtor.org/rodesign.nsf/pages/FS_FREALTOR?OpenDocument";
									
									navigations.Add(ei.NavItem);
								}
								
								recorder1.SetNavigations(navigations);

								output1.tFilename.Text = prjSett.OutputFile;
								output1.tDirname.Text = prjSett.OutputDirectory;
								output1.tTxtQual.Text = prjSett.TextQualifier;
								output1.tColSep.Text = prjSett.ColumnSeparator;
								output1.DelayNav.Value = Convert.ToDecimal(prjSett.DelayNavigation);

								// Collapses doubled backslashes and then drops one leading
								// backslash, e.g. \data\\res.txt becomes \data\res.txt and then
								// data\res.txt.
								output1.tFilename.Text = output1.tFilename.Text.Replace("\\\\","\\");
								if(output1.tFilename.Text.StartsWith("\\"))
									output1.tFilename.Text = output1.tFilename.Text.Remove(0,1);

								// Index 0 is text and index 1 is XML. This must match the mapping
								// in bSave_Click.
								switch(prjSett.OutputFormat)
								{
									case ProjectSettings.FileFormat.Text:
										output1.cmType.SelectedIndex = 0;
										break;
									case ProjectSettings.FileFormat.XML:
										output1.cmType.SelectedIndex = 1;
										break;
								}
								// Enabled at once because the project already has a file to save
								// to.
								bSave.Enabled = true;
							}
							else
							{
								// A new project starts with empty navigations and extractions, and
								// the recorder's newNavigations is cleared.
								navigations.Clear();
								
								extractions = new ArrayList();
								selectFile1.extractions = new ArrayList();
								recorder1.newNavigations = null;
								recorder1.SetNavigations(navigations);
									
								// Forces the .lnex extension and derives the default output, e.g.
								// C:\p\job.xyz gives project C:\p\job.lnex, output
								// C:\p\job\job.txt and directory C:\p\job.
								selectFile1.tNew.Text = Path.GetDirectoryName(selectFile1.tNew.Text) + "\\" + 
										Path.GetFileNameWithoutExtension(selectFile1.tNew.Text) + ".lnex";
								
								output1.tFilename.Text = Path.GetDirectoryName(selectFile1.tNew.Text) 
									+ "\\" + Path.GetFileNameWithoutExtension(selectFile1.tNew.Text) + "\\" 
									+ Path.GetFileNameWithoutExtension(selectFile1.tNew.Text) 
									+ ".txt";

								output1.tFilename.Text = output1.tFilename.Text.Replace("\\\\","\\");
								if(output1.tFilename.Text.StartsWith("\\"))
									output1.tFilename.Text = output1.tFilename.Text.Remove(0,1);

								output1.tDirname.Text = Path.GetDirectoryName(output1.tFilename.Text);
								output1.cmType.SelectedIndex = 0;

								// Stays disabled for a new project until the Finished step.
								bSave.Enabled = false;
							}
							output1.SetData(prjSett);

							// Only a loaded project can have navigations here; the recorder
							// browser opens the first Url with its PostData so recording resumes
							// from the saved start page.
							if (navigations.Count > 0)
							{
								object o = null; 
								object postData = ((Navigate)navigations[0]).PostData; 
								recorder1.axWebBrowser1.Navigate(((Navigate)navigations[0]).Url, 
									ref o, ref o, ref postData,  ref o); 
							}
						}
						else
						{
							MessageBox.Show("Please choose file first", "error", 
								MessageBoxButtons.OK, MessageBoxIcon.Error);
							return;
						}
					else
						bSave.Enabled = true;

					firstRun = false;

					state = FormState.Recorder;
					selectFile1.Visible = false;
					recorder1.Visible = true;
					btnWatch.Enabled = true;
					VideoFile="VWT1.avi";
					bBack.Enabled = true;

					// Tells the Recorder case to rebuild extractions from the navigations as they
					// are when Next is pressed.
					recorder1.NeedToExtra = true;

					break;
				case FormState.Recorder:
					// Leaving the recorder needs at least one navigation and a stopped recording.
					if (recorder1.navigations.Count <= 0)
						MessageBox.Show("Please, make navigations first", "error", 
							MessageBoxButtons.OK, MessageBoxIcon.Error);
					else if (recorder1.rec.InRec)
						MessageBox.Show("Please, stop record first", "error", 
							MessageBoxButtons.OK, MessageBoxIcon.Error);
					else 
					{
						navigations = recorder1.navigations;
						
						// Pairs each navigation, in order, with the first unused previous item
						// whose NavItem Equals it, removing that item so duplicates pair
						// one-to-one; unmatched navigations get an empty item. Example: previous
						// items for A and B, navigations A and C give [A's item, new item for C],
						// and B's item is dropped.
						if(recorder1.NeedToExtra)
						{
							ArrayList previous = new ArrayList();
							previous.AddRange(extractions);
							extractions = new ArrayList();

							foreach(Navigate n in navigations)
							{
								bool unmatched = true;

								foreach(ExtractingItem exi in previous)
									if(exi.NavItem.Equals(n))
									{
										extractions.Add(exi);
										previous.Remove(exi);
										unmatched = false;
										break;
									}

								if(unmatched)
								{
									ExtractingItem exi = new ExtractingItem();
									exi.ExtractionExist = false;
									exi.NavItem = n;
									extractions.Add(exi);
								}
							}
						}

						// Cleared so that moving forward again keeps the extractor's work; going
						// Back from ExtractingCreator sets it again.
						recorder1.NeedToExtra = false;
						recorder1.newNavigations = null;
						recorder1.NeedToExtra = false;
						recorder1.Visible = false;
						VideoFile="VWT2.avi";

						extractor1.SetExtractions(extractions, navigations);
						extractor1.Visible = true;

						state = FormState.ExtractingCreator;
					}
					break;
				case FormState.ExtractingCreator:
					// Next is refused unless at least one item has a field according to
					// logic.GetFields; the extractor's list then becomes the shared extractions.
					bool haveFields = false;
					foreach(ExtractingItem exi in extractor1.extractions)
					{
						if(TelneBex.logic.GetFields(exi).Count > 0)
							haveFields = true;
					}

					if(!haveFields)
					{
						MessageBox.Show("Extraction must contains at least one defined field", "error", 
							MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					else 
					{
						state = FormState.ExtraLogic;
						extractions = extractor1.extractions;
						extractor1.Visible = false;
						extraLogic1.SetExtractions(extractions);
						extraLogic1.Visible = true;
						VideoFile="VWT4.avi";
					}
					break;
				case FormState.ExtraLogic:
					// Dependency rules between pages must hold before the Download step.
					if(!checkExtraLogic())
						return;

					state = FormState.Download;
					extraLogic1.Visible = false;
					download1.SetExtractions(extractions);
					download1.Visible = true;
					break;
				case FormState.Download:
					// The fields of all items are joined into one list for the output page.
					ArrayList data = new System.Collections.ArrayList();
					foreach(ExtractingItem exi in extractions)
						data.AddRange(TelneBex.logic.GetFields(exi));
					output1.SetData(data);

					state = FormState.Settings;
					download1.Visible = false;
					output1.Visible = true;
					break;
				case FormState.Settings:
					
					// The output path is checked by creating its folder and opening the file;
					// opening it with StreamWriter creates the file or empties an existing one.
					// The folder is the path text with the file name removed, e.g. C:\out\a.txt
					// gives C:\out\. On failure the wizard stays on Settings.
					StreamWriter sw = StreamWriter.Null;
					try
					{
						if (!Directory.Exists(output1.tFilename.Text.Replace( Path.GetFileName(output1.tFilename.Text), "")))
						{
							Directory.CreateDirectory(output1.tFilename.Text.Replace(
								Path.GetFileName(output1.tFilename.Text), ""));
						}
						sw = new StreamWriter(output1.tFilename.Text);
					}
					catch
					{
						MessageBox.Show("Output file is not valid!");
						if (sw != StreamWriter.Null) sw.Close();
						break;
					}
					
					if (sw != StreamWriter.Null) sw.Close();
					state = FormState.Finished;
					output1.Visible = false;
					Finished.Visible = true;
					bSave.Enabled = true;
					bNext.Enabled = false;
					// The Finished page gets the path of the project as chosen on the selection
					// page.
					if (selectFile1.radioButton1.Checked)
						Finished.filename = selectFile1.tNew.Text;
					else
						Finished.filename = selectFile1.tExist.Text;

					break;
				case FormState.Finished:
					if(selectFile1.radioButton1.Checked)
						bSave.Enabled = false;
					state = FormState.Settings;
					bNext.Enabled = true;
					break;
			}
		}

		private void bBack_Click(object sender, System.EventArgs e)
		{
			// ChooseFile has no case because Back is disabled on that page.
			switch(state)
			{
				case FormState.Recorder:
					if(recorder1.rec.InRec)
						MessageBox.Show("Please, stop record first", "error", 
							MessageBoxButtons.OK, MessageBoxIcon.Error);
					else 
					{
						state = FormState.ChooseFile;

						recorder1.Visible = false;
						bSave.Enabled = false;
						// Cleared so that pressing Next again without a new selection keeps the
						// current navigations and extractions.
						selectFile1.Changed = false;
						selectFile1.Visible = true;
						bBack.Enabled = false;
						btnWatch.Enabled=false;
					}
					break;
				case FormState.ExtractingCreator:
					state = FormState.Recorder;
					// The user may change the recording, so extractions will be re-matched on the
					// next Next.
					recorder1.NeedToExtra = true;
					extractor1.Visible = false;
					recorder1.Visible = true;
					btnWatch.Enabled = true;
					VideoFile="VWT1.avi";
					break;
				case FormState.ExtraLogic:
					state = FormState.ExtractingCreator;
					extraLogic1.Visible = false;
					extractor1.Visible = true;
					VideoFile="VWT2.avi";
					break;
				case FormState.Download:
					state = FormState.ExtraLogic;
					download1.Visible = false;
					extraLogic1.Visible = true;
					break;
				case FormState.Settings:
					state = FormState.Download;
					output1.Visible = false;
					download1.Visible = true;
					break;
				case FormState.Finished:
					state = FormState.Settings;
					Finished.Visible = false;
					output1.Visible = true;
					// After bSave_Click the selection page is switched to an existing project, so
					// Save stays enabled once a new project has been saved.
					if(selectFile1.radioButton1.Checked)
						bSave.Enabled = false;
					bNext.Enabled = true;
					break;
			}
		}

		private void Form1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Ends the whole process as soon as closing begins, including the hosted ActiveX
			// controls.
			Process.GetCurrentProcess().Kill();
		}

		/// <summary>
		/// Copies the output page into prjSett and saves it with the extractions. The recent list
		/// is updated, and the selection page is switched to the saved file as an existing project.
		/// </summary>
		private void bSave_Click(object sender, System.EventArgs e)
		{
			prjSett.DelayNavigation = output1.DelayNav.Value.ToString();
			prjSett.Description = selectFile1.tDescription.Text;
			prjSett.OutputFile = output1.tFilename.Text;
			prjSett.OutputDirectory = output1.tDirname.Text;
			prjSett.ColumnSeparator = output1.tColSep.Text;
			prjSett.TextQualifier = output1.tTxtQual.Text;
			prjSett.ConnectionString = output1.tConnString.Text;
			prjSett.TableName = output1.tTable.Text;

			// Index 0 maps to text and 1 to XML, matching the load mapping; any other index leaves
			// the previous format.
			switch(output1.cmType.SelectedIndex)
			{
				case 0:
					prjSett.OutputFormat = ProjectSettings.FileFormat.Text;
					break;
				case 1:
					prjSett.OutputFormat = ProjectSettings.FileFormat.XML;
					break;
			}

			// The project path depends on which radio button is checked on the selection page.
			string filename = selectFile1.radioButton1.Checked?selectFile1.tNew.Text:selectFile1.tExist.Text;

			TelneBex.SavingEngine.Save(extractions, filename, prjSett);

			selectFile1.setts.AddRecent( filename);

			selectFile1.radioButton1.Checked = false;
			selectFile1.tExist.Text = filename;
			selectFile1.tNew.Text = string.Empty;
			selectFile1.rbProject.Checked = true;

		}

		private void bCancel_Click(object sender, System.EventArgs e)
		{
			// Close only on Yes, and closing runs Form1_Closing, which ends the process.
			if(MessageBox.Show("All unsaved data will be lost. Are you sure to exit?", "warning", 
				MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
				this.Close();
		}

		/// <summary>
		/// Walks extractions in order. After an item whose extraction has a BelowDepends field, the
		/// next item must have an extraction and must exist. Once that chain has started, an item
		/// with an extraction but no such field ends it, and any item after that is refused.
		/// Example: X (dependent), Y (no dependent field), Z: Y passes, Z fails.
		/// </summary>
		private bool checkExtraLogic()
		{
			try
			{
				bool FrameDepend = false;
				FieldItem FrDepField = null;
				foreach(ExtractingItem exi in extractions)
				{
					if(FrameDepend && FrDepField == null)
					{
						MessageBox.Show("Extraction contains depending item. All pages after that should depend on each other", "error", 
							MessageBoxButtons.OK, MessageBoxIcon.Error);
						return false;
					}

					if(exi.ExtractionExist)
					{
						// Reset for each item that has an extraction, so only a dependent field on
						// the latest such item counts.
						FrDepField = null;
						foreach(RowItem ri in exi.Rows)
							foreach(FieldItem fi in ri.Fields)
								if(fi.BelowDepends)
								{
									FrameDepend = true;
									FrDepField = fi;
									break;
								}
					}
					else if(FrDepField != null)
					{
						MessageBox.Show("Depended navigation must contains extraction defined", "error", 
							MessageBoxButtons.OK, MessageBoxIcon.Error);
						return false;
					} 

					// A dependent field on the last item has no following page to depend on.
					if(FrDepField != null && extractions.IndexOf(exi) == extractions.Count-1)
					{
						MessageBox.Show("Nothing to depend on url", "error", 
							MessageBoxButtons.OK, MessageBoxIcon.Error);
						return false;
					}

				}

				return true;
			}
			catch { return true; }
		}

		private void Form1_SizeChanged(object sender, System.EventArgs e)
		{
			// Pages fill the form minus 14 px of width and 64 px of height for the button row. The
			// video control is centred 50 px above the middle, e.g. a 664x500 form gives pages of
			// 650x436 and a 352x144 control at Left 156, Top 128.
			selectFile1.Width = this.Width - 14;
			selectFile1.Height = this.Height - 64;
			extractor1.Width = this.Width - 14;
			extractor1.Height = this.Height - 64;
			extraLogic1.Width = this.Width - 14;
			extraLogic1.Height = this.Height - 64;
			download1.Width = this.Width - 14;
			download1.Height = this.Height - 64;
			output1.Width = this.Width - 14;
			output1.Height = this.Height - 64;
			recorder1.Width = this.Width - 14;
			recorder1.Height = this.Height - 64;
			this.Finished.Width = this.Width;
			this.Finished.Height = this.Height - 64;
			this.dvf.Left=this.Width/2-this.dvf.Size.Width/2;
			this.dvf.Top=this.Height/2-this.dvf.Size.Height/2-50;
		}

		private void bRegister_Click(object sender, System.EventArgs e)
		{
			// The button is hidden after the dialog if registration now allows saving.
			this.registrator.ShowRegistration();
			this.bRegister.Visible = !this.registrator.CanSave;
		}

		#region Windows Forms Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form1));
			this.bNext = new System.Windows.Forms.Button();
			this.bBack = new System.Windows.Forms.Button();
			this.bCancel = new System.Windows.Forms.Button();
			this.bSave = new System.Windows.Forms.Button();
			this.bRegister = new System.Windows.Forms.Button();
			this.selectFile1 = new SelectFile();
			this.extractor1 = new Extractor();
			this.extraLogic1 = new ExtraLogic();
			this.download1 = new Download();
			this.output1 = new Output();
			this.dvf = new DownloadVideoFile();
			this.Finished = new Finished();
			recorder1 = new Recorder();
			axWB = new AxSHDocVw.AxWebBrowser();
			this.button1 = new System.Windows.Forms.Button();
			this.axLLUpdateCTRL1 = new AxLLUPDATECTRLLib.AxLLUpdateCTRL();
			this.axVersionVerifier1 = new AxVERSIONVERIFIERLib.AxVersionVerifier();
			this.btnWatch = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(axWB)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.axLLUpdateCTRL1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.axVersionVerifier1)).BeginInit();
			this.SuspendLayout();
			// 
			// bNext
			// 
			this.bNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.bNext.Location = new System.Drawing.Point(428, 440);
			this.bNext.Name = "bNext";
			this.bNext.TabIndex = 0;
			this.bNext.Text = "Next >";
			this.bNext.Click += new System.EventHandler(this.bNext_Click);
			// 
			// bBack
			// 
			this.bBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.bBack.Enabled = false;
			this.bBack.Location = new System.Drawing.Point(348, 440);
			this.bBack.Name = "bBack";
			this.bBack.TabIndex = 0;
			this.bBack.Text = "< Back";
			this.bBack.Click += new System.EventHandler(this.bBack_Click);
			// 
			// bCancel
			// 
			this.bCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.bCancel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.bCancel.Location = new System.Drawing.Point(572, 440);
			this.bCancel.Name = "bCancel";
			this.bCancel.TabIndex = 0;
			this.bCancel.Text = "Cancel";
			this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
			// 
			// bSave
			// 
			this.bSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.bSave.Enabled = false;
			this.bSave.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.bSave.Location = new System.Drawing.Point(4, 440);
			this.bSave.Name = "bSave";
			this.bSave.Size = new System.Drawing.Size(68, 23);
			this.bSave.TabIndex = 5;
			this.bSave.Text = "Save";
			this.bSave.Click += new System.EventHandler(this.bSave_Click);
			// 
			// bRegister
			// 
			this.bRegister.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.bRegister.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.bRegister.Location = new System.Drawing.Point(76, 440);
			this.bRegister.Name = "bRegister";
			this.bRegister.Size = new System.Drawing.Size(76, 23);
			this.bRegister.TabIndex = 13;
			this.bRegister.Text = "Register";
			this.bRegister.Click += new System.EventHandler(this.bRegister_Click);
			// 
			// selectFile1
			// 
			this.selectFile1.Changed = false;
			this.selectFile1.Location = new System.Drawing.Point(0, 0);
			this.selectFile1.Name = "selectFile1";
			this.selectFile1.Size = new System.Drawing.Size(648, 424);
			this.selectFile1.TabIndex = 6;
			// 
			// extractor1
			// 
			this.extractor1.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.extractor1.Location = new System.Drawing.Point(0, 0);
			this.extractor1.Name = "extractor1";
			this.extractor1.Size = new System.Drawing.Size(648, 424);
			this.extractor1.TabIndex = 8;
			this.extractor1.Visible = false;
			// 
			// extraLogic1
			// 
			this.extraLogic1.Location = new System.Drawing.Point(0, 0);
			this.extraLogic1.Name = "extraLogic1";
			this.extraLogic1.Size = new System.Drawing.Size(648, 424);
			this.extraLogic1.TabIndex = 9;
			this.extraLogic1.Visible = false;
			// 
			// download1
			// 
			this.download1.Location = new System.Drawing.Point(0, 0);
			this.download1.Name = "download1";
			this.download1.Size = new System.Drawing.Size(648, 424);
			this.download1.TabIndex = 10;
			this.download1.Visible = false;
			// 
			// output1
			// 
			this.output1.Location = new System.Drawing.Point(0, 0);
			this.output1.Name = "output1";
			this.output1.Size = new System.Drawing.Size(648, 424);
			this.output1.TabIndex = 11;
			this.output1.Visible = false;
			// 
			// dvf
			// 
			this.dvf.Location = new System.Drawing.Point(0, 0);
			this.dvf.Name = "dvf";
			this.dvf.Size = new System.Drawing.Size(352, 144);
			this.dvf.TabIndex = 55;
			this.dvf.Left = 153;
			this.dvf.Top = 128;
			this.dvf.Visible = false;
			// 
			// Finished
			// 
			this.Finished.Location = new System.Drawing.Point(0, 0);
			this.Finished.Name = "Finished";
			this.Finished.Size = new System.Drawing.Size(648, 424);
			this.Finished.TabIndex = 14;
			this.Finished.Visible = false;
			// 
			// recorder1
			// 
			recorder1.Location = new System.Drawing.Point(4, 0);
			recorder1.Name = "recorder1";
			recorder1.Size = new System.Drawing.Size(644, 424);
			recorder1.TabIndex = 13;
			recorder1.Visible = false;
			// 
			// axWB
			// 
			axWB.Enabled = true;
			axWB.Location = new System.Drawing.Point(212, 440);
			axWB.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWB.OcxState")));
			axWB.Size = new System.Drawing.Size(20, 20);
			axWB.TabIndex = 15;
			axWB.Visible = false;
			axWB.NavigateComplete2 += new AxSHDocVw.DWebBrowserEvents2_NavigateComplete2EventHandler(axWB_NavigateComplete2);
			// 
			// button1
			// 
			this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.button1.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.button1.Location = new System.Drawing.Point(156, 440);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(76, 23);
			this.button1.TabIndex = 16;
			this.button1.Text = "Help";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// axLLUpdateCTRL1
			// 
			this.axLLUpdateCTRL1.Enabled = true;
			this.axLLUpdateCTRL1.Location = new System.Drawing.Point(40, 240);
			this.axLLUpdateCTRL1.Name = "axLLUpdateCTRL1";
			this.axLLUpdateCTRL1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axLLUpdateCTRL1.OcxState")));
			this.axLLUpdateCTRL1.Size = new System.Drawing.Size(48, 48);
			this.axLLUpdateCTRL1.TabIndex = 17;
			// 
			// axVersionVerifier1
			// 
			this.axVersionVerifier1.Enabled = true;
			this.axVersionVerifier1.Location = new System.Drawing.Point(64, 328);
			this.axVersionVerifier1.Name = "axVersionVerifier1";
			this.axVersionVerifier1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axVersionVerifier1.OcxState")));
			this.axVersionVerifier1.Size = new System.Drawing.Size(100, 50);
			this.axVersionVerifier1.TabIndex = 18;
			this.axVersionVerifier1.Visible = false;
			this.axVersionVerifier1.OnNewVersion += new AxVERSIONVERIFIERLib._DVersionVerifierEvents_OnNewVersionEventHandler(this.axVersionVerifier1_OnNewVersion);
			// 
			// btnWatch
			// 
			this.btnWatch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnWatch.Enabled = false;
			this.btnWatch.Location = new System.Drawing.Point(236, 440);
			this.btnWatch.Name = "btnWatch";
			this.btnWatch.Size = new System.Drawing.Size(76, 23);
			this.btnWatch.TabIndex = 19;
			this.btnWatch.Text = "Watch video";
			this.btnWatch.Click += new System.EventHandler(this.btnWatch_Click);
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(650, 466);
			this.Controls.Add(this.dvf);
			this.Controls.Add(this.btnWatch);
			this.Controls.Add(this.axVersionVerifier1);
			this.Controls.Add(this.axLLUpdateCTRL1);
			this.Controls.Add(this.button1);
			this.Controls.Add(axWB);
			this.Controls.Add(this.bRegister);
			this.Controls.Add(this.bSave);
			this.Controls.Add(this.bNext);
			this.Controls.Add(this.bBack);
			this.Controls.Add(this.bCancel);
			this.Controls.Add(this.extractor1);
			this.Controls.Add(this.selectFile1);
			this.Controls.Add(this.output1);
			this.Controls.Add(recorder1);
			this.Controls.Add(this.Finished);
			this.Controls.Add(this.download1);
			this.Controls.Add(this.extraLogic1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Form1";
			this.Text = "Visual Web Task 5 Creator";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Form1_Closing);
			this.SizeChanged += new System.EventHandler(this.Form1_SizeChanged);
			((System.ComponentModel.ISupportInitialize)(axWB)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.axLLUpdateCTRL1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.axVersionVerifier1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Returns one standalone navigate element per recorded navigation, each followed by a
		/// newline, with no root element; the XmlDocument only creates the nodes. The type is
		/// chosen by testing FrameNamedNavigate, FramePathNavigate and FormNavigate in that order,
		/// the first match winning, and otherwise Regular.
		/// </summary>
		static private string ConvertNavsToString()
		{
			XmlDocument doc=new XmlDocument();
			System.Text.StringBuilder res=new StringBuilder();
			foreach(Navigate item in recorder1.navigations)
			{
				XmlNode intres = doc.CreateElement("navigate");
				intres.Attributes.Append(doc.CreateAttribute("type"));
				if(item is FrameNamedNavigate)
				{
					intres.Attributes["type"].Value="NamedFrame";
					intres.Attributes.Append(doc.CreateAttribute("frameName"));
					intres.Attributes["frameName"].Value=((FrameNamedNavigate)item).FrameName;
				}
				else
					if(item is FramePathNavigate)
					{
						intres.Attributes["type"].Value="PathFrame";
						intres.Attributes.Append(doc.CreateAttribute("framePath"));
						intres.Attributes["framePath"].Value=((FramePathNavigate)item).FramePath;
					}
					else
						if(item is FormNavigate)
						{
							intres.Attributes["type"].Value="Form";
							// Form items add a forms element holding one formdata element per
							// container, with its own elements plus FormPath and FormName, then
							// elementpath and eventtype.
							if(((FormNavigate)item).FormData!=null)
							{
								XmlNode forminstances=doc.CreateElement("forms");
								foreach(FormDataContainer fdc in ((FormNavigate)item).FormData)
								{
									XmlNode intform=doc.CreateElement("formdata");
									fdc.FillElementsNode(intform,doc);
									intform.Attributes.Append(doc.CreateAttribute("FormPath"));
									intform.Attributes["FormPath"].Value=fdc.FormPath;
									intform.Attributes.Append(doc.CreateAttribute("FormName"));
									intform.Attributes["FormName"].Value=fdc.FormName;
									forminstances.AppendChild(intform);
								}
								intres.AppendChild(forminstances);
							}
							XmlNode intpath = doc.CreateElement("elementpath");
							intpath.InnerText=((FormNavigate)item).ElementPath;
							intres.AppendChild(intpath);
							XmlNode event_type=doc.CreateElement("eventtype");
							event_type.InnerText=((FormNavigate)item).EventType;
							intres.AppendChild(event_type);
						}
						else intres.Attributes["type"].Value="Regular";
				XmlNode url = doc.CreateElement("url");
				url.InnerText=item.Url;
				intres.AppendChild(url);
				// Cookies, headers and post data are written only when not null; every entry in
				// Asks adds an ask element with var, quest and onreq.
				if(item.Cookies!=null)
				{
					XmlNode cookies=doc.CreateElement("cookies");
					cookies.InnerText=item.Cookies;
					intres.AppendChild(cookies);
				}
				if(item.Headers!=null)
				{
					XmlNode headers=doc.CreateElement("headers");
					headers.InnerText=item.Headers;
					intres.AppendChild(headers);
				}
				if(item.PostDataString!=null)
				{
					XmlNode postdata=doc.CreateElement("postData");
					postdata.InnerText=item.PostDataString;
					intres.AppendChild(postdata);
				}
				foreach(string key in item.Asks.Keys)
				{
					XmlNode ask=doc.CreateElement("ask");
					ask.Attributes.Append(doc.CreateAttribute("var"));
					ask.Attributes.Append(doc.CreateAttribute("quest"));
					ask.Attributes.Append(doc.CreateAttribute("onreq"));
					ask.Attributes["var"].Value=key;
					AskParamItem api=(AskParamItem)item.Asks[key];
					ask.Attributes["quest"].Value=api.Question;
					ask.Attributes["onreq"].Value=api.OnQuery.ToString();
					intres.AppendChild(ask);
				}
				res.Append(intres.OuterXml+"\n");
			}
			return res.ToString();
		}

		/// <summary>
		/// Asks the user what to do with an unhandled exception. Yes posts a form-encoded report
		/// through axWB, and axWB_NavigateComplete2 then confirms it; No ends the process.
		/// </summary>
		private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
		{
			// asking user permission
			DialogResult dr = MessageBox.Show("Do You want to report the error to Veldaren's support group?", 
				"The work of the program has been interrupted due unexpected error.", 
				System.Windows.Forms.MessageBoxButtons.YesNo);
					
			switch(dr)
			{
                // pressed "no"
				case DialogResult.No: 
					Process.GetCurrentProcess().Kill();
					Application.Exit();
					break;
                    // else send error and nav sequence
				case DialogResult.Yes:		
					object Optional = null;
					// Reads the browser version for the report. The key is opened for reading only;
					// where it is absent the version stays empty.
					RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Internet Explorer");
					// The version is read from the registry and stays empty when the key is
					// absent, because Convert.ToString of null gives an empty string.
					object regVer = rk == null ? null : rk.GetValue("Version");
					if (rk != null) rk.Close();

					string assemblyVersion = "1.2.1.15";
					// The text joins the message, stack trace, registration line, browser version,
					// assembly version and recorded navigations; '&' is turned into *** before URL
					// encoding, and an empty File field follows.
					string FullEx =
						"ExceptionText=" + System.Net.WebUtility.UrlEncode(
						e.Exception.Message.ToString().Replace("&", "***") +
						"\n\n" +
						e.Exception.StackTrace.ToString().Replace("&", "***") +
						"\n\n" +
						keycode + 
						"\nInternet Explorer version: " +
						Convert.ToString(regVer) +
						"\nAssembly Version: " + 
						assemblyVersion +
						"\nNavigations: \n" +
						ConvertNavsToString().Replace("&", "***") +
						"\nFrom: Creator") + "&File=";

					// This header matches the URL-encoded body sent below.
					object HeadersAsString =
						"Content-Type: application/x-www-form-urlencoded\n\r";
					// The value is URL-encoded (its text as UTF-8), so the body is all ASCII.
					object PostDataAsObject = Encoding.ASCII.GetBytes(FullEx);

					object reportUrl = "http://download.veldaren.com/exception/exception.aspx";
					
				{
					axWB.Navigate2(ref reportUrl, ref Optional, ref Optional, ref PostDataAsObject, ref HeadersAsString);
				}
					break;		
			}				
		}
		/// <summary>
		/// Fires for each finished navigation of axWB, which only carries error reports.
		/// </summary>
		private static void axWB_NavigateComplete2(object sender, AxSHDocVw.DWebBrowserEvents2_NavigateComplete2Event e)
		{
			MessageBox.Show("Thank You for cooperation, You will be contacted shortly.",
				"The error report is accepted");					
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			// The help file name is resolved against the current working directory; failure to
			// start only shows a message.
			System.Diagnostics.Process p = new System.Diagnostics.Process();
			p.EnableRaisingEvents=false;
			p.StartInfo.FileName="VWT5.chm";
			try
			{
				p.Start();
			}
			catch
			{
				MessageBox.Show("Error: help file not found!");
			}

		}

		private void axVersionVerifier1_OnNewVersion(object sender, AxVERSIONVERIFIERLib._DVersionVerifierEvents_OnNewVersionEvent e)
		{
			DialogResult result = MessageBox.Show("A new version "+e.remoteNewVersion+" is available. Do You want to upgrade?",
				"Live upgrade",MessageBoxButtons.YesNo);
			switch(result)
			{
				// Yes starts the upgrade program with vwt.xml as its argument; ErrorDialog asks
				// Windows to show a dialog if it cannot be started.
				case DialogResult.Yes:
					System.Diagnostics.Process proc = new System.Diagnostics.Process();
					proc.StartInfo.ErrorDialog=true;
					proc.StartInfo.Arguments="vwt.xml";
					proc.StartInfo.FileName="LNupgrade.exe";
					proc.Start();					
					break;
				case DialogResult.No:
					break;
			}
			
		}

		private void btnWatch_Click(object sender, System.EventArgs e)
		{
			// The video for the current step is downloaded into the executable's folder under the
			// same file name.
			dvf.DownloadFile("http://www.veldaren.com/ftp/tut/"+VideoFile,Path.GetDirectoryName(Application.ExecutablePath)+"\\"+VideoFile);
		}

	}
}
