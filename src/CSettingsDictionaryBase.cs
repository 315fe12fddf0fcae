/*
 * Base for settings objects that expose a flat map of named values and hand them to a settings
 * provider for storage. The constructors record the scope and the path in the settings Context,
 * where the provider reads them to pick the storage location. The scope also decides whether the
 * typed Get and Set methods work on the user dictionary or the application dictionary. Those
 * methods go through SetValueCore and GetValueCore, which update existing entries in place or add
 * new wrappers made by CSettingsProviderBase, so the provider can persist them on save.
 */
using System.Configuration;
using System;
using System.Drawing;
using System.Collections.Generic;
using Allador.Text;

namespace Allador.Windows
{
	public abstract class CSettingsDictionaryBase : ApplicationSettingsBase, ISettingsDictionary
	{
        public abstract ReadOnlyDictionary<string, CSettingsValue> UserSettings { get; }

        public abstract ReadOnlyDictionary<string, CSettingsValue> ApplicationSettings { get; }

        public abstract CSettingsDictionaryBase CreateSubSettings(string path);

        public CSettingsDictionaryBase(String settingsPath, Boolean isUserScoped)
        {
            SetUserScoped(isUserScoped);
            SetSettingsPath(settingsPath);
        }

        public CSettingsDictionaryBase(String settingsPath, String settingsKey, Boolean isUserScoped)
        {
            SetUserScoped(isUserScoped);
            SetSettingsPath(settingsPath);
            SetSettingsKey(settingsKey);
        }

        private CSettingsDictionaryBase()
        {
        }

		/// <summary>
		/// Selects whether GetSettings returns the user dictionary or the application dictionary.
		/// </summary>
		private bool m_IsUserScoped = false;

		protected void SetUserScoped(Boolean isUserScoped)
		{
			this.m_IsUserScoped = isUserScoped;
		}

		protected Boolean GetUserScoped()
		{
			return this.m_IsUserScoped;
		}

        protected IDictionary<String, CSettingsValue> GetSettings()
		{
			IDictionary<String, CSettingsValue> dict = null;

			if (this.m_IsUserScoped)
			{
				dict = GetUserSettings();
			}
			else
			{
				dict = GetApplicationSettings();
			}

			return dict;
		}

        /// <summary>
        /// Reads through the ApplicationSettingsBase indexer under "UserSettings", which loads the
        /// value from the provider on first use. The result is cast, so the provider must supply a
        /// dictionary of string to CSettingsValue.
        /// </summary>
        protected IDictionary<String, CSettingsValue> GetUserSettings()
		{
            return (IDictionary<String, CSettingsValue>)this[CSettingsProviderBase.UserSettingsKey];
		}

        protected IDictionary<String, CSettingsValue> GetApplicationSettings()
		{
            return (IDictionary<String, CSettingsValue>)this[CSettingsProviderBase.ApplicationSettingsKey];
		}

        //-------------------------------------
        //--------- Static functions ----------
        //-------------------------------------
        public static void SetSettingsPath(SettingsContext context, String settingsPath)
        {
            // The path is kept in the SettingsContext so that the provider, which only receives
            // the context, can build the storage location from it. Path segments are separated by
            // CSettingsProviderBase.PathSeparator.
            context[CSettingsProviderBase.SettingsPathKey] = settingsPath;
        }

        public static String GetSettingsPath(SettingsContext context)
        {
            return (String)context[CSettingsProviderBase.SettingsPathKey];
        }

        //-----------------------------------
        //--------- Instance functions ----------
        //-----------------------------------
        protected virtual void SetSettingsPath(String settingsPath)
        {
            SetSettingsPath(Context, settingsPath);
        }

        protected String GetSettingsPath()
        {
            return GetSettingsPath(Context);
        }

        protected virtual void SetSettingsKey(object value)
        {
            Context[CSettingsProviderBase.SettingsKey] = value;
        }

        protected virtual object GetSettingsKey()
        {
            return Context[CSettingsProviderBase.SettingsKey];

        }

		#region ISettingsDictionary Members

        public ISettingsDictionary CreateSubDictionary(string name)
        {
            return CreateSubSettings(name);
        }

        /// <summary>
        /// An existing entry is updated through its own wrapper, keeping its stored kind. Otherwise
        /// a new wrapper is added, chosen by the value's runtime type.
        /// </summary>
        protected void SetValueCore(String key, Object v)
        {
            CSettingsValue val = null;
            if (GetSettings().TryGetValue(key, out val))
            {
                val.SetValue(v);
            }
            else 
            {
                GetSettings().Add(key, CSettingsProviderBase.CreateSettingsValue(v));
            }
        }

        /// <summary>
        /// On a hit, the stored value is converted to the default's type, or returned raw when the
        /// default is null. On a miss, a non-null default is added to the dictionary so that it is
        /// saved with the next save. Example: GetInt32("Width", 640) with no entry adds an Int32
        /// wrapper holding 640 and returns 640, and a later call with default 0 then returns 640.
        /// </summary>
        protected Object GetValueCore(String key, Object defaultVal)
        {
            CSettingsValue val = null;
            if (GetSettings().TryGetValue(key, out val))
            {
                return defaultVal != null ? val.GetValue(defaultVal.GetType()) : val.RawValue;
            }
            else 
            {
                if (defaultVal != null)
                    GetSettings().Add(key, CSettingsProviderBase.CreateSettingsValue(defaultVal));
                return defaultVal;
            }            
        }

        #endregion

        #region ISettingsDictionary Members

        public void SetInt32(String key, Int32 v)
        {
            SetValueCore(key, v);
        }

        public Int32 GetInt32(String key, Int32 defaultVal)
        {
            return (Int32)GetValueCore(key, defaultVal);
        }

        public void SetString(String key, String v)
        {
            SetValueCore(key, v);
        }

        public String GetString(String key, String defaultVal)
        {
            return (String)GetValueCore(key, defaultVal);
        }

        public void SetValue(String key, DateTime v)
        {
            SetValueCore(key, v);
        }

        public DateTime GetValue(String key, DateTime defaultVal)
        {
            return (DateTime)GetValueCore(key, defaultVal);
        }

        public void SetBoolean(String key, Boolean v)
        {
            SetValueCore(key, v);
        }

        public Boolean GetBoolean(String key, Boolean defaultVal)
        {
            // Booleans are stored as an Int32 0 or 1 and converted back here, so a stored 1 reads
            // as true.
            return (Boolean)GetValueCore(key, defaultVal);
        }

        public void SetDouble(String key, Double v)
        {
            SetValueCore(key, v);
        }

        public Double GetDouble(String key, Double defaultVal)
        {
            return (Double)GetValueCore(key, defaultVal);
        }

        public void SetPoint(String key, Point v)
        {
            SetValueCore(key, v);
        }

        public Point GetPoint(String key, Point defaultVal)
        {
            return (Point)GetValueCore(key, defaultVal);
        }

        public Byte[] GetBytes(String key, Byte[] defaultVal)
        {
            return (Byte[])GetValueCore(key, defaultVal);
        }

        public void SetBytes(String key, Byte[] v)
        {
            SetValueCore(key, v);
        }

        /// <summary>
        /// Unlike GetValueCore, this always stores unknown values through the binary wrapper. It
        /// needs a non-null default, because the default's type drives deserialization.
        /// </summary>
        public Object GetSerializableValue(String key, Object defaultVal)
        {
            CSettingsValue val = null;
            if (GetSettings().TryGetValue(key, out val))
            {
                return val.GetValue(defaultVal.GetType());
            }
            else
            {
                GetSettings().Add(key, CSettingsProviderBase.CreateSerializableSettingsValue(defaultVal));
                return defaultVal;
            }
        }

        /// <summary>
        /// An existing entry is updated through its own SetValue, so a key first written by a typed
        /// setter keeps that wrapper's format.
        /// </summary>
        public void SetSerializableValue(String key, Object v)
        {
            CSettingsValue val = null;
            if (GetSettings().TryGetValue(key, out val))
            {
                val.SetValue(v);
            }
            else
            {
                GetSettings().Add(key, CSettingsProviderBase.CreateSerializableSettingsValue(v));
            }
        }

        #endregion
    }
}
