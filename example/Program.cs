/*
 * Writes four typed values under the "Window" path in the registry and saves them. It then opens a
 * second dictionary on the same path and prints what that one reads back, with a default for any
 * absent value.
 */
using System;
using System.Drawing;
using Allador.Windows;

namespace Example
{
    /// <summary>
    /// Stores a few typed values in the registry, then reads them back from a new instance.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            CRegistrySettingsDictionary settings = new CRegistrySettingsDictionary("Window", true);
            settings.SetInt32("Width", 800);
            settings.SetDouble("Zoom", 1.25);
            settings.SetString("Title", "Example");
            settings.SetPoint("Location", new Point(40, 60));
            // Save runs before the second instance is created, so the reads below go through the
            // store.
            settings.Save();

            CRegistrySettingsDictionary reread = new CRegistrySettingsDictionary("Window", true);
            Console.WriteLine("Width: {0}", reread.GetInt32("Width", 0));
            Console.WriteLine("Zoom: {0}", reread.GetDouble("Zoom", 0));
            Console.WriteLine("Title: {0}", reread.GetString("Title", String.Empty));
            Console.WriteLine("Location: {0}", reread.GetPoint("Location", Point.Empty));
        }
    }
}
