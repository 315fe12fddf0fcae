/*
 * Settings provider that stores values in the registry. Each requested property is routed by name:
 * the "UserSettings" and "ApplicationSettings" properties are read or written as whole
 * dictionaries holding every value in one key, and any other property as a single registry value
 * of the same name. The key for each property is chosen from its scope attribute, from the entry
 * assembly's company, product and version, and from the path or group name held in the settings
 * context. The key is created if it is missing.
 */
using System;
using System.Configuration;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Soap;

using Microsoft.Win32;

namespace Allador.Windows
{
	public class CRegistrySettingsProvider : CSettingsProviderBase
	{
		public CRegistrySettingsProvider()
		{
		}
	
		#region SettingsProviderBase Members

		/// <summary>
		/// The name passed in is replaced by the product name that ApplicationName returns.
		/// </summary>
		public override void Initialize(string name, NameValueCollection col)
		{
			base.Initialize(ApplicationName, col);
		}

        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection propvals)
        {
            foreach (SettingsPropertyValue val in propvals)
            {
                if (val.Name == UserSettingsKey || val.Name == ApplicationSettingsKey)
                {
                    WriteDictionaryValue(context, val);
                }
                else
                {
                    WriteSingleValue(context, val);
                }
            }
        }

        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection props)
        {
            SettingsPropertyValueCollection values = new SettingsPropertyValueCollection();

            foreach (SettingsProperty prop in props)
               {
				SettingsPropertyValue val = null;

                if (prop.Name == UserSettingsKey || prop.Name == ApplicationSettingsKey)
                {
                    val = ReadDictionaryValue(context, prop);
                }
                else
                {
                    val = ReadSingleValue(context, prop);
                }
					
					values.Add(val);
				} 
				return values;
        }
		#endregion

        /// <summary>
        /// With provider-specific serialization, a stored value is wrapped according to its
        /// registry kind and converted to the property type. A missing value falls back to the
        /// property's DefaultValue string, which is parsed through the type's converter only if
        /// that converter handles String in both directions; otherwise no value is assigned here.
        /// Other serialization modes hand the raw registry value over as SerializedValue.
        /// </summary>
        protected SettingsPropertyValue ReadSingleValue(SettingsContext context, SettingsProperty setting)
        {
            SettingsPropertyValue val = null;
            RegistryKey regkey = null;
            Object rValue = null;

            regkey = GetCustomRegKey(setting, context);

            val = new SettingsPropertyValue(setting);

            if (setting.SerializeAs == SettingsSerializeAs.ProviderSpecific)
            {
                CSettingsValue v = null;
                rValue = regkey.GetValue(setting.Name);
                if (rValue != null)
                {
                    v = CreateSettingsValue(rValue, regkey.GetValueKind(setting.Name));
                    val.PropertyValue = v.GetValue(setting.PropertyType);
                }
                else
                {
                    TypeConverter conv = TypeDescriptor.GetConverter(setting.PropertyType);

                    if (conv != null && conv.CanConvertTo(typeof(String)) && conv.CanConvertFrom(typeof(String)))
                    {
                        val.PropertyValue = conv.ConvertFromInvariantString((String)setting.DefaultValue);
                    }
                }
            }
            else
            {
                val.SerializedValue = regkey.GetValue(setting.Name);
                val.IsDirty = false;
            }
            regkey.Close();
            return val;
        }

        protected void WriteSingleValue(SettingsContext context, SettingsPropertyValue propval)
        {
            RegistryKey regkey = null;

            regkey = GetCustomRegKey(propval.Property, context);

            if (propval.Property.SerializeAs == SettingsSerializeAs.ProviderSpecific)
            {
                // Wraps the value by its runtime type, so a Boolean is written as a DWORD 0 or 1
                // and a Double as an invariant-culture string.
                CSettingsValue val = CreateSettingsValue(propval.PropertyValue);

                regkey.SetValue(propval.Name, val.RawValue);
            }
            else
            {
                regkey.SetValue(propval.Name, propval.SerializedValue);
            }
            regkey.Close();
        }

        /// <summary>
        /// Every value name in the key becomes an entry, kept sorted by name; IsDirty is cleared
        /// because the dictionary matches the registry.
        /// </summary>
        protected SettingsPropertyValue ReadDictionaryValue(SettingsContext context, SettingsProperty setting)
        {
            RegistryKey regkey = null;
            IDictionary<String, CSettingsValue> dict = null;

            dict = new SortedDictionary<String, CSettingsValue>();

            regkey = GetCustomRegKey(setting, context);

            foreach (String key in regkey.GetValueNames())
            {
                dict.Add(key, CreateSettingsValue(regkey.GetValue(key), regkey.GetValueKind(key)));
            }
            regkey.Close();

            return new SettingsPropertyValue(setting) { PropertyValue = dict, IsDirty = false };
        }


        protected void WriteDictionaryValue(SettingsContext context, SettingsPropertyValue propval)
        {
            // Writes each entry's raw value back, opening the key again for each entry; entries
            // missing from the dictionary are left untouched in the registry.
            foreach (var val in propval.PropertyValue as IDictionary<String, CSettingsValue>)
            {
                using (RegistryKey regkey = GetCustomRegKey(propval.Property, context))
                    regkey.SetValue(val.Key, val.Value.RawValue);
            }
        }

		/// <summary>
		/// Example: a user-scoped property with context path "Main|Window" maps to
		/// HKEY_CURRENT_USER\Software\&lt;company&gt;\&lt;product&gt;\&lt;version&gt;\Main\Window.
		/// The path is preferred over the group name, and with neither the key stops at the version
		/// level. CreateSubKey opens the key for writing and creates it when absent.
		/// </summary>
		private RegistryKey GetCustomRegKey(SettingsProperty prop, SettingsContext context)
		{
			RegistryKey startingkey;
			if (IsUserScoped(prop))
				startingkey = Registry.CurrentUser;
			else
				startingkey = Registry.LocalMachine;

			String[] prdpath = GetProductPath();
			String[] settingspath = GetSettingsPathFromCtx(context);
			if(settingspath.Length == 0)
				settingspath = GetSettingsGroupFromCtx(context);

			if (settingspath.Length == 0)
				startingkey = startingkey.CreateSubKey(string.Join("\\", prdpath));
			else
				startingkey = startingkey.CreateSubKey(string.Join("\\", prdpath) + "\\" + string.Join("\\", settingspath));

			return startingkey;
		}

        /// <summary>
        /// String and ExpandString both become string wrappers; any other kind returns null.
        /// </summary>
        protected  CSettingsValue CreateSettingsValue(object value, RegistryValueKind kind)
        {
            CSettingsValue svalue = null;
            switch (kind)
            {
                case RegistryValueKind.Binary:
                    svalue = new CSettingsValueBinary((Byte[])value);
                    break;
                case RegistryValueKind.DWord:
                    svalue = new CSettingsValueInt32((Int32)value);
                    break;
                case RegistryValueKind.ExpandString:
                case RegistryValueKind.String:
                    svalue = new CSettingsValueString((String)value);
                    break;
            }
            return svalue;
        }
    }
}
