/*
 * Splits two texts into word tokens and finds runs of words that appear in both, allowing a
 * bounded number of mismatches inside a run. Break walks the text element by element, emits each
 * token as a node doubly linked to its neighbours, appends it to a caller's list, and indexes it
 * in a table from key to all its occurrences. CompareDocs calls Break once per text and tries each
 * left word against every right occurrence of the same key. It grows a run forward and then
 * backward, using Synchronize to let the right side skip ahead or back to a matching word.
 * Accepted runs come back as Similiarity records, and the start and end nodes in them still link
 * into the token chains.
 */
using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.InteropServices;    //Marshal class
using System.Globalization;  //Culture
using System.Security.Principal;

namespace Phrases
{
    /// <summary>
    /// All members are static or nested types, so no instance state is shared between calls. The
    /// static constructor fills StopWords before the class is first used.
    /// </summary>
    public sealed class WordBreaker    
    {
        /// <summary>
        /// One token in a text's chain; Break creates it and sets every field except next, which
        /// the following token fills in.
        /// </summary>
        public class word
        {
            /// <summary>
            /// The enumerator's ElementIndex when the token was emitted, which is the element that
            /// ended it. A loop pass emits at most one word, so words emitted inside Break's loop
            /// get distinct values. CompareDocs keys UsedLeft and UsedRight by this value.
            /// </summary>
            public int endofword;
            /// <summary>
            /// Token length in chars at emission; the 255 cap in Break keeps it at 255 or less.
            /// </summary>
            public int length;
            /// <summary>
            /// Lowercased with the invariant culture on the Latin paths; CJK letters are stored
            /// unchanged.
            /// </summary>
            public string key;
            /// <summary>
            /// Previous token in text order; null for the first token.
            /// </summary>
            public word prev;
            /// <summary>
            /// Next token in text order; null for the last, and set only when the following token
            /// is emitted.
            /// </summary>
            public word next;
        }
        
        /// <summary>
        /// Lowercase English words stored as keys with value 0.
        /// </summary>
        private static Hashtable StopWords = new Hashtable(118);
        /// <summary>
        /// Adds each stop word once; Hashtable.Add would throw on a repeated key, so every entry
        /// must stay unique.
        /// </summary>
        static WordBreaker()
        {
            // Stop words english - no significance
            StopWords.Add("about", 0);
            StopWords.Add("after", 0);
            StopWords.Add("all", 0);
            StopWords.Add("also", 0);
            StopWords.Add("an", 0);
            StopWords.Add("and", 0);
            StopWords.Add("another", 0);
            StopWords.Add("any", 0);
            StopWords.Add("are", 0);
            StopWords.Add("as", 0);
            StopWords.Add("at", 0);
            StopWords.Add("be", 0);
            StopWords.Add("because", 0);
            StopWords.Add("been", 0);
            StopWords.Add("before", 0);
            StopWords.Add("being", 0);
            StopWords.Add("between", 0);
            StopWords.Add("both", 0);
            StopWords.Add("but", 0);
            StopWords.Add("by", 0);
            StopWords.Add("came", 0);
            StopWords.Add("can", 0);
            StopWords.Add("come", 0);
            StopWords.Add("could", 0);
            StopWords.Add("did", 0);
            StopWords.Add("do", 0);
            StopWords.Add("does", 0);
            StopWords.Add("each", 0);
            StopWords.Add("else", 0);
            StopWords.Add("for", 0);
            StopWords.Add("from", 0);
            StopWords.Add("get", 0);
            StopWords.Add("got", 0);
            StopWords.Add("had", 0);
            StopWords.Add("has", 0);
            StopWords.Add("have", 0);
            StopWords.Add("he", 0);
            StopWords.Add("her", 0);
            StopWords.Add("here", 0);
            StopWords.Add("him", 0);
            StopWords.Add("himself", 0);
            StopWords.Add("his", 0);
            StopWords.Add("how", 0);
            StopWords.Add("if", 0);
            StopWords.Add("in", 0);
            StopWords.Add("into", 0);
            StopWords.Add("is", 0);
            StopWords.Add("it", 0);
            StopWords.Add("its", 0);
            StopWords.Add("just", 0);
            StopWords.Add("like", 0);
            StopWords.Add("make", 0);
            StopWords.Add("many", 0);
            StopWords.Add("me", 0);
            StopWords.Add("might", 0);
            StopWords.Add("more", 0);
            StopWords.Add("most", 0);
            StopWords.Add("much", 0);
            StopWords.Add("must", 0);
            StopWords.Add("my", 0);
            StopWords.Add("never", 0);
            StopWords.Add("now", 0);
            StopWords.Add("of", 0);
            StopWords.Add("on", 0);
            StopWords.Add("only", 0);
            StopWords.Add("or", 0);
            StopWords.Add("other", 0);
            StopWords.Add("our", 0);
            StopWords.Add("out", 0);
            StopWords.Add("over", 0);
            StopWords.Add("re", 0);
            StopWords.Add("said", 0);
            StopWords.Add("same", 0);
            StopWords.Add("see", 0);
            StopWords.Add("should", 0);
            StopWords.Add("since", 0);
            StopWords.Add("so", 0);
            StopWords.Add("some", 0);
            StopWords.Add("still", 0);
            StopWords.Add("such", 0);
            StopWords.Add("take", 0);
            StopWords.Add("than", 0);
            StopWords.Add("that", 0);
            StopWords.Add("the", 0);
            StopWords.Add("their", 0);
            StopWords.Add("them", 0);
            StopWords.Add("then", 0);
            StopWords.Add("there", 0);
            StopWords.Add("these", 0);
            StopWords.Add("they", 0);
            StopWords.Add("this", 0);
            StopWords.Add("those", 0);
            StopWords.Add("through", 0);
            StopWords.Add("to", 0);
            StopWords.Add("too", 0);
            StopWords.Add("under", 0);
            StopWords.Add("up", 0);
            StopWords.Add("use", 0);
            StopWords.Add("very", 0);
            StopWords.Add("want", 0);
            StopWords.Add("was", 0);
            StopWords.Add("way", 0);
            StopWords.Add("we", 0);
            StopWords.Add("well", 0);
            StopWords.Add("were", 0);
            StopWords.Add("what", 0);
            StopWords.Add("when", 0);
            StopWords.Add("where", 0);
            StopWords.Add("which", 0);
            StopWords.Add("while", 0);
            StopWords.Add("who", 0);
            StopWords.Add("will", 0);
            StopWords.Add("with", 0);
            StopWords.Add("would", 0);
            StopWords.Add("you", 0);
            StopWords.Add("your", 0);

        } //static ctor

        /// <summary>
        /// One run found by CompareDocs, given by its first and last nodes in each text plus its
        /// length.
        /// </summary>
        public class Similiarity
        {
            /// <summary>
            /// First left word of the run, which may come from the backward walk and so lie before
            /// the word that started the match.
            /// </summary>
            public word StartLeft;
            public word StartRight;
            public word EndLeft;
            public word EndRight;
            /// <summary>
            /// Number of pairs in the run, mismatched pairs inside it included.
            /// </summary>
            public int countLeft;
            /// <summary>
            /// Set from the left count; both lists always hold the same number of entries, so the
            /// value is the same.
            /// </summary>
            public int countRight;
        }

        /// <summary>
        /// Searches the right chain for a word whose key equals l.key, starting at r and moving
        /// along next, or along prev when backwards is true; l itself never moves. It returns the
        /// first match or null. Example with numberToScan 3: it compares r, r+1 and r+2 and returns
        /// null if none match. A numberToScan of 0 or less compares nothing.
        /// </summary>
        private static word Synchronize(word l, word r, int numberToScan, bool backwards)
        {
            for (int i = 0; i<numberToScan; i++)
            {
                // Keys are compared as strings by value, so equal tokens from the two texts match.
                if (l.key == r.key)
                    return r;
                if (!backwards)
                    r = r.next;
                else
                    r = r.prev;
                // Running off the end of the right chain stops the search early with no match.
                if (r == null)
                    return null;
            }
            return null;
        }

        /// <summary>
        /// Compares two texts and returns the runs they share. NumberToIgnoreDifference is how many
        /// mismatches in a row end a run, WordsTryTosynchronize how far the right side may skip,
        /// and NumberWordsInSimiliar the minimum run length after tokens found in lang are
        /// subtracted. With a limit of 0 or less neither walk adds any word.
        /// </summary>
        public static Similiarity[] CompareDocs(string left, 
                                   string right, 
                                   bool ChieneseJapaneseCorean, 
                                   int NumberWordsInSimiliar, 
                                   int NumberToIgnoreDifference, 
                                   int WordsTryTosynchronize,
                                   Hashtable lang)
        {
            // Accepted Similiarity records in discovery order, so runs come out ordered by their
            // starting left word.
            ArrayList OutPut = new ArrayList();

            ArrayList LeftOutLine = new ArrayList();
            // LeftOutLine receives the left words in text order; the returned table maps each key
            // to its occurrences.
            Hashtable LeftHashTable = Break(ChieneseJapaneseCorean, left, LeftOutLine);

            ArrayList RightOutLine = new ArrayList();
            // Only the right table is searched; RightOutLine is filled but not walked here.
            Hashtable RightHashtable = Break(ChieneseJapaneseCorean, right, RightOutLine);

            // Both sets are keyed by endofword. A word walked over in the left text is marked even
            // if its run is later rejected or trimmed, while right words are marked only when a
            // run is accepted.
            Hashtable UsedLeft = new Hashtable();
            Hashtable UsedRight = new Hashtable();

            for (IEnumerator itl = LeftOutLine.GetEnumerator(); itl.MoveNext(); )
            {
                word l = (word) itl.Current;

                // This check runs once per left word, before the loop over right occurrences, so
                // one left word can start runs against several right occurrences.
                if (UsedLeft.ContainsKey(l.endofword))
                    continue;

                if (!RightHashtable.ContainsKey(l.key))
                    continue;

                // Right occurrences are tried in text order, because Break appends them as it
                // meets them.
                ArrayList rights = (ArrayList)RightHashtable[l.key];
                for (IEnumerator itr = rights.GetEnumerator(); itr.MoveNext(); )
                {
                    word r = (word)itr.Current;

                    // Only the starting right word is checked; the walks below do not consult
                    // UsedRight or UsedLeft for the words they pass over.
                    if (UsedRight.ContainsKey(r.endofword))
                        continue;

                    // Count of mismatched pairs in a row since the last matching pair; any match
                    // resets it to 0.
                    int numberDifferent = 0;

                    // up
                    word sl = l;
                    word sr = r;
                    ArrayList Sim = new ArrayList();
                    ArrayList SimRight = new ArrayList();

                    // Number of trailing mismatched pairs to drop from the end once the forward
                    // walk stops.
                    int up=0;

                    // Stored left words whose key is in lang; these are subtracted from the run
                    // length in the final test.
                    int countLangTokens = 0;

                    // The first pass stores the starting pair (l, r), which match by key because r
                    // came from l's key list.
                    while (numberDifferent < NumberToIgnoreDifference)
                    {
                        Sim.Add(sl);
                        SimRight.Add(sr);
                        // Marking happens before the run is accepted, so these left words will be
                        // skipped as start words later.
                        UsedLeft[sl.endofword] = sl;
                        if (lang.ContainsKey(sl.key))
                            countLangTokens++;

                        sl = sl.next;
                        sr = sr.next;

                        // At the end of either text the walk stops with up still 0, so no stored
                        // pair is trimmed.
                        if (sr == null || sl == null)
                            break;

                        if (sl.key != sr.key)
                        {
                            numberDifferent++;
                            // The right side is allowed to skip ahead up to WordsTryTosynchronize
                            // words to find the current left key. If it is found, the right
                            // position jumps there and, the pair now matching, the count is reset.
                            // This lets extra words inserted on the right be tolerated.
                            word synced = Synchronize(sl, sr, WordsTryTosynchronize, false);
                            if (synced != null)
                            {
                                sr = synced;
                                numberDifferent = 0;
                            }
                            if (numberDifferent >= NumberToIgnoreDifference)
                            {
                                // The mismatched pair that reached the limit is never stored, but
                                // the limit minus 1 mismatched pairs stored before it are. Example
                                // with a limit of 2: a match, then a mismatch (stored, count 1),
                                // then a mismatch (count 2) gives up = 1, which removes the one
                                // stored mismatch so the run ends on its last match.
                                up = numberDifferent - 1;
                            }

                        }
                        else
                            numberDifferent = 0;
                    }

                    // Trims the last up entries from both lists, keeping them the same length.
                    if (Sim.Count > up) 
                    {
                        for (int i = 0; i < up; i++) 
                        {
                            Sim.RemoveAt(Sim.Count - 1);
                            if (i < SimRight.Count)
                                SimRight.RemoveAt(SimRight.Count - 1);
                        }
                    }

                    // down
                    sl = l.prev;
                    // The backward walk starts one word before the starting pair, so the pair is
                    // not stored twice.
                    sr = r.prev;
                    int down = 0;

                    // If either starting word is first in its text, nothing is walked backward and
                    // down stays 0.
                    if (sr != null && sl != null)
                    {
                        // Resetting the count keeps mismatches from the forward walk from
                        // shortening the backward one.
                        numberDifferent = 0;

                        while (numberDifferent < NumberToIgnoreDifference)
                        {
                            if (sl.key != sr.key)
                            {
                                numberDifferent++;
                                // Synchronize here scans the right side backwards along prev. A
                                // successful skip lands on a matching pair, which is stored below
                                // and, like any matching pair, resets the count.
                                word synced = Synchronize(sl, sr, WordsTryTosynchronize, true);
                                if (synced != null)
                                {
                                    sr = synced;
                                    numberDifferent = 0;
                                }

                                // The mismatched pair that reaches the limit is not stored, as in
                                // the forward walk.
                                if (numberDifferent >= NumberToIgnoreDifference)
                                {
                                    down = numberDifferent - 1;
                                    break;
                                }
                            }
                            else
                                numberDifferent = 0;

                            // Every pair walked over is put in front, mismatched or not, as the
                            // forward walk adds them at the end.
                            Sim.Insert(0, sl);
                            SimRight.Insert(0, sr);
                            UsedLeft[sl.endofword] = sl;

                            // This check runs for every left word stored, so lang tokens among
                            // the mismatched words are also subtracted from the length.
                            if (lang.ContainsKey(sl.key))
                                countLangTokens++;

                            sl = sl.prev;
                            sr = sr.prev;

                            // At the start of either text, the numberDifferent mismatched pairs
                            // stored last are taken off, so a match never begins with them.
                            if (sr == null || sl == null)
                            {
                                // Example: if the last two stored pairs were mismatches with no
                                // match between them, numberDifferent is 2 and both are removed
                                // from the front.
                                down = numberDifferent;
                                break;
                            }
                        }
                        // When the limit was reached, the (limit - 1) mismatched entries stored
                        // before it are taken off the front of both lists. They are removed from
                        // the front because earlier words were inserted at index 0.
                        if (Sim.Count > down)
                        {
                            for (int i = 0; i < down; i++) 
                            {
                                Sim.RemoveAt(0);
                                if (i<SimRight.Count)
                                    SimRight.RemoveAt(0);
                            }
                        }
                    }
                    // A run is kept only if it still has enough words after lang tokens are
                    // subtracted. Example: 7 stored pairs with 2 lang tokens and a minimum of 5
                    // gives 7 - 2 = 5, so it is kept; with a minimum of 6 it is dropped.
                    if (Sim.Count - countLangTokens >= NumberWordsInSimiliar)
                    {
                        Similiarity s = new Similiarity();
                        // The start is the first entry of Sim, so words added by the backward walk
                        // lie inside StartLeft/StartRight and countLeft.
                        s.StartLeft = (word) Sim[0];
                        s.StartRight = (word) SimRight[0];
                        s.EndLeft = (word) Sim[Sim.Count-1];
                        s.EndRight = (word) SimRight[SimRight.Count-1];
                        s.countLeft = Sim.Count;
                        s.countRight = Sim.Count;
                        OutPut.Add(s);

                        // Every right word in the accepted run, mismatched ones included, is
                        // marked, so none of them can start a later run.
                        foreach (word w in SimRight)
                            UsedRight[w.endofword] = w;
                    }
                }
            }
            // Copies the accepted runs into a typed array; with no matches it is empty.
            Similiarity[] output = new Similiarity[OutPut.Count];
            OutPut.CopyTo(output);
            return output;
        }

        /// <summary>
        /// Kind of the token being built; Break uses it in CJK mode to tell when a Latin/CJK
        /// boundary ends the current token.
        /// </summary>
        enum TokenTypes
        {
            Nothing,
            Separator,
            CJK,
            Latin
        }

        /// <summary>
        /// Tokenizes InputTextString, appends each word to OutPut in text order, links it to its
        /// neighbours, and returns a table from key to an ArrayList of its occurrences in text
        /// order. If breakStyleCJK is false, every run of letters or digits is one lowercased word.
        /// If true, chars below 256 form Latin words the same way, while other letters form
        /// overlapping two-letter words. A token that reaches 255 chars is emitted and a new one
        /// begins, and empty input gives an empty list and table.
        /// </summary>
        static public Hashtable Break(bool breakStyleCJK, string InputTextString, ArrayList OutPut)
        {
            StringBuilder output = new StringBuilder();
            // Every key produced maps to a list with at least one word, so callers may cast the
            // value without a null check.
            Hashtable htreturn = new Hashtable(1000000);

            StringBuilder sb = new StringBuilder();
            StringBuilder Token = new StringBuilder();

            StringWriter sw = new StringWriter(sb, CultureInfo.InvariantCulture);
            
            TextElementEnumerator charEnum =  StringInfo.GetTextElementEnumerator(InputTextString);
            charEnum.Reset();
            TokenTypes currentTokenType = TokenTypes.Nothing;
            
            bool isLatin = true;
            WordBreaker.word lastWord = null;

            while (charEnum.MoveNext())
            {
                // Only the first char of each text element is examined, so combining marks after a
                // base letter are not added to the token.
                char value = charEnum.GetTextElement()[0];

                if (!breakStyleCJK)
                {
                    if (char.IsLetterOrDigit(value))
                    {
                        // Invariant-culture lowercasing makes letters that differ only in case
                        // produce the same key.
                        value = char.ToLower(value, CultureInfo.InvariantCulture);
                        if (Token.Length > 0)
                        {
                            // Example: a run of 300 letters gives a 255-char word and then a
                            // 45-char word, since the 256th letter is put in a fresh token.
                            if (Token.Length >=255)
                            {
                                WordBreaker.word w = new word();
                                w.endofword = charEnum.ElementIndex;
                                w.key = Token.ToString();
                                w.length = Token.Length;
                                w.prev = lastWord;

                                // The first occurrence creates the key's list and later ones
                                // append to it, so each list keeps text order.
                                if (!htreturn.ContainsKey(Token.ToString()))
                                {
                                    ArrayList al = new ArrayList();
                                    al.Add(w);
                                    htreturn[Token.ToString()] = al;
                                }
                                else
                                {
                                    ArrayList al = (ArrayList)htreturn[w.key];
                                    al.Add(w);
                                }

                                // The previous word's next link is set only now, so the newest
                                // word's next stays null until another word follows.
                                if (lastWord != null)
                                    lastWord.next = w;

                                OutPut.Add(w);
                                lastWord = w;
                                Token.Length = 0;
                                Token.Append(value);
                                currentTokenType = TokenTypes.Latin;
                                // The continue skips the plain append below, since the letter
                                // already starts the new token.
                                continue;
                            }
                            Token.Append(value);
                            currentTokenType = TokenTypes.Latin;
                        
                        }
                        else
                        {
                            Token.Append(value);
                            currentTokenType = TokenTypes.Latin;
                        }
                    }
                    else
                    {
                        // Any char that is neither letter nor digit ends the current word; a run
                        // of such chars emits nothing extra, because the token is empty after the
                        // first.
                        currentTokenType = TokenTypes.Separator;
                        if (Token.Length > 0)
                        {
                            word w = new word();
                            w.endofword = charEnum.ElementIndex;
                            w.key = Token.ToString();
                            w.length = Token.Length;
                            w.prev = lastWord;

                            if (!htreturn.ContainsKey(Token.ToString()))
                            {
                                ArrayList al = new ArrayList();
                                al.Add(w);
                                htreturn[Token.ToString()] = al;
                            }
                            else
                            {
                                ArrayList al = (ArrayList)htreturn[w.key];
                                al.Add(w);
                            }

                            if (lastWord != null)
                                lastWord.next = w;

                            OutPut.Add(w);
                            lastWord = w;
                            Token.Length = 0;
                        }
                        else
                        {
                        }
                    }
                }
                else
                {
                    // In CJK mode a char below 256 counts as Latin, and everything else takes the
                    // CJK branch.
                    isLatin = false;
                    if (value < 256)
                        isLatin = true;

                    if (isLatin)
                    {
                        if (char.IsLetterOrDigit(value))
                        {
                            value = char.ToLower(value, CultureInfo.InvariantCulture);
                            if (Token.Length > 0)
                            {
                                // A Latin letter right after CJK letters ends the CJK token, so
                                // mixed text splits at each script change.
                                if ((currentTokenType == TokenTypes.CJK) || Token.Length >=255)
                                {
                                    WordBreaker.word w = new word();
                                    w.endofword = charEnum.ElementIndex;
                                    w.key = Token.ToString();
                                    w.length = Token.Length;
                                    w.prev = lastWord;
                                
                                    if (!htreturn.ContainsKey(Token.ToString()))
                                    {
                                        ArrayList al = new ArrayList();
                                        al.Add(w);
                                        htreturn[Token.ToString()] = al;
                                    }
                                    else
                                    {
                                        ArrayList al = (ArrayList)htreturn[w.key];
                                        al.Add(w);
                                    }

                                    if (lastWord != null)
                                        lastWord.next = w;

                                    lastWord = w;
                                
                                    OutPut.Add(w);

                                    Token.Length = 0;
                                    Token.Append(value);
                                    currentTokenType = TokenTypes.Latin;
                                    continue;
                                }
                                Token.Append(value);
                                currentTokenType = TokenTypes.Latin;
                            }
                            else                            
                            {
                                
                                Token.Append(value);
                                currentTokenType = TokenTypes.Latin;
                            }
                        }
                        else
                        {
                            currentTokenType = TokenTypes.Separator;
                            if (Token.Length > 0)
                            {
                                word w = new word();
                                w.endofword = charEnum.ElementIndex;
                                w.key = Token.ToString();
                                w.length = Token.Length;
                                w.prev = lastWord;
                            
                                if (!htreturn.ContainsKey(Token.ToString()))
                                {
                                    ArrayList al = new ArrayList();
                                    al.Add(w);
                                    htreturn[Token.ToString()] = al;
                                }
                                else
                                {
                                    ArrayList al = (ArrayList)htreturn[w.key];
                                    al.Add(w);
                                }

                                 if (lastWord != null)
                                    lastWord.next = w;

                               lastWord = w;
                                
                                OutPut.Add(w);

                                Token.Length = 0;
                            }
                            else
                            {
                            }
                        }
                    }
                    else
                    {
                        // Only letters continue a CJK token; digits and other chars at 256 or
                        // above act as separators in this branch.
                        if (char.IsLetter(value))
                        {
                            if (Token.Length > 0)
                            {
                                // A CJK letter right after a Latin token ends that token, the
                                // mirror of the Latin case above.
                                if ((currentTokenType == TokenTypes.Latin) || Token.Length >=255)
                                {
                                    WordBreaker.word w = new word();
                                    w.endofword = charEnum.ElementIndex;
                                    w.key = Token.ToString();
                                    w.length = Token.Length;
                                    w.prev = lastWord;
                            
                                    if (!htreturn.ContainsKey(Token.ToString()))
                                    {
                                        ArrayList al = new ArrayList();
                                        al.Add(w);
                                        htreturn[Token.ToString()] = al;
                                    }
                                    else
                                    {
                                        ArrayList al = (ArrayList)htreturn[w.key];
                                        al.Add(w);
                                    }

                                    if (lastWord != null)
                                        lastWord.next = w;


                                    lastWord = w;
                                
                                    OutPut.Add(w);

                                    Token.Length = 0;
                                    Token.Append(value);
                                    currentTokenType = TokenTypes.CJK;
                                    continue;
                                }
                                // Builds overlapping pairs: the second letter is appended, the
                                // pair is emitted, and the token restarts with that second letter.
                                // Example: "ABC" followed by a space gives "AB" at B, "BC" at C,
                                // then the single "C" when the space ends it.
                                if (currentTokenType==TokenTypes.CJK)
                                {
                                    Token.Append(value);
                                    WordBreaker.word w = new word();
                                    w.endofword = charEnum.ElementIndex;
                                    w.key = Token.ToString();
                                    w.length = Token.Length;
                                    w.prev = lastWord;
                            
                                    if (!htreturn.ContainsKey(Token.ToString()))
                                    {
                                        ArrayList al = new ArrayList();
                                        al.Add(w);
                                        htreturn[Token.ToString()] = al;
                                    }
                                    else
                                    {
                                        ArrayList al = (ArrayList)htreturn[w.key];
                                        al.Add(w);
                                    }

                                    if (lastWord != null)
                                        lastWord.next = w;

                                    lastWord = w;
                                
                                    OutPut.Add(w);

                                    Token.Length = 0;
                                    Token.Append(value);
                                    currentTokenType = TokenTypes.CJK;
                                    continue;
                                }
                                Token.Append(value);
                                currentTokenType = TokenTypes.CJK;
                            }
                            else
                            {
                                Token.Append(value);
                                currentTokenType = TokenTypes.CJK;
                            }
                        }
                        else
                        {
                            // The separator ends any pending Latin or CJK token; a single CJK
                            // letter still in the token is emitted alone.
                            currentTokenType = TokenTypes.Separator;
                            if (Token.Length > 0)
                            {
                                WordBreaker.word w = new word();
                                w.endofword = charEnum.ElementIndex;
                                w.key = Token.ToString();
                                w.length = Token.Length;
                                w.prev = lastWord;

                                if (!htreturn.ContainsKey(Token.ToString()))
                                {
                                    ArrayList al = new ArrayList();
                                    al.Add(w);
                                    htreturn[Token.ToString()] = al;
                                }
                                else
                                {
                                    ArrayList al = (ArrayList)htreturn[w.key];
                                    al.Add(w);
                                }

                                if (lastWord != null)
                                       lastWord.next = w;
                               lastWord = w;
                                
                                OutPut.Add(w);

                                Token.Length = 0;
                            }
                            else
                            {
                            }
                        }
                    }
                }
            }

            // A token still pending when the text ends is emitted as the last word, with endofword
            // taken from the enumerator after the loop.
            if (Token.Length > 0)
            {
                WordBreaker.word w = new word();
                w.endofword = charEnum.ElementIndex;
                w.key = Token.ToString();
                w.length = Token.Length;
                w.prev = lastWord;

                if (!htreturn.ContainsKey(Token.ToString()))
                {
                    ArrayList al = new ArrayList();
                    al.Add(w);
                    htreturn[Token.ToString()] = al;
                }
                else
                {
                    ArrayList al = (ArrayList)htreturn[w.key];
                    al.Add(w);
                }

                if (lastWord != null)
                        lastWord.next = w;
                lastWord = w;

                OutPut.Add(w);
            }
            // OutPut has been filled in place, so the caller reads the words from there and the
            // key index from this table.
            return htreturn;
        }
    }
}
