/*
 * Stores a list of recently used file paths as values under a registry key in the local machine
 * hive. GetRecent reads every value back as a numbered string, and AddRecent deletes values while
 * more than nine exist, then stores the new path under the next number.
 */
using Microsoft.Win32;

namespace Veldaren.ExtractingCreator
{
	public class Settings
	{
		private const string confPath = @"SOFTWARE\Veldaren software Inc\Veldaren.Extractor\1.0";
		
		public Settings()
		{
		}
		
		internal string[] GetRecent()
		{
			//Configuration Section and Store
			RegistryKey conf   = Registry.LocalMachine.OpenSubKey(confPath + @"\Recent");
			if(conf == null)
				return new string[0];
			
			string[] buf = new string[conf.ValueCount];
			
			int nCnt=0;
			foreach(string nam in conf.GetValueNames())
			{
				// The index is taken before the increment, so buf[0] becomes "1 <path>".
				buf[nCnt] = ++nCnt + " " +(string)conf.GetValue(nam);
			}
			conf.Close();
			
			return buf;
		}		
		
		internal void AddRecent(string file)
		{
			const int recStoreDepth = 9;
			
			//Configuration Section and Store
			RegistryKey conf   = Registry.LocalMachine.CreateSubKey(confPath + @"\Recent");
			
			//Correct Keys
			while(conf.ValueCount >recStoreDepth)
			{
				foreach(string nam in conf.GetValueNames())
				{
					//Delete First key
					conf.DeleteValue(nam,false);
					break;
				}
			}
			
			//Seach a maxKey
			int maxKey = 0;
			foreach(string nam in conf.GetValueNames())
			{
				// Every value name must parse as an integer, or int.Parse throws.
				if(int.Parse(nam)>maxKey)
					maxKey = int.Parse(nam);
			}
			
			maxKey++;
			
			// A maxKey of 12 gives the value name "000000012".
			string NewKey = maxKey.ToString().PadLeft(9,'0');
			
			//Add new key
			conf.SetValue(NewKey,file);
			conf.Close();
		}
	}
}
