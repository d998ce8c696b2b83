/*
 * CoreResource.GetString must return the table text for a known key and hand back an unknown key
 * unchanged.
 */
using Tornenor.Base.Core;
using Xunit;

namespace WelreTro.Tests.Base
{
    public class CoreResourceTests
    {
        [Theory]
        [InlineData("Tool_Day", "日线")]
        [InlineData("KL3eKJtBuCGQFemupU", "KL3eKJtBuCGQFemupU")]
        public void StringTableAnswersTheTextOrTheKey(string key, string expected)
        {
            Assert.Equal(expected, CoreResource.GetString(key));
        }
    }
}
