// Stand-in for BandObjectLib, the base library of Internet Explorer bands (side panels and toolbars),
// which Internet Explorer loads through COM and which cannot be had here. BandObject is a plain
// UserControl: the host that shows it plays Internet Explorer's part by calling SetSite with its
// browser, which sets Explorer and raises ExplorerAttached, as Internet Explorer does when it loads a
// band. The attribute and the style only describe the band; nothing registers it.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BandObjectLib
{
    [Flags]
    public enum BandObjectStyle
    {
        Vertical = 1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BandObjectAttribute : Attribute
    {
        public BandObjectAttribute(string name, BandObjectStyle style)
        {
            Name = name;
            Style = style;
        }
        public string Name { get; }
        public BandObjectStyle Style { get; }
        public string HelpText { get; set; }
    }

    public class BandObject : UserControl
    {
        /// <summary>The band's caption in the host.</summary>
        public string Title { get; set; } = string.Empty;

        /// <summary>The smallest size the host gives the band.</summary>
        public Size MinSize { get; set; }

        /// <summary>The browser of the window the band is shown in; set by SetSite.</summary>
        public SHDocVw.WebBrowserClass Explorer { get; private set; }

        /// <summary>Raised once the band has its browser.</summary>
        public event EventHandler ExplorerAttached;

        /// <summary>The host hands the band its browser (Internet Explorer's IObjectWithSite.SetSite).</summary>
        public virtual void SetSite(SHDocVw.WebBrowserClass browser)
        {
            Explorer = browser;
            if (ExplorerAttached != null)
                ExplorerAttached(this, EventArgs.Empty);
        }
    }
}
