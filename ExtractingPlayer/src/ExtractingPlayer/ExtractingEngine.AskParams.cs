using System;
using RecorderEngine;

namespace ExtractingPlayer
{
	public partial class ExtractingEngine
	{
		/// <summary>
		/// Answers the steps' questions from the parameters given to the constructor: each
		/// AskParamRegular whose Variable is a key there gets that value; the others keep the
		/// recorded value.
		/// </summary>
		private void navigator_BeforeAskParam(object sender, AskParam[] askItems)
		{
			if (parameters == null)
				return;
			foreach (AskParam ap in askItems)
			{
				if (ap is AskParamRegular && parameters.Contains(((AskParamRegular)ap).Variable))
				{
					((AskParamRegular)ap).Value = Convert.ToString(parameters[((AskParamRegular)ap).Variable]);
					asked = true;
				}
			}
		}
	}
}
