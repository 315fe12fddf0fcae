/*
 * Tests CConfigurationManager and CConfigurationDictionary against two stores. The first is a
 * per-user registry key with a fresh name for each test; the second is a SQLite table of
 * name/value rows reached through CDbObjectFactory. The registry tests check typed round trips,
 * listing of keys and values, case-insensitive value names, deletion, and defaults. The database
 * tests check round trips, updates in place, quotes in names and values, and that a table name
 * carrying extra SQL is refused while failing statements are traced.
 */
using System;
using System.Data.Common;
using System.Drawing;
using System.IO;
using Allador.Data.Common;
using Xunit;

namespace Allador.Windows.Tests
{
    public class ConfigurationManagerTests
    {
        /// <summary>
        /// These constants work because the scopes are enum members, and they keep the many calls
        /// below short.
        /// </summary>
        private const CConfigurationManager.Scope User = CConfigurationManager.Scope.eUser;
        private const CConfigurationManager.Scope Database = CConfigurationManager.Scope.eDatabase;

        private static String FreshKey()
        {
            // Each test gets its own key under one test root, so a test starts with no values left
            // by earlier runs.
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
            // Writing to a nested path creates the child key, which is then expected as the only
            // subkey name.
            CConfigurationManager.WriteConfigInt(User, key + @"\child", "Height", 2);

            Assert.True(CConfigurationManager.ExistsKey(User, key));
            Assert.Equal(new[] { "Width" }, CConfigurationManager.GetValueNames(User, key));
            Assert.Equal(new[] { "child" }, CConfigurationManager.GetSubKeyNames(User, key));
            // The upper-case name matches the value written as Width, so value names are expected
            // to be looked up case-insensitively.
            Assert.True(CConfigurationManager.ExistsValue(User, key, "WIDTH"));

            Assert.True(CConfigurationManager.DeleteValue(User, key, "Width"));
            Assert.False(CConfigurationManager.ExistsValue(User, key, "Width"));
            // Deleting from a key that does not exist reports false rather than throwing.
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
            // For a key that was never created, the test expects null names, not an empty array.
            Assert.Null(CConfigurationManager.GetValueNames(User, key));
            Assert.False(CConfigurationManager.ExistsValue(User, key, "v"));
        }

        [Fact]
        public void ConfigurationDictionaryKeepsValues()
        {
            String key = FreshKey();
            TestHelpers.AssertRoundTrip(() => new CConfigurationDictionary(User, key));
        }

        // The database scope runs against a SQLite file through Mono.Data.Sqlite.
        private static CDbObjectFactory CreateOptionsDatabase()
        {
            String file = Path.Combine(TestHelpers.CreateTempFolder(), "options.db");
            // GetFactory looks the provider up by its invariant name, so the Mono SQLite provider
            // must be registered for these tests to run.
            CDbObjectFactory factory = new CDbObjectFactory(DbProviderFactories.GetFactory("Mono.Data.Sqlite"), "Data Source=" + file);
            // Both columns have TEXT affinity, so numbers and booleans reach this table as text.
            Execute(factory, "CREATE TABLE options (option_name TEXT, option_value TEXT)", null, cmd => cmd.ExecuteNonQuery());
            return factory;
        }

        private static Object Execute(CDbObjectFactory factory, String sql, String name, Func<DbCommand, Object> run)
        {
            DbCommand cmd = factory.CreateCommand(sql);
            if (name != null)
            {
                DbParameter parameter = cmd.CreateParameter();
                parameter.ParameterName = "@name";
                parameter.Value = name;
                cmd.Parameters.Add(parameter);
            }
            cmd.Connection.Open();
            try
            {
                return run(cmd);
            }
            finally
            {
                cmd.Connection.Close();
            }
        }

        private static long CountRows(CDbObjectFactory factory, String name)
        {
            // The name is bound as a parameter, so quotes in it need no escaping here.
            // Convert.ToInt64 accepts whatever numeric type the provider returns for COUNT(*).
            return Convert.ToInt64(Execute(factory, "SELECT COUNT(*) FROM options WHERE option_name = @name", name, cmd => cmd.ExecuteScalar()));
        }

        [Fact]
        public void DatabaseOptionsReadBackAsWritten()
        {
            CDbObjectFactory db = CreateOptionsDatabase();
            Assert.True(CConfigurationManager.WriteConfigInt(Database, "options", "Int", 42, db));
            Assert.True(CConfigurationManager.WriteConfigDouble(Database, "options", "Double", 2.5, db));
            Assert.True(CConfigurationManager.WriteConfigBool(Database, "options", "Bool", true, db));
            // Apostrophes in both the option name and its value check that they survive the SQL
            // the manager builds.
            Assert.True(CConfigurationManager.WriteConfigString(Database, "options", "Name's", "O'Brien", db));

            Assert.Equal(42, CConfigurationManager.ReadConfigInt(Database, "options", "Int", 0, db));
            Assert.Equal(2.5, CConfigurationManager.ReadConfigDouble(Database, "options", "Double", 0, db));
            Assert.True(CConfigurationManager.ReadConfigBool(Database, "options", "Bool", false, db));
            Assert.Equal("O'Brien", CConfigurationManager.ReadConfigString(Database, "options", "Name's", null, db));
            Assert.Equal(9, CConfigurationManager.ReadConfigInt(Database, "options", "Absent", 9, db));

            // A second write updates the row; the bracketed name is the same table.
            Assert.True(CConfigurationManager.WriteConfigInt(Database, "[options]", "Int", 43, db));
            Assert.Equal(43, CConfigurationManager.ReadConfigInt(Database, "options", "Int", 0, db));
            // One row for Int after two writes shows that the second write updated the row instead
            // of inserting another.
            Assert.Equal(1, CountRows(db, "Int"));
        }

        [Fact]
        public void DatabaseRefusesBadTableNamesAndTracesErrors()
        {
            CDbObjectFactory db = CreateOptionsDatabase();
            CConfigurationManager.WriteConfigString(Database, "options", "Name", "kept", db);

            // This is a table name followed by a second statement. The write must fail and leave
            // both the table and its row in place.
            String refused = "options; DROP TABLE options";
            Assert.False(CConfigurationManager.WriteConfigString(Database, refused, "Name", "lost", db));
            Assert.Equal("d", CConfigurationManager.ReadConfigString(Database, refused, "Name", "d", db));
            // One row named Name, still holding "kept", shows the refused write neither inserted
            // nor dropped anything.
            Assert.Equal(1, CountRows(db, "Name"));
            Assert.Equal("kept", CConfigurationManager.ReadConfigString(Database, "options", "Name", "d", db));

            using (TraceCapture trace = new TraceCapture())
            {
                // The table named missing does not exist, so the read falls back to 9 and the
                // write returns false. Both failures are expected to reach the trace with their
                // SQL.
                Assert.Equal(9, CConfigurationManager.ReadConfigInt(Database, "missing", "Int", 9, db));
                Assert.False(CConfigurationManager.WriteConfigInt(Database, "missing", "Int", 1, db));
                Assert.Contains("SELECT option_value FROM missing WHERE option_name = 'Int'", trace.Text);
                Assert.Contains("INSERT INTO missing", trace.Text);
            }
        }
    }
}
