using System;
using System.Text;
using Microsoft.Win32;
using System.Diagnostics;
using System.Drawing;
using System.Data.Common;
using System.Text.RegularExpressions;

using Allador.Diagnostics;
using Allador.Data.Common;
using System.Collections.Generic;
using System.IO;

namespace Allador.Windows
{
    /// <summary>
    /// Read\Write setting values from diffrent stores (Database, Registry, Application scope).
    /// </summary>
    /// <remarks>
    /// 
    /// The Key\Value pair will be stored in the following locations (depends on the selected SCOPE):
    /// 
    /// NOTE: The database needs to have [option_name] and [option_value] in each table used to store key\value settings.
    ///
    ///CConfigurationManager.Scope.Database => Database
    ///<code>
    ///     #configKey => Table name
    ///     #configValue => Column name
    /// </code>
    ///
    ///CConfigurationManager.Scope.Machine => [machine]("HKEY_LOCAL_MACHINE\[configKey]")
    ///<code>
    ///     #configKey => Registry Folder
    ///     #configValue => registry key
    /// </code>
    ///
    ///CConfigurationManager.Scope.User =>[user] ("HKEY_CURRENT_USER\[configKey]")
    ///<code>
    ///     #configKey => Registry Folder
    ///     #configValue => registry key
    /// </code>
    ///            
    /// </remarks>
    public static class CConfigurationManager
    {
        public enum Scope { eUser = 0, eMachine = 1, eDatabase = 2};

        #region Reading\Writing Registry Config value

        /// <summary>
        /// Read an int config setting.
        /// </summary>
        /// <param name="scope">The scope where to save the config value</param>
        /// <param name="sConfigKey">The config key (File\Table name)</param>
        /// <param name="sConfigValue">The config value to write (File value name)</param>
        /// <param name="nDefault">The default value.</param>
        /// <returns>The read value from the config value</returns>
        public static int ReadConfigInt(Scope scope, string sConfigKey, string sConfigValue, int nDefault)
        {
            RegistryKey key = OpenRegKey(scope, sConfigKey, false);
            if (key != null)
                return (int)key.GetValue(sConfigValue, nDefault);
            
            return nDefault;
        }

        /// <summary>
        /// Write an int value as configuration setting.
        /// </summary>
        /// <param name="scope">The scope where to save the config value</param>
        /// <param name="sConfigKey">The config key (File\Table name)</param>
        /// <param name="sConfigValue">The config value to write (File value name)</param>
        /// <param name="nValue">The value to write</param>
        /// <returns>True if success</returns>
        public static bool WriteConfigInt(Scope scope, string sConfigKey, string sConfigValue, int nValue)
        {
            bool bSuccess = false;

            RegistryKey key = CreateRegKey(scope, sConfigKey);
            if (key != null)
            {
                key.SetValue(sConfigValue, nValue);
                bSuccess = true;
            }

            return bSuccess;
        }


        /// <summary>
        /// Read an int config setting.
        /// </summary>
        /// <param name="scope">The scope from where to read the config value</param>
        /// <param name="sConfigKey">The config key (File\Table name)</param>
        /// <param name="sConfigValue">The config value to read (File value name)</param>
        /// <param name="nDefault">The default value.</param>
        /// <param name="dbObjectFactory">The database factory to use as the source. (If the is Database will be used as the source)</param>
        /// <returns>The read value from the config value</returns>
        public static int ReadConfigInt(Scope scope, string sConfigKey, string sConfigValue, int nDefault, CDbObjectFactory dbObjectFactory)
        {
            int nReadValue = nDefault;
            
            if (scope == Scope.eDatabase)
            {
                string sValue;
                if (ReadDbOption(sConfigKey, sConfigValue, dbObjectFactory, out sValue) &&
                    (sValue != string.Empty))
                {
                    if (!int.TryParse(sValue, out nReadValue))
                    {
                        nReadValue = nDefault;
                    }
                }
            }
            else
            {
                nReadValue = ReadConfigInt(scope, sConfigKey, sConfigValue, nDefault);
            }

            return nReadValue;
        }

        /// <summary>
        /// Write an int value as configuration setting.
        /// </summary>
        /// <param name="scope">The scope where to read the config value</param>
        /// <param name="sConfigKey">The config key (File\Table name)</param>
        /// <param name="sConfigValue">The config value to write (File value name)</param>
        /// <param name="nValue">The value to write</param>
        /// <param name="dbObjectFactory">The database factory to use as the source. (If the is Database will be used as the source)</param>
        /// <returns>True if success</returns>
        public static bool WriteConfigInt(Scope scope, string sConfigKey, string sConfigValue, int nValue, CDbObjectFactory dbObjectFactory)
        {
            bool bSuccess = false;

            if (scope == Scope.eDatabase)
            {
                bSuccess = WriteDbOption(sConfigKey, sConfigValue, nValue.ToString(), dbObjectFactory);
            }
            else
            {
                bSuccess = WriteConfigInt(scope, sConfigKey, sConfigValue, nValue);
            }

            return bSuccess;
        }


        /// <summary>
        /// Read a bool config setting.
        /// </summary>
        /// <param name="scope">The scope where to save the config value</param>
        /// <param name="sConfigKey">The config key (File\Table name)</param>
        /// <param name="sConfigValue">The config value to write (File value name)</param>
        /// <param name="bDefault">The default value.</param>
        /// <returns>The read bool config value</returns>
        public static bool ReadConfigBool(Scope scope, string sConfigKey, string sConfigValue, bool bDefault)
        {
            if (ReadConfigInt(scope, sConfigKey, sConfigValue, bDefault ? 1 : 0) != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Write a bool value as configuration setting.
        /// </summary>
        /// <param name="scope">The scope where to save the config value</param>
        /// <param name="sConfigKey">The config key (File\Table name)</param>
        /// <param name="sConfigValue">The config value to write (File value name)</param>
        /// <param name="bValue">The bool value to write</param>
        /// <returns>True if success</returns>
        public static bool WriteConfigBool(Scope scope, string sConfigKey, string sConfigValue, bool bValue)
        {
            return WriteConfigInt(scope, sConfigKey, sConfigValue, bValue ? 1 : 0);
        }


        /// <summary>
        /// Read a bool config setting.
        /// </summary>
        /// <param name="scope">The scope where to save the config value</param>
        /// <param name="sConfigKey">The config key (File\Table name)</param>
        /// <param name="sConfigValue">The config value to write (File value name)</param>
        /// <param name="bDefault">The default value.</param>
        /// <param name="dbObjectFactory">The database factory to use as the source. (If the is Database will be used as the source)</param>
        /// <returns>The read bool config value</returns>
        public static bool ReadConfigBool(Scope scope, string sConfigKey, string sConfigValue, bool bDefault, CDbObjectFactory dbObjectFactory)
        {
            if (ReadConfigInt(scope, sConfigKey, sConfigValue, bDefault ? 1 : 0, dbObjectFactory) != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Write a bool value as configuration setting.
        /// </summary>
        /// <param name="scope">The scope where to save the config value</param>
        /// <param name="sConfigKey">The config key (File\Table name)</param>
        /// <param name="sConfigValue">The config value to write (File value name)</param>
        /// <param name="bValue">The bool value to write</param>
        /// <param name="dbObjectFactory">The database factory to use as the source. (If the is Database will be used as the source)</param>
        /// <returns>True if success</returns>
        public static bool WriteConfigBool(CConfigurationManager.Scope scope, string sConfigKey, string sConfigValue, bool bValue, CDbObjectFactory dbObjectFactory)
        {
            return WriteConfigInt(scope, sConfigKey, sConfigValue, bValue ? 1 : 0, dbObjectFactory);
        }


        /// <summary>
        /// Read a double config setting.
        /// </summary>
        /// <param name="scope">The scope where to save the config value</param>
        /// <param name="sConfigKey">The config key (File\Table name)</param>
        /// <param name="sConfigValue">The config value to write (File value name)</param>
        /// <param name="dDefault">The default value.</param>
        /// <returns>The read value from the config value</returns>
        public static double ReadConfigDouble(Scope scope, string sConfigKey, string sConfigValue, double dDefault)
        {
            RegistryKey key = OpenRegKey(scope, sConfigKey, false);
            if (key != null)
                return Convert.ToDouble(key.GetValue(sConfigValue, dDefault));
            
            return dDefault;
        }

        /// <summary>
        /// Write a double value as configuration setting.
        /// </summary>
        /// <param name="scope">The scope where to save the config value</param>
        /// <param name="sConfigKey">The config key (File\Table name)</param>
        /// <param name="sConfigValue">The config value to write (File value name)</param>
        /// <param name="dValue">The value to write</param>
        /// <returns>True if success</returns>
        public static bool WriteConfigDouble(Scope scope, string sConfigKey, string sConfigValue, double dValue)
        {
            bool bSuccess = false;

            RegistryKey key = CreateRegKey(scope, sConfigKey);
            if (key != null)
            {
                key.SetValue(sConfigValue, dValue);
                bSuccess = true;
            }

            return bSuccess;
        }


        /// <summary>
        /// Read a double config setting.
        /// </summary>
        /// <param name="scope">The scope from where to read the config value</param>
        /// <param name="sConfigKey">The config key (File\Table name)</param>
        /// <param name="sConfigValue">The config value to read (File value name)</param>
        /// <param name="dDefault">The default value.</param>
        /// <param name="dbObjectFactory">The database factory to use as the source. (If the is Database will be used as the source)</param>
        /// <returns>The read value from the config value</returns>
        public static double ReadConfigDouble(Scope scope, string sConfigKey, string sConfigValue, double dDefault, CDbObjectFactory dbObjectFactory)
        {
            double dReadValue = dDefault;

            if (scope == Scope.eDatabase)
            {
                string sValue;
                if (ReadDbOption(sConfigKey, sConfigValue, dbObjectFactory, out sValue) &&
                    (sValue != string.Empty))
                {
                    if (!double.TryParse(sValue, out dReadValue))
                    {
                        dReadValue = dDefault;
                    }
                }
            }
            else
            {
                dReadValue = ReadConfigDouble(scope, sConfigKey, sConfigValue, dDefault);
            }

            return dReadValue;
        }

        /// <summary>
        /// Write a double value as configuration setting.
        /// </summary>
        /// <param name="scope">The scope where to read the config value</param>
        /// <param name="sConfigKey">The config key (File\Table name)</param>
        /// <param name="sConfigValue">The config value to write (File value name)</param>
        /// <param name="dValue">The value to write</param>
        /// <param name="dbObjectFactory">The database factory to use as the source. (If the is Database will be used as the source)</param>
        /// <returns>True if success</returns>
        public static bool WriteConfigDouble(Scope scope, string sConfigKey, string sConfigValue, double dValue, CDbObjectFactory dbObjectFactory)
        {
            bool bSuccess = false;

            if (scope == Scope.eDatabase)
            {
                bSuccess = WriteDbOption(sConfigKey, sConfigValue, dValue.ToString(), dbObjectFactory);
            }
            else
            {
                bSuccess = WriteConfigDouble(scope, sConfigKey, sConfigValue, dValue);
            }

            return bSuccess;
        }


        /// <summary>
        /// Read a string config setting
        /// </summary>
        /// <param name="scope">The scope where to save the config value</param>
        /// <param name="sConfigKey">The config key (File\Table name)</param>
        /// <param name="sConfigValue">The config value to read (File value name)</param>
        /// <param name="sDefault">The default value.</param>
        /// <returns>The read string value</returns>
        public static string ReadConfigString(Scope scope, string sConfigKey, string sConfigValue, string sDefault)
        {
            RegistryKey key = OpenRegKey(scope, sConfigKey, false);
            if (key != null)
                return (string)key.GetValue(sConfigValue, sDefault);

            return sDefault;
        }

        /// <summary>
        /// Write a string value as configuration setting.
        /// </summary>
        /// <param name="scope">The scope where to save the config value</param>
        /// <param name="sConfigKey">The config key (File\Table name)</param>
        /// <param name="sConfigValue">The config value to write (File value name)</param>
        /// <param name="sValue">The string value to write</param>
        /// <returns>True if success</returns>
        public static bool WriteConfigString(Scope scope, string sConfigKey, string sConfigValue, string sValue)
        {
            bool bSuccess = false;

            RegistryKey key = CreateRegKey(scope, sConfigKey);
            if (key != null)
            {
                key.SetValue(sConfigValue, sValue);
                bSuccess = true;
            }

            return bSuccess;
        }


        /// <summary>
        /// Read a string config setting.
        /// </summary>
        /// <param name="scope">The scope where to save the config value</param>
        /// <param name="sConfigKey">The config key (File\Table name)</param>
        /// <param name="sConfigValue">The config value to read (File value name)</param>
        /// <param name="sDefault">The default value.</param>
        /// <param name="dbObjectFactory">The database factory to use as the source. (If the is Database will be used as the source)</param>
        /// <returns>The read string</returns>
        public static string ReadConfigString(Scope scope, string sConfigKey, string sConfigValue, string sDefault, CDbObjectFactory dbObjectFactory)
        {
            string sValue = sDefault; 

            if (scope == Scope.eDatabase)
            {
                string sReadValue;
                if (ReadDbOption(sConfigKey, sConfigValue, dbObjectFactory, out sReadValue))
                {
                    sValue = sReadValue;
                }
            }
            else
            {
                sValue = ReadConfigString(scope, sConfigKey, sConfigValue, sDefault);
            }

            return sValue;
        }

        /// <summary>
        /// Write a string value as configuration setting.
        /// </summary>
        /// <param name="scope">The scope where to read the config value</param>
        /// <param name="sConfigKey">The config key (File\Table name)</param>
        /// <param name="sConfigValue">The config value to write (File value name)</param>
        /// <param name="sValue">The string value to write</param>
        /// <param name="dbObjectFactory">The database factory to use as the source. (If the is Database will be used as the source)</param>
        /// <returns>True if success</returns>
        public static bool WriteConfigString(Scope scope, string sConfigKey, string sConfigValue, string sValue, CDbObjectFactory dbObjectFactory)
        {
            bool bSuccess = false;

            if (scope == Scope.eDatabase)
            {
                bSuccess = WriteDbOption(sConfigKey, sConfigValue, sValue, dbObjectFactory);
            }
            else
            {
                bSuccess = WriteConfigString(scope, sConfigKey, sConfigValue, sValue);
            }

            return bSuccess;
        }

        /// <summary>
        /// Read a DateTime config setting
        /// </summary>
        /// <param name="scope">The scope where to save the config value</param>
        /// <param name="sConfigKey">The config key (File\Table name)</param>
        /// <param name="sConfigValue">The config value to read (File value name)</param>
        /// <param name="dtDefault">The default value.</param>
        /// <returns>The read string value</returns>
        public static DateTime ReadConfigDateTime(Scope scope, string sConfigKey, string sConfigValue, DateTime dtDefault)
        {
            RegistryKey key = OpenRegKey(scope, sConfigKey, false);
            if (key != null)
            {
                string sDefault = dtDefault.ToString();
                DateTime dtValue;
                if (DateTime.TryParse((string)key.GetValue(sConfigValue, sDefault), out dtValue))
                {
                    return dtValue;
                }           
            }

            return dtDefault;
        }

        /// <summary>
        /// Write a DateTime value as configuration setting.
        /// </summary>
        /// <param name="scope">The scope where to save the config value</param>
        /// <param name="sConfigKey">The config key (File\Table name)</param>
        /// <param name="sConfigValue">The config value to write (File value name)</param>
        /// <param name="dtValue">The Datetime value to write</param>
        /// <returns>True if success</returns>
        public static bool WriteConfigDateTime(Scope scope, string sConfigKey, string sConfigValue, DateTime dtValue)
        {
            bool bSuccess = false;

            RegistryKey key = CreateRegKey(scope, sConfigKey);
            if (key != null)
            {
                string sValue = dtValue.ToString();
                key.SetValue(sConfigValue, sValue);
                bSuccess = true;
            }

            return bSuccess;
        }


        /// <summary>
        /// Read a point config setting.
        /// </summary>
        /// <param name="scope">The scope where to save the config value</param>
        /// <param name="sConfigKey">The config key (File\Table name)</param>
        /// <param name="sConfigValue">The config value to read (File value name)</param>
        /// <param name="point">The default value.</param>
        /// <returns>The read value from the config value</returns>
        public static Point ReadConfigPoint(Scope scope, string sConfigKey, string sConfigValue, Point point)
        {
            RegistryKey key = OpenRegKey(scope, sConfigKey, false);
            if (key != null)
            {
                string sDefault = point.X.ToString() + ";" + point.Y.ToString();
                string sReadValue = (string)key.GetValue(sConfigValue, sDefault);

                string[] sPoints = sReadValue.Split(new char[] {';'});

                if (sPoints.Length == 2)
                {
                    Point readPoint = new Point();
                    readPoint.X = Convert.ToInt32(sPoints[0]);
                    readPoint.Y = Convert.ToInt32(sPoints[1]);

                    return readPoint;
                }
            }

            return point;
        }

        /// <summary>
        /// Write a point value as configuration setting.
        /// </summary>
        /// <param name="scope">The scope where to save the config value</param>
        /// <param name="sConfigKey">The config key (File\Table name)</param>
        /// <param name="sConfigValue">The config value to write (File value name)</param>
        /// <param name="point">The point value to write</param>
        /// <returns>True if success</returns>
        public static bool WriteConfigPoint(Scope scope, string sConfigKey, string sConfigValue, Point point)
        {
            bool bSuccess = false;

            RegistryKey key = CreateRegKey(scope, sConfigKey);
            if (key != null)
            {
                string sValue = point.X.ToString() + ";" + point.Y.ToString(); 
                key.SetValue(sConfigValue, sValue);
                bSuccess = true;
            }

            return bSuccess;
        }


        /// <summary>
        /// Read a byte array as config setting.
        /// </summary>
        /// <param name="scope">The scope where to save the config value</param>
        /// <param name="sConfigKey">The config key (File\Table name)</param>
        /// <param name="sConfigValue">The config value to read (File value name)</param>
        /// <param name="bytesDefault">Default value</param>
        /// <returns>The read value from the config value</returns>
        public static byte[] ReadConfigBytes(Scope scope, string sConfigKey, string sConfigValue, byte[] bytesDefault)
        {
            RegistryKey key = OpenRegKey(scope, sConfigKey, false);
            byte[] bytes = bytesDefault;
            if (key != null)
            {
                bytes = (byte[])key.GetValue(sConfigValue, bytesDefault);
            }

            return bytes;
        }

        /// <summary>
        /// Writes a byte array as configuration setting.
        /// </summary>
        /// <param name="scope">The scope where to save the config value</param>
        /// <param name="sConfigKey">The config key (File\Table name)</param>
        /// <param name="sConfigValue">The config value to save (File value name)</param>
        /// <param name="bytesValue">The byte[] to save</param>
        /// <returns></returns>
        public static bool WriteConfigBytes(Scope scope, string sConfigKey, string sConfigValue, byte[] bytesValue)
        {
            bool bSuccess = false;

            RegistryKey key = CreateRegKey(scope, sConfigKey);
            if (key != null)
            {
                key.SetValue(sConfigValue, bytesValue);
                bSuccess = true;
            }

            return bSuccess;
        }


        /// <summary>
        /// Gets the sub keys of a section.
        /// </summary>
        /// <param name="scope">The scope where to save the config value</param>
        /// <param name="sConfigKey">The config key (File\Table name)</param>
        /// <returns>List of sub keys</returns>
        public static string[] GetSubKeyNames(Scope scope, string sConfigKey)
        {
            RegistryKey key = OpenRegKey(scope, sConfigKey, false);
            if (key != null)
                return key.GetSubKeyNames();
  
            return null;
        }

        /// <summary>
        /// Gets the key names of a section.
        /// </summary>
        /// <param name="scope">The scope where to save the config value</param>
        /// <param name="sConfigKey">The config key (File\Table name)</param>
        /// <returns></returns>
        public static string[] GetValueNames(Scope scope, string sConfigKey)
        {
            RegistryKey key = OpenRegKey(scope, sConfigKey, false);
            if (key != null)
                return key.GetValueNames();

            return null;
        }

        /// <summary>
        /// Checks if a section exists.
        /// </summary>
        /// <param name="scope">The scope where to save the config value</param>
        /// <param name="sConfigKey">The config key (File\Table name)</param>
        /// <returns>True if the section exists</returns>
        public static bool ExistsKey(Scope scope, string sConfigKey)
        {
            RegistryKey key = OpenRegKey(scope, sConfigKey, false);
            if (key != null)
                return true;

            return false;
        }

        /// <summary>
        /// Checks if the key\value exists.
        /// </summary>
        /// <param name="scope">The scope where to save the config value</param>
        /// <param name="sConfigKey">The config key (File\Table name)</param>
        /// <param name="sConfigValue">The config value to check (File value name)</param>
        /// <returns>True if the key\value exists</returns>
        public static bool ExistsValue(Scope scope, string sConfigKey, string sConfigValue)
        {
            RegistryKey key = OpenRegKey(scope, sConfigKey, false);
            if (key != null)
            {
                string[] sValueNames = key.GetValueNames();
                foreach (string sValueName in sValueNames)
                {
                    if (sValueName.ToLower() == sConfigValue.ToLower())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Delete a key-value-pair from the configuration.
        /// Does nothing if the key-value-pair does not exist.
        /// </summary>
        /// <param name="scope">The scope where to save the config value</param>
        /// <param name="sConfigKey">The config key (File\Table name)</param>
        /// <param name="sConfigValue">The config value to remove (File value name)</param>
        /// <returns>True if successfully deleted.</returns>
        public static bool DeleteValue(Scope scope, string sConfigKey, string sConfigValue)
        {
            RegistryKey key = OpenRegKey(scope, sConfigKey, true);
            if (key != null)
            {
                key.DeleteValue(sConfigValue, false);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Opens a registry key. NEVER CREATES a new one!
        /// </summary>
        /// <param name="scope">The scope where the key should be located. This can
        /// either be eMachine for goEP-Specific data or eUser for
        /// user specific data.</param>
        /// <param name="sConfigKey">The registry key relative under the base key.</param>
        /// <param name="bWriteable">True if the key should be writeable.</param>
        /// <returns>The opened registry key for reading or null if key does not exist.</returns>
        private static RegistryKey OpenRegKey(Scope scope, string sConfigKey, bool bWriteable)
        {
            switch (scope)
            {
                case Scope.eMachine:
                    return Registry.LocalMachine.OpenSubKey(sConfigKey, bWriteable);
                case Scope.eUser:
                    return Registry.CurrentUser.OpenSubKey(sConfigKey, bWriteable);
            }

            throw new Exception("Invalid Scope");
        }

        /// <summary>
        /// Creates a registry key if not exists or simply opens it. 
        /// </summary>
        /// <param name="scope">The scope where the key should be located. This can
        /// either be eMachine for goEP-Specific data or eUser for
        /// user specific data.</param>
        /// <param name="sConfigKey">The registry key relative under the base key.</param>
        /// <returns>The opened registry key for reading\writing.</returns>
        private static RegistryKey CreateRegKey(Scope scope, string sConfigKey)
        {
            switch (scope)
            {
                case Scope.eMachine:
                    return Registry.LocalMachine.CreateSubKey(sConfigKey);
                case Scope.eUser:
                    return Registry.CurrentUser.CreateSubKey(sConfigKey);
            }

            throw new Exception("Invalid Scope");
        }

        #endregion

        #region Reading\Writing Database Config value

        /// <summary>
        /// Checks that the table name can safely be placed in a SQL statement.
        /// </summary>
        /// <param name="sTableName">The table name to check</param>
        /// <returns>True if the table name only contains identifier characters.</returns>
        private static bool IsValidTableName(string sTableName)
        {
            return !string.IsNullOrEmpty(sTableName) &&
                   Regex.IsMatch(sTableName, @"^[\[A-Za-z_][A-Za-z0-9_\.\[\]]*$");
        }

        /// <summary>
        /// Read a config option from the given options table
        /// </summary>
        /// <param name="sConfigKey">Table\file where the configuration is stored</param>
        /// <param name="sConfigValue">Field\Key\option_name  where the configuration is stored</param>
        /// <param name="sValue">Config Result Value</param>
        /// <returns>True if reading successful.</returns>
        private static bool ReadDbOption(string sConfigKey, string sConfigValue, CDbObjectFactory dbObjectFactory, out string sValue)
        {
            bool bSuccess = false;
            sValue = string.Empty;

            if (!IsValidTableName(sConfigKey))
                return false;

            DbCommand cmd = null;
            DbDataReader dr = null;

            string sSql = string.Format("SELECT option_value FROM {0} WHERE option_name = {1}",
                                            sConfigKey,
                                            CDbHelper.ToSqlString(dbObjectFactory, sConfigValue));
            try
            {
                // Create a new DbCommand to retrieve the information, then assign it a connection.   
                cmd = dbObjectFactory.CreateCommand(sSql);
                cmd.Connection.Open();

                // Execute the query and return the result as a data reader
                dr = cmd.ExecuteReader();
                if ((dr != null) && (dr.Read()))
                {
                    if (!dr.IsDBNull(0))
                        sValue = dr.GetString(0);

                    bSuccess = true;
                }

            }
            catch (DbException e)
            {
                CTrace.TraceException(e.StackTrace, e.Message, sSql);
            }
            catch (Exception e)
            {
                CTrace.TraceException(e.StackTrace, e.Message, string.Empty);
            }
            finally
            {
                if ((dr != null) && !dr.IsClosed)
                    dr.Close();

                if ((cmd != null) && (cmd.Connection != null))
                    cmd.Connection.Close();
            }
   
            return bSuccess;
        }

        /// <summary>
        /// Write a config option to the given options table
        /// </summary>
        /// <param name="sConfigKey">Table\file where the configuration is stored</param>
        /// <param name="sConfigValue">Field\Key where the configuration is stored</param>
        /// <param name="sNewValue">The new value (will be cast as a string)</param>
        /// <returns>True if writing successful.</returns>
        private static bool WriteDbOption(string sConfigKey, string sConfigValue, string sNewValue, CDbObjectFactory dbObjectFactory)
        {
            bool bSuccess = false;

            if (!IsValidTableName(sConfigKey))
                return false;

            string sSql = null;
            string sReadValue;

            if (ReadDbOption(sConfigKey, sConfigValue, dbObjectFactory, out sReadValue))
            {
                if (sNewValue != sReadValue)
                    sSql = string.Format("UPDATE {0} SET option_value = {1} WHERE option_name = {2}",
                                            sConfigKey,
                                            CDbHelper.ToSqlString(dbObjectFactory, sNewValue),
                                            CDbHelper.ToSqlString(dbObjectFactory, sConfigValue));
            }
            else
            {
                sSql = string.Format("INSERT INTO {0} (option_name, option_value) VALUES ({1}, {2})",
                                            sConfigKey,
                                            CDbHelper.ToSqlString(dbObjectFactory, sConfigValue),
                                            CDbHelper.ToSqlString(dbObjectFactory, sNewValue));
            }

            DbCommand cmd = null;
            try
            {
                if (sSql != null)
                {
                    // Create a new DbCommand to retrieve the information, then assign it a connection.   
                    cmd = dbObjectFactory.CreateCommand(sSql);
                    cmd.Connection.Open();
                    cmd.ExecuteNonQuery();
                }

                bSuccess = true;
            }
            catch (DbException e)
            {
                CTrace.TraceException(e.StackTrace, e.Message, sSql);
            }
            catch (Exception e)
            {
                CTrace.TraceException(e.StackTrace, e.Message, string.Empty);
            }
            finally
            {
                if ((cmd != null) && (cmd.Connection != null))
                    cmd.Connection.Close();
            }

            return bSuccess;
        }
        #endregion
    }
}
