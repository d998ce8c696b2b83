/*
 * Checks that a value written to Settings.Default and saved survives a Reload. Afterwards the
 * earlier value is put back and saved, so the stored user.config ends as it began.
 */
using Tornenor.Base.Properties;
using Xunit;

namespace WelreTro.Tests.Base
{
    // Both settings classes save to the same user.config, so their tests never run in parallel
    [Collection("UserConfig")]
    public class SettingsTests
    {
        [Fact]
        public void SavedValueIsReadBackAfterReload()
        {
            var settings = Settings.Default;
            var old = settings.DefaultTradeSite;
            try
            {
                settings.DefaultTradeSite = "site-under-test";
                settings.Save();
                settings.DefaultTradeSite = "changed";
                // Reload throws away the unsaved change and rereads what Save wrote.
                settings.Reload();

                Assert.Equal("site-under-test", settings.DefaultTradeSite);
            }
            finally
            {
                settings.DefaultTradeSite = old;
                settings.Save();
            }
        }
    }
}
