/*
 * Settings dictionary whose values are loaded and saved by CRegistrySettingsProvider, which the
 * SettingsProvider attribute attaches. Its two properties expose the user-scoped and
 * application-scoped name/value dictionaries. Each dictionary is fetched once and cached as a
 * read-only wrapper.
 */
using System;
using System.Collections.Generic;
using System.Configuration;

using Allador.Diagnostics;
using Allador.Text;

namespace Allador.Windows
{
	[SettingsProvider(typeof(CRegistrySettingsProvider))]
	sealed public class CRegistrySettingsDictionary : CSettingsDictionaryBase
	{
		private ReadOnlyDictionary<String, CSettingsValue> m_UserSettings = null;

		private ReadOnlyDictionary<String, CSettingsValue> m_ApplicationSettings = null;

		public CRegistrySettingsDictionary(String path, Boolean isUserScoped)
			: base(path, isUserScoped)
		{
		}

		[UserScopedSetting,
        SettingsSerializeAs(SettingsSerializeAs.ProviderSpecific)]
		public override ReadOnlyDictionary<String, CSettingsValue> UserSettings
		{
			// The first access pulls the dictionary through the settings indexer, which makes the
			// provider read every value in the key for the "UserSettings" property. Later calls
			// return the cached wrapper.
			get 
			{
				if (this.m_UserSettings == null)
				{
					IDictionary<String, CSettingsValue> dict = GetUserSettings();
					this.m_UserSettings = new ReadOnlyDictionary<String, CSettingsValue>(dict);
				}

				return this.m_UserSettings;
			}
		}

		[ApplicationScopedSetting]
		[SettingsSerializeAs(SettingsSerializeAs.ProviderSpecific)]
		public override ReadOnlyDictionary<string, CSettingsValue> ApplicationSettings
		{
			get 
			{
                if (this.m_ApplicationSettings == null)
                {
                    IDictionary<String, CSettingsValue> dict = GetApplicationSettings();
                    this.m_ApplicationSettings = new ReadOnlyDictionary<String, CSettingsValue>(dict);
                }

                return this.m_ApplicationSettings;
			}
		}

		/// <summary>
		/// Joins the child name with '|' so the provider maps it to a nested registry subkey, e.g.
		/// "Main" plus "Window" gives "Main|Window"; the scope flag is passed on.
		/// </summary>
		public override CSettingsDictionaryBase CreateSubSettings(string path)
		{
			return new CRegistrySettingsDictionary(GetSettingsPath() + CSettingsProviderBase.PathSeparator + path, GetUserScoped());
		}
	}
}
