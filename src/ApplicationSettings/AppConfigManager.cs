/*
 * Reads and writes typed appSettings values as strings, either through the running application's
 * ConfigurationManager.AppSettings or through an explicit Configuration object opened by
 * OpenConfig. The Write methods only change the in-memory Configuration, so SaveConfig must follow
 * to persist them; its RefreshSection call lets the parameterless Read overloads, which use the
 * cached static settings, see the saved values. Integers and booleans round-trip as Int32 text,
 * points as "X;Y", and dates as culture-formatted text; each reader returns the caller's default
 * when the key is absent.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.Linq;

namespace Allador.Windows.ApplicationSettings
{
	public class AppConfigManager
	{
		public static Configuration OpenConfig(ConfigurationUserLevel eConfigurationUserLevel)
		{
			return ConfigurationManager.OpenExeConfiguration(eConfigurationUserLevel);
		}
		public static Configuration OpenConfig(String sAppConfigPath, ConfigurationUserLevel eConfigurationUserLevel)
		{
			// Maps an arbitrary file path as the exe configuration, so settings can be read or
			// written in a file other than the application's own config.
			ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
			fileMap.ExeConfigFilename = sAppConfigPath;
			return ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
		}
		public static void SaveConfig(Configuration config)
		{
			// Full mode writes all properties; the refresh then discards the cached appSettings
			// section so later static reads reload it from disk.
			config.Save(ConfigurationSaveMode.Full);
			ConfigurationManager.RefreshSection("appSettings");
		}
		public static String ReadConfigString(String sKeyName, String sDefaultValue)
		{
			String sReturnValue = sDefaultValue;
			if (ConfigurationManager.AppSettings.AllKeys.Contains(sKeyName))
				sReturnValue = ConfigurationManager.AppSettings[sKeyName];
			return sReturnValue;
		}
		public static String ReadConfigString(Configuration config, String sKeyName, String sDefaultValue)
		{
			String sReturnValue = sDefaultValue;
			if (config.AppSettings.Settings.AllKeys.Contains(sKeyName))
				sReturnValue = config.AppSettings.Settings[sKeyName].Value;
			return sReturnValue;
		}
		public static void WriteConfigString(Configuration config, String sKeyName, String sValue)
		{
			// An existing key gets its value replaced and a new key is appended, so each key keeps
			// a single entry.
			if (config.AppSettings.Settings.AllKeys.Contains(sKeyName))
				config.AppSettings.Settings[sKeyName].Value = sValue;
			else
				config.AppSettings.Settings.Add(sKeyName, sValue);
		}
		public static int ReadConfigInt(String sKeyName, int nDefaultValue)
		{
			int nReturnValue = nDefaultValue;
			if (ConfigurationManager.AppSettings.AllKeys.Contains(sKeyName))
			{
				String sValue = ConfigurationManager.AppSettings[sKeyName];
				int nValueFromString = (-1);
				// Non-numeric or out-of-range text such as "abc" or "3000000000" fails TryParse
				// and leaves the default in place.
				if (Int32.TryParse(sValue, out nValueFromString))
				{
					nReturnValue = nValueFromString;
				}
			}
			return nReturnValue;
		}
		public static int ReadConfigInt(Configuration config, String sKeyName, int nDefaultValue)
		{
			int nReturnValue = nDefaultValue;
			if (config.AppSettings.Settings.AllKeys.Contains(sKeyName))
			{
				String sValue = config.AppSettings.Settings[sKeyName].Value;
				int nValueFromString = (-1);
				if (Int32.TryParse(sValue, out nValueFromString))
				{
					nReturnValue = nValueFromString;
				}
			}
			return nReturnValue;
		}
		public static void WriteConfigInt(Configuration config, String sKeyName, int nValue)
		{
			WriteConfigString(config, sKeyName, nValue.ToString());
		}
		public static Boolean ReadConfigBoolean(String sKeyName, Boolean bDefaultValue)
		{
			Boolean bReturnValue = bDefaultValue;
			if (ConfigurationManager.AppSettings.AllKeys.Contains(sKeyName))
			{
				String sValue = ConfigurationManager.AppSettings[sKeyName];
				int nValueFromString = (-1);
				if (Int32.TryParse(sValue, out nValueFromString))
				{
					// Any nonzero integer counts as true, e.g. "2" gives true and "0" false; text
					// like "true" fails TryParse and keeps the default.
					bReturnValue = (nValueFromString != 0);
				}
			}
			return bReturnValue;
		}
		public static Boolean ReadConfigBoolean(Configuration config, String sKeyName, Boolean bDefaultValue)
		{
			Boolean bReturnValue = bDefaultValue;
			if (config.AppSettings.Settings.AllKeys.Contains(sKeyName))
			{
				String sValue = config.AppSettings.Settings[sKeyName].Value;
				int nValueFromString = (-1);
				if (Int32.TryParse(sValue, out nValueFromString))
				{
					bReturnValue = (nValueFromString != 0);
				}
			}
			return bReturnValue;
		}
		public static void WriteConfigBoolean(Configuration config, String sKeyName, Boolean bValue)
		{
			// Stored as "1" or "0" so the Boolean readers, which parse an integer, can read it
			// back.
			WriteConfigString(config, sKeyName, (bValue ? "1" : "0"));
		}
		public static Point ReadConfigPoint(String sKeyName, Point defaultValue)
		{
			Point ptReturnValue = defaultValue;
			if (ConfigurationManager.AppSettings.AllKeys.Contains(sKeyName))
			{
				String sValue = ConfigurationManager.AppSettings[sKeyName];
				String[] sCoordinates = sValue.Split(';');
				// "10;20" splits into two parts and gives (10, 20); text with any other part count
				// keeps the default, while a non-numeric part makes Convert.ToInt32 throw instead.
				if (sCoordinates.Length == 2)
				{
					ptReturnValue.X = Convert.ToInt32(sCoordinates[0]);
					ptReturnValue.Y = Convert.ToInt32(sCoordinates[1]);
				}
			}
			return ptReturnValue;
		}
		public static void WriteConfigPoint(Configuration config, String sKeyName, Point value)
		{
			WriteConfigString(config, sKeyName, String.Format("{0};{1}", value.X, value.Y));
		}
		public static DateTime ReadConfigDateTime(String sKeyName, DateTime dtDefaultValue)
		{
			DateTime dtReturnValue = dtDefaultValue;
			if (ConfigurationManager.AppSettings.AllKeys.Contains(sKeyName))
			{
				String sValue = ConfigurationManager.AppSettings[sKeyName];
				DateTime dtValueFromString = DateTime.MinValue;
				// TryParse uses the current culture, matching the culture-dependent ToString used
				// by WriteConfigDateTime; unparseable text keeps the default.
				if (DateTime.TryParse(sValue, out dtValueFromString))
				{
					dtReturnValue = dtValueFromString;
				}
			}
			return dtReturnValue;
		}
		public static void WriteConfigDateTime(Configuration config, String sKeyName, DateTime dtValue)
		{
			WriteConfigString(config, sKeyName, dtValue.ToString());
		}
	}
}
