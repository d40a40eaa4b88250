using System;
using System.Data;
using System.Web;
using Microsoft.Win32;


namespace IERecorder
{
	/// <summary>
	/// Save and restore application configuration
	/// </summary>
	public class ConfigurationKeeper
	{
		/// <summary>
		/// Registry path
		/// </summary> 
		const string confPath="SOFTWARE\\Veldaren software Inc\\IE Recorder\\1.0";

		/// <summary>
		/// Application setting
		/// </summary>
		public static AppSettings appSet;

		#region Constructor and Destructor

		/// <summary>
		/// Default constructor
		/// </summary>
		public ConfigurationKeeper()
		{
			//
			// initialize
			//
			appSet = new AppSettings();
			// A failure while loading leaves the defaults in place instead of stopping startup.
			try
			{
				//load the configuration values
				Load();
			}
			catch{}
		}

		#endregion


		#region Internal Save and Load

		/// <summary>
		/// Strings are read for the flags because Save writes bools, which the registry stores as
		/// their text such as "True".
		/// </summary>
		internal void Load()
		{
			// Starts from the defaults, so a value the registry lacks (nothing saved yet) is reset
			// too when Cancel in the options reloads.
			appSet = new AppSettings();
			//
			//open the Veldaren software regisitry key
			//
			RegistryKey key=Registry.LocalMachine.CreateSubKey(confPath);
			//
			//load the values from the registry
			//
			string traceHidden=(string)key.GetValue("traceHidden");
			string traceCookie=(string)key.GetValue("traceCookie");
			string traceFrameset=(string)key.GetValue("traceFrameset");
			string traceUserAction=(string)key.GetValue("traceUserAction");
			string enableBlock=(string)key.GetValue("enableBlock");
			string enableLog=(string)key.GetValue("enableLog");
			string pathApl=(string)key.GetValue("Path");
			// The two numbers are missing on first run, so the cast of null to int throws; both
			// then keep their defaults together.
			try
			{
				int playingDelay=(int)key.GetValue("playingDelay");
				int recentItems=(int)key.GetValue("recentItems");
				appSet.PlayingDelay=playingDelay;
				appSet.RecentItems=recentItems;
			}
			catch
			{
				//this raises an exception first time we load the program
			}
			key.Close();
			// A missing value leaves the default, but text that is not "True" or "False" makes
			// Parse throw and ends the load here.
			if(traceHidden!=null)
			{
				appSet.TraceHidden=Boolean.Parse(traceHidden);
			}
			if(traceCookie!=null)
			{
				appSet.TraceCookies=Boolean.Parse(traceCookie);
			}
			if(traceFrameset!=null)
			{
				appSet.TraceFrameset=Boolean.Parse(traceFrameset);
			}
			if(traceUserAction!=null)
			{
				appSet.TraceUserAction=Boolean.Parse(traceUserAction);
			}
			if(enableBlock!=null)
			{
				appSet.EnableBlock=Boolean.Parse(enableBlock);
			}
			if(enableLog!=null)
			{
				appSet.EnableLogging=Boolean.Parse(enableLog);
			}
			if(pathApl!=null)
			{
				appSet.pathApplication=pathApl;
			}
			else
			{
				// Used only when no Path value exists; Save never writes Path.
				appSet.pathApplication=@"c:\program files\Veldaren software Inc\Veldaren IERecorder";
            }
		}
		internal void Save()
		{
			//
			//open the Veldaren software regisitry key
			//
			RegistryKey key=Registry.LocalMachine.CreateSubKey(confPath);
			//
			//save the values
			//
			key.SetValue("traceHidden",appSet.TraceHidden);
			key.SetValue("traceCookie",appSet.TraceCookies);
			key.SetValue("traceFrameset",appSet.TraceFrameset);
			key.SetValue("traceUserAction",appSet.TraceUserAction);
			key.SetValue("playingDelay",appSet.PlayingDelay);
			key.SetValue("recentItems",appSet.RecentItems);
			key.SetValue("enableBlock",appSet.EnableBlock);
			key.SetValue("enableLog",appSet.EnableLogging);
			key.Close();
		}
		#endregion


		#region Public Methods
		/// <summary>
		/// Gets the most recent files.
		/// </summary>
		/// <returns>A list of recent files</returns>
		internal string[] GetRecent()
		{
			// CreateSubKey opens the key, creating it on first use, so an empty list is returned
			// rather than null.
			RegistryKey key=Registry.LocalMachine.CreateSubKey(confPath+@"\"+"Recent");
			string[] filesList=new string[key.ValueCount];
			int i=0;
			foreach(string val in key.GetValueNames())
			{
				// The counter is bumped before being read, so entries are numbered from 1, e.g. "1
				// file.xml".
				filesList[i++]=i+" "+(string)key.GetValue(val);
			}
			key.Close();
			return filesList;
		}
		/// <summary>
		/// Used to add a most recent file to the list.
		/// Old ones are overwritten.
		/// </summary>
		/// <param name="file">the file to add to the most recent list</param>
		internal void AddRecent(string file)
		{
			// Never below zero, or the loop below would wait for a count the emptied key cannot reach.
			int max=Math.Max(appSet.RecentItems-1,0);
			RegistryKey key=Registry.LocalMachine.CreateSubKey(confPath+@"\"+"Recent");
			// Deletes the first listed name until one slot is free; with names padded to nine
			// digits this is usually the oldest.
			while(key.ValueCount>max)
			{
				//
				//delete the last file
				//
				foreach(string fileKey in key.GetValueNames())
				{
					key.DeleteValue(fileKey,false);
					break;
				}
			}
			//
			//find the next highest number
			//
			int highest=0;
			foreach(string val in key.GetValueNames())
			{
				// Every value name must be numeric, or Parse throws.
				if(int.Parse(val)>highest)
				{
					highest=int.Parse(val);
				}
			}
			highest++;
			// Padding to nine digits keeps the text order equal to the numeric order, e.g. 12
			// becomes "000000012".
			string recs=highest.ToString().PadLeft(9,'0');
			key.SetValue(recs,file);
			key.Close();
		}

		#endregion
	}
}
