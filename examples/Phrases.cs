/*
 * Splits the left text into tokens and prints how many there are, then prints each passage that
 * CompareDocs reports as shared, cut out of the left text.
 */
using System;
using System.Collections;
using Phrases;

namespace Examples
{
    // Breaks two texts into tokens and prints the passages they share.
    public static class PhrasesExample
    {
        public static void Run(string[] args)
        {
            string left = "The annual report shows that the company grew its revenue by ten percent in the last year.";
            string right = "Analysts agree: the company grew its revenue by ten percent, a strong result.";
            ArrayList tokens = new ArrayList();
            WordBreaker.Break(false, left, tokens);
            Console.WriteLine("tokens of the left text: " + tokens.Count);
            foreach (WordBreaker.Similiarity s in WordBreaker.CompareDocs(left, right, false, 3, 2, 5, new Hashtable()))
            {
                // A word's end offset minus its length gives its first character, so a word ending
                // at 8 with length 4 starts at 4.
                int start = s.StartLeft.endofword - s.StartLeft.length;
                // The cut runs up to the end of the passage's last word.
                Console.WriteLine("shared: \"" + left.Substring(start, s.EndLeft.endofword - start) + "\"");
            }
        }
    }
}
