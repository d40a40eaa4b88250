namespace UserActionsEngine
{
	using System.Web;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;
	using System.Xml.XPath;
	using mshtml;

	/// <summary>
	/// AutoDispatch makes the public methods callable by name through IDispatch, which MSHTML needs
	/// to invoke them as event handlers.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDispatch),ComVisible(true)]
	public class HTMLEventHandler
	{
		public HTMLEventHandler(){}

		public virtual void OnClick(IHTMLEventObj obj){}
		public virtual void OnSubmit(IHTMLEventObj obj){}
		public virtual void OnPropertyChange(IHTMLEventObj obj){}
		public virtual void OnChange(IHTMLEventObj obj){}
		public virtual void OnMouseDown(IHTMLEventObj obj){}
		public virtual void OnMouseUp(IHTMLEventObj obj){}
	}
}
