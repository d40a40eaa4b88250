/*
 * Receives MSHTML document events as an implementation of HTMLDocumentEvents2, the document event
 * interface, and passes only click and key-press events on to subscribers. Every other event is
 * ignored: void handlers do nothing, and bool handlers return true so the event continues
 * normally. For onclick and onkeypress, a subscriber's result becomes the value returned to the
 * document, where false asks it to cancel the default action. The class does not attach itself to
 * a document, so a caller has to register it as that document's event sink.
 */
using Ole = System.Runtime.InteropServices.ComTypes;
using System.Web.UI;
using mshtml;

namespace UserActionsEngine
{
    /// <summary>
    /// A handler returns true to let the click go ahead or false to stop it.
    /// </summary>
    public delegate bool onClick(IHTMLEventObj arg);
    public delegate bool onKeyPressed(IHTMLEventObj arg);
    /// <summary>
    /// Every member of the interface has to be implemented, so unused events get empty or
    /// pass-through bodies.
    /// </summary>
    public class HTMLEventHandler : HTMLDocumentEvents2
    {
        /// <summary>
        /// With several subscribers, invoking the event returns only the last subscriber's result,
        /// and the earlier results are dropped.
        /// </summary>
        public event onClick OnClick;
        public event onKeyPressed OnKeyPressed;
        public event onMouse OnMouse;
        public void onactivate(IHTMLEventObj arg)
        {

        }
        public void onafterupdate(IHTMLEventObj arg)
        {

        }
        /// <summary>
        /// Returning true from these stubs leaves the document's own behaviour unchanged.
        /// </summary>
        public bool onbeforeupdate(IHTMLEventObj arg)
        {
            return true;
        }
        public bool onbeforeactivate(IHTMLEventObj arg)
        {
            return true;
        }
        public bool onbeforedeactivate(IHTMLEventObj arg)
        {
            return true;
        }
        public void onbeforeeditfocus(IHTMLEventObj arg)
        {

        }
        public void oncellchange(IHTMLEventObj arg)
        {

        }
        /// <summary>
        /// When no one has subscribed, the method returns true so the click is not cancelled.
        /// </summary>
        public bool onclick(IHTMLEventObj arg)
        {
            if (OnClick != null)
                return OnClick(arg);
            else
                return true;
        }
        public bool oncontextmenu(IHTMLEventObj arg)
        {
            return true;
        }
        public bool oncontrolselect(IHTMLEventObj arg)
        {
            return true;
        }
        public void ondataavailable(IHTMLEventObj arg)
        {

        }
        public void ondatasetchanged(IHTMLEventObj arg)
        {

        }
        public void ondatasetcomplete(IHTMLEventObj arg)
        {

        }
        public bool ondblclick(IHTMLEventObj arg)
        {
            return true;
        }
        public void ondeactivate(IHTMLEventObj arg)
        {

        }
        public bool ondragstart(IHTMLEventObj arg)
        {
            return true;
        }
        public bool onerrorupdate(IHTMLEventObj arg)
        {
            return true;
        }
        public void onfocusin(IHTMLEventObj arg)
        {

        }
        public void onfocusout(IHTMLEventObj arg)
        {

        }
        public bool onhelp(IHTMLEventObj arg)
        {
            return true;
        }
        public void onkeydown(IHTMLEventObj arg)
        {

        }
        /// <summary>
        /// Forwards the event exactly as onclick does, and defaults to true when there are no
        /// subscribers.
        /// </summary>
        public bool onkeypress(IHTMLEventObj arg)
        {
            if (this.OnKeyPressed != null)
                return this.OnKeyPressed(arg);
            else
                return true;

        }
        public void onkeyup(IHTMLEventObj arg)
        {

        }
        /// <summary>
        /// Mouse button and movement events are accepted but never forwarded.
        /// </summary>
        public void onmousedown(IHTMLEventObj arg)
        {

        }
        public void onmousemove(IHTMLEventObj arg)
        {
        }
        public void onmouseout(IHTMLEventObj arg)
        {

        }
        public void onmouseover(IHTMLEventObj arg)
        {

        }
        public void onmouseup(IHTMLEventObj arg)
        {

        }
        public bool onmousewheel(IHTMLEventObj arg)
        {
            return true;
        }
        public void onpropertychange(IHTMLEventObj arg)
        {

        }
        public void onreadystatechange(IHTMLEventObj arg)
        {

        }
        public void onrowenter(IHTMLEventObj arg)
        {

        }
        public bool onrowexit(IHTMLEventObj arg)
        {
            return true;
        }
        public void onrowsdelete(IHTMLEventObj arg)
        {

        }
        public void onrowsinserted(IHTMLEventObj arg)
        {

        }
        public void onselectionchange(IHTMLEventObj arg)
        {

        }
        /// <summary>
        /// Returns true, so text selection is never blocked.
        /// </summary>
        public bool onselectstart(IHTMLEventObj arg)
        {
            return true;
        }
        public bool onstop(IHTMLEventObj arg)
        {
            return true;
        }
    }
}
