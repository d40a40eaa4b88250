using System.Collections;
using Phrases;
using Xunit;

namespace Tests
{
    public class PhrasesTests
    {
        [Fact]
        public void BreakTokenisesWesternWordsAndCjkPairs()
        {
            ArrayList words = new ArrayList();
            Hashtable keys = WordBreaker.Break(false, "The quick Fox, the lazy dog.", words);
            Assert.True(words.Count >= 4);
            Assert.True(keys.ContainsKey("quick"));
            Assert.True(keys.ContainsKey("fox"));
            // East Asian text is broken into overlapping pairs.
            words.Clear();
            WordBreaker.Break(true, "\u6771\u4eac\u90fd", words);
            Assert.Equal("\u6771\u4eac", ((WordBreaker.word)words[0]).key);
            Assert.Equal("\u4eac\u90fd", ((WordBreaker.word)words[1]).key);
        }

        [Fact]
        public void CompareDocsFindsOnlyLongEnoughSharedPassages()
        {
            WordBreaker.Similiarity[] found = WordBreaker.CompareDocs(
                "the company grew its revenue in the last year",
                "analysts say the company grew its revenue fast, unlike last year", false, 3, 2, 5, new Hashtable());
            Assert.Single(found);
            Assert.Equal("revenue", found[0].EndLeft.key);
            Assert.Equal(5, found[0].countLeft);
            // A changed word, words inserted on the right and another changed word stay in one match.
            found = WordBreaker.CompareDocs("the board met today in private and agreed",
                "the board met yesterday at noon in public and agreed", false, 3, 2, 5, new Hashtable());
            Assert.Single(found);
            Assert.Equal(8, found[0].countLeft);
        }

        [Fact]
        public void CompareDocsBackwardWalkKeepsTheWordsBeforeTheSeed()
        {
            // left, right, first word of the match on both sides, words in the match. The words
            // before "profit"/"firm" are taken by an earlier rejected attempt and only the backward
            // walk reaches them: after a resync on the right, at the mismatch limit, after a
            // mismatch it tolerated, and at the start of a text.
            string[][] cases = {
                new[] { "profit rose. the profit rose sharply this year", "the big profit rose sharply this year", "the", "6" },
                new[] { "sales and profit rose. the profit rose sharply this year", "analysts say the profit rose sharply this year", "the", "6" },
                new[] { "yes shares of our firm rose again this week", "so many of their firm rose again this week, said shares analysts", "of", "7" },
                new[] { "That the company grew its revenue", "Analysts agree: the company grew its revenue", "the", "5" } };
            foreach (string[] c in cases)
            {
                WordBreaker.Similiarity[] found = WordBreaker.CompareDocs(c[0], c[1], false, 3, 2, 5, new Hashtable());
                Assert.Single(found);
                Assert.Equal(c[2], found[0].StartLeft.key);
                Assert.Equal(c[2], found[0].StartRight.key);
                Assert.Equal(int.Parse(c[3]), found[0].countLeft);
            }
        }
    }
}
