/*
 * Tests the settings dictionaries and the registry settings provider. The registry and
 * isolated-storage dictionaries must round-trip every value type in user and machine scope. The
 * machine store must refuse a stored object of a type it never writes. An ApplicationSettingsBase
 * subclass must get its defaults, and then its saved values, through CRegistrySettingsProvider.
 */
using System;
using System.Collections;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

namespace Allador.Windows.Tests
{
    /// <summary>
    /// The class-level attribute routes these properties through the registry provider.
    /// </summary>
    [SettingsProvider(typeof(CRegistrySettingsProvider))]
    public class SampleSettings : ApplicationSettingsBase
    {
        public SampleSettings(String path)
        {
            // The path goes into the settings context, so each instance reads and writes at its
            // own location.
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
        public void IsolatedStorageMachineStoreRefusesTypesItNeverWrites()
        {
            // Every user of the machine may write the machine store's file.
            String path = TestHelpers.FreshName();
            CIsolatedStorageSettingsDictionary settings = new CIsolatedStorageSettingsDictionary(path, "Named.set", false);
            settings.SetInt32("Int", 1);
            settings.Save();

            String root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ".isolated-storage");
            String file = Directory.GetFiles(root, "*" + path + "*Named.set", SearchOption.AllDirectories).Single();
            BinaryFormatter formatter = new BinaryFormatter();
            Hashtable stored;
            using (FileStream stream = File.OpenRead(file))
            {
                // The stored Hashtable is read with a plain BinaryFormatter, given an entry of a
                // type the dictionary never writes, and written back.
                stored = (Hashtable)formatter.Deserialize(stream);
            }
            stored["Other"] = new SampleObject();
            using (FileStream stream = File.Create(file))
            {
                formatter.Serialize(stream, stored);
            }

            // Even a read of the unrelated Int entry is expected to fail, so the foreign type is
            // rejected when the file is loaded.
            Assert.Throws<SerializationException>(() => new CIsolatedStorageSettingsDictionary(path, "Named.set", false).GetInt32("Int", 0));
        }

        [Fact]
        public void RegistrySettingsProviderServesApplicationSettings()
        {
            String path = TestHelpers.FreshName();
            SampleSettings settings = new SampleSettings(path);
            // Nothing is stored at the fresh path yet, so the DefaultSettingValue strings "5" and
            // "none" come back.
            Assert.Equal(5, settings.Count);
            Assert.Equal("none", settings.Name);

            settings.Count = 12;
            settings.Name = "saved";
            settings.Save();

            // A new instance on the same path sees 12 and "saved", so these values came through
            // the store and not from the first instance.
            SampleSettings reread = new SampleSettings(path);
            Assert.Equal(12, reread.Count);
            Assert.Equal("saved", reread.Name);
        }
    }
}
