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
        }
    }
}
