using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Text;
using System.Configuration;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.Serialization.Formatters.Binary;
using Allador.Text;


namespace Allador.Windows
{
    /// <summary>
    /// Provides support for storing and reading user and application settings in isolated  storage.
    /// </summary>
    [SettingsProvider(@"Allador.Windows.CIsolatedStorageSettingsProvider, Allador.Windows")]
    public sealed class CIsolatedStorageSettingsDictionary : CSettingsDictionaryBase
    {
        private ReadOnlyDictionary<string, CSettingsValue> m_UserSettings;
        private ReadOnlyDictionary<string, CSettingsValue> m_ApplicationSettings;

        public CIsolatedStorageSettingsDictionary(string path, string file, bool isUserScoped)
            :base(path, file, isUserScoped)
        {
        }

        /// <summary>
        /// Gets the user\computer specific settings.
        /// </summary>
        [UserScopedSetting()]
        [SettingsSerializeAs(SettingsSerializeAs.ProviderSpecific)]
        public override ReadOnlyDictionary<string, CSettingsValue> UserSettings
        {
            get
            {
                if (m_UserSettings == null)
                {
                    // This first time get the settings from storage.
                    IDictionary<string, CSettingsValue> userSettings = this.GetUserSettings();
                    m_UserSettings = new ReadOnlyDictionary<string, CSettingsValue>(userSettings);
                }
                
                return m_UserSettings;
            }
        }

        /// <summary>
        /// Gets the application setting.
        /// </summary>
        [ApplicationScopedSetting()]
        [SettingsSerializeAs(SettingsSerializeAs.ProviderSpecific)]
        public override ReadOnlyDictionary<string, CSettingsValue> ApplicationSettings
        {
            get 
            {
                if (m_ApplicationSettings == null)
                {
                    // This first time get the settings from storage.
                    IDictionary<string, CSettingsValue> appSettings = this.GetApplicationSettings();
                    m_ApplicationSettings = new ReadOnlyDictionary<string, CSettingsValue>(appSettings);
                }
                return m_ApplicationSettings;
            }
        }

        /// <summary>
        /// Creates a sub settings with the given path
        /// </summary>
        /// <param name="path">The path for the sub settings</param>
        /// <returns>CSettingsDictionaryBase class</returns>
        override public CSettingsDictionaryBase CreateSubSettings(string path)
        {
            return new CIsolatedStorageSettingsDictionary(this.GetSettingsPath() + CSettingsProviderBase.PathSeparator.ToString() + path, string.Empty, this.GetUserScoped());
        }
    }

    /// <summary>
    /// Provides support for storing\reading user and application settings in isolated storage files.
    /// </summary>
    class CIsolatedStorageSettingsProvider : CSettingsProviderBase
    {
        private Hashtable m_UserStorageBuffer = new Hashtable();
        private Hashtable m_ApplicationStorageBuffer = new Hashtable();

        #region CSettingsProviderBase Methods

        /// <summary>
        /// Initialize this provider
        /// </summary>
        /// <param name="name">Provider Name</param>
        /// <param name="col">NameValueCollection of provider attributes</param>
        public override void Initialize(string name, NameValueCollection col)
        {
            base.Initialize(this.ApplicationName, col);
        }

        /// <summary>
        /// Clear the buffer for new values.
        /// </summary>
        /// <param name="ctx">The current settings context</param>
        void ClearBuffer(SettingsContext ctx)
        {
            this.m_UserStorageBuffer.Clear();
            this.m_ApplicationStorageBuffer.Clear();
        }

        /// <summary>
        /// Gets the storage buffer.
        /// </summary>
        /// <param name="prop">The current settings property</param>
        /// <returns>Application or user buffer</returns>
        Hashtable GetStorageBuffer(SettingsProperty prop)
        {
            if (IsUserScoped(prop))
            {
                return this.m_UserStorageBuffer;
            }

            return this.m_ApplicationStorageBuffer;
        }

        /// <summary>
        /// Deserialize settings from storage to memory and extract and initilize both settings.
        /// </summary>
        /// <param name="ctx">The current settings context</param>
        void DeserializeBuffer(SettingsContext ctx)
        {
            IsolatedStorageFileStream stream = null;
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            binaryFormatter.Binder = new CSettingsSerializationBinder(typeof(Hashtable), typeof(CSettingsValue),
                typeof(CSettingsValueBinary), typeof(CSettingsValueInt32), typeof(CSettingsValueString));

            stream = GetCustomStorageStream(ctx, true, false);
            try
            {
                if (stream.Length > 0)
                {
                    this.m_UserStorageBuffer = binaryFormatter.Deserialize(stream) as Hashtable;
                }
                else
                {
                    this.m_UserStorageBuffer = new Hashtable();
                }
            }
            finally
            {
                stream.Close();
            }

            stream = GetCustomStorageStream(ctx, false, false);
            try
            {
                if (stream.Length > 0)
                {
                    this.m_ApplicationStorageBuffer = binaryFormatter.Deserialize(stream) as Hashtable;
                }
                else
                {
                    this.m_ApplicationStorageBuffer = new Hashtable();
                }
            }
            finally
            {
                stream.Close();
            }
        }

        /// <summary>
        /// Serialize the settings in memory to the storage. (Both settings dictionaries)
        /// </summary>
        /// <param name="settingsContext">Current Settings Context</param>
        void SerializeBuffer(SettingsContext settingsContext)
        {
            IsolatedStorageFileStream stream = null;
            BinaryFormatter binaryFormatter = new BinaryFormatter();

            stream = GetCustomStorageStream(settingsContext, true, true);
            try
            {
                binaryFormatter.Serialize(stream, this.m_UserStorageBuffer);
            }
            finally
            {
                stream.Close();
            }

            stream = GetCustomStorageStream(settingsContext, false, true);
            try
            {
                binaryFormatter.Serialize(stream, this.m_ApplicationStorageBuffer);
            }
            finally
            {
                stream.Close();
            }
        }

        /// <summary>
        /// Write the settings to the storage as a group.
        /// </summary>
        /// <param name="context">The current settings context to extract the path from.</param>
        /// <param name="propvals">A group of setting to save.</param>
        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection propvals)
        {
             ClearBuffer(context);

            foreach (SettingsPropertyValue propVal in propvals)
            {
                if ((propVal.Name == UserSettingsKey) ||
                    (propVal.Name == ApplicationSettingsKey))
                {
                    WriteDictionaryValue(propVal);
                }
                else
                {
                    WriteSingleValue(propVal);
                }
            }

            // Serialize the settings to the storage
            SerializeBuffer(context);
        }

        /// <summary>
        /// Reads the settings as a group.
        /// </summary>
        /// <param name="context">The settings currect context to extract the settings path</param>
        /// <param name="props">All the settings to read</param>
        /// <returns>Settings collection for reading value from</returns>
        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection props)
        {
            SettingsPropertyValueCollection col = new SettingsPropertyValueCollection();

            ClearBuffer(context);

            // Read serailized user setting to memory
            DeserializeBuffer(context);

            foreach (SettingsProperty prop in props)
            {
                SettingsPropertyValue value = null;

                if ((prop.Name == UserSettingsKey) ||
                    (prop.Name == ApplicationSettingsKey))
                {
                    value = ReadDictionaryValue(prop);
                }
                else
                {
                    value = ReadSingleValue(prop);
                }

                col.Add(value);
            }

            return col;
        }

        #endregion

        #region Specific Property Type Reading\Writing

        /// <summary>
        /// Reads a single property value.
        /// </summary>
        /// <param name="setting">Setting to read</param>
        /// <returns>SettingsPropertyValue for the current property</returns>
        protected SettingsPropertyValue ReadSingleValue(SettingsProperty setting)
        {
            SettingsPropertyValue pVal = null;
            object val = null;

            pVal = new SettingsPropertyValue(setting);

            if(setting.SerializeAs == SettingsSerializeAs.ProviderSpecific)
            {
                CSettingsValue settingVal = null;

                // Get the text value from the dictionary
                val = GetStorageBuffer(setting)[setting.Name];

                if (val != null)
                {
                    // Create a CSettingsValue from the raw text value.
                    settingVal = CreateSettingsValue(val);

                    pVal.PropertyValue = settingVal.GetValue(setting.PropertyType);
                }
                else
                {
                    // No previously stored value. Use the default type converter to restore the default string value.
                    TypeConverter tc = TypeDescriptor.GetConverter(setting.PropertyType);
                    if (tc != null && tc.CanConvertTo(typeof(String)) && tc.CanConvertFrom(typeof(String)))
                    {
                        pVal.PropertyValue = tc.ConvertFromInvariantString((string)setting.DefaultValue);
                    }
                }
            }
            else
            {
                // For all other types returns the serialized value of the setting.
                pVal.SerializedValue = GetStorageBuffer(setting)[setting.Name];
                pVal.IsDirty = false;
            }

            return pVal;
        }

        /// <summary>
        /// Writes a single property value.
        /// </summary>
        /// <param name="propval">Setting to save</param>
        protected void WriteSingleValue(SettingsPropertyValue propval)
        {
            if (propval.Property.SerializeAs == SettingsSerializeAs.ProviderSpecific)
            {
                // Create a CSettingsValue that contains the best string representation of the Setting Value. 
                CSettingsValue settingsVal = CreateSettingsValue(propval.PropertyValue);

                // Store the string value in the dictionary
                GetStorageBuffer(propval.Property).Add(propval.Name, settingsVal.RawValue);
            }
            else
            {
                GetStorageBuffer(propval.Property).Add(propval.Name, propval.SerializedValue);
            }
        }

        /// <summary>
        /// Read a dictionary setting
        /// </summary>
        /// <param name="setting">Setting name</param>
        /// <returns>SettingsPropertyValue settings value</returns>
        protected SettingsPropertyValue ReadDictionaryValue(SettingsProperty setting)
        {
            SettingsPropertyValue pVal = null;

            pVal = new SettingsPropertyValue(setting);

            if (GetStorageBuffer(setting)[setting.Name] != null)
            {
                pVal.PropertyValue = GetStorageBuffer(setting)[setting.Name];
            }
            else
            {
                pVal.PropertyValue = new SortedDictionary<string,CSettingsValue>();
            }
            pVal.IsDirty = false;

            return pVal;
        }

        /// <summary>
        /// Write a dictionary setting.
        /// </summary>
        /// <param name="propval">Setting value to save.</param>
        protected void WriteDictionaryValue(SettingsPropertyValue propval)
        {
            // Store the string value in the dictionary
            GetStorageBuffer(propval.Property).Add(propval.Name, propval.PropertyValue);
        }


        #endregion

        #region Helper Methods

        /// <summary>
        /// Gets a stream for reading or writing the settings storage.
        /// </summary>
        /// <param name="context">A SettingsContext class holding the "Path" argument</param>
        /// <param name="isUserScoped">True  if operation is user scoped or false if application (machine) wide</param>
        /// <param name="overwriteExisting">True if existing storage should be overwritten</param>
        /// <returns>IsolatedStorageFileStream holding the settings</returns>
        IsolatedStorageFileStream GetCustomStorageStream(SettingsContext context, bool isUserScoped, bool overwriteExisting)
        {
            IsolatedStorageFileStream stream = null;
            string[] paths;
            string[] productPath = GetProductPath();
       
            // Check if path is provided
            paths = GetSettingsPathFromCtx(context);

            // check if a group name is provided
            if (paths.Length == 0)
            {
                paths = GetSettingsGroupFromCtx(context);
            }

            // Join multiple paths together
            string pathStr;
            if (paths.Length == 0)
            {
                pathStr = string.Join(@"\", productPath);
            }
            else
            {
                pathStr = string.Join(@"\", productPath) + @"\" + string.Join(@"\", paths);
            }

            // Check if a file name is provided
            string fileName = GetSettingsKeyFromCtx(context) as string;
            if (string.IsNullOrEmpty(fileName))
            {
                // Set the default
                fileName = "Settings.set";
            }

            stream = GetStorageStream(pathStr, fileName, isUserScoped, overwriteExisting);

            // The stream could not be opened with the given path
            if (stream == null)
            {
                // Use the hashed name instead
                stream = GetStorageStream(string.Join(@"\", productPath), GetFileHash(pathStr, fileName), isUserScoped, overwriteExisting);
            }

            return stream;
        }
        /// <summary>
        /// Gets an isotlated storgae stream for the current storage location.
        /// </summary>
        /// <param name="dir">The dirctory param</param>
        /// <param name="file">The setting file name</param>
        /// <param name="isUserScoped">Is this a user scoped setting.</param>
        /// <param name="overwriteExisting">True to overwrite the file in case the file already exits</param>
        /// <returns>Isoltated storage stream to the current storage location</returns>
        IsolatedStorageFileStream GetStorageStream(string dir, string file, bool isUserScoped, bool overwriteExisting)
        {
            IsolatedStorageFile iFile = null;
            IsolatedStorageFileStream stream = null;

            // Access to this point can only be obtained determed by the userScoped parameter
            if (isUserScoped)
            {
                // Open store isolated to current user and Assembly
                iFile = IsolatedStorageFile.GetUserStoreForAssembly();
            }
            else
            {
                // Open store isolated to the machine and Assembly
                iFile = IsolatedStorageFile.GetMachineStoreForAssembly();
            }

            string filePath;
            if (!String.IsNullOrEmpty(dir))
            {
                try
                {
                    // Create the directory and any sub directories. This is
                    // in case we are adding a sub directory to our app settings
                    // that does not exist
                    iFile.CreateDirectory(dir);
                }
                catch (PathTooLongException)
                {
                    //The specified path, file name, or both exceed the operating system's maximum length. For most systems, a path cannot exceed 260 characters and a file name cannot exceed 256 characters.
                }
                catch (DirectoryNotFoundException)
                {
                    //The directory on the isolated store is not found
                }
                catch (IsolatedStorageException)
                {
                    //Isolated storage has not been initialized.
                }

                filePath = dir + @"\" + file;
            }
            else
            {
                filePath = file;
            }

            FileMode mode;
            if (overwriteExisting)
            {
                mode = FileMode.Create;
            }
            else
            {
                mode = FileMode.OpenOrCreate;
            }

            // Open or create the config file for reading and writing settings
            try
            {
                stream = new IsolatedStorageFileStream(filePath, mode, iFile);
            }
            catch (PathTooLongException)
            {
                //The specified path, file name, or both exceed the operating system's maximum length. For most systems, a path cannot exceed 260 characters and a file name cannot exceed 256 characters.
            }
            catch (DirectoryNotFoundException)
            {
                //The directory on the isolated store is not found
            }

            return stream;
        }


        /// <summary>
        /// Creates a string hash from the given directory and file name.
        /// </summary>
        /// <param name="dir">The directory to hash.</param>
        /// <param name="file">The file name to hash.</param>
        /// <returns>A string replesentation of the given toplogy</returns>
        string GetFileHash(string dir, string file)
        {
            MD5CryptoServiceProvider hash = new MD5CryptoServiceProvider();
            hash.ComputeHash(Encoding.ASCII.GetBytes(dir + file));

            return Convert.ToBase64String(hash.Hash).Replace('/', '_'); // Remove the forward slash which is not allowed in a file name
        }

        #endregion

    }
}
