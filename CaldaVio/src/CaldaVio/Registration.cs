/*
 * Wraps License and Registrator for one product. DefineLic builds the License and hands it to a
 * Registrator. When the license is unusable or a trial, it puts the Registrator into shareware
 * mode with the configured day and start limits; a working full license not yet reported is sent.
 * Messages are queued on its own downloader, whose handler tells the Registrator the registration
 * was sent, and StopService stops this downloader and the license's.
 */
using System;
using System.Windows.Forms;
using System.Web;

namespace CaldaVio
{
	public class Registration 
	{
		public Registrator rg;
		private string m_ProdictID="4572-1A";
		private string m_ProjectID="all";
		/// <summary>
		/// Trial limits passed to Registrator.SetShareWare whenever the license is unusable or a
		/// trial.
		/// </summary>
		private int m_TrialNumberDays=360;
		private int m_TrialNumberStarts=30000;
		private bool m_CountDays=true;
		private string addSeniors="";
		private bool NoSeniors=false;
		SimpleDownloader urlDownloader;
		public Registration()
		{
			DefineLic();
		}
		/// <summary>
		/// Constructors set their fields before calling this, because the license is read only
		/// here; later property changes affect only later SetShareWare calls.
		/// </summary>
		private void DefineLic()
		{
			License l = null;
			if( addSeniors==""){
				l=new License(m_ProdictID, m_ProjectID);
			}
			else{
				l = new License( m_ProdictID,  m_ProjectID, true, addSeniors);
			}

			if( NoSeniors) l.SeniorProducts="";

			urlDownloader = new SimpleDownloader();
			urlDownloader.simpleDownloaderEventHandler+=new SimpleDownloaderEventHandler(urlDownloader_simpleDownloaderEventHandler);
			rg=new Registrator(l);
			if( !l.CanWork || l.m_shareware)
			{
				rg.SetShareWare(m_CountDays, m_TrialNumberDays, m_TrialNumberStarts);
				l = rg.license;
			}else {
				if(!l.Sent) 
				{
					SendRegistration( l.key);
				}
			}
					
		}

		public Registration(string PrdctID)
		{
			m_ProdictID=PrdctID;
			DefineLic();
		}

		public Registration(string PrdctID, bool noSeniors)
		{
			m_ProdictID=PrdctID;
			NoSeniors = noSeniors;
			DefineLic();
		}

		/// <summary>
		/// The extra senior ID goes into addSeniors before DefineLic so License accepts it during
		/// its check, and is then appended to the Registrator's list and copied to its license.
		/// </summary>
		public Registration(string PrdctID, string SeniorID)
		{
			addSeniors=Registrator.SeniorProductsDef+"/"+SeniorID;
			
			m_ProdictID=PrdctID;
			DefineLic();
			rg.SeniorProducts+="/"+SeniorID;
			rg.license.SeniorProducts=rg.SeniorProducts;
		}
		
		public Registration(string PrdctID, string PrjctID, int TNumberDays, int TNumberStarts)
		{
			m_ProdictID=PrdctID;
			m_ProjectID=PrjctID;
			m_TrialNumberDays = TNumberDays;
			m_TrialNumberStarts = TNumberStarts;
			DefineLic();
		}

		/// <summary>
		/// The finalizer stops both downloaders.
		/// </summary>
		~Registration()
		{
			StopService();
		}

		/// <summary>
		/// Queues a form-mail request carrying the product ID and p1, both URL-encoded; the handler
		/// below then marks the registration as sent.
		/// </summary>
		private void SendRegistration(string p1)
		{
			this.urlDownloader.al.Add("http://www.formmail.example/forum/es.aspx?recipient="+HttpUtility.UrlEncode("orders@veldaren.com")+"&comments="+HttpUtility.UrlEncode(m_ProdictID+"\r\n"+p1)+"&subject=Registration");
		}



		public void YouCantSaveMessage(){
			if( MessageBox.Show("You can't proceed any further without registration information specified. Do You want to specify it now?", "Alert", MessageBoxButtons.YesNo) == DialogResult.Yes )
				ShowRegistration();
		}

		public License lis{
			get { return rg.license;}
		}

		public void ShowRegistration()
		{
			rg.ShowDialog();
			if( lis.CanWork && !lis.m_shareware ) {
				SendRegistration( lis.key);
			}
			else{
					rg.SetShareWare(m_CountDays, m_TrialNumberDays, m_TrialNumberStarts);
			}
		}

		/// <summary>
		/// After a successful dialog, reports the key with the count of other products, then
		/// registers the same key for each listed ID through a new License that shares this
		/// license's XML helper and has downloading off, showing each failure.
		/// </summary>
		public void ShowRegistration(string[] listOfIDs )
		{
			if( rg.ShowDialog()){
				SendRegistration(lis.key+"\r\n+"+listOfIDs.Length.ToString()+" other products");
				foreach(string id in listOfIDs)
				{
					Registrator reg = new Registrator(new License(id, "all", false, rg.SeniorProducts, rg.license.LNXMLHelper));
					reg.SeniorProducts=rg.SeniorProducts;
					if( !reg.Register(rg.license.key ))
						MessageBox.Show( reg.Explanation, "Error");
				}
			}
			else{
				rg.SetShareWare(m_CountDays, m_TrialNumberDays, m_TrialNumberStarts);
			}
		}

		public string ProjectID{
			get {return m_ProjectID;}
			set {m_ProjectID=value;}
		}
		public string ProdictID{
			get {return m_ProdictID;}
			set {m_ProdictID=value;}
		}
		public int TrialNumberDays{
			get {return m_TrialNumberDays;}
			set {m_TrialNumberDays=value;}
		}
		public int TrialNumberStarts{
			get {return m_TrialNumberStarts;}
			set {m_TrialNumberStarts=value;}
		}

		private void btnReg_Click(object sender, System.EventArgs e)
		{
			ShowRegistration();
		}

		/// <summary>
		/// True only for a working, non-trial license; the setter ignores its value.
		/// </summary>
		public bool CanSave{
			get{
				if( lis==null) return false;
				return (lis.CanWork && !lis.m_shareware);
			}
			set {}
		}

		public bool CountDays{
			get{ return m_CountDays;}
			set { m_CountDays=value;}
		}

		public void StopService()
		{
			try{urlDownloader.Stop();}catch{}
			try{rg.license.StopService();}catch{}
		}

		/// <summary>
		/// Any result other than KeyNotExist counts as delivered.
		/// </summary>
		private void urlDownloader_simpleDownloaderEventHandler(object sender, SimpleDownloaderArguments e)
		{
			if(e.result != ResultCode.KeyNotExist)
				this.rg.RegistrationSent();
		}
	}
}
