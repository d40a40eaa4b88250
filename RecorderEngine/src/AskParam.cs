using System;
using System.Windows.Forms;
using UserActionsEngine;

namespace RecorderEngine
{
	/// <summary>
	/// What a step asks for one variable at playback: the question, and whether it is asked when
	/// the step plays (OnQuery) rather than once before playback starts.
	/// </summary>
	public class AskParamItem
	{
		public string Question;
		public bool OnQuery;

		public AskParamItem(string question, bool onQuery)
		{
			Question = question;
			OnQuery = onQuery;
		}
	}

	/// <summary>
	/// One question put to the user during playback (through Navigator.BeforeAskParam).
	/// </summary>
	public abstract class AskParam
	{
		public Navigate NavItem;
		public string Question;
		/// <summary>
		/// True when the question is asked as its step plays.
		/// </summary>
		public bool OnReq;
		/// <summary>
		/// The control a dialog shows for the answer.
		/// </summary>
		public Control _Control;
	}

	/// <summary>
	/// A query, post or cookie variable. Value stays null until answered; an unanswered question
	/// leaves the recorded value.
	/// </summary>
	public class AskParamRegular : AskParam
	{
		public string Variable;
		public string DefaultValue;
		public string Value;

		public AskParamRegular(Navigate navItem, string variable, string question, string defaultValue)
		{
			NavItem = navItem;
			Variable = variable;
			Question = question;
			DefaultValue = defaultValue;
		}
	}

	/// <summary>
	/// A field of a form step: the answer is written into the recorded field itself.
	/// </summary>
	public class AskParamFormData : AskParam
	{
		public FormDataItem ElementItem;

		public AskParamFormData(Navigate navItem, string question, FormDataItem elementItem)
		{
			NavItem = navItem;
			Question = question;
			ElementItem = elementItem;
		}
	}
}
