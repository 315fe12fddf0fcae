using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using Xunit;

// The tests share the working directory, the trace listeners and the settings stores.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Allador.Windows.Tests
{
    [Serializable]
    public class SampleObject
    {
        public String Name;
    }

    static class TestHelpers
    {
        /// <summary>
        /// A name no earlier run has used, for keys, paths and files.
        /// </summary>
        public static String FreshName()
        {
            return "T" + Guid.NewGuid().ToString("N");
        }

        public static String CreateTempFolder()
        {
            String folder = Path.Combine(Path.GetTempPath(), FreshName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Sets a value of each type and one in a sub-dictionary, saves, and reads them back
        /// from the store that open returns anew.
        /// </summary>
        public static void AssertRoundTrip(Func<ISettingsDictionary> open)
        {
            ISettingsDictionary settings = open();
            settings.SetInt32("Int", 42);
            settings.SetString("String", "text");
            settings.SetDouble("Double", 2.5);
            settings.SetBoolean("Boolean", true);
            settings.SetPoint("Point", new Point(3, -4));
            settings.SetBytes("Bytes", new Byte[] { 1, 2, 3 });
            settings.SetSerializableValue("Object", new SampleObject { Name = "sample" });
            ISettingsDictionary sub = settings.CreateSubDictionary("Sub");
            sub.SetInt32("Int", 7);
            settings.Save();
            sub.Save();

            ISettingsDictionary reread = open();
            Assert.Equal(42, reread.GetInt32("Int", 0));
            Assert.Equal("text", reread.GetString("String", String.Empty));
            Assert.Equal(2.5, reread.GetDouble("Double", 0));
            Assert.True(reread.GetBoolean("Boolean", false));
            Assert.Equal(new Point(3, -4), reread.GetPoint("Point", Point.Empty));
            Assert.Equal(new Byte[] { 1, 2, 3 }, reread.GetBytes("Bytes", new Byte[0]));
            Assert.Equal("sample", ((SampleObject)reread.GetSerializableValue("Object", new SampleObject())).Name);
            Assert.Equal(5, reread.GetInt32("Absent", 5));
            Assert.Equal("text", reread.GetString("String", null));
            Assert.Null(reread.GetBytes("AbsentBytes", null));
            // A stored object is read back only as the type of its default.
            Assert.Throws<SerializationException>(() => reread.GetSerializableValue("Object", new Version()));
            Assert.Equal(7, reread.CreateSubDictionary("Sub").GetInt32("Int", 0));
            Assert.Equal(0, reread.CreateSubDictionary("Other").GetInt32("Int", 0));
        }
    }

    /// <summary>
    /// Collects what is written to the trace listeners while it lives.
    /// </summary>
    sealed class TraceCapture : IDisposable
    {
        private readonly StringWriter m_Writer = new StringWriter();
        private readonly TextWriterTraceListener m_Listener;

        public TraceCapture()
        {
            m_Listener = new TextWriterTraceListener(m_Writer);
            Trace.Listeners.Add(m_Listener);
        }

        public String Text
        {
            get { return m_Writer.ToString(); }
        }

        public void Dispose()
        {
            Trace.Listeners.Remove(m_Listener);
        }
    }
}
