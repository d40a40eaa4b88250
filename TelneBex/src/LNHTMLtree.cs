using System;
using System.Resources;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

// UserActionsEngine
using UserActionsEngine;

using mshtml;

namespace TelneBex
{

	/// <summary>
	/// Summary description for LNHTMLtree.
	/// </summary>
	public class LNHTMLtree : System.Windows.Forms.UserControl
	{
		internal System.Windows.Forms.TreeView trHTML;
		private System.Windows.Forms.TextBox tDescription;
		private System.Windows.Forms.ImageList imgs;
		private System.ComponentModel.IContainer components;

		// delegates
		private delegate void AddTreeNode(TreeNode node);
		/// <summary>
		/// Tree changes go through Control.Invoke so SetData and AddFields run on the thread owning
		/// the control's handle. The handle must already exist.
		/// </summary>
		private delegate void AddTreeNodeAt(TreeNode node, TreeNode startAt);

		/// <summary>
		/// Holds the ElementItem tags of nodes marked through SelectRow(), not the TreeNodes
		/// themselves.
		/// </summary>
		ArrayList rowElements = new ArrayList();

        public OnClickEvent OnClickEvent;

		public LNHTMLtree()
		{
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LNHTMLtree));
			this.trHTML = new System.Windows.Forms.TreeView();
			this.imgs = new System.Windows.Forms.ImageList(this.components);
			this.tDescription = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// trHTML
			// 
			this.trHTML.HideSelection = false;
			this.trHTML.ImageList = this.imgs;
			this.trHTML.Location = new System.Drawing.Point(2, 2);
			this.trHTML.Name = "trHTML";
			this.trHTML.Size = new System.Drawing.Size(260, 196);
			this.trHTML.TabIndex = 0;
			this.trHTML.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.trHTML_AfterCheck);
			this.trHTML.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.trHTML_AfterSelect);
			// 
			// imgs
			// 
			this.imgs.ImageSize = new System.Drawing.Size(16, 16);
			this.imgs.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgs.ImageStream")));
			this.imgs.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// tDescription
			// 
			this.tDescription.Location = new System.Drawing.Point(2, 200);
			this.tDescription.Multiline = true;
			this.tDescription.Name = "tDescription";
			this.tDescription.Size = new System.Drawing.Size(260, 52);
			this.tDescription.TabIndex = 1;
			this.tDescription.Text = "";
			// 
			// LNHTMLtree
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.tDescription,
																		  this.trHTML});
			this.Name = "LNHTMLtree";
			this.Size = new System.Drawing.Size(268, 256);
			this.SizeChanged += new System.EventHandler(this.LNHTMLtree_SizeChanged);
			this.ResumeLayout(false);

		}
		#endregion

		private void LNHTMLtree_SizeChanged(object sender, EventArgs e)
		{
			Point pt = tDescription.Location;
			pt.Y = this.Size.Height - 56;

			tDescription.Location = pt;

			Size sz = tDescription.Size;
			sz.Width = this.Size.Width - 4;
			tDescription.Size = sz;

			sz = trHTML.Size;
			sz.Height = this.Size.Height - 60;
			sz.Width = this.Size.Width - 4;
			trHTML.Size = sz;
		}

		/// <summary>
		/// HTML document
		/// </summary>
		internal void SetData(MainDocument mainDoc)
		{
			SetData(mainDoc, string.Empty);
		}

		internal void SetData(MainDocument mainDoc, string framePath)
		{
			// init tree
			TreeNode rootNode;

			// A single "root" node is created once. Every later document or frame is placed
			// beneath it.
			if(trHTML.Nodes == null || trHTML.Nodes.Count <= 0)
			{
				rootNode = new TreeNode("root", 0, 0);

				Invoke(new AddTreeNode(AddNode), new object[]{rootNode});
			}
			else
				rootNode = trHTML.Nodes[0];

			// add a node of main window
			TreeNode fNode = fillFrame(framePath, rootNode);

			// set tag as UserActionsEngine.MainDocument
			fNode.Tag = mainDoc;

			// default parse
			parseBody(mainDoc.root, fNode);

			Invoke(new AddTreeNode(ExpandNode), new object[]{trHTML.Nodes[0]});
		}

		/// <summary>
		/// just make node expand
		/// </summary>
		/// <param name="node"></param>
		private void ExpandNode(TreeNode node){node.Expand();}

		/// <summary>
		/// add new node
		/// </summary>
		private void AddNode(TreeNode node){trHTML.Nodes.Add(node);}

		/// <summary>
		/// add new node at
		/// </summary>
		/// <param name="node"></param>
		private void AddNode(TreeNode node, TreeNode startAt){startAt.Nodes.Add(node);}

		/// <summary>
		/// add given framepath to given start at
		/// </summary>
		/// <param name="framePath">frame path i.e root.first.second</param>
		/// <param name="startAt">current node</param>
		/// <returns>last node inserted or current node</returns>
		private TreeNode fillFrame(string framePath, TreeNode startAt)
		{
			// The path "root.first.second" yields nodes root > first > second under startAt.
			// Existing nodes with the same text are reused, and the deepest node is returned.
			framePath = framePath.Trim();

			// nothing to display because its default pag
			if(framePath == string.Empty)
				return startAt;

			// display as frame 
			string[] fp = framePath.Split('.');
			
			TreeNode subNode = null;

			if(startAt.Nodes.Count > 0)
			{
				foreach(TreeNode node in startAt.Nodes)
				{
					// Matches on the display text only; the first node with that text wins.
					if(node.Text == fp[0])
					{
						subNode = node;
						break;
					}
				}
			}

			if(subNode == null)
			{
				subNode = new TreeNode(fp[0], 0, 0);
				Invoke(new AddTreeNodeAt(AddNode), new object[]{subNode, startAt});
			}

			if(fp.Length > 1)
				return fillFrame(string.Join(".", fp, 1, fp.Length-1), subNode);
			else
				return subNode;
		}

		/// <summary>
		/// parse body element and add it to given startAt node
		/// </summary>
		/// <param name="elemItem"></param>
		/// <param name="startAt"></param>
		private void parseBody(ElementItem elemItem, TreeNode startAt)
		{
			// add element item to the tree
			TreeNode node = new TreeNode(elemItem.Tag.ToUpper(), 1, 1);
			node.Tag = elemItem;

			// Image index 1 marks an unchecked element; trHTML_AfterCheck switches it to 2 when
			// checked. Null children are skipped.
			Invoke(new AddTreeNodeAt(AddNode), new object[]{node, startAt});

			if(elemItem.Childs != null)
			{
				for(int i = 0; i < elemItem.Childs.Length; i++)
				{
					if(elemItem.Childs[i] != null)
						parseBody(elemItem.Childs[i], node);
				}
			}
		}

		/// <summary>
		/// select current nodes and child nodes as parent extraction
		/// </summary>
		public void SelectRow()
		{
			// Only an element node can be a row; a window or frame node asks for one.
			if(this.trHTML.SelectedNode != null && this.trHTML.SelectedNode.Tag is ElementItem)
			{
				// The first pick is accepted as is. Later picks must pass canSibling against every
				// element already chosen.
				if(rowElements.Count > 0 && 
					!OldParser.canSibling(rowElements, (ElementItem)this.trHTML.SelectedNode.Tag))
				{
					MessageBox.Show("Element can't be part of the record");
				}
				else
				{
					SelectRow(this.trHTML.SelectedNode);

					rowElements.Add(this.trHTML.SelectedNode.Tag);
				}
			}
			else
				MessageBox.Show("Please choose row node first");
		}

		/// <summary>
		/// user confirm default row extraction parent
		/// </summary>
		/// <param name="percent"></param>
		public void SelectSimilarRows(int percent)
		{
			// Checks the matching elements and their subtrees in the tree but does not add them to
			// rowElements. Elements with no tree node are skipped.
			if(rowElements.Count > 0)
			{
				ArrayList lr= new OldParser(rowElements, percent).GetSimilarRows();

				foreach(ArrayList _row in lr)
				{
					foreach(ElementItem _elem in _row)
					{
						TreeNode _node= getNodeFromElement(_elem);

						if(_node != null)
							this.SelectRow(_node);
					}
				}
			}
			else
				MessageBox.Show("Please select row first");
		}

		/// <summary>
		/// look for given element below rootNode
		/// </summary>
		/// <param name="elItem"></param>
		/// <param name="rootNode"></param>
		/// <returns></returns>
		private TreeNode getTreeNode(ElementItem elItem, TreeNode rootNode)
		{
			// Depth-first search; the first matching node is returned.
			if(rootNode.Tag is ElementItem && (ElementItem)rootNode.Tag == elItem)
				return rootNode;
			else if(rootNode.Nodes != null && rootNode.Nodes.Count > 0)
			{
				foreach(TreeNode node in rootNode.Nodes)
				{
					TreeNode found = getTreeNode(elItem, node);

					if(found != null)
						return found;
				}
			}

			return null;
		}

		/// <summary>
		/// deselect everything
		/// </summary>
		public void DeselectAll()
		{
			// Clears the stored selection and every check mark together.
			this.rowElements.Clear();

			if(this.trHTML.Nodes != null)
			{
				foreach(TreeNode node in this.trHTML.Nodes)
					this.DeselectAll(node);
			}
		}

		/// <summary>
		/// return selected rows
		/// </summary>
		/// <returns></returns>
		private ArrayList GetSelectedElements()
		{
			ArrayList result = new ArrayList();
			getSelectedElements(result);

			return result;
		}

		/// <summary>
		/// return previously saved nodes
		/// </summary>
		public ArrayList GetExtractionElements()
		{
			// Callers get the live list, which Clear and DeselectAll empty in place.
			return this.rowElements;
		}

		/// <summary>
		/// node selected from tree view
		/// </summary>
		private void trHTML_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if(e.Node.Tag != null && e.Node.Tag is ElementItem)
			{
				ElementItem elItem = (ElementItem)e.Node.Tag;

				// Images are described by their src, other elements by their innerText.
				if(elItem.Node is IHTMLImgElement)
					tDescription.Text = ((IHTMLImgElement)elItem.Node).src;
				else
                    tDescription.Text = elItem.Node.innerText;
                
                // Fired only for element nodes, including selections made in code through
                // SelectItem.
                if(this.OnClickEvent != null)
                    this.OnClickEvent(this, elItem);
			}
			else
				tDescription.Text = string.Empty;
		}

		/// <summary>
		/// select node according to IHTMLElement in outer mode
		/// </summary>
		/// <param name="iElem"></param>
		public void SelectItem(IHTMLElement iElem)
		{
			if(this.trHTML.Nodes != null && 
				this.trHTML.Nodes.Count > 0)
			{
				// iterate trough all root nodes
				foreach(TreeNode nd in this.trHTML.Nodes)
				{
					SelectItem(iElem, nd);
				}
			}
		}

		// select item from nested nodes
		private void SelectItem(IHTMLElement iElem, TreeNode startAt)
		{
			// Window and frame nodes resolve the browser element into their own ElementItem and
			// then search the tree for it.
			if(startAt.Tag != null && startAt.Tag is MainDocument)
			{
				MainDocument mDoc = (MainDocument)startAt.Tag;

				// look for HTML element in given main window root
				ElementItem eItem = mDoc.GetItemFromNode(iElem);

				if(eItem != null)
					/* select item in tree view */
					this.SelectItem(eItem);
			}

			// Element subtrees are not walked here; only window and frame nodes are descended.
			if(startAt.Tag != null && 
				startAt.Tag is ElementItem)
				// no need to continue
				return;
			else
			{
				if(startAt.Nodes != null && 
					startAt.Nodes.Count > 0)
				{
					foreach(TreeNode node in startAt.Nodes)
						SelectItem(iElem, node);
				}
			}
		}

		/// <summary>
		/// select node according to given elItem in outer mode
		/// </summary>
		/// <param name="elItem"></param>
		internal void SelectItem(ElementItem elItem)
		{
			if(this.trHTML.Nodes != null && 
				this.trHTML.Nodes.Count > 0)
			{
				// iterate trough all root nodes
				foreach(TreeNode nd in this.trHTML.Nodes)
				{
					SelectItem(elItem, nd);
				}
			}
		}

		// select item from nested nodes
		private void SelectItem(ElementItem elItem, TreeNode startAt)
		{
			if(startAt.Tag != null && 
				startAt.Tag is ElementItem && (ElementItem)startAt.Tag == elItem)
			{
				// Setting SelectedNode raises AfterSelect, and with it OnClickEvent. Nodes below a
				// match are not searched.
				this.trHTML.SelectedNode = startAt;
			}
			else
			{
				if(startAt.Nodes != null && 
					startAt.Nodes.Count > 0)
				{
					foreach(TreeNode node in startAt.Nodes)
						this.SelectItem(elItem, node);
				}
			}
		}

		/// <summary>
		/// Also fires for Checked changes made in code, such as those from SelectRow and
		/// DeselectAll.
		/// </summary>
		private void trHTML_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if(e.Node.Checked)
			{
				// check resource
				e.Node.ImageIndex = 2;
				e.Node.SelectedImageIndex = 2;
			}
			else
			{
				// clear resource
				e.Node.ImageIndex = 1;
				e.Node.SelectedImageIndex = 1;
			}
		}

		// select row
		private void SelectRow(TreeNode node)
		{
			// Checks the whole subtree. Each assignment raises AfterCheck, which updates the icon.
			node.Checked = true;

			if(node.Nodes != null)
			{
				foreach(TreeNode nd in node.Nodes)
					SelectRow(nd);
			}
		}

		// deselect row
		private void DeselectAll(TreeNode node)
		{
			node.Checked = false;

			if(node.Nodes != null)
			{
				foreach(TreeNode nd in node.Nodes)
					DeselectAll(nd);
			}
		}

		// return selected row
		private TreeNode getSelectedRow()
		{
			// search within tree node
			if(this.trHTML.Nodes != null && this.trHTML.Nodes.Count > 0)
			{
				foreach(TreeNode node in this.trHTML.Nodes)
				{
					TreeNode sRow = getSelectedRow(node);

					if(sRow != null)
						return sRow;
				}
			}

			return null;
		}

		// return selected row
		private TreeNode getSelectedRow(TreeNode startAt)
		{
			// Returns the first checked node in depth-first order without looking beneath it.
			if(startAt.Checked)
				return startAt;
			else
			{
				if(startAt.Nodes != null &&
					startAt.Nodes.Count > 0)
				{
					foreach(TreeNode node in startAt.Nodes)
					{
						TreeNode returnRow = getSelectedRow(node);

						if(returnRow != null)
							return returnRow;
					}
				}

				return null;
			}
		}

		// get extraction elements
		private void getSelectedElements(ArrayList elements)
		{
			if(this.trHTML.Nodes != null && this.trHTML.Nodes.Count > 0)
			{
				foreach(TreeNode node in this.trHTML.Nodes)
					getSelectedElements(node, elements);
			}
		}

		private void getSelectedElements(TreeNode startAt, ArrayList elements)
		{
			// Collects only the top-most checked element nodes; checked descendants of a collected
			// node are skipped.
			if(startAt.Checked && startAt.Tag is ElementItem)
				elements.Add(startAt.Tag);
			else
			{
				if(startAt.Nodes != null && 
					startAt.Nodes.Count > 0)
				{
					foreach(TreeNode node in startAt.Nodes)
						getSelectedElements(node, elements);
				}
			}
		}

		/// <summary>
		/// return selected window or frame, startAt usually selectedNode
		/// </summary>
		/// <param name="startAt"></param>
		/// <returns></returns>
		private MainDocument getSelectedWindow(TreeNode startAt)
		{
			// Walks up to the nearest window or frame node. Returns null if none holds a
			// MainDocument.
			if(startAt.Tag != null && 
				startAt.Tag is MainDocument)
			{
				return (MainDocument)startAt.Tag;
			}
			else if(startAt.Parent != null)
				return getSelectedWindow(startAt.Parent);
			else
				return null;
		}

		/*
		 * Preview sub items
		 * */
		/// <summary>
		/// display row fields extraction, set elements you want to check
		/// </summary>
		/// <param name="fldElem"></param>
		public void AddFields(ElementItem fldElem)
		{
			// The subtree is built outside the tree and added in one Invoke as a new top-level
			// node. LNFields.GetRow depends on this to find the row.
			TreeNode _node= addFields(fldElem);

			if(_node != null)
				Invoke(new AddTreeNode(AddNode), new object[]{_node});
		}

		// internal method for AddFields
		private TreeNode addFields(ElementItem fldElem)
		{
			TreeNode _node= new TreeNode(fldElem.Tag.ToUpper());
			// HTMLEl icon
			_node.ImageIndex= 2;
			_node.SelectedImageIndex= 2;
			_node.Tag= fldElem;

			if(fldElem.Childs != null && fldElem.Childs.Length > 0)
			{
				foreach(ElementItem child in fldElem.Childs)
				{
					TreeNode cNode= addFields(child);

					if(cNode != null)
						_node.Nodes.Add(cNode);
				}
			}

			return _node;
		}

		private ArrayList getChilds(ArrayList elItems, int idx)
		{
			ArrayList result= new ArrayList();

			foreach(ElementItem _elItem in elItems)
			{
				// All or nothing: if any element lacks child idx, the result is null. With child
				// counts 4, 4 and 2, idx 2 gives null and idx 1 gives three items.
				if(_elItem.Childs == null || _elItem.Childs.Length <= idx)
					return null;

				result.Add(_elItem.Childs[idx]);
			}

			return result;
		}

		public void Clear()
		{
			// Removes the root node too; the next SetData creates it again.
			trHTML.Nodes.Clear();

			rowElements.Clear();
		}

		// get node from given element
		private TreeNode getNodeFromElement(ElementItem elemItem)
		{
			if(trHTML.Nodes != null)
			{
				foreach(TreeNode node in trHTML.Nodes)
				{
					TreeNode tNode= getTreeNode(elemItem, node);

					if(tNode != null)
						return tNode;
				}
			}

			return null;
		}
	}
}
