using System;
using UserActionsEngine;
using System.Collections;
using mshtml;
using MSScriptControl;

namespace TelneBex
{
	public partial class logic
	{
		private logic()
		{		}

		/// <summary>
		/// Walks the whole subtree depth-first and adds every element, the root included, whose
		/// score against the base element's path lies within the tolerance band. Matches are
		/// appended to the caller's list, so a list reused across calls keeps earlier results.
		/// </summary>
		public static void getSimilarRows(ElementItem rootItem, int baseScore, ElementItem baseElement, int percent, ArrayList elements)
		{
			if (compareScore(baseScore,baseElement.GetScore(rootItem.Path).Scored, percent))
				elements.Add(rootItem);
			if (rootItem.Childs != null && rootItem.Childs.Length > 0)
			{
				for (int i=0; i<rootItem.Childs.Length; i++)
					getSimilarRows(rootItem.Childs[i], baseScore, baseElement, percent, elements); 
			}
		}

		private static bool compareScore(int baseScore, int elementScore, int percent)
		{
			// The band is (100 - percent)% of the base score, both sides inclusive. With baseScore
			// 200 and percent 90, diff is 20, so scores 180 to 220 pass; percent 100 requires an
			// exact match.
			float diff = ((float)baseScore/100)*(100-(float)percent);
			if (elementScore >= baseScore - diff && elementScore <= baseScore + diff)
				return true;
			return false;
		}

		public static ArrayList GetFields(ExtractingItem exItem)
		{
			ArrayList retVal = new ArrayList();
			if (exItem.Rows != null)
			{
				foreach (RowItem row in exItem.Rows)
					if (row.Fields != null && row.Fields.Length > 0)
						retVal.AddRange(GetFields(row.Fields));
			}

			return retVal;
		}

		public static ArrayList GetFields(ArrayList fields)
		{
			FieldItem[] fi = new FieldItem[fields.Count];
			for (int i=0; i<fields.Count; i++)
				fi[i] = (FieldItem)fields[i];

			return GetFields(fi);
		}

		/// <summary>
		/// A field with sub items contributes only the names of its enabled sub items, never its
		/// own name, so the list matches the keys GetText produces.
		/// </summary>
		public static ArrayList GetFields(FieldItem[] fis)
		{
			ArrayList retVal = new ArrayList();
			foreach (FieldItem fi in fis)
				if (fi.SubItems != null && fi.SubItems.Length > 0)
				{
					foreach(Separations sep in fi.SubItems)
						if (sep.Enabled)
							retVal.Add(sep.Name);
				}
				else
					retVal.Add(fi.Name);

			return retVal;
		}

		public static Hashtable GetText(FieldItem fi, ElementItem srcElem)
		{
			Hashtable values = new Hashtable();
			string text = GetTextPreview(fi, srcElem);

            fi.ElItem = srcElem;

			if (fi.Separators != null && fi.Separators.Length > 0 && fi.SubItems != null && fi.SubItems.Length > 0)
			{
				try
				{
					// Words are matched to sub items by position, so disabled sub items still use
					// up a word. Any exception here drops all remaining sub items silently and
					// returns what was filled so far.
					string[] words = PerformSeparators(fi, text);
					for (int i=0; i<fi.SubItems.Length; i++)
						if (fi.SubItems[i] != null && fi.SubItems[i].Enabled && words.Length > i)
						{
							text = words[i];
							if (fi.UseJS)
								text = PerformJS(fi, text, null);
							values[fi.SubItems[i].Name] = text;
						}
				}
				catch { }
			}
			else
			{
				if (fi.UseJS)
					text = PerformJS(fi, text, null);
				values[fi.Name] = text;
			}
			return values;
		}

		public static Hashtable GetText(FieldItem fi)
		{
            // Uses the element stored by the last call with an explicit element.
            return GetText(fi, fi.ElItem);
		}

        public static Hashtable GetText(ExtractingItem exItem)
        {
            return null;
        }

		public static string GetTextPreview(FieldItem fi)
		{
			return GetTextPreview(fi,fi.ElItem);
		}

		public static string PerformJS(FieldItem fi, string text, object sender)
		{
			try
			{
				ScriptControlClass sc = new ScriptControlClass();
				sc.Language = "JavaScript";
				// The user script becomes the body of ModifyField, so it must end with a return
				// statement; obj is the field's node and arg is the current text. Any script error
				// or non-string result yields an empty string.
				sc.AddCode("function ModifyField(obj,arg){" + fi.JSMethod + "}");

				object[] pars;
				pars = new object[]{fi.ElItem.Node,text};
				return (string)sc.Run("ModifyField", ref pars);
			}
			catch
			{ 
				return string.Empty;
			}
		}

		public static string[] PerformSeparators(FieldItem fi, string text)
		{
			if (fi.Separators != null && fi.Separators.Length > 0 )
			{
				ArrayList list = new ArrayList();

				string[] seps = new string[fi.Separators.Length];
				int i;
				for (i=0; i<fi.Separators.Length; i++)
					if (fi.Separators[i].ToLower() == "[enter]") seps[i]="\r\n";
						else seps[i]=System.Text.RegularExpressions.Regex.Escape(fi.Separators[i]);

				// Separators are joined as alternatives, so any one of them splits the text. Empty
				// pieces are kept unless a validator rejects them.
				string[] results = System.Text.RegularExpressions.Regex.Split(text,string.Join("|", seps));

				// With a validator set, only matching pieces are kept, which shifts the positions
				// of later pieces.
				foreach (string res in results)
					if (fi.Validator != null && fi.Validator.Length > 0)
					{
						if ( System.Text.RegularExpressions.Regex.IsMatch(res, fi.Validator) ) list.Add(res);
					}
                    else list.Add(res);

				string[] retVal = new string[list.Count];
				for (i=0; i<list.Count; i++) retVal[i] = (string)list[i];
				return retVal;
			}
			else return null;
		}

		/// <summary>
		/// Returns the first element in depth-first order that carries a link: an anchor, image,
		/// area, or submit/image input. Returns null if none is found.
		/// </summary>
		public static ElementItem FindUrl(ElementItem startAt)
		{
			if (startAt.Node is IHTMLAnchorElement || startAt.Node is IHTMLImgElement || 
				startAt.Node is HTMLAreaElementClass ||
				(startAt.Node is IHTMLInputElement && (
				((IHTMLInputElement)startAt.Node).type.ToLower() == "submit" || ((IHTMLInputElement)startAt.Node).type.ToLower() == "image")
				))
				return startAt;
			else
			{
				if (startAt.Childs != null && startAt.Childs.Length > 0)
				{
					for (int i=0; i<startAt.Childs.Length; i++)
					{
						ElementItem retVal = FindUrl(startAt.Childs[i]);
						if (retVal != null)
							return retVal;
					}
				}
				return null;
			}
		}

		public static bool CanNavigate(ElementItem elItem)
		{
			// Unlike FindUrl, images are left out here.
			if (elItem.Node is IHTMLAnchorElement || elItem.Node is HTMLAreaElementClass ||
				(elItem.Node is IHTMLInputElement &&
				(((IHTMLInputElement)elItem.Node).type.ToLower() == "submit" || ((IHTMLInputElement)elItem.Node).type.ToLower() == "image")
				))
				return true;
			return false;
		}
	}
}
