/*
 * Finds groups of elements in an ElementItem tree that resemble a sample selection. GetSimilarRows
 * takes the first sample as the anchor and collects candidates from the whole tree with
 * getChildsByTag. It filters them by depth, child count and the checkTag score, then tries to
 * extend each match with elements at the sibling offsets of the other samples. canSibling is a
 * separate static check on a selection's parents.
 */
using System;
using System.Collections;
using UserActionsEngine;

namespace TelneBex
{
	public class OldParser
	{
        /// <summary>
        /// Sample elements; index 0 is the anchor and the rest give the offsets each group must
        /// follow. GetSimilarRows reads index 0, so it needs at least one item.
        /// </summary>
        private ArrayList baseElems;
        /// <summary>
        /// Threshold in percent for checkTag; a candidate passes only when its score is strictly
        /// above it.
        /// </summary>
        private int percent;
        /// <summary>
        /// Depth of the anchor, set by GetSimilarRows before getChildsByTag reads it to also
        /// collect every element at that depth whatever its tag.
        /// </summary>
        private long baseParentsCount = 0;
        public OldParser(ArrayList baseElems, int percent)
        {
            this.baseElems = baseElems;
            this.percent = percent;
        }

        /// <summary>
        /// return eyery module info as array of ElementItems
        /// </summary>
        public ArrayList GetSimilarRows()
        {
            ArrayList alResult = new ArrayList();
            ElementItem baseEl = (ElementItem)baseElems[0];
            long baseChildsCount = (baseEl.Childs == null ? 0 : baseEl.Childs.Length);
            long baseParents = parentsCount(baseEl);
            ArrayList allElements = new ArrayList();
            baseParentsCount = parentsCount(baseEl);
            this.getChildsByTag(getRoot(baseEl), baseEl.Tag, allElements);
            for (int i = 0; i < allElements.Count; i++)
            {
                ElementItem checkingItem = (ElementItem)allElements[i];
                // Candidates may sit one level above or below the anchor, but no further.
                if (Math.Abs(parentsCount(checkingItem) - baseParents) < 2)
                {
                    bool childsEqual = true;
                    long checkingChildsCount = (checkingItem.Childs == null ? 0 : checkingItem.Childs.Length);
                    // The child count may differ by up to half of the anchor's, in whole percent:
                    // with 4 anchor children, 6 gives 2*100/4 = 50 and passes, 7 gives 75 and
                    // fails. A childless anchor only accepts childless candidates.
                    if (baseChildsCount > 0)
                        childsEqual = (Math.Abs(baseChildsCount - checkingChildsCount) * 100 / baseChildsCount) <= 50;
                    else
                        childsEqual = (checkingChildsCount == 0);
                    // A candidate at exactly the anchor's depth skips the child-count test but
                    // must still pass checkTag.
                    if (childsEqual || parentsCount(checkingItem) == parentsCount(baseEl))
                        if (checkTag(checkingItem, baseEl))
                        {
                            ArrayList similarModule = new ArrayList();
                            similarModule.Add(checkingItem);
                            int n = i;
                            if (baseElems.Count > 1)
                            {
                                int diff = 0;
                                ElementItem lastChecked = null;
                                for (int j = 1; j < baseElems.Count; j++)
                                {
                                    ElementItem sibItem = (ElementItem)baseElems[j];
                                    // The first offset is measured from the anchor to the second
                                    // sample; later ones from the element last taken out of
                                    // allElements to the next sample.
                                    if (lastChecked == null)
                                        diff = getDiff(baseEl, sibItem, diff);
                                    else
                                        diff = getDiff(lastChecked, sibItem, diff);

                                    // Extending stops when either element has no position in a
                                    // parent or the offset runs past the list; the short group is
                                    // then dropped below.
                                    if (diff == int.MinValue || n + diff >= allElements.Count) 
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        int cntr = 0;
                                        // Same as reading allElements[n + diff]; lastChecked keeps
                                        // this element even if it is rejected.
                                        foreach (ElementItem el in allElements)
                                        {
                                            if (cntr == n + diff)
                                            {
                                                lastChecked = el;
                                                break;
                                            }
                                            cntr++;
                                        }
                                        // A further member must share the first member's parent
                                        // and pass checkTag against its own sample.
                                        if (lastChecked.Parent == checkingItem.Parent && checkTag(lastChecked, sibItem))
                                        {
                                            n += diff;
                                            similarModule.Add(lastChecked);
                                        }
                                    }
                                }
                            }
			    // Only complete groups are kept; setting i to n makes the outer loop resume after
			    // the group's last member, so members do not start new groups.
			    if (baseElems.Count == similarModule.Count)
			    {
			      i = n;
                                alResult.Add(similarModule);
			    }
                        }
                }
            }
            return alResult;
        }

        /// <summary>
        /// The denominator is getChildsScore of the candidate plus 10 if it has a parent; the
        /// numerator gains 10 for a matching parent tag and for each distinct sample child or
        /// first-grandchild tag found under the candidate with the same child count. Example: a
        /// parent and child tags td, td, th give 30; matching parent and td give 20, about 66.7
        /// percent.
        /// </summary>
        private bool checkTag(ElementItem chkElem, ElementItem baseElem)
        {
            if (chkElem.Tag.ToLower() != baseElem.Tag.ToLower())
                return false;
            int matchCount = 0, globalCheck = 0;
            ArrayList checkedTag = new ArrayList();
            globalCheck += getChildsScore(chkElem);
            if (chkElem.Parent != null)
            {
                globalCheck += 10;
                if (baseElem.Parent != null && chkElem.Parent.Tag.ToLower() == baseElem.Parent.Tag.ToLower())
                    matchCount += 10;
            }
            if (baseElem.Childs != null)
            {
                foreach (ElementItem baseChild in baseElem.Childs)
                    if (!checkedTag.Contains(baseChild.Tag.ToLower()))
                    {
                        checkedTag.Add(baseChild.Tag.ToLower());
                        if (chkElem.Childs != null)
                        {
                            foreach (ElementItem checkChild in chkElem.Childs)
                            {
                                int len1 = (baseChild.Childs != null ? baseChild.Childs.Length : 0);
                                int len2 = (checkChild.Childs != null ? checkChild.Childs.Length : 0);
                                if (checkChild.Tag.ToLower() == baseChild.Tag.ToLower() && len1 == len2)
                                {
                                    matchCount += 10;
                                    break;
                                }
                            }
                        }
                    }
                // The tag list is reused for the first child's children, so it is emptied before
                // the second pass.
                checkedTag.Clear();
                if (baseElem.Childs.Length > 0 && baseElem.Childs[0].Childs != null)
                {
                    foreach (ElementItem baseChild in baseElem.Childs[0].Childs)
                        if (!checkedTag.Contains(baseChild.Tag.ToLower()))
                        {
                            checkedTag.Add(baseChild.Tag.ToLower());
                            if (chkElem.Childs != null && chkElem.Childs.Length > 0 && chkElem.Childs[0].Childs != null)
                            {
                                foreach (ElementItem checkChild in chkElem.Childs[0].Childs)
                                {
                                    int len1 = (baseChild.Childs != null ? baseChild.Childs.Length : 0);
                                    int len2 = (checkChild.Childs != null ? checkChild.Childs.Length : 0);
                                    if (checkChild.Tag.ToLower() == baseChild.Tag.ToLower() && len1 == len2)
                                    {
                                        matchCount += 10;
                                        break;
                                    }
                                }
                            }
                        }
                }
            }
            // A candidate with no parent and no children scores nothing and is rejected instead of
            // dividing by zero.
            if (globalCheck == 0)
                return false;
            else
                return ((float)matchCount / (float)globalCheck * 100) > percent;
        }

        /// <summary>
        /// Depth of an element: the number of ancestors up to the root, so a root gives 0.
        /// </summary>
        private long parentsCount(ElementItem elItem)
        {
            long parents = 0;
            for (ElementItem curItem = elItem; curItem.Parent != null; curItem = curItem.Parent)
                parents++;
            return parents;
        }

        /// <summary>
        /// Preorder walk adding each element whose tag matches case-insensitively or whose depth
        /// equals baseParentsCount; each element is added at most once.
        /// </summary>
        private void getChildsByTag(ElementItem elItem, string tag, ArrayList result)
        {
            if (elItem.Tag.ToLower() == tag.ToLower())
                result.Add(elItem);
            else
                if (baseParentsCount == parentsCount(elItem))
                result.Add(elItem);
            if (elItem.Childs != null)
            {
                foreach (ElementItem curItem in elItem.Childs)
                    this.getChildsByTag(curItem, tag, result);
            }
        }

        private ElementItem getRoot(ElementItem elItem)
        {
            if (elItem.Parent != null)
                return getRoot(elItem.Parent);
            else
                return elItem;
        }

        /// <summary>
        /// Returns how many positions sibElem sits after baseElem in their own parents' child
        /// lists, 0 when it sits before, and int.MinValue when either has no position. Example:
        /// indexes 2 and 5 give 3.
        /// </summary>
        private int getDiff(ElementItem baseElem, ElementItem sibElem, int diff)
        {
            int baseIndex = getNumberInParent(baseElem);
            int sibIndex = getNumberInParent(sibElem);
            if (baseIndex < 0 || sibIndex < 0)
                return int.MinValue;
            else if (sibIndex - baseIndex < 0)
                return 0;
            else
                return (sibIndex - baseIndex);
        }

        /// <summary>
        /// Gives 10 per distinct lowercase tag across the children and the first child's children
        /// together, so a tag found on both levels counts once.
        /// </summary>
        private int getChildsScore(ElementItem elItem)
        {
            ArrayList score = new ArrayList();
            if (elItem.Childs != null && elItem.Childs.Length > 0)
            {
                foreach (ElementItem tmpItem in elItem.Childs)
                    if (!score.Contains(tmpItem.Tag.ToLower()))
                        score.Add(tmpItem.Tag.ToLower());
                if (elItem.Childs[0].Childs != null)
                {
                    foreach (ElementItem tmpItem in elItem.Childs[0].Childs)
                        if (!score.Contains(tmpItem.Tag.ToLower()))
                            score.Add(tmpItem.Tag.ToLower());
                }
            }
            return score.Count * 10;
        }

        /// <summary>
        /// Finds the position by reference equality; -1 when there is no parent or the element is
        /// not among the parent's children.
        /// </summary>
        private int getNumberInParent(ElementItem elItem)
        {
            if(elItem.Parent == null)
                return -1;
            else 
                for(int i=0;i<elItem.Parent.Childs.Length;i++)
                    if(elItem == elItem.Parent.Childs[i])
                        return i;
            return -1;
        }

        /// <summary>
        /// True when every selected element has the same parent as toSelect; an empty selection
        /// gives true.
        /// </summary>
        public static bool canSibling(ArrayList selectedElems, ElementItem toSelect)
        {
            foreach(ElementItem el in selectedElems)
                if(el.Parent != toSelect.Parent)
                    return false;
            return true;
        }
	}
}
