using System;
using System.Drawing;
using Xunit;

namespace Allador.Windows.Tests
{
    public class ConfigurationManagerTests
    {
        private const CConfigurationManager.Scope User = CConfigurationManager.Scope.eUser;

        private static String FreshKey()
        {
            return @"Software\Allador.Windows.Tests\" + TestHelpers.FreshName();
        }

        [Fact]
        public void RegistryValuesReadBackAsWritten()
        {
            String key = FreshKey();
            DateTime when = new DateTime(2026, 12, 18, 10, 30, 15);
            Assert.True(CConfigurationManager.WriteConfigInt(User, key, "Int", 42));
            Assert.True(CConfigurationManager.WriteConfigBool(User, key, "Bool", true));
            Assert.True(CConfigurationManager.WriteConfigDouble(User, key, "Double", 2.5));
            Assert.True(CConfigurationManager.WriteConfigString(User, key, "String", "text"));
            Assert.True(CConfigurationManager.WriteConfigDateTime(User, key, "DateTime", when));
            Assert.True(CConfigurationManager.WriteConfigPoint(User, key, "Point", new Point(3, -4)));
            Assert.True(CConfigurationManager.WriteConfigBytes(User, key, "Bytes", new Byte[] { 1, 2, 3 }));

            Assert.Equal(42, CConfigurationManager.ReadConfigInt(User, key, "Int", 0));
            Assert.True(CConfigurationManager.ReadConfigBool(User, key, "Bool", false));
            Assert.Equal(2.5, CConfigurationManager.ReadConfigDouble(User, key, "Double", 0));
            Assert.Equal("text", CConfigurationManager.ReadConfigString(User, key, "String", null));
            Assert.Equal(when, CConfigurationManager.ReadConfigDateTime(User, key, "DateTime", DateTime.MinValue));
            Assert.Equal(new Point(3, -4), CConfigurationManager.ReadConfigPoint(User, key, "Point", Point.Empty));
            Assert.Equal(new Byte[] { 1, 2, 3 }, CConfigurationManager.ReadConfigBytes(User, key, "Bytes", null));
            Assert.Equal(9, CConfigurationManager.ReadConfigInt(User, key, "Absent", 9));
        }

        [Fact]
        public void RegistryNamesExistenceAndDelete()
        {
            String key = FreshKey();
            Assert.False(CConfigurationManager.ExistsKey(User, key));
            CConfigurationManager.WriteConfigInt(User, key, "Width", 1);
            CConfigurationManager.WriteConfigInt(User, key + @"\child", "Height", 2);

            Assert.True(CConfigurationManager.ExistsKey(User, key));
            Assert.Equal(new[] { "Width" }, CConfigurationManager.GetValueNames(User, key));
            Assert.Equal(new[] { "child" }, CConfigurationManager.GetSubKeyNames(User, key));
            Assert.True(CConfigurationManager.ExistsValue(User, key, "WIDTH"));

            Assert.True(CConfigurationManager.DeleteValue(User, key, "Width"));
            Assert.False(CConfigurationManager.ExistsValue(User, key, "Width"));
            Assert.False(CConfigurationManager.DeleteValue(User, FreshKey(), "Width"));
        }

        [Fact]
        public void AbsentSectionGivesDefaults()
        {
            String key = FreshKey();
            Assert.Equal(9, CConfigurationManager.ReadConfigInt(User, key, "v", 9));
            Assert.Equal(1.5, CConfigurationManager.ReadConfigDouble(User, key, "v", 1.5));
            Assert.Equal("d", CConfigurationManager.ReadConfigString(User, key, "v", "d"));
            Assert.Equal(new Point(1, 2), CConfigurationManager.ReadConfigPoint(User, key, "v", new Point(1, 2)));
            Assert.Equal(new Byte[] { 7 }, new CConfigurationDictionary(User, key).GetBytes("y", new Byte[] { 7 }));
            Assert.Null(CConfigurationManager.GetValueNames(User, key));
            Assert.False(CConfigurationManager.ExistsValue(User, key, "v"));
        }

        [Fact]
        public void ConfigurationDictionaryKeepsValues()
        {
            String key = FreshKey();
            TestHelpers.AssertRoundTrip(() => new CConfigurationDictionary(User, key));
        }
    }
}
