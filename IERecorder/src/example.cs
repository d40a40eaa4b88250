/*
 * Demonstrates the engine's two flows, each with a visible browser. Play loads navigations from
 * example.xml and replays them through Navigator. Save records through Recorder and writes the
 * collected navigations to that same file, so playing reads what saving wrote.
 */
using System.Collections;
using SHDocVw;
using RecorderEngine;

namespace IERecorder
{
	/// <summary>
	/// Summary description for example.
	/// </summary>
	public class example
	{
		public example()
		{

		}

		public void play()
		{
			SHDocVw.WebBrowserClass webBrowser = new SHDocVw.WebBrowserClass();
			webBrowser.Visible = true;
			RecorderEngine.Navigator playingNav = new RecorderEngine.Navigator(webBrowser);
			ArrayList navigations = RecorderEngine.SavingEngine.Load("example.xml");
			playingNav.SetNavigations(navigations);
            playingNav.Play();
		}

		public void save()
		{
			SHDocVw.WebBrowserClass webBrowser = new SHDocVw.WebBrowserClass();
			webBrowser.Visible = true;
			RecorderEngine.Recorder recordingNav = new RecorderEngine.Recorder(webBrowser);
			recordingNav.StartRecording();
			recordingNav.StopRecording();
			RecorderEngine.SavingEngine.Save("example.xml", recordingNav.GetNavigations());
		}
	}
}
