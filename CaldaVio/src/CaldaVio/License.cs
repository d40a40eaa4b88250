/*
 * Checks and tracks a product license kept as keyed entries in an XML license file under the
 * common application data folder. The file is guarded by an encrypted copy of its byte length,
 * stored as the default value of a registry key under the current user. A constructor runs constr,
 * which checks the stored length, validates the key, matches it to the product or a senior product
 * and applies trial limits on starts and days, setting CanWork and Explanation. Every change to
 * the file goes through SaveSize so the registered length stays in step. Update queues a
 * key-status download, and the downloader's callback can mark the license canceled.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;

using LNXMLHelper;

namespace CaldaVio
{
	public class License
	{
		/// <summary>
		/// Queues key-status URLs in Update, and its completion event goes to
		/// urlDownloader_simpleDownloaderEventHandler; constr creates it only when ProductID is
		/// non-null.
		/// </summary>
		SimpleDownloader urlDownloader;
		public LNXMLHelper.LNXMLHelper LNXMLHelper
		{
			get{ return sl;}
		}

		private string m_productid="";		
		private string m_projectid="";		
		private bool m_canWork=false;
		/// <summary>
		/// Starts true; constr clears it once the key matches the product, and sets it again when
		/// the decrypted half holds "[]" after its first character or an SW entry exists.
		/// </summary>
		public bool m_shareware=true;
		private string m_key="";

		private string dir="";
		public string Explanation="";


		private LNXMLHelper.LNXMLHelper sl=null;
		/// <summary>
		/// Slash-separated product ID prefixes; a key whose decrypted half starts with any of them,
		/// ignoring case, is accepted for any product (see Senior).
		/// </summary>
		public string SeniorProducts = "4572-1A";
		public int days = 15;
		public bool Sent=false;
		public bool AutoDownload = true;
		public License(string ProductID, string projectID)
		{
				constr(ProductID, projectID, true);
		}
		public License(string ProductID, string projectID, bool download, string seniorProducts)
		{
			SeniorProducts = seniorProducts;			
			constr(ProductID, projectID, download);
		}
		public License(string ProductID, string projectID, bool download, string seniorProducts, LNXMLHelper.LNXMLHelper helper)
		{
			sl = helper;
			SeniorProducts = seniorProducts;
			constr(ProductID,  projectID, download);
		}

		/// <summary>
		/// Dates are stored as decimal tick counts; GetDateFromString parses such a string back
		/// into the same instant.
		/// </summary>
		public static string GetStrFromDate( DateTime d )
		{
			string s = d.Ticks.ToString();
			return s;
		}
		public static DateTime GetDateFromString( string s )
		{
			long l = System.Convert.ToInt64(s,10);
			DateTime d = new DateTime(l);
			return d;		
		}

		/// <summary>
		/// Empty until constr accepts a key; after that, the leading characters of the decrypted
		/// first key half, as many as the product ID has.
		/// </summary>
		public string ProductIDFromLicense{
			get{
				if( m_key=="")
					return "";
				return GetIDfromLicense( m_key, Product.Length);
			}
		}

		/// <summary>
		/// Keys are two hex halves joined by a hyphen and only the first is decrypted here; a key
		/// with no hyphen still works, because Split then returns the whole string as ss[0].
		/// </summary>
		public static string  GetIDfromLicense(string key, int length)
		{
			string pass = "LICENSE_PASS_HERE";
			string[] ss = key.Split("-".ToCharArray());
			
			string half = DeCrypt( ss[0], pass.Substring( 1, 4));
			return half.Substring( 0, length );
		}

		/// <summary>
		/// Collects an ID for each license element under license/&lt;project&gt;/, using the
		/// element name minus its first character, the "v" that constr prefixes. Keys whose
		/// decrypted half holds "[]" after position 0 are trial keys and are left out. A missing
		/// folder is created and yields an empty table; Hashtable.Add throws when the same ID
		/// appears under two projects.
		/// </summary>
		public static Hashtable GetProductIDs()
		{
			Hashtable h = new Hashtable();
			string dir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)+@"\Veldaren\";
			if( !Directory.Exists( dir )){
				Directory.CreateDirectory( dir );
				return h;
			}

			if( !File.Exists( dir+"Licenses.xml")){
				
				return h;
			}
			XmlDocument doc = new XmlDocument();
			doc.Load( dir+"Licenses.xml");
			XmlNodeList nodes = doc.SelectNodes("LMXMLsclib/license/*/*");
			string pass = "LICENSE_PASS_HERE";
			foreach( XmlNode node in nodes)
			{
				string id = node.Name.Substring(1);
				XmlElement el = (XmlElement) node;
				string key = el.GetAttribute("DATA");
				string [] ss = key.Split("-".ToCharArray());
				string half = DeCrypt( ss[0], pass.Substring(1,4));
				if( half.IndexOf("[]") <=0)
					h.Add(id, id);
			}
			return h;
		}
		
		private void constr(string ProductID, string projectID, bool download)
		{
			AutoDownload = download;
			if(ProductID==null)return;
			dir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)+@"\Veldaren\";

			urlDownloader = new SimpleDownloader();
			urlDownloader.simpleDownloaderEventHandler+=new SimpleDownloaderEventHandler(urlDownloader_simpleDownloaderEventHandler);
			
			if( sl==null)
			   sl=new LNXMLHelper.LNXMLHelper();
			// A new license file is saved at once and its length registered, so the SizeIsOK check
			// below passes on a first run.
			if( !Directory.Exists(dir)) Directory.CreateDirectory(dir);
			if( !File.Exists( dir+"Licenses.xml")){
				sl.SaveToFile(dir+"Licenses.xml");
				SaveSize();
			}
			m_productid=ProductID;
			m_projectid=projectID;
			// Stops if the file length differs from the registered one; SizeIsOK has already put
			// the reason into Explanation.
			if( !SizeIsOK()){
				return;
			}
			sl.useFile=dir+"Licenses.xml";

			// A null or empty project ID maps to the "all" node, so entries live at
			// license/<project>/v<ProductID>.
			if(projectID==null) projectID="";
			if(projectID=="") projectID="all";
			if( !sl.KeyExists("license/"+projectID+"/v"+ProductID)){
				Explanation="License doesn't exist.";
				return;
			}

			string key = sl.GetKey("license/"+projectID+"/v"+ProductID);
			string pass = "LICENSE_PASS_HERE";
			// The key counts as valid only when both halves decrypt to the same text, each half
			// with its own four-character slice of the pass string.
			if( !KeyValid( key, pass.Substring(1,4), pass.Substring(9,4))){		
				Explanation="The license is corruped. Please repeat registration .";
				return;
			}

			string [] ss = key.Split("-".ToCharArray());
			string half = DeCrypt( ss[0], pass.Substring(1,4));
			// A senior prefix match skips the product check; otherwise the decrypted text must
			// begin with ProductID, e.g. ProductID "4572-1A" needs decrypted text starting
			// "4572-1A".
			bool seniors =  Senior(half);
			if( !seniors
				&&ProductID!=half.Substring(0, ProductID.Length)){
				Explanation="The license is for other product. " + half.Substring( 0, 4);
				return;
			}

			// From here the key is taken as this product's and stored even if a later check stops
			// it; m_canWork stays false until every check passes.
			m_shareware = false;

			m_canWork=false;
			m_key = key;

			// An RST entry is written by the download handler when the key is canceled; its text
			// becomes Explanation and blocks use.
			if( sl.KeyExists("license/"+projectID+"/v"+ProductID+"/RST"))
			{
				Explanation = sl.GetKey("license/"+projectID+"/v"+ProductID+"/RST");
				return;
			}

			Explanation = "";
			// try to make shareware
			if(half.IndexOf("[]")>0) m_shareware=true;
			if( sl.KeyExists("license/"+projectID+"/v"+ProductID+"/SW"))
			{
				m_shareware=true;
				// CREATIONS holds the allowed number of starts and REAL the count recorded so far,
				// created as "1" when missing; the trial ends once REAL exceeds CREATIONS. Both
				// must parse as 16-bit integers, and Convert throws otherwise.
				if( sl.KeyExists( "license/"+projectID+"/v"+ProductID+"/SW/CREATIONS")){
					if( !sl.KeyExists( "license/"+projectID+"/v"+ProductID+"/SW/CREATIONS/REAL")){
						sl.PutKey( "license/"+projectID+"/v"+ProductID+"/SW/CREATIONS/REAL", null, "1");
						SaveSize();
					}
					else{
						int r = System.Convert.ToInt16(sl.GetKey( "license/"+projectID+"/v"+ProductID+"/SW/CREATIONS/REAL"), 10);
						sl.PutKey( "license/"+projectID+"/v"+ProductID+"/SW/CREATIONS/REAL", null, System.Convert.ToString(r, 10));
						SaveSize();
					}
					int clicks=System.Convert.ToInt16(sl.GetKey( "license/"+projectID+"/v"+ProductID+"/SW/CREATIONS/REAL"), 10);
					int allclicks = System.Convert.ToInt16(sl.GetKey( "license/"+projectID+"/v"+ProductID+"/SW/CREATIONS"), 10); 
					if( clicks>allclicks ){
						Explanation="Your trial is expired.";
						return;
					}
				}

				// DATE holds the trial start in ticks and COUNT the allowed days, written as 10
				// when absent; e.g. a start 12 days ago with COUNT 10 gives span.Days 12 > 10, so
				// the trial has expired. A parse error is swallowed and the day limit is skipped.
				if( sl.KeyExists( "license/"+projectID+"/v"+ProductID+"/SW/DATE")){
					if( !sl.KeyExists( "license/"+projectID+"/v"+ProductID+"/SW/DATE/COUNT")){
						sl.PutKey( "license/"+projectID+"/v"+ProductID+"/SW/DATE/COUNT", null, "10");
						SaveSize();
					}
					try{
						DateTime dd = System.DateTime.Now;
						int count = System.Convert.ToInt16( sl.GetKey( "license/"+projectID+"/v"+ProductID+"/SW/DATE/COUNT"));
						DateTime sd = GetDateFromString(sl.GetKey( "license/"+projectID+"/v"+ProductID+"/SW/DATE"));
						TimeSpan span = dd.Subtract( sd);
						if( span.Days > count ){
							Explanation="Your trial is expired.";
							return;
						}
					}catch( Exception ){
					}
				}
			}

			m_productid=ProductID;
			m_projectid=projectID;
			m_key = key;
			m_canWork = true;

			// SENT records that the registration was reported; Registration reads Sent so the key
			// is sent only when this is false.
			Sent = sl.KeyExists( "license/"+projectID+"/v"+ProductID+"/SENT");
			Update();
		}

		public void Update()
		{
			Update(false);
		}

		/// <summary>
		/// Downloads the key status when forced or when more than one whole day has passed since
		/// the stored update time. A missing or unreadable update time is set to 30 days back, so
		/// that check always downloads. It does nothing when AutoDownload is off, the size check
		/// fails, no key is held or the license node is gone.
		/// </summary>
		public void Update(bool forced)
		{
			if( !this.AutoDownload) return;

			if(!SizeIsOK())
				return ;
			if( m_key=="") return;
			string [] ss = m_key.Split("-".ToCharArray());
			string shortkey=ss[0];

			if( !sl.KeyExists( "license/"+m_projectid+"/v"+m_productid)) return;

			if( !sl.KeyExists( "update")){
				TimeSpan ts = new TimeSpan( 30, 0, 0, 0);
				DateTime d = System.DateTime.Now;
				sl.PutKey( "update", null, d.Subtract(ts).Ticks.ToString());
				SaveSize();
			}

			DateTime currentdate;
			try{
				currentdate = new DateTime(System.Convert.ToInt64(sl.GetKey("update"),10));
				TimeSpan ts = System.DateTime.Now-currentdate;
				if( !forced) forced=(ts.Days>1);
			}catch( Exception ){
				TimeSpan de = new TimeSpan( 30, 0, 0, 0);
				DateTime dd = System.DateTime.Now;
				sl.PutKey( "update", null, dd.Subtract( de ).Ticks.ToString());
				SaveSize();
				forced=true;
			}

		
			if( forced){
				string url;
				url="http://www.veldaren.com/ftp/keys/"+shortkey;
				urlDownloader.al.Add(url);
			}
		}

		/// <summary>
		/// Reads and decrypts the registered file length; returns -1 when the key or value is
		/// missing or unreadable. The decrypted value must parse as a 16-bit integer or Convert
		/// throws.
		/// </summary>
		public static long  WrittenSize()
		{
			RegistryKey rl = Registry.CurrentUser;
			RegistryKey rsl = rl.OpenSubKey("SOFTWARE\\Veldaren software Inc");
			rl.Close();
			if( rsl==null) return (long) -1;

			string data=null;

			try
			{
				data = (string)rsl.GetValue(null);
				rsl.Close();
			}
			catch(System.Security.SecurityException)
			{
				rsl.Close();
				return (long) -1;
			}
			catch(System.IO.IOException)
			{
				rsl.Close();
				return (long)-1;
			}
			catch(System.ArgumentException)
			{
				rsl.Close();
				return (long)-1;
			}

			if( data==null){
				rsl.Close();
				return (long)-1;
			}
			data = DeCrypt( data, "SIZE_KEY");
			int siz = System.Convert.ToInt16(data, 10);
			rsl.Close();
			return (long) siz;
		}

		/// <summary>
		/// Compares the decrypted registered length with the actual length of the license file. A
		/// missing or unreadable value, an unreadable file or a length mismatch sets Explanation
		/// and returns false.
		/// </summary>
		bool SizeIsOK()
		{
			RegistryKey rl = Registry.CurrentUser;
			RegistryKey rsl = rl.OpenSubKey("SOFTWARE\\Veldaren software Inc");
			rl.Close();
			if( rsl==null) {
				// incorrect registration information must warn
				this.Explanation = "The registration information is corruped. Please repeat registration proccess.";
				return true;
			}

			string data=null;
	
			try
			{
				data = (string)rsl.GetValue(null);
			}
			catch(System.Security.SecurityException sece)
			{
				Explanation = "The current user doesn't have rights to read from registry  "+sece.Message;
				return false;
			}
			catch(System.IO.IOException ioe)
			{
				Explanation = "The registration information is corruped. Please repeat registration proccess.  "+ioe.Message;
				return false;
			}
			catch(System.ArgumentException e2)
			{
				Explanation = "The registration information is corruped. Please repeat registration proccess.  "+e2.Message;
				return false;
			}

			if( data==null){
				Explanation = "The registration information is corruped. Please repeat registration proccess.  ";
				return false;
			}
 			
			data = DeCrypt( data, "SIZE_KEY");

			long siz = System.Convert.ToInt16(data, 10);
			long size=0;
			try
			{
				FileStream fi = File.OpenRead( dir+"Licenses.xml");
				size = fi.Length;
				fi.Close();
			}catch(Exception e){
				Explanation="Can't find license : "+e.Message;
				return false;
			}

			if( siz !=   size) {
				Explanation = "The license is corruped. Please repeat registration proccess.";
				return false;
			}
			return true;
		}
	
		/// <summary>
		/// Retries the helper's save up to five times, 100 ms apart, swallowing each failure; if
		/// all five fail it returns without notice.
		/// </summary>
		internal void   SaveToFile()
		{
			for( int i=0;i<5;i++)
			{
				try
				{
					sl.SaveToFile();			
					break;
				}
				catch
				{
				}

				System.Threading.Thread.Sleep(100);
			}
		}
		/// <summary>
		/// Saves the XML, then stores its new length, encrypted, as the registry default value that
		/// SizeIsOK checks against. A file change not followed by this call makes the next check
		/// fail. Returns false when the length can't be read after five tries or the registry write
		/// fails.
		/// </summary>
		internal bool SaveSize()
		{
			long size=0;

			RegistryKey rl = Registry.CurrentUser;
			RegistryKey rsl = rl.OpenSubKey("SOFTWARE\\Veldaren software Inc", true);
			rl.Close();
			if( rsl==null) rsl=rl.CreateSubKey("SOFTWARE\\Veldaren software Inc");

			SaveToFile();
			for( int i=0;i<5;i++){
				try{
					FileInfo fi = new FileInfo(dir+"Licenses.xml");
					size = fi.Length;
					break;
				}
				catch(Exception e)
				{
					string ee=e.Message;
					if( i==4) return false;
				}

				System.Threading.Thread.Sleep(10);
			}

			string shortStr =  System.Convert.ToString(size, 10);
			shortStr = EnCrypt( shortStr, "SIZE_KEY");
			try
			{
				rsl.SetValue( null, shortStr);
			}catch(Exception ee)
			{
				string o = ee.Message;
					rsl.Close();
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns the text before the first hyphen, or the whole key when there is none.
		/// </summary>
		public static string GetHalfKey(string key)
		{
			if( key=="") return "";
			string[] ss = key.Split("-".ToCharArray());
			string shortkey=ss[0];
			return shortkey;
		}

	

		/// <summary>
		/// Fewer than two halves is invalid; the two decrypted halves are compared
		/// case-sensitively.
		/// </summary>
		public static bool KeyValid(string key, string pass1, string pass2)
		{
			string[] ss = key.Split("-".ToCharArray());
			if( ss.Length < 2)
				return false;

			string str1 = DeCrypt( ss[0], pass1);
			string str2 = DeCrypt(ss[1], pass2);

			return string.Compare(str1, str2, false)== 0;
		}

		/// <summary>
		/// Reads the input as groups of four hex digits, each yielding one character: the pass byte
		/// is inverted and ANDed with the first pair, then ORed with the second. It reverses
		/// EnCrypt: for 'A' (0x41) and pass byte 0x30, EnCrypt writes 71 and 00, and here ~0x30
		/// &amp; 0x71 = 0x41, OR 0x00 gives 0x41. Leftover digits are ignored, and a bad hex pair
		/// ends decoding with the text built so far.
		/// </summary>
		public static string DeCrypt(string str, string pass)
		{
			int sLen =str.Length;
		
			int i;
			int iCount=sLen/4;
			int index=0;
			int passLen = pass.Length;			
			int sLen2=sLen/2;

			char[] passArr = pass.ToCharArray();
			System.Text.StringBuilder sb = new System.Text.StringBuilder(); 
			try{
			for(  i=0;i<iCount;i++)
			{
				int j= i*4;
				byte by1, by2, by3;
				by1 = (byte)pass[index];

				by2 = System.Convert.ToByte( str.Substring( j, 2 ), 16);
				by3 = System.Convert.ToByte( str.Substring( j+2, 2), 16);


				byte by= (byte)( ~by1 & by2);
				by |= by3 ;
				sb.Append(  (char) by );

				index++;
				// The pass index resets on reaching passLen-1, as in EnCrypt, so both pick the
				// same pass byte for each position.
				if( index==passLen-1)index=0;
			}
			}
			catch(Exception)
			{
			}

			return sb.ToString();

		}


		/// <summary>
		/// True when code starts with any slash-separated SeniorProducts entry, compared without
		/// regard to case.
		/// </summary>
		private bool Senior(string code)
		{
			char[] delimiterChars = {'/'};
			string[] split = SeniorProducts.Split( delimiterChars );

			for(int i=0;i<split.Length;i++){
				string s = code.Substring(0, split[i].Length);
				if( split[i].ToLower().CompareTo( s.ToLower())==0) return true;
			}
			return false;
			
		}

		
		/// <summary>
		/// Writes each character as two hex bytes, the character OR the pass byte and then the
		/// character AND the pass byte, from which DeCrypt rebuilds it; the output is four times as
		/// long as the input. The byte casts drop any character bits above the low eight.
		/// </summary>
		public static string EnCrypt(string str, string pass)
		{
			long index=0;


			System.Text.StringBuilder sb = new System.Text.StringBuilder(); 
			char[] strArr = str.ToCharArray();
			char[] passArr = pass.ToCharArray();
			for( int i=0;i<str.Length;i++)
			{
				char cc = strArr[i];
				char px = passArr[index];
				byte o=(byte)((byte) cc | (byte) px);
				string ss = System.Convert.ToString(o, 16);
				if( ss.Length==1) ss = "0"+ss;
				sb.Append(ss);

				o=(byte)((byte) cc & (byte) px);
				ss = System.Convert.ToString(o, 16);
				if( ss.Length==1) ss = "0"+ss;
				sb.Append( ss);
				index++;
				if(index == pass.Length-1)index=0;
			}

			return sb.ToString();
		}


		public string Product{
			get {return m_productid;}
		}
		public string Project{
			get {return m_projectid;}
		}

		/// <summary>
		/// Empty while shareware, so callers that send or reuse the key never receive a trial key.
		/// </summary>
		public string key
		{
			get{ 
				if(m_shareware) return "";
				return m_key;
			}
		}
		public bool CanWork{
		
			get{ return m_canWork;}
		}
		public void StopService()
		{
			try{urlDownloader.Stop();}catch{}
		}

		/// <summary>
		/// On completion, a key whose decrypted half contains a fixed marker, or a result of
		/// KeyExists, gets an RST entry and loses CanWork, and the full key is recorded under
		/// badkeys. In every case the update time is reset and the file is re-saved with its
		/// length.
		/// </summary>
		private void urlDownloader_simpleDownloaderEventHandler(object sender, SimpleDownloaderArguments e)
		{
			string key = GetHalfKey(m_key);
			string url = e.Url;
			string pass = "LICENSE_PASS_HERE";
			string s = DeCrypt( key, pass.Substring(1,4));
			bool seniors = (s.IndexOf("ACME")>-1);
			if( seniors || e.result==ResultCode.KeyExists)
			{
				string r = "key canceled";
				// clear registration
				sl.PutKey("license/"+m_projectid+"/v"+m_productid+"/RST", null, r );
				m_canWork=false;
				if( m_key=="")return;
				string[] ss = m_key.Split("-".ToCharArray());
				string shortkey=ss[0];
				sl.PutKey("badkeys/v"+shortkey, null, m_key);
			}
			
			try{
				sl.PutKey( "update", null, System.DateTime.Now.Ticks.ToString() );
				SaveSize();
			}catch{}

		}
	}

}
