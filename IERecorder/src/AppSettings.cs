/*
 * Holds the recorder's options in private fields with initial values, exposing each through a
 * get/set property tagged with System.ComponentModel attributes that property-browsing editors
 * read to group, describe and reset it. Setters only store the value, with no range or consistency
 * checks, so callers must validate. The path is kept in a public field rather than a property, so
 * such editors do not list it.
 */
using System.Web;
using Microsoft.Win32;
using System.Diagnostics;


using System.ComponentModel;

namespace IERecorder
{
	/// <summary>
	/// Summary description for AppSettings.
	/// </summary>
	public class AppSettings
	{
		/// <summary>
		/// Trace removed elements
		/// </summary>
		private bool traceHidden = false;
		/// <summary>
		/// Trace changed cookies
		/// </summary>
		private bool traceCookies = false;
		/// <summary>
		/// Trace the frameset object
		/// </summary>
		private bool traceFrameset = true;
		/// <summary>
		/// Trace user action
		/// </summary>
		private bool traceUserAction = true;
		/// <summary>
		/// Play delay
		/// </summary>
		private int playingDelay = 0;
		/// <summary>
		/// recent items
		/// </summary>
		private int recentItems = 10;
		/// <summary>
		/// Enable the blocking window
		/// </summary>
		private bool enableBlock = true;
		/// <summary>saving logging
		/// 
		/// </summary>
		/// 
		private bool enableLog = false;



		/// <summary>
		/// application path
		/// </summary>
		public string pathApplication = string.Empty;

		#region Public Properties
		/// <summary>
		/// Each DefaultValue must equal the matching field initializer (here false and false);
		/// editors treat a value equal to DefaultValue as unchanged, so a mismatch would show the
		/// initial value as modified.
		/// </summary>
		[
		DefaultValue(false),
		Description("Trace hidden values in the form and update navigations"),
		Category("Playing")
		]
		public bool TraceHidden
		{
			get
			{
				return this.traceHidden;
			}
			set
			{
				this.traceHidden = value;
			}
		}


		[
		Category("Playing"),
		DefaultValue(false),
		Description("Trace changed cookies and update navigations")
		]
		public bool TraceCookies
		{
			get
			{
				return this.traceCookies;
			}
			set
			{
				this.traceCookies = value;
			}
		}

		/// <summary>
		/// Any int is accepted, including negatives; the description gives the unit as seconds, so
		/// 3 means a three-second pause between navigations.
		/// </summary>
		[
		Category("Playing"),
		DefaultValue(0),
		Description("Delay (in seconds) between playing navigations")
		]
		public int PlayingDelay
		{
			get
			{
				return this.playingDelay ;
			}
			set
			{
				this.playingDelay = value;
			}
		}

		[
		Category("Recording"),
		DefaultValue(true),
		Description("Trace Frame Set before recording starts")
		]
		public bool TraceFrameset
		{
			get
			{
				return this.traceFrameset;
			}
			set
			{
				this.traceFrameset = value;
			}
		}

		[
		Category("Recording"),
		DefaultValue(true),
		Description("Trace user action to perform script preprocessing")
		]
		public bool TraceUserAction
		{
			get
			{
				return this.traceUserAction;
			}
			set
			{
				this.traceUserAction = value;
			}
		}
		[
		Category("Recording"),
		DefaultValue(true),
		Description("Show Block Window on downloading and processing documents")
		]
		public bool EnableBlock
		{
			get
			{
				return this.enableBlock;
			}
			set
			{
				this.enableBlock = value;
			}
		}
		/// <summary>
		/// No lower bound is enforced here, so zero or negative counts reach callers unchanged.
		/// </summary>
		[
		Category("General"),
		DefaultValue(10),
		Description("Items count to keep in recent files")
		]
		public int RecentItems
		{
			get
			{
				return this.recentItems;
			}
			set
			{
				this.recentItems = value;
			}
		}
		[
		Category("Logging"),
		DefaultValue(false),
		Description("Save logs")
		]
		public bool EnableLogging
		{
			get
			{
				return this.enableLog;
			}
			set
			{
				this.enableLog = value;
			}
		}
		#endregion


		/// <summary>
		/// Leaves every field at its initial value, so pathApplication stays empty until a caller
		/// assigns it.
		/// </summary>
		public AppSettings()
		{
			
		}
	}
}
