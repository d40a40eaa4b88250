/*
 * Relays an HTML event object to whatever handlers are subscribed to OnClick.
 */
using System;
using Microsoft.Win32;
using mshtml;

namespace UserActionsEngine
{
	public class CatchEvents : TheWindowExternalInterface
	{	
		public void testEvent(String someinfo)
		{}
		public event onClick OnClick;

		public void DefaultMethod(object type, object nul1, object src, object nul2)
		{
		}

		public void FireCustomEvent(IHTMLEventObj evt)
		{
			// Invoking the event with no subscribers would throw on the null delegate.
			if (OnClick != null)
				OnClick(evt);
		}
	}
}
