using System;
using UserActionsEngine;
using System.Collections;
using MSScriptControl;

namespace TelneBex
{
	public class OldParser
	{
		private ArrayList baseElems;
		private int percent;
		private long parent = 0;

		public OldParser(ArrayList baseElems, int percent)
		{
			this.baseElems = baseElems;
			this.percent = percent;
		}

		/// <summary>
		/// Finds rows shaped like the sample: baseElems[0] anchors each row, and the remaining
		/// samples are located at the same sibling offsets that separate them from one another.
		/// </summary>
		public ArrayList GetSimilarRows()
		{
			ArrayList retVal = new ArrayList();	

			ElementItem baseElem = ((ElementItem)baseElems[0]);
			long baseChilds = baseElem.Childs == null ? 0 : baseElem.Childs.Length;
			long baseParents = parentsCount(baseElem);

			// get elements with same tag
			ArrayList same = new ArrayList();
			// Must be set before getChildsByTag, which also collects any element at this depth
			// whatever its tag.
			parent = parentsCount(baseElem);
			getChildsByTag(getParent(baseElem), baseElem.Tag, same);
			
			// get elements with same childs count
			for (int i=0; i<same.Count; i++)
			{
				ElementItem elem = (ElementItem)same[i];
				// Candidates may sit at most one level deeper or shallower than the base element.
				if ( Math.Abs(parentsCount(elem)-baseParents) < 2 )
				{
					bool chkChilds = true;
					long chkCChilds = elem.Childs == null ? 0 : elem.Childs.Length;
					if (baseChilds > 0)
						chkChilds = (Math.Abs(baseChilds - chkCChilds)) * 100 / baseChilds <= 50;
					else
						chkChilds = chkCChilds == 0;

					if (chkChilds || parentsCount(elem) == parentsCount(baseElem))
						if (checkTag(elem, baseElem))
						{
							ArrayList row = new ArrayList();
							row.Add(elem);
							int i_ = i;
							if (baseElems.Count > 1)
							{
								int diff = 0;
								ElementItem lastFound = null;
								for (int c=1; c < baseElems.Count; c++)
								{
									ElementItem checkElem = (ElementItem)baseElems[c];
									if (lastFound == null)
										diff = getDiff(baseElem, checkElem, diff);
									else
										diff = getDiff(lastFound, checkElem, diff);

									// diff is the base's sibling offset, or int.MinValue when a
									// sample has no parent; both this and running past the
									// candidate list end the search.
									if (diff == int.MinValue || i_+diff >= same.Count) break;
									int j=0;
									foreach(ElementItem e in same)
									{
										if (j==i_+diff)
										{
											lastFound = e;
											break;
										}
										j++;
									}

									if (lastFound.Parent == elem.Parent && checkTag(lastFound, checkElem))
									{
										i_ += diff;
										row.Add(lastFound);
									}
								}
							}
							if (baseElems.Count == row.Count)
							{
								// After a complete row, scanning continues past the elements that
								// row used.
								i=i_;
								retVal.Add(row);
							}
						}
				}
			}
							
			return retVal;
		}

		/// <summary>
		/// Scores 10 for a matching parent tag and 10 for each distinct base child or grandchild
		/// tag whose counterpart has the same tag and child count. The share must exceed percent.
		/// </summary>
		private bool checkTag(ElementItem chkElem, ElementItem baseElem)
		{
			if (chkElem.Tag.ToLower() != baseElem.Tag.ToLower()) return false;

			int maxScore = 0;
			int chkScore = 0;
			ArrayList tested = new ArrayList();

			// 1 parent
			maxScore += getChildsScore(chkElem);
			if (chkElem.Parent != null)
			{
				maxScore += 10;
				if (baseElem.Parent != null && chkElem.Parent.Tag.ToLower() == baseElem.Parent.Tag.ToLower())
					chkScore += 10;
			}

			//2 childs
			if (baseElem.Childs != null)
			{
				foreach (ElementItem e in baseElem.Childs)
					if(!tested.Contains(e.Tag.ToLower()))
					{
						tested.Add(e.Tag.ToLower());
						if (chkElem.Childs != null)
						{
							foreach (ElementItem e2 in chkElem.Childs)
							{
								int childCount1 = e.Childs != null ? e.Childs.Length : 0;
								int childCount2 = e2.Childs != null ? e2.Childs.Length : 0;

								if (e2.Tag.ToLower() == e.Tag.ToLower() && childCount1 == childCount2)
								{
									chkScore += 10; break;
								}
							}
						}
					}
				tested.Clear();
				if (baseElem.Childs.Length > 0 && baseElem.Childs[0].Childs != null)
				{
					foreach (ElementItem e in baseElem.Childs[0].Childs)
						if(!tested.Contains(e.Tag.ToLower()))
						{
							tested.Add(e.Tag.ToLower());
							if (chkElem.Childs != null && chkElem.Childs.Length > 0 && chkElem.Childs[0].Childs != null)
							{
								foreach (ElementItem e2 in chkElem.Childs[0].Childs)
								{
									int childCount1 = e.Childs != null ? e.Childs.Length : 0;
									int childCount2 = e2.Childs != null ? e2.Childs.Length : 0;
									if (e2.Tag.ToLower() == e.Tag.ToLower() && childCount1 == childCount2)
									{
										chkScore += 10; break;
									}
								}
							}
						}
				}
			}

			// A candidate with no parent and no children cannot be scored and is rejected.
			if (maxScore == 0) return false;
			return (((float)chkScore/(float)maxScore)*100 > percent);
		}

		private long parentsCount(ElementItem elItem)
		{
			long retVal = 0;
			for (ElementItem parent = elItem; parent.Parent != null ; parent = parent.Parent)
				retVal++;
			return retVal;
		}

		private void getChildsByTag(ElementItem elItem, string tag, ArrayList result)
		{
			if (elItem.Tag.ToLower() == tag.ToLower())
				result.Add(elItem);
			else
				if (parent == parentsCount(elItem))
				result.Add(elItem);
			if (elItem.Childs != null)
			{
				foreach (ElementItem elem in elItem.Childs)
					getChildsByTag(elem, tag, result);
			}
		}

		private ElementItem getParent(ElementItem elItem)
		{
			if (elItem.Parent != null)
				return getParent(elItem.Parent);
			return elItem;
		}

		private int getDiff(ElementItem baseElem, ElementItem sibElem, int diff)
		{
			int baseNum = getNumberInParent(baseElem);
			int sibNum = getNumberInParent(sibElem);	
			if (baseNum < 0 || sibNum < 0) return int.MinValue;
			// A sample that comes before its reference is treated as offset 0.
			if (sibNum - baseNum < 0) return 0;
			return sibNum - baseNum;
		}

		private int getChildsScore(ElementItem elItem)
		{
			ArrayList tags = new ArrayList();
			if (elItem.Childs != null && elItem.Childs.Length > 0)
			{
				foreach (ElementItem e in elItem.Childs)
					if (!tags.Contains(e.Tag.ToLower()))
						tags.Add(e.Tag.ToLower());
				if (elItem.Childs[0].Childs != null)
				{
					foreach (ElementItem e in elItem.Childs[0].Childs)
						if (!tags.Contains(e.Tag.ToLower()))
							tags.Add(e.Tag.ToLower());
				}
			}
			return tags.Count*10;
		}
		
		private int getNumberInParent(ElementItem elItem)
		{
			if (elItem.Parent == null) return -1;
			for (int i=0; i<elItem.Parent.Childs.Length; i++)
				if (elItem == elItem.Parent.Childs[i])
					return i;
			return -1;
		}

		public static bool canSibling(ArrayList selectedElems, ElementItem toSelect)
		{
			foreach (ElementItem el in selectedElems)
				if (el.Parent != toSelect.Parent)
					return false;
			return true;
		}
	}
}
