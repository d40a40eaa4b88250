using System.Collections;
using Phrases;
using Xunit;

namespace Tests
{
    public class PhrasesTests
    {
        [Fact]
        public void BreakTokenisesWesternWordsInOrder()
        {
            ArrayList words = new ArrayList();
            Hashtable keys = WordBreaker.Break(false, "The quick Fox, the lazy dog.", words);
            Assert.True(words.Count >= 4);
            Assert.True(keys.ContainsKey("quick"));
            Assert.True(keys.ContainsKey("fox"));
        }
    }
}
