/*
 * Tests AppConfigManager on a configuration file at a temporary path. Values written and saved
 * must be read back after a fresh open, a repeated write must keep the last value, and reads of
 * absent or unparsable entries must return the caller's default.
 */
using System;
using System.Configuration;
using System.IO;
using Allador.Windows.ApplicationSettings;
using Xunit;

namespace Allador.Windows.Tests
{
    public class AppConfigManagerTests
    {
        [Fact]
        public void MappedConfigKeepsSavedValues()
        {
            String file = Path.Combine(TestHelpers.CreateTempFolder(), "app.config");
            // The file starts with an empty configuration element, so every entry read later comes
            // from the writes below.
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration></configuration>");

            Configuration config = AppConfigManager.OpenConfig(file, ConfigurationUserLevel.None);
            AppConfigManager.WriteConfigString(config, "Name", "first");
            AppConfigManager.WriteConfigString(config, "Name", "second");
            AppConfigManager.WriteConfigInt(config, "Count", 42);
            AppConfigManager.WriteConfigBoolean(config, "Enabled", true);
            AppConfigManager.WriteConfigString(config, "Text", "abc");
            AppConfigManager.SaveConfig(config);

            Configuration reopened = AppConfigManager.OpenConfig(file, ConfigurationUserLevel.None);
            Assert.Equal("second", AppConfigManager.ReadConfigString(reopened, "Name", "d"));
            Assert.Equal(42, AppConfigManager.ReadConfigInt(reopened, "Count", 0));
            Assert.True(AppConfigManager.ReadConfigBoolean(reopened, "Enabled", false));

            Assert.Equal("d", AppConfigManager.ReadConfigString(reopened, "Absent", "d"));
            Assert.Equal(9, AppConfigManager.ReadConfigInt(reopened, "Absent", 9));
            // Text holds "abc", which is neither an integer nor a boolean, so these two reads
            // expect the default rather than an exception.
            Assert.Equal(9, AppConfigManager.ReadConfigInt(reopened, "Text", 9));
            Assert.True(AppConfigManager.ReadConfigBoolean(reopened, "Text", true));
        }
    }
}
