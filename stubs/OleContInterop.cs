// Stand-in for the OleContInterop interop assembly (OLE's IOleContainer and IEnumUnknown), which needs
// COM. An mshtml.HTMLDocumentClass is an IOleContainer whose EnumObjects lists the browsers
// (SHDocVw.IWebBrowser2) of the page's frames and iframes, in document order.
using System.Collections.Generic;

namespace OleContInterop
{
    public interface IEnumUnknown
    {
        /// <summary>Hands out the next object; pceltFetched is 0 at the end.</summary>
        void RemoteNext(uint celt, out object rgelt, out uint pceltFetched);
    }

    public interface IOleContainer
    {
        void EnumObjects(uint grfFlags, out IEnumUnknown ppenum);
    }

    public class EnumUnknown : IEnumUnknown
    {
        readonly List<object> items;
        int next;
        public EnumUnknown(List<object> items) { this.items = items; }
        public void RemoteNext(uint celt, out object rgelt, out uint pceltFetched)
        {
            rgelt = next < items.Count ? items[next++] : null;
            pceltFetched = rgelt == null ? 0u : 1u;
        }
    }
}
