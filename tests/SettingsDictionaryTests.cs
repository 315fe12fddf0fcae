using System;
using System.Configuration;
using Xunit;

namespace Allador.Windows.Tests
{
    [SettingsProvider(typeof(CRegistrySettingsProvider))]
    public class SampleSettings : ApplicationSettingsBase
    {
        public SampleSettings(String path)
        {
            CSettingsDictionaryBase.SetSettingsPath(Context, path);
        }

        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.ProviderSpecific)]
        [DefaultSettingValue("5")]
        public int Count
        {
            get { return (int)this["Count"]; }
            set { this["Count"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("none")]
        public String Name
        {
            get { return (String)this["Name"]; }
            set { this["Name"] = value; }
        }
    }

    public class SettingsDictionaryTests
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void RegistrySettingsDictionaryKeepsValues(bool isUserScoped)
        {
            String path = TestHelpers.FreshName();
            TestHelpers.AssertRoundTrip(() => new CRegistrySettingsDictionary(path, isUserScoped));
        }

        [Theory]
        [InlineData(true, 1)]
        [InlineData(false, 300)]
        public void IsolatedStorageSettingsDictionaryKeepsValues(bool isUserScoped, int pathLength)
        {
            // A path beyond a file name's length can't be created; the provider falls back to a hashed file name.
            String path = TestHelpers.FreshName() + new String('p', pathLength);
            TestHelpers.AssertRoundTrip(() => new CIsolatedStorageSettingsDictionary(path, "Named.set", isUserScoped));
        }

        [Fact]
        public void RegistrySettingsProviderServesApplicationSettings()
        {
            String path = TestHelpers.FreshName();
            SampleSettings settings = new SampleSettings(path);
            Assert.Equal(5, settings.Count);
            Assert.Equal("none", settings.Name);

            settings.Count = 12;
            settings.Name = "saved";
            settings.Save();

            SampleSettings reread = new SampleSettings(path);
            Assert.Equal(12, reread.Count);
            Assert.Equal("saved", reread.Name);
        }
    }
}
