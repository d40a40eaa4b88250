/*
 * Registrator keeps license state in the LNXMLHelper store under paths of the form
 * "license/<project>/v<product>", with sub-keys RST, SW and SENT hanging off that path. Register
 * checks and decrypts a key, accepts it for this product or a senior product, stores it and clears
 * trial data, then rebuilds the License object. SetShareWare writes a generated key plus trial
 * limits under the same path. SimpleDownloader runs a background thread that takes URLs from a
 * queue, sends an HTTP request for each and raises an event with a ResultCode.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Microsoft.Win32;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Threading;

using LNXMLHelper;

namespace CaldaVio
{
	public class Registrator
	{
		private LNXMLHelper.LNXMLHelper sl = null;


		/// <summary>
		/// Splits SeniorProducts on '/' and returns true when code starts with any entry, ignoring
		/// case. With the default "4572-1A", a code beginning "4572-1a" matches. Substring throws
		/// if code is shorter than an entry.
		/// </summary>
		private bool Senior(string code)
		{
			char[] sep = "/".ToCharArray();

			string[] prds = SeniorProducts.Split( sep );
			for(int i = 0; i< prds.Length; i++)
			{
			string check = code.Substring( 0, prds[i].Length );
			if( prds[i].ToLower().CompareTo( check.ToLower()) == 0 ) return true;

			}
			return false;
		}
		/// <summary>
		/// Returns false without writing anything when there is no license, it cannot work, or it
		/// is shareware. Otherwise it stamps SENT with today's short date and persists the store
		/// through SaveSize.
		/// </summary>
		public bool RegistrationSent()
		{
			if( license == null ) return false;
			if( license.CanWork == false ) return false;
			if( license.m_shareware == true ) return false;

			sl.useFile = sl.useFile;
			sl.PutKey("license/" + m_projectid + "/v" + m_productid + "/SENT", null, DateTime.Now.ToShortDateString());
			license.SaveSize();
			return true;
		}
		public bool ShowDialog()
		{
			return ShowDialog(" Registration dialog" );
		}
		/// <summary>
		/// The modal dialog reaches back to this object through rg. The result is m_canWork, which
		/// Register sets to true on success.
		/// </summary>
		public bool ShowDialog(string caption)
		{
			RegistrationDialog rs = new RegistrationDialog();
			rs.rg = this;
			rs.Text = caption;
			rs.ShowDialog();
			rs.rg = null;
      return m_canWork;
		}
		/// <summary>
		/// The key is checked with KeyValid using two four-character slices of secKey. Its first
		/// '-' segment is then decrypted, and the leading productid.Length characters must equal
		/// the product id unless Senior accepts the decrypted text. Each failure sets Explanation
		/// and returns false.
		/// </summary>
		public bool Register(string key)
		{
			string secKey = "PLACEHOLD";
			string productid = m_productid;
			string projectid = m_projectid;
			
			secKey += "ERSECRET";
			string saved = "";

			if( CaldaVio.License.KeyValid(key, secKey.Substring(1,4), secKey.Substring(9,4) ) == false )
			{
				Explanation = "The key is not valid .";
				return false;
			}

			string[] sv = key.Split("-".ToCharArray());

			string holdedValue = CaldaVio.License.DeCrypt(sv[0], secKey.Substring(1,4) );
		
		string prd = holdedValue.Substring(0, productid.Length );


		if( productid != prd )
		{
			if( !Senior( holdedValue) )
			{
			Explanation = "The license is for other product. "+ prd;
			return false;
			}
		}

			// Creating the registry subkey under the current user acts as a gate: if it yields
			// null, registration stops with an explanation.
			RegistryKey LNKey ;
			RegistryKey rk = Registry.CurrentUser;
			LNKey = rk.CreateSubKey("SOFTWARE\\Veldaren software Inc");
			rk.Close();
			if( LNKey == null )
			{
			Explanation = "The key is valid but You're suppose to have Administrator's rights to register the product .";
			return false;
			}

			if( sl.KeyExists("license/" + projectid + "/v" + productid  ) == true ) 
				saved = sl.GetKey("license/" + projectid + "/v" + productid);
	

			// When an RST marker exists, the key is refused in two cases: the stored key equals
			// the new one, or the stored key's half-key is listed under badkeys. The RST text then
			// becomes Explanation. Otherwise the marker is removed and registration continues.
			if( sl.KeyExists("license/" + projectid + "/v" + productid + "/RST"  ) == true ) 
			{              
			string halfKey = CaldaVio.License.GetHalfKey(saved);
			if( saved == key || sl.KeyExists("badkeys/v" + halfKey ) )
				{
				Explanation = sl.GetKey(("license/" + projectid + "/v" + productid + "/RST" ));
				return false;
				}
			sl.DelKey("license/" + projectid + "/v" + productid + "/RST" );
			}
			// The key is stored, and any SW trial data is deleted so the product no longer counts
			// as shareware.
			sl.PutKey("license/" + projectid + "/v" + productid, null, key);
			
			if( sl.KeyExists("license/" + projectid + "/v" + productid + "/SW"  ) == true ) 
			{
			sl.DelKey("license/" + projectid + "/v" + productid + "/SW"  );
			}

			m_canWork = true;
			m_shareware = false;
			// The SaveSize result is both the return value and the condition for rebuilding
			// License from the same settings and store, followed by Update(true).
			bool z = license.SaveSize();
			if( z && license != null)
			{
				license = new License( license.Product, license.Project, license.AutoDownload, license.SeniorProducts, license.LNXMLHelper );
				license.Update(true);
			}

			LNKey.Close();

			return z;
		}
		/// <summary>
		/// Returns "" on success, or else a message. It refuses when any key is already stored and
		/// returns the RST text when that marker exists. For example, SetShareWare(true, 30, 0)
		/// writes SW/DATE as today and SW/DATE/COUNT as "30". With typeDate false, only
		/// SW/CREATIONS is written, holding the start count.
		/// </summary>
		public string SetShareWare( bool typeDate, int numberDays, int NumberStarts )
		{
		if( sl.KeyExists("license/" + m_projectid + "/v" + m_productid   ) == true ) 
		{
			return "ShareWare license exists.";
		}

		if( sl.KeyExists("license/" + m_projectid + "/v" + m_productid + "/RST"  ) == true ) 
			{
				return sl.GetKey(("license/" + m_projectid + "/v" + m_productid + "/RST" ));
			}
		
		// The plain text productid+"[]" is encrypted with each secKey slice, and the two results
		// are joined by '-'. This gives the same two-segment form that Register splits.
		string key = m_productid + "[]";
		string plain = key;
		string secKey = "PLACEHOLD" + "ERSECRET";
		key = CaldaVio.License.EnCrypt(plain, secKey.Substring(1,4) );
		key += "-" + CaldaVio.License.EnCrypt(plain, secKey.Substring(9,4) );
		sl.PutKey("license/" + m_projectid + "/v" + m_productid, null, key);
		if( typeDate )
			{
			sl.PutKey("license/" + m_projectid + "/v" + m_productid + "/SW/DATE", null, License.GetStrFromDate(DateTime.Now));
			sl.PutKey("license/" + m_projectid + "/v" + m_productid + "/SW/DATE/COUNT", null, Convert.ToString(numberDays,10));
			}
			else
			sl.PutKey("license/" + m_projectid + "/v" + m_productid + "/SW/CREATIONS", null, Convert.ToString(NumberStarts,10));
			license.SaveSize();
			license = new License( license.Product, license.Project, license.AutoDownload, license.SeniorProducts, license.LNXMLHelper );
		return "";
		}
		private string m_productid = "";
		private string m_projectid = "";
		private bool m_canWork = false;
		private bool m_shareware = true;
		private string m_key = "";
		private string dir ="";
		public string Explanation = "";
		public string bkURL = "http://www.veldaren.example/ftp/keys/";
		public static string SeniorProductsDef = "4572-1A";
		public string SeniorProducts = Registrator.SeniorProductsDef ;
		public License license = null;

		/// <summary>
		/// A null or empty project becomes "all". A null product returns early, leaving both ids
		/// empty and SeniorProducts at its default, although sl and license are already set.
		/// </summary>
		public Registrator( License lss )
		{
			sl = lss.LNXMLHelper;
			string product = lss.Product;
			string project = lss.Project;
			license = lss;
			if( project == null ) project = "";
			if( project == "" ) project = "all";
			if( product == null ) return;
			m_productid = product;
			m_projectid = project;
			SeniorProducts = lss.SeniorProducts;
		}
		public string Product
		{
			get
			{
				return m_productid;
			}
		}
		public string Project
		{
			get
			{
				return m_projectid;
			}
		}

	}
	/// <summary>
	/// Carries the queried URL and how the request for it was classified.
	/// </summary>
	public class SimpleDownloaderArguments : System.EventArgs
	{
		public string Url;
		public ResultCode result;

		public SimpleDownloaderArguments(string url, ResultCode r)
		{
			Url = url;
			result = r;
		}
		
	}
public delegate void SimpleDownloaderEventHandler(object sender, SimpleDownloaderArguments e);
internal class TimerState
{
	public System.Threading.Timer tmr;
	public int counter = 0;
}

public class SimpleDownloader
{
  public event SimpleDownloaderEventHandler simpleDownloaderEventHandler;

  private bool stopthread = false;
  public ArrayList al = new ArrayList();
  private ArrayList ev = new ArrayList();
  private System.Threading.Thread th;
	public System.Threading.Timer tmr;
  private bool inin = false;

  /// <summary>
  /// The worker thread starts immediately and is marked background, so it does not keep the process
  /// alive.
  /// </summary>
  public SimpleDownloader()
  {
	ThreadStart threadDelegate = new ThreadStart(loop);
	th = new Thread(threadDelegate);
	th.IsBackground = true;
	th.Start();
  }

	/// <summary>
	/// The inin flag stops a second timer callback from delivering while one is running. Each call
	/// raises the event for at most the oldest queued entry in ev.
	/// </summary>
	private void CheckStatus(Object state)
	{
		if( inin || ev.Count == 0 ) return;
		
		inin = true;
	
		SimpleDownloaderArguments args2 = (SimpleDownloaderArguments) ev[0];
		ev.RemoveAt(0);

		if( simpleDownloaderEventHandler != null )
		simpleDownloaderEventHandler(this, args2 );

		inin = false;
	
	}
	/// <summary>
	/// The flag ends the loop, Abort interrupts any sleep or request in progress, and the timer is
	/// disposed only if one was assigned.
	/// </summary>
	public void Stop()
	{
		stopthread = true;
		th.Abort();
		if( this.tmr != null )
		this.tmr.Dispose();
	}
	/// <summary>
	/// Polls every 15 ms with redirects disabled. A thrown exception, which includes error
	/// statuses, gives ServerDown. A response carrying a Location header gives KeyNotExist, and one
	/// without it gives KeyExists.
	/// </summary>
	public void loop()
	{
		while( stopthread == false )
		{
			ResultCode r = ResultCode.ServerDown;
			if( al.Count > 0 )
			{
				string s = (string) al[0];
				Uri uri = new Uri(s);
				HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(uri);
				req.AllowAutoRedirect = false;
				HttpWebResponse res = null;
			try
				{
				res = (HttpWebResponse)req.GetResponse();
				r = ResultCode.KeyNotExist;
				}
				catch( System.Exception )
				{
					r = ResultCode.ServerDown;
				}
				if( res != null )
				{
				string key = res.Headers["Location"];
				if( key == null ) r = 	ResultCode.KeyExists;
					res.Close();
					
				}


			// Each URL is removed after one attempt whatever the result, so it is never retried.
			// The handler runs on the worker thread.
			al.RemoveAt(0);
			if( simpleDownloaderEventHandler != null )
				simpleDownloaderEventHandler(this, new SimpleDownloaderArguments( s, r ) );

			}
			System.Threading.Thread.Sleep(15);
		}
	}
}
public enum ResultCode
{
	ServerDown = 0,
	KeyExists = 1,
	KeyNotExist = 2
}
}
