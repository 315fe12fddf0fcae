/*
 * Abstract base for settings providers that share key names, the path separator and the conversion
 * of plain values into CSettingsValue wrappers. Derived providers use it to build a storage path
 * from the entry assembly's version information and from the path or group name in the settings
 * context. It also lets them tell user-scoped properties from application-scoped ones.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Collections;
using Allador.Text;
using System.Reflection;

namespace Allador.Windows
{
	/// <summary>
	/// A base class for implementing settings providers.
	/// </summary>
	public abstract class CSettingsProviderBase : SettingsProvider
	{
		//------------------------------------------------------------------------
		// this is static. every derived class ca use these properties.
		public static string UserSettingsKey
		{
			get { return "UserSettings"; }
		}

		public static string ApplicationSettingsKey
		{
			get { return "ApplicationSettings"; }
		}

        public static string SettingsPathKey
        {
            get { return "Path"; }
        }

        public static string GroupNameKey
        {
            get { return "GroupName"; }
        }

        public static String SettingsKey
        {
            get { return "SettingsKey"; }
        }

		public static Char PathSeparator
		{
			get { return '|'; }
		}
		//------------------------------------------------------------------------

		//------------------------------------------------------------------------
		// this class provides own ApplicationName property
		public override string ApplicationName
		{
			// Taken from the entry assembly's file version resource; assignments are ignored.
			get {return FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetEntryAssembly().Location).ProductName;}
			set {}
		}
		//------------------------------------------------------------------------

		/// <summary>
		/// returns a string[] that can be use as subkey in registry.
		/// the array definition is:
		/// array[0] = "Software";
		/// array[1] = CompanyName
		/// array[2] = ProductName
		/// array[3] = ProductVersion
		/// </summary>
		/// <returns></returns>
		protected String[] GetProductPath()
		{
			FileVersionInfo fileinfo = null;

			fileinfo = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetEntryAssembly().Location);


			return new String[]{"Software", fileinfo.CompanyName, fileinfo.ProductName, fileinfo.ProductVersion};
		}
        
		/// <summary>
		/// Splits the context path on '|', e.g. "Main|Window" gives ["Main","Window"]. A null or
		/// empty path gives an empty array, so callers can fall back to the group name.
		/// </summary>
		protected virtual String[] GetSettingsPathFromCtx(SettingsContext context)
		{
			String path = (String)context[SettingsPathKey];

            if (String.IsNullOrEmpty(path))
            {
                return new String[0];
            }

			return path.Split(PathSeparator);
		}

        protected virtual String[] GetSettingsGroupFromCtx(SettingsContext context)
        {
            String path = (String)context[GroupNameKey];

            if (String.IsNullOrEmpty(path))
            {
                return new String[0];
            }

            return path.Split(PathSeparator);
        }

        protected virtual Object GetSettingsKeyFromCtx(SettingsContext context)
        {
            return context[SettingsKey];
        }

		

		/// <summary>
		/// Picks the stored form from the exact runtime type. Int32 and Boolean become Int32
		/// wrappers, with true stored as 1, and a String is kept as it is. DateTime, Double and
		/// Point become invariant-culture strings through their type converters, and Byte[] goes
		/// into a binary wrapper. Any other type returns null.
		/// </summary>
		public static CSettingsValue CreateSettingsValue(Object v)
		{
			CSettingsValue val = null;
			Type t = null;

			t = v.GetType();

			if (t == typeof(Int32))
			{
				val = new CSettingsValueInt32((Int32)v);
			}
			else if (t == typeof(String))
			{
				val = new CSettingsValueString((String)v);
			}
			else if (t == typeof(DateTime))
			{
				val = new CSettingsValueString(string.Empty);
				val.SetValue(v);
			}
			else if (t == typeof(Boolean))
			{
				val = new CSettingsValueInt32(Convert.ToInt32(v));
			}
			else if (t == typeof(Double))
			{
				val = new CSettingsValueString(string.Empty);
				val.SetValue(v);
			}
			else if (t == typeof(Point))
			{
				val = new CSettingsValueString(string.Empty);
				val.SetValue(v);
			}
			else if (t == typeof(Byte[]))
			{
				val = new CSettingsValueBinary(null);
				val.SetValue(v);
			}

			return val;
		}

		/// <summary>
		/// Puts any value into a binary wrapper: a Byte[] is stored directly and anything else is
		/// SOAP-serialized.
		/// </summary>
		public static CSettingsValue CreateSerializableSettingsValue(Object v)
		{
			CSettingsValue val = new CSettingsValueBinary(null);
			val.SetValue(v);
			return val;
		}

		/// <summary>
		/// Only an exact UserScopedSettingAttribute counts; anything else, including no attribute
		/// at all, is treated as application scope.
		/// </summary>
		protected bool IsUserScoped(SettingsProperty prop)
		{
			foreach (DictionaryEntry entry in prop.Attributes)
			{
				if (entry.Value.GetType() == typeof(UserScopedSettingAttribute))
					return true;
			}
			return false;
		}
	}
}
