/*
 * Wraps an mshtml HTML document in a tree of ElementItem nodes rooted at its document element, and
 * answers lookups by node, path or best score by handing them to that root. Static helpers climb
 * Parent links to find the nearest enclosing form or select, or climb to the top and gather every
 * form depth-first. Score pairs an element with an integer score, and the IDispatch interface
 * fixes the dispatch IDs of three callable members.
 */
using System.Collections;
using mshtml;

namespace UserActionsEngine
{
    /// <summary>
    /// Summary description for MainDocument.
    /// </summary>
    public class MainDocument
    {
        public ElementItem root;

        public mshtml.HTMLDocument mainDoc = null;
        public string FrameName = string.Empty;

        /// <summary>
        /// The root gets a null Parent, and the upward walks below stop when they reach that null.
        /// </summary>
        public MainDocument(mshtml.HTMLDocument mainDoc)
        {
            this.mainDoc = mainDoc;
            root = new ElementItem();
            root.Parent = null;
            root.Node = mainDoc.documentElement;

            try
            {
                // FrameName ends up empty when the window name is null or empty, or when reading
                // it throws.
                FrameName = mainDoc.parentWindow.name == null || mainDoc.parentWindow.name == string.Empty ? string.Empty : mainDoc.parentWindow.name;
            }
            catch 
            {
                FrameName = "";
            }
        }
        private void selectEvH_OnClick(mshtml.IHTMLEventObj arg)
        {
            
        }
        public ElementItem GetItemFromNode(mshtml.IHTMLElement elem)
        {
            return root.FindElement(elem);
        }
        public ElementItem GetItemFromPath(string path)
        {
            return root.FindElement(path);
        }
        /// <summary>
        /// The walk starts at elem itself, so a form passed in is returned as is; elem must not be
        /// null, since its Node is read before any check.
        /// </summary>
        static public ElementItem GetFormByChild(ElementItem elem)
        {
            ElementItem currentItem = elem;
            while (true)
            {
                if (currentItem.Node is mshtml.IHTMLFormElement) return currentItem;
                else currentItem = currentItem.Parent;
                if (currentItem == null) break;
            }
            return null;
        }
        /// <summary>
        /// Climbing to the topmost ancestor first means any item in the tree yields the same full
        /// list of forms.
        /// </summary>
        static public ElementItem[] GetForms(ElementItem elem)
        {
            ElementItem rootItem = elem;
            while (rootItem.Parent != null) rootItem = rootItem.Parent;
            
            ArrayList a = new ArrayList();
            GetForms(rootItem, a);
            ElementItem[] forms = new ElementItem[a.Count];
            for (int i=0; i < a.Count; i++)
            {
                forms[i] = (ElementItem) a[i];
            }
            

            return forms;            
        }
        /// <summary>
        /// Pre-order recursion: a form is added before any forms found beneath it, and children are
        /// visited in their Childs order.
        /// </summary>
        static private void GetForms(ElementItem startAt, ArrayList forms)
        {
            if (startAt.Node is mshtml.IHTMLFormElement) forms.Add(startAt);
            if (startAt.Childs != null && startAt.Childs.Length > 0)
            {
                foreach (ElementItem item in startAt.Childs)
                {
                    GetForms(item, forms);
                }
            }
        }
        static public ElementItem GetSelectByChild(ElementItem elem)
        {
            ElementItem currentItem = elem;
            while (true)
            {
                if (currentItem.Node is mshtml.IHTMLSelectElement) return currentItem;
                else currentItem = currentItem.Parent;
                if (currentItem == null) break;
            }
            return null;
        }
        /// <summary>
        /// A fresh container is filled by the form item's own GetChildsFormData, so each call
        /// returns separate data.
        /// </summary>
        static public FormDataContainer GetFormData(ElementItem form)
        {
            FormDataContainer result = new FormDataContainer();
            form.GetChildsFormData(result);
            return result;
        }
        /// <summary>
        /// The root is compared here first, before root.IsContains is asked about the rest of the
        /// tree.
        /// </summary>
        public bool IsContains(ElementItem elItem)
        {
            if (root == elItem) return true;
            return root.IsContains(elItem);
        }
        /// <summary>
        /// Only the element of the highest score is returned; the score value itself is dropped.
        /// </summary>
        public ElementItem GetBestScored(string path)
        {
            Score score = root.GetMaxScored(path);
            return score.Elem;
        }
    }
    public class Score
    {
        public ElementItem Elem = null;
        public int Scored = -1;

        public Score(ElementItem elem, int scored)
        {
            Elem = elem;
            Scored = scored;
        }
        /// <summary>
        /// Leaves Elem null and Scored at -1.
        /// </summary>
        public Score()
        {}
    }

    public delegate void onMouse(mshtml.IHTMLEventObj arg);

    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    public interface TheWindowExternalInterface
    {

        /// <summary>
        /// DispId 0 is the COM default member, so invoking the object itself through IDispatch
        /// reaches DefaultMethod.
        /// </summary>
        [System.Runtime.InteropServices.DispId(0)] void DefaultMethod(object type, object nul1, object src, object nul2);
        [System.Runtime.InteropServices.DispId(1)] void FireCustomEvent(IHTMLEventObj evt);
        [System.Runtime.InteropServices.DispId(2)] void testEvent(string someinfo);
    }
}
