namespace EvvaNix
{
  using System;
  using System.Drawing;
  using System.Collections;
  using System.ComponentModel;
  using System.Windows.Forms;
  using TelneBex;
  using ExtractingPlayer;

  /// <summary>
  /// Summary description for SearchEngine.
  /// </summary>
  public class SearchEngine : System.Windows.Forms.UserControl
  {
    private delegate void addResults(ResultItem[] results);
    private delegate void addStatus(string status);
    private delegate void finishDelegate();

    public event OnNewResult onNewResult;
    public event OnStatus onStatus;
    public event OnNaturalyFinished onNaturalyFinished;

    private System.ComponentModel.Container components = null;
    public System.Threading.Thread extrThr;
    private SHDocVw.WebBrowserClass webAgent;
    private ExtractingPlayer.ExtractingEngine extEngine;
    public int MaximumResults = 0;
    public ArrayList Results = null;
    private Hashtable parameters = null;
    private string m_fileName = null;
    private AxLNFLATBROWSERLib.AxLNFlatBrowser axLNFlatBrowser1;

    public string fileName
    {
      set
      {
        m_fileName = value;
      }
      get
      {
        return m_fileName;
      }
    }

    public SearchEngine()
    {
      InitializeComponent();
      // the extractor drives the hosted control's browser
      webAgent = (SHDocVw.WebBrowserClass)axLNFlatBrowser1.GetBrowser();
    }

    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if(components != null)	components.Dispose();
        try
        {
          extrThr.Abort();
        }
        catch {}
      }
      base.Dispose( disposing );
    }

    /// <summary>
    /// Designer support - do not edit
    /// </summary>
    private void InitializeComponent()
    {
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SearchEngine));
      this.axLNFlatBrowser1 = new AxLNFLATBROWSERLib.AxLNFlatBrowser();
      ((System.ComponentModel.ISupportInitialize)(this.axLNFlatBrowser1)).BeginInit();
      this.SuspendLayout();
      // 
      // axLNFlatBrowser1
      // 
      this.axLNFlatBrowser1.Enabled = true;
      this.axLNFlatBrowser1.Location = new System.Drawing.Point(32, 24);
      this.axLNFlatBrowser1.Name = "axLNFlatBrowser1";
      this.axLNFlatBrowser1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axLNFlatBrowser1.OcxState")));
      this.axLNFlatBrowser1.Size = new System.Drawing.Size(440, 232);
      this.axLNFlatBrowser1.TabIndex = 0;
      // 
      // SearchEngine
      // 
      this.Controls.Add(this.axLNFlatBrowser1);
      this.Name = "SearchEngine";
      this.Size = new System.Drawing.Size(520, 304);
      ((System.ComponentModel.ISupportInitialize)(this.axLNFlatBrowser1)).EndInit();
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Event Handlers
    /// </summary>
    private void webAgent_StatusTextChange(string Text)
    {
      // need to call in Control.Invoke
      addStatus d = new addStatus(safeAddStatus);
      base.Invoke(d, new object[]{Text});
    }

    public System.Threading.Thread[] GetMyThreads()
    {
      System.Threading.Thread[] thrs = new System.Threading.Thread[2];
      thrs[0] = extrThr;
      thrs[1] = extEngine.NavigatorThread;
      return thrs;
    }

    /// <summary>
    /// Start
    /// </summary>
    public void Start(Hashtable args)
    {
      if((extrThr != null) && extrThr.IsAlive)
        throw new Exception("Please stop it first");


      if((fileName == null) || (fileName.Length < 2))
        throw new Exception("Please specify file name");

      Results = new ArrayList();
      if(args != null) parameters = args;

      extrThr = new System.Threading.Thread(new System.Threading.ThreadStart(extractingThr));
      extrThr.Start();
    }

    public void Stop()
    {
      try
      {
        if(extEngine != null) extEngine.terminate = true;
        try
        {
          extEngine.Stop();
        }
        catch {}
        if(extrThr.IsAlive)
        {
          // Abort alone ends a wait or sleep; under Mono an Interrupt just before it may abort the
          // runtime itself when the thread waits in Invoke.
          extrThr.Abort();
        }
      }
      catch {}
    }

    // properties
    public bool terminate
    {
      get
      {
        return extEngine.terminate;
      }
    }

    private void extractingThr()
    {
      extEngine = new ExtractingEngine(webAgent, parameters, true);
      extEngine.AddResultItem += new OnResultItem(extEngine_AddResultItem);
      extEngine.AddStatusItem += new OnStatusItem(extEngine_AddStatusItem);
      extEngine.LoadExtractions(m_fileName);
      try
      {
        extEngine.RunExtractor();
        // got out with terminate = true
        // tune up finish because after the throw the thread can be killed
        base.Invoke(new finishDelegate(throwOnfinish));
      }
      catch(Exception) {}
    }

    private void throwOnfinish()
    {
      if(onNaturalyFinished != null)
        onNaturalyFinished(this, Results);
      Stop();
    }

    private void extEngine_AddResultItem(object sender, ResultItem[] results)
    {
      try
      {
        // need to call in Control.Invoke
        addResults d = new addResults(safeAddResults);
        base.Invoke(d, new object[]{results});
      }
      catch
      {
      }
    }

    private void safeAddResults(ResultItem[] results)
    {
      foreach(ResultItem resItem in results)
          Results.Add(resItem);

      // fire onNewResult event and pass it to upper level
      if(onNewResult != null)
        onNewResult(this, results);

      // check the limit if exist
      if((MaximumResults > 0) && (Results.Count >= MaximumResults)) Stop();
    }

    private void extEngine_AddStatusItem(object sender, string status)
    {
      try
      {
        // need to call in Control.Invoke
        addStatus d = new addStatus(safeAddStatus);
        base.Invoke(d, new object[]{status});
      }
      catch
      {
      }
    }

    private void safeAddStatus(string status)
    {
      if(onStatus != null) onStatus(this, status);
    }

    private void axWebBrowser1_StatusTextChange(object sender, AxSHDocVw.DWebBrowserEvents2_StatusTextChangeEvent e)
    {
      // need to call in Control.Invoke
      addStatus d = new addStatus(safeAddStatus);
      base.Invoke(d, new object[]{e.text});
    }
  }
}
