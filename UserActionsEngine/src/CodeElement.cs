/*
 * Mirrors an MSHTML element tree as a tree of ElementItem wrappers, so page elements can be
 * addressed by path strings and matched later. Assigning Node to the root wraps every child
 * element recursively and names each wrapper from its name attribute, id or tag. It then renames
 * the children with per-parent index suffixes, so a Path reads like "::form::input.1". Inline
 * onclick, onsubmit, onchange, onmousedown and onmouseup handlers are copied into EventItems and
 * pushed down to descendants. Lookups go by COM element, by normalized path or by best path score,
 * and form values are gathered into a FormDataContainer or a URL-encoded string.
 */
namespace UserActionsEngine
{
	using System;
	using System.IO;
	using System.Web;
	using System.Collections;
	using System.Windows.Forms;
	using System.Text.RegularExpressions;
	using System.Xml.XPath;
	using mshtml;
	using MsHtmHstInterop;

	/// <summary>
	/// ElementItem.
	/// </summary>
	public class ElementItem
	{												
		public ElementItem() {}
				
		#region Path
		public string Path
		{
			// Built by walking up the parents each time it is read. The root contributes its
			// unsuffixed name, so a second input under a form root gives "::form::input.1".
			get{return (parent!=null?parent.Path:"")+"::"+pathName;}
		}
		#endregion

		#region PathName
		public string PathName
		{
			get{return pathName;}		
			// Setting a name renames every child, and through this recursive setter every
			// descendant, by appending an index counted per distinct name among siblings: children
			// named input, input, div become input.0, input.1, div.0. The suffix is added to
			// whatever name a child already holds, so running this twice on one tree gives
			// input.0.0.
			set
			{					
				pathName = value;

				if(childs != null)
				{
					Hashtable names = new Hashtable();
				
					foreach(ElementItem el in childs)
					{
						string nm_i = el.PathName;
				
						// Если такое имя уже есть
						if(!names.ContainsKey(nm_i))
						{
							// Индекс элемнта с таким именем
							names[nm_i] = 0;
							// Если в пути нет элементов с таким именем
							nm_i+=".0";
						}
						else
						{						
							// Получаем последний индекс
							int ind = (int)names[nm_i];
							// Увеличиваем его на единицу
							ind++;
							// Присваиваем его элементу
							names[nm_i] = ind;
							// Имя элемента изменяем индексом, чтоб не повторилось
							nm_i+="."+ind;
						}
						el.PathName = nm_i;						
					}
					names = null;
				}				
			}
		}
		#endregion

		#region Tag
		public string Tag
		{
			get{return tag;}		
		}
		#endregion

		#region NeedPerform
		public bool NeedPerform
		{
			get{return needPerform;}
			set{needPerform = value;}
		}
		#endregion

		#region Parent
		public ElementItem Parent
		{
			get{return parent;}
			set{parent = value;}
		}
		#endregion

		#region Node
		/// <summary>
		/// Must be set before any other member is used, because lookups, naming and form reading
		/// all dereference node.
		/// </summary>
		public IHTMLElement Node
		{
			get
			{return node;}		
			set
			{
				// Ждем, чтоб все до конца загрузилось
				Application.DoEvents();

				node = value;
				
				// Children are wrapped first, each building its own subtree recursively, so the
				// tree is complete before this level is named and before events are pushed down.
				IHTMLElement[] brothers = getChilds(node);
				if(brothers == null)
					childs = null;
				else
				{					
					ElementItem[] elArray = new ElementItem[brothers.Length];
					// Добовляем детей элемента
					for(int k=0;k<brothers.Length;k++)
					{
						IHTMLElement htmlElement = brothers[k];
						
						elArray[k] = new ElementItem();
						elArray[k].Parent = this;
						elArray[k].Node = htmlElement;						
					}
					childs = elArray;
				}
				
				// Non-root items store their raw name in the field without cascading. Only the
				// root goes through the PathName setter, whose cascade then suffixes the whole
				// finished tree in one pass.
				if(parent!=null)					
					pathName = this.getNameId();				
				else
					PathName = this.getNameId();				
				
				// Runs last so that a handler found here reaches the children already built. A
				// child's checkEvents runs before its parent's, so a parent handler replaces
				// whatever handler the child found itself.
				checkEvents();					
			}
		}
		#endregion

		#region Childs
		public ElementItem[] Childs
		{
			get{return childs;}
		}
		#endregion

		#region FindElement
		/// <summary>
		/// Compares the wrapped element with Equals and searches depth-first, this item first and
		/// then children in order. The first match wins, and null means no match.
		/// </summary>
		public ElementItem FindElement(IHTMLElement elem)
		{
			// Если эл - найден, то возвращаем его
			if(node.Equals(elem)) return this;
		
			// Иначе ищем во всех детях
			if(childs != null)
				foreach(ElementItem el in childs)
				{
					ElementItem find = el.FindElement(elem);
					// Когда находим - то возвращаем найденый
					if(find!=null) return find;
				}				
			return null;
		}
		#endregion		
		
		#region FindElement
		/// <summary>
		/// The given path and this item's Path are normalized the same way before comparing.
		/// Splitting on single colons leaves empty pieces, which are rejoined as extra "::" on both
		/// sides. A piece beginning with "result" is reduced to "result." plus the text after its
		/// only dot, or dropped if it has no dot or more than one. So "::result.2::input.0" and
		/// "::results.2::input.0" compare equal.
		/// </summary>
		public ElementItem FindElement(string path)
		{						
			// Прокручиваем все path, чтоб пропустить result
			string[] str_path = path.Split(new char[]{':',':'});			
			string b_path = string.Empty;
			
			foreach(string b_str in str_path)
			{
				if(b_str.Length>=6)
				{
					if(b_str.Substring(0,6)=="result")
					{
						if(b_str.Split(new char[]{'.'}).Length==2)
							b_path+="::result."+b_str.Split(new char[]{'.'})[1];						
					}
					else
						b_path+="::"+b_str;
				}
				else
					b_path+="::"+b_str;										
			}

			string a_path = Path;			
			str_path = a_path.Split(new char[]{':',':'});

			a_path = string.Empty;
			
			foreach(string a_str in str_path)
			{
				if(a_str.Length>=6)
				{
					if(a_str.Substring(0,6)=="result")
					{
						if(a_str.Split(new char[]{'.'}).Length==2)
							a_path+="::result."+a_str.Split(new char[]{'.'})[1];						
					}
					else
						a_path+="::"+a_str;
				}
				else
					a_path+="::"+a_str;										
			}

			// Если эл - найден, то возвращаем его
			if(a_path.Equals(b_path)) return this;
		
			// Иначе ищем во всех детях
			if(childs != null)
				foreach(ElementItem el in childs)
				{
					ElementItem find = el.FindElement(path);
					// Когда находим - то возвращаем найденый
					if(find!=null) return find;
				}				
			return null;
		}
		#endregion

		#region OnClick
		public EventItem OnClick
		{
			get{return onClick;}
			// When the new item carries an event, the same EventItem instance is assigned to every
			// descendant through their own setters, replacing their handlers. OnSubmit, OnChange,
			// OnMouseDown and OnMouseUp follow the same rule. Assigning null throws, because
			// ContainsEvent is read before the children check.
			set
			{
				onClick = value;
				
				if(onClick.ContainsEvent && childs != null)
					foreach(ElementItem el in childs)
						el.OnClick = value;
			}
		}
		#endregion

		#region OnSubmit
		public EventItem OnSubmit
		{
			get{return onSubmit;}
			set
			{
				onSubmit = value;
				
				if(onSubmit.ContainsEvent && childs != null)
					foreach(ElementItem el in childs)
						el.OnSubmit = value;
			}
		}
		#endregion

		#region OnChange
		public EventItem OnChange
		{
			get{return onChange;}
			set
			{
				onChange = value;
				
				if(onChange.ContainsEvent && childs != null)
					foreach(ElementItem el in childs)
						el.OnChange = value;
			}
		}
		#endregion

		#region OnMouseDown
		public EventItem OnMouseDown
		{
			get{return onMouseDown;}
			set
			{
				onMouseDown = value;
				
				if(onMouseDown.ContainsEvent && childs != null)
					foreach(ElementItem el in childs)
						el.OnMouseDown = value;
			}
		}
		#endregion

		#region OnMouseUp
		public EventItem OnMouseUp
		{
			get{return onMouseUp;}
			set
			{
				onMouseUp = value;
				
				if(onMouseUp.ContainsEvent && childs != null)
					foreach(ElementItem el in childs)
						el.OnMouseUp = value;
			}
		}
		#endregion

		#region IsContains
		/// <summary>
		/// Compares references at any depth below this item. The item itself is not counted, so
		/// x.IsContains(x) is false.
		/// </summary>
		public bool IsContains(ElementItem elItem)
		{
			if(childs != null)
				foreach(ElementItem el in childs)
				{
					if(elItem==el) return true;
					if(el.IsContains(elItem)) return true;
				}
			return false;
		}
		#endregion

		#region GetChildsFormData
		/// <summary>
		/// Appends this element's field data to fdc, then recurses into the children in order, so
		/// fields arrive depth-first. Hidden and submit inputs add nothing themselves, but their
		/// children are still visited.
		/// </summary>
		public void GetChildsFormData(FormDataContainer fdc)
		{ 
			if(!(node is IHTMLInputElement) || (!((IHTMLInputElement)node).type.ToLower().Equals("hidden") && !((IHTMLInputElement)node).type.ToLower().Equals("submit")))
			{
				if(node is IHTMLInputElement)
					if(((IHTMLInputElement)node).type.ToLower().Equals("text") || ((IHTMLInputElement)node).type.ToLower().Equals("file") || ((IHTMLInputElement)node).type.ToLower().Equals("password"))
					{
						FormDataRegular fdr = new FormDataRegular(((IHTMLInputElement)node).name, ((IHTMLInputElement)node).value);
						fdc.Add(fdr);
						// Skips the checkbox, radio, select and textarea checks and goes straight
						// to the children.
						goto finish;
					}

				if(node is IHTMLOptionButtonElement)
				{
					if(((IHTMLInputElement)node).type.ToLower().Equals("checkbox"))
					{
						FormDataCheckbox fdcb = new FormDataCheckbox(((IHTMLInputElement)node).name, ((IHTMLInputElement)node).@checked, ((IHTMLInputElement)node).value);
						fdc.Add(fdcb);
					}
					else if(((IHTMLInputElement)node).type.ToLower().Equals("radio"))
					{
						// Radio buttons sharing a name are grouped under one FormDataRadio,
						// created when the first button of that name is met. Each button adds an
						// item with its checked state and value.
						FormDataRadio fdr =  fdc.FindRadioElement(((IHTMLInputElement)node).name);						
						if(fdr==null)
						{
							fdr = new FormDataRadio(((IHTMLInputElement)node).name);
							fdc.Add(fdr);
						}
						FormDataRadioItem fdri = new FormDataRadioItem(((IHTMLInputElement)node).@checked, ((IHTMLInputElement)node).value);
						fdr.Add(fdri);
					}
				}
				else if(node is IHTMLSelectElement)
				{
					FormDataSelect fds = new FormDataSelect(((IHTMLSelectElement)node).name, ((IHTMLSelectElement)node).selectedIndex);
					// Records each option's value and selected flag alongside the select's
					// selectedIndex.
					for(int i=0;i<((IHTMLSelectElement)node).length;i++)
					{
						IHTMLOptionElement opt = (IHTMLOptionElement)((IHTMLSelectElement)node).item(i,i);
						fds.Add(new FormDataOption(opt.value, opt.selected));
					}
					fdc.Add(fds);
				}
				else if(node is IHTMLTextAreaElement)
				{
					FormDataRegular fdr = new FormDataRegular(((IHTMLTextAreaElement)node).name, ((IHTMLTextAreaElement)node).value);
					fdc.Add(fdr);
				}
				
			}

			finish:	
			if(childs != null)
			foreach(ElementItem cildNode in childs)
				cildNode.GetChildsFormData(fdc);
		}
		#endregion

		#region GetChildsFormData
		/// <summary>
		/// Builds the same fields as a query fragment. Each named field adds "&amp;name=value" with
		/// both parts URL-encoded, followed by the fragments of all descendants, depth-first. A
		/// checkbox or radio value gets "++" when checked and "--" when not, and a select gives its
		/// selectedIndex. So a checked box named opt with value 1 contributes opt and "1++" before
		/// encoding.
		/// </summary>
		public string GetChildsFormData()
		{ 
			string retVal = String.Empty;
			string name = string.Empty;
			string val = string.Empty;
			
			if(!(node is IHTMLInputElement) || (!((IHTMLInputElement)node).type.ToLower().Equals("hidden") && !((IHTMLInputElement)node).type.ToLower().Equals("submit")))
			{
				if(node is IHTMLInputElement)
					if(((IHTMLInputElement)node).type.ToLower().Equals("text") || ((IHTMLInputElement)node).type.ToLower().Equals("file") || ((IHTMLInputElement)node).type.ToLower().Equals("password"))
					{						
						name = ((IHTMLInputElement)node).name;
						val = ((IHTMLInputElement)node).value;
						goto finish;
					}

				if(node is IHTMLOptionButtonElement)
				{
					name = ((IHTMLInputElement)node).name;
					val = ((IHTMLInputElement)node).value;
					if(((IHTMLInputElement)node).@checked)
						val += "++";
					else
						val += "--";
				}
				else if(node is IHTMLSelectElement)
				{										
					name = ((IHTMLSelectElement)node).name;
					int index = ((IHTMLSelectElement)node).selectedIndex;
					val = index.ToString();
				}
				else if(node is IHTMLTextAreaElement)
				{									
					name = ((IHTMLTextAreaElement)node).name;
					val = ((IHTMLTextAreaElement)node).value;
				}
			}

			finish:	
			if(name!=null && name.Length>0 && val!=null)
				retVal = "&"+HttpUtility.UrlEncode(name)+"="+HttpUtility.UrlEncode(val);
			if(childs != null)
				foreach(ElementItem cildNode in childs)
					retVal += cildNode.GetChildsFormData();            
			return retVal;
		}
		#endregion

		#region getNameId
		/// <summary>
		/// Also stores name, id and the lowercased tag in fields, which is what fills Tag. The
		/// result prefers a non-empty name, then id, then the tag. Element types outside the listed
		/// interfaces leave the name field unchanged, initially empty.
		/// </summary>
		public string getNameId()
		{
			if(node is IHTMLButtonElement) 			            
				name = ((IHTMLButtonElement)node).name;
			else if(node is IHTMLTextAreaElement)
				name = ((IHTMLTextAreaElement)node).name;
			else if(node is IHTMLSelectElement)
				name = ((IHTMLSelectElement)node).name;
			else if(node is IHTMLAnchorElement)
				name = ((IHTMLAnchorElement)node).name;
			else if(node is IHTMLObjectElement)
				name = ((IHTMLObjectElement)node).name;
			else if(node is IHTMLMapElement)
				name = ((IHTMLMapElement)node).name;
			else if(node is IHTMLParamElement)
				name = ((IHTMLParamElement)node).name;
			else if(node is IHTMLMetaElement)
				name = ((IHTMLMetaElement)node).name;
			else if(node is IHTMLFormElement)
				name = ((IHTMLFormElement)node).name;
			else if(node is IHTMLInputElement)
				name = ((IHTMLInputElement)node).name;
			
			id = node.id;
			tag = node.tagName.ToLower();

			if(name!=null && name.Length>0)
				return name;
			else if(id!=null && id.Length>0)
				return id;
			return tag;
		}
		#endregion

		#region GetMaxScored
		public Score GetMaxScored(string path)
		{ 
			// Starts with this item's own score and replaces it only on a strictly higher child
			// result. On ties, the item nearer the top and earlier in document order wins.
			Score maxObj = new Score(this, getScore(path));

			if(childs != null)
				foreach(ElementItem cildNode in childs)
				{
					Score sc = cildNode.GetMaxScored(path);					
					if(sc.Scored>maxObj.Scored) maxObj = sc;
				}
			return maxObj;
		}
		#endregion

		#region GetScore
		public Score GetScore(string path)
		{ 
			return new Score(this, getScore(path));			
		}
		#endregion

		#region AllChilds
		/// <summary>
		/// Returns every descendant in pre-order, excluding this item; a leaf returns an empty
		/// list.
		/// </summary>
		public ArrayList AllChilds()
		{
			if(Childs!=null)
			{
				ArrayList list = new ArrayList();
				foreach(ElementItem el in Childs)					
				{
					list.Add(el);
					list.AddRange(el.AllChilds());
				}
				return list;
			}
			return new ArrayList();
		}
		#endregion

		#region getScore
		/// <summary>
		/// Matches the path from its last segment backward against this item and its ancestors. It
		/// adds 2 per exact name and 1 per same tag, starting from -1, and stops at the first
		/// mismatch or at the root. The leading "::" leaves an empty first segment, which the loop
		/// never reaches. For "::form::input.1", the item input.1 under root form scores -1+2+2 =
		/// 3, and input.0 scores -1+1+2 = 2.
		/// </summary>
		private int getScore(string path)
		{
			string[] pth = new Regex("::").Split(path);
			int Scored = -1;			
			ElementItem curElem = this;

			for(int i = pth.Length-1;i>0;i--)
			{	
				int SameElem = nameEqual(curElem, pth[i]);
				if(SameElem==0) return Scored;

				Scored += SameElem;
				
				if(curElem.Parent==null) return Scored;

				curElem = curElem.Parent;								
			}			
			return Scored;
		}		
		#endregion

		#region nameEqual
		private int nameEqual(ElementItem elem, string pathItem)
		{
			if(elem.PathName == pathItem) return 2;

			if(getTag(elem.PathName) == getTag(pathItem))
				return 1;
						
			return 0;
		}
		#endregion

		#region getTag
		/// <summary>
		/// Drops the text after the last dot, so "input.1" gives "input". A name without a dot,
		/// such as the unsuffixed root, gives an empty string, so any two dotless names count as
		/// the same tag.
		/// </summary>
		private string getTag(string pathItem)
		{						
			string[] str = pathItem.Split(new char[]{'.'});
			return string.Join(".",str,0,str.Length-1);			
		}
		#endregion

		#region getChilds
		/// <summary>
		/// Returns null rather than an empty array when there are no children, which is why childs
		/// is null for leaves and every traversal checks it.
		/// </summary>
		private IHTMLElement[] getChilds(IHTMLElement curnode)
		{
			IHTMLElementCollection brothers = (IHTMLElementCollection)curnode.children;		
			if(brothers==null || brothers.length==0) return null;
			
			IHTMLElement[] result = new IHTMLElement[brothers.length];
	
			int i=0;
			foreach(IHTMLElement brother in brothers)			
				result[i++] = brother;
			
			return result;
		}
		#endregion

		#region checkEvents
		/// <summary>
		/// Each handler attribute is read in its own try block, so an exception for one attribute
		/// is swallowed and the rest are still checked.
		/// </summary>
		private void checkEvents()
		{							
			try 
			{
				if(((IHTMLElement4)(node)).getAttributeNode("onclick").nodeValue!=null)
				{
					if(node is IHTMLAnchorElement)
						OnClick = new EventItem(true, (string)((IHTMLElement4)(node)).getAttributeNode("onclick").nodeValue);
					else
						OnClick = new EventItem(true, (string)((IHTMLElement4)(node)).getAttributeNode("onclick").nodeValue);
				}
			} 
			catch{}


			try 
			{
				// An anchor whose href starts with javascript: is marked as having a click event
				// with empty perform text, replacing any onclick text found above.
				if(node is IHTMLAnchorElement && ((IHTMLAnchorElement)node).href.ToLower().StartsWith("javascript:"))
					OnClick = new EventItem(true, String.Empty);
			} 
			catch{}

			try 
			{
				if(((IHTMLElement4)(node)).getAttributeNode("onsubmit").nodeValue!=null)
					OnSubmit = new EventItem(true, (string)((IHTMLElement4)(node)).getAttributeNode("onsubmit").nodeValue);
			} 
			catch{}

			try 
			{
				if(((IHTMLElement4)(node)).getAttributeNode("onchange").nodeValue!=null)
					OnChange = new EventItem(true, (string)((IHTMLElement4)(node)).getAttributeNode("onchange").nodeValue);
			} 
			catch{}

			try 
			{
				if(((IHTMLElement4)(node)).getAttributeNode("onmousedown").nodeValue!=null)
					OnMouseDown = new EventItem(true, (string)((IHTMLElement4)(node)).getAttributeNode("onmousedown").nodeValue);
			} 
			catch{}

			try 
			{
				if(((IHTMLElement4)(node)).getAttributeNode("onmouseup").nodeValue!=null)
					OnMouseUp = new EventItem(true, (string)((IHTMLElement4)(node)).getAttributeNode("onmouseup").nodeValue);
			} 
			catch{}
		}
		#endregion
		
		#region selectEvH_OnClick
		private void selectEvH_OnClick(IHTMLEventObj arg)
		{
		}
		#endregion

		#region VARIABLES=========================================================== 
		private	ElementItem			parent;
		private	IHTMLElement		node;				
		/// <summary>
		/// Null for an element with no children, never an empty array.
		/// </summary>
		private	ElementItem[]		childs;
		private	bool				needPerform;
		/// <summary>
		/// Name used in Path; it carries the index suffix everywhere except at the root.
		/// </summary>
		private string				pathName;
			
		/// <summary>
		/// Filled by getNameId when Node is set.
		/// </summary>
		private string				id = String.Empty;
		private string				name = String.Empty;
		private string				tag = String.Empty;				
		/// <summary>
		/// Defaults have ContainsEvent false, so they are never pushed down to children.
		/// </summary>
		private	EventItem			onClick = new EventItem();
		private	EventItem			onSubmit = new EventItem();
		private	EventItem			onChange = new EventItem();
		private	EventItem			onMouseDown = new EventItem();
		private	EventItem			onMouseUp = new EventItem();
		
		private static Hashtable selects = new Hashtable();
		public static HTMLEventHandler selectEvH = new HTMLEventHandler();
		#endregion
	}

	/// <summary>
	/// Records whether an element has an inline handler, and the handler's script text.
	/// </summary>
	public class EventItem
	{					
		/// <summary>
		/// Содержиться событие или нет
		/// </summary>
		public	bool	ContainsEvent = false;
		/// <summary>
		/// Действие при вызове события
		/// </summary>
		public	string	PerformOnEvents = string.Empty;

		public EventItem()	{}
		public EventItem(bool contains, string perform)
		{										
			ContainsEvent = contains;
			PerformOnEvents = perform;
		}
	};
}
