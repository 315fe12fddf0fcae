/*
 * Defines a store of typed settings: values are set and read by string key, child stores are
 * created by name through CreateSubDictionary, and Save persists them; each getter takes a default
 * value.
 */
using System;
using System.Drawing;

namespace Allador.Windows
{
	public interface ISettingsDictionary
	{
		ISettingsDictionary CreateSubDictionary(String name);
		void Save();
		void SetInt32(String key, int v);
		int GetInt32(String key, int defaultVal);
		String GetString(String key, String defaultVal);
		void SetString(String key, String v);
		Double GetDouble(String key, Double defaultVal);
		void SetDouble(String key, Double v);
		Boolean GetBoolean(String key, Boolean defaultVal);
		void SetBoolean(String key, Boolean v);
		Point GetPoint(String key, Point defaultVal);
		void SetPoint(String key, Point v);
		Byte[] GetBytes(String key, Byte[] defaultVal);
		void SetBytes(String key, Byte[] v);
		Object GetSerializableValue(String key, Object defaultVal);
		void SetSerializableValue(String key, Object v);
	}
}
