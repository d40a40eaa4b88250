using System;
using System.Collections;
using System.Threading;

namespace RecorderEngine
{
	/// <summary>
	/// Plays the same steps once per parameter set, one run after the other, then raises OnStop.
	/// A parameter set is a dictionary (a Hashtable) of variable name to value: it answers the
	/// questions the steps ask (AskParamRegular by Variable, AskParamFormData by the field's name).
	/// The navigator's other handlers are left attached; a host detaches the ones that would ask
	/// the user. A run stopped through Navigator.Stop ends the whole play.
	/// </summary>
	public class MultiRunNavigator
	{
		public event OnEmptyEvent OnStop;
		private Navigator navigator;
		private ArrayList navigations;
		private ArrayList parameterSets;
		private IDictionary current;
		private bool completed;

		public MultiRunNavigator(Navigator navigator)
		{
			this.navigator = navigator;
		}

		public void Play(ArrayList navigations, ArrayList parameterSets)
		{
			this.navigations = navigations;
			this.parameterSets = parameterSets;
			Thread runner = new Thread(new ThreadStart(run));
			runner.IsBackground = true;
			runner.Start();
		}

		private void run()
		{
			OnBeforeAskParam answer = new OnBeforeAskParam(navigator_BeforeAskParam);
			OnPlayingComplete stop = new OnPlayingComplete(navigator_StopPlaying);
			navigator.BeforeAskParam += answer;
			navigator.StopPlaying += stop;
			try
			{
				foreach(IDictionary set in parameterSets)
				{
					current = set;
					completed = false;
					navigator.SetNavigations(navigations);
					navigator.Play();
					// The player thread ends after StopPlaying; the next run needs it gone.
					navigator.playerThr.Join();
					if(!completed)
					{
						break;
					}
				}
			}
			finally
			{
				navigator.BeforeAskParam -= answer;
				navigator.StopPlaying -= stop;
			}
			if(OnStop != null)
			{
				OnStop(this);
			}
		}

		private void navigator_BeforeAskParam(object sender, AskParam[] askItems)
		{
			foreach(AskParam ap in askItems)
			{
				if(ap is AskParamRegular && current.Contains(((AskParamRegular)ap).Variable))
				{
					((AskParamRegular)ap).Value = (string)current[((AskParamRegular)ap).Variable];
				}
				else if(ap is AskParamFormData && current.Contains(((AskParamFormData)ap).ElementItem.Name))
				{
					((AskParamFormData)ap).ElementItem.SetValue((string)current[((AskParamFormData)ap).ElementItem.Name]);
				}
			}
		}

		private void navigator_StopPlaying(object sender, OnPlayingCompleteEventArg evArg)
		{
			evArg.KillThread = true;
			completed = true;
		}
	}
}
