/*
 * Checks the document model against a real browser document. A fixed search page is written to a
 * temporary file and loaded, MainDocument wraps it, and items are looked up by path, by node and
 * by best score. The form's data is then captured and sent through XML and back. Paths name each
 * level by its form or input name when there is one, otherwise by tag, with its position among
 * siblings of the same name, as in ::find.0::sort.1.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using mshtml;
using SHDocVw;
using UserActionsEngine;
using Xunit;

namespace Tests
{
    public class UserActionsEngineTests
    {
        /// <summary>
        /// The form holds one field of each kind: text, hidden, password, checked and unchecked
        /// boxes, a radio pair, a select, a textarea with an escaped ampersand, a block with a
        /// handler, and a submit.
        /// </summary>
        const string Page = @"<html><head><title>Search</title></head><body>
<div id='top'><a href='next.html'>next</a></div>
<form name='find' action='results.html'>
  <input name='q' value='red shoes'><input type='hidden' name='sid' value='9'>
  <input type='password' name='pw' value='secret'>
  <input type='checkbox' name='new' value='yes' checked><input type='checkbox' name='used' value='yes'>
  <input type='radio' name='sort' value='price'><input type='radio' name='sort' value='date' checked>
  <select name='size'><option value='40'>40</option><option value='41' selected>41</option></select>
  <textarea name='note'>gift &amp; wrap</textarea>
  <div onmousedown='hint()'><span><b>hint</b></span></div>
  <input type='submit' value='Go'>
</form></body></html>";

        /// <summary>
        /// A unique file name per call, so two loaded versions of the page never overwrite each
        /// other.
        /// </summary>
        static HTMLDocument Load(string html)
        {
            string file = Path.Combine(Path.GetTempPath(), "uae-" + Guid.NewGuid().ToString("N") + ".html");
            File.WriteAllText(file, html);
            WebBrowserClass browser = new WebBrowserClass();
            object none = null;
            browser.Navigate(new Uri(file).AbsoluteUri, ref none, ref none, ref none, ref none);
            return (HTMLDocument)browser.Document;
        }

        [Fact]
        public void MainDocumentBuildsPathsAndFindsItemsBack()
        {
            HTMLDocument doc = Load(Page);
            MainDocument md = new MainDocument(doc);

            ElementItem q = md.GetItemFromPath("::html::body.0::find.0::q.0");
            Assert.NotNull(q);
            // The item wraps the same node object the document returns.
            Assert.Same(doc.getElementsByTagName("input").item(0, 0), q.Node);
            Assert.Same(q, md.GetItemFromNode((IHTMLElement)doc.getElementsByTagName("input").item(0, 0)));
            // Input 6 is the seventh input (q, sid, pw, new, used, sort/price, sort/date), so it
            // is the second radio named sort.
            Assert.Equal("::html::body.0::find.0::sort.1", md.GetItemFromNode((IHTMLElement)doc.getElementsByTagName("input").item(6, 6)).Path);
            // Walking up from the q input reaches the form's own item.
            Assert.Same(md.GetItemFromPath("::html::body.0::find.0"), MainDocument.GetFormByChild(q));

            // A handler reaches every element inside the one that has it, grandchildren too.
            ElementItem bold = md.GetItemFromPath("::html::body.0::find.0::div.0::span.0::b.0");
            Assert.True(bold.OnMouseDown.ContainsEvent);
            Assert.Equal("hint()", bold.OnMouseDown.PerformOnEvents);
            Assert.False(q.OnMouseDown.ContainsEvent);

            // Every element under the form, the select's two options and the div's span and bold too.
            ElementItem find = md.GetItemFromPath("::html::body.0::find.0");
            // AllChilds counts every descendant. The 4 beyond the direct children are the two
            // options, the span and the bold element.
            Assert.Equal(find.Childs.Length + 4, find.AllChilds().Count);
            Assert.Contains(bold, find.AllChilds().Cast<ElementItem>());

            // On a changed page (one more block in the form) the recorded path is gone; the closest
            // item is the same span one block further.
            MainDocument changed = new MainDocument(Load(Page.Replace("<div onmousedown", "<div>ad</div><div onmousedown")));
            Assert.Null(changed.GetItemFromPath("::html::body.0::find.0::div.0::span.0"));
            Assert.Equal("::html::body.0::find.0::div.1::span.0", changed.GetBestScored("::html::body.0::find.0::div.0::span.0").Path);
        }

        [Fact]
        public void FormDataIsCapturedAndSurvivesItsXml()
        {
            MainDocument md = new MainDocument(Load(Page));
            FormDataContainer captured = MainDocument.GetFormData(md.GetItemFromPath("::html::body.0::find.0"));

            // Hidden and submit inputs are left out; unchecked boxes send nothing.
            Assert.Equal("q=red+shoes&pw=secret&new=yes&sort=date&size=41&note=gift+%26+wrap", captured.DataString);
            // Seven items, because the unchecked "used" box is still an item even though it sends
            // nothing. Hidden and submit inputs have no item at all.
            Assert.Equal(7, captured.Count);
            Assert.Null(captured.FindFormDataItem("sid"));
            // Both radios share the name sort and are grouped into one item.
            Assert.Equal(2, ((FormDataRadio)captured.FindFormDataItem("sort")).Count);

            XmlDocument xml = new XmlDocument();
            XmlNode form = xml.AppendChild(xml.CreateElement("form"));
            // Writes the items under the form element. Since that element is the document element,
            // ReadElementsNode reads from the same node.
            captured.FillElementsNode(form, xml);
            FormDataContainer read = new FormDataContainer();
            read.ReadElementsNode(xml.DocumentElement);

            Assert.Equal(captured.DataString, read.DataString);
            // Index 1 is the option "41" that was selected in the page.
            Assert.Equal(1, ((FormDataSelect)read.FindFormDataItem("size")).SelectedIndex);
            Assert.False(((FormDataCheckbox)read.FindFormDataItem("used")).Checked);
        }
    }
}
