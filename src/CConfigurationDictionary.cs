/*
 * Adapts the ISettingsDictionary interface onto CConfigurationManager, with each instance bound to
 * one scope and one key path that every getter and setter passes through. Int, string, point and
 * byte values map directly to the manager's typed calls. Doubles and booleans are stored as
 * strings, and arbitrary objects are SOAP-serialized into a byte value. Each setter writes at once
 * and Save does no work. With Scope.eDatabase, the four-argument manager overloads called here
 * throw "Invalid Scope", so only the registry scopes work.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization.Formatters.Soap;
using System.IO;
using System.ComponentModel;


namespace Allador.Windows
{
    /// <summary>
    /// Class for maintaining a configuration dictionary. 
    /// </summary>
    public class CConfigurationDictionary  : ISettingsDictionary
    {
        private CConfigurationManager.Scope m_Scope;
        private string m_sConfigKey = string.Empty;

        public CConfigurationDictionary(CConfigurationManager.Scope scope, string sKeyName)
        {
            m_sConfigKey = sKeyName;
            m_Scope = scope;
        }

        public string ConfigKey
        {
            get { return m_sConfigKey; }
            set { m_sConfigKey = value; }
        }

        public CConfigurationManager.Scope Scope
        {
            get { return m_Scope; }
            set { m_Scope = value; }
        }

        #region ISettingsDictionary Members

        /// <summary>
        /// Creates a sub setting dictionary with the specifided name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ISettingsDictionary CreateSubDictionary(string name)
        {
            // Nesting is expressed by extending the key path, so ConfigKey "Software\App" with
            // name "Grid" gives "Software\App\Grid" under the same scope.
            CConfigurationDictionary dict = new CConfigurationDictionary(this.Scope, this.ConfigKey + @"\" + name);
            return dict;
        }

        /// <summary>
        /// Saves the changed setting in the dictionary to the storage.
        /// </summary>
        public void Save()
        {
            // Do nothing
        }

        public void  SetInt32(string key, int v)
        {
            CConfigurationManager.WriteConfigInt(this.Scope, this.ConfigKey, key, v);
        }

        public int  GetInt32(string key, int defaultVal)
        {
            return CConfigurationManager.ReadConfigInt(this.Scope, this.ConfigKey, key, defaultVal);
        }

        public string  GetString(string key, string defaultVal)
        {
            return CConfigurationManager.ReadConfigString(this.Scope, this.ConfigKey, key, defaultVal);
        }

        public void  SetString(string key, string v)
        {
            CConfigurationManager.WriteConfigString(this.Scope, this.ConfigKey, key, v);
        }


        public double GetDouble(string key, double defaultVal)
        {
            // The invariant string of the default is what the read falls back to, and the result
            // is converted back and unboxed. Storing 1.5 as "1.5" keeps the value independent of
            // cultures that use a comma decimal separator.
            return (double)this.GetInvariantStringValue(key, defaultVal);
        }

        public void SetDouble(string key, double v)
        {
            this.SetInvariantStringValue(key, v);
        }

        public bool GetBoolean(string key, bool defaultVal)
        {
            // The default's ToString gives "True" or "False", which bool.Parse accepts. Stored
            // text that is not a boolean makes Parse throw rather than return the default.
            return bool.Parse(CConfigurationManager.ReadConfigString(this.Scope, this.ConfigKey, key, defaultVal.ToString()));
        }

        public void  SetBoolean(string key, bool v)
        {
            CConfigurationManager.WriteConfigString(this.Scope, this.ConfigKey, key, v.ToString());
        }

        /// <summary>
        /// The manager stores points as "X;Y" text, so (10,20) becomes "10;20". A stored string
        /// that does not split into exactly two parts yields the default.
        /// </summary>
        public Point  GetPoint(string key, Point defaultVal)
        {
            return CConfigurationManager.ReadConfigPoint(this.Scope, this.ConfigKey, key, defaultVal);
        }

        public void  SetPoint(string key, Point v)
        {
            CConfigurationManager.WriteConfigPoint(this.Scope, this.ConfigKey, key, v);
        }

        public byte[] GetBytes(string key, byte[] defaultVal)
        {
            return CConfigurationManager.ReadConfigBytes(this.Scope, this.ConfigKey, key, defaultVal);
        }

        public void SetBytes(string key, byte[] v)
        {
            CConfigurationManager.WriteConfigBytes(this.Scope, this.ConfigKey, key, v);
        }

        public object GetSerializableValue(string key, object defaultVal)
        {
            object o = null;
            // An empty array, not null, is the fallback, so a missing value lands in the else
            // branch and returns defaultVal.
            byte[] bytes = this.GetBytes(key, new byte[0]);
            if (bytes != null && bytes.Length > 0)
            {
                Stream stream = new MemoryStream(bytes);
                SoapFormatter formatter = new SoapFormatter();
                // The binder receives the runtime type of the caller's default; a null default
                // gives it an empty type list.
                formatter.Binder = new CSettingsSerializationBinder(defaultVal == null ? Type.EmptyTypes : new Type[] { defaultVal.GetType() });
                o = formatter.Deserialize(stream);
            }
            else
            {
                o = defaultVal;
            }
            return o;
        }

        public void SetSerializableValue(string key, object v)
        {
            Stream stream = new MemoryStream();
            SoapFormatter formatter = new SoapFormatter();
            formatter.Serialize(stream, v);
            // The whole buffer is stored as one byte value, which GetSerializableValue later feeds
            // back to a SoapFormatter.
            this.SetBytes(key, ((MemoryStream)stream).ToArray());
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// The converter is chosen from the default's runtime type, so defaultVal must be non-null
        /// and of the type the caller expects back.
        /// </summary>
        private object GetInvariantStringValue(string key, object defaultVal)
        {
            // Get the converter that can convert to\from Invariant string
            TypeConverter tc = TypeDescriptor.GetConverter(defaultVal);
            string sValue = tc.ConvertToInvariantString(defaultVal);
            
            // Read config value
            string sReadValue = CConfigurationManager.ReadConfigString(this.Scope, this.ConfigKey, key, sValue);

            // Convert back
            return tc.ConvertFromInvariantString(sReadValue);
        }

        /// <summary>
        /// Uses the same invariant conversion that GetInvariantStringValue reverses, so written
        /// values read back unchanged.
        /// </summary>
        private void SetInvariantStringValue(string key, object v)
        {
            // Get the converter that can convert to\from Invariant string
            TypeConverter tc = TypeDescriptor.GetConverter(v);
            string sValue = tc.ConvertToInvariantString(v);

            // Write config value
            CConfigurationManager.WriteConfigString(this.Scope, this.ConfigKey, key, sValue);
        }


        #endregion
    }
}
