/*
 * The shared form of the config tables (see WeaponTemplate): SetSerializeCsv stores one config
 * text and marks the table stale; the next Lis, Dic or Tem parses every "%-%" row of "%^%" fields
 * into a T keyed by its first field. Reference columns are comma-separated keys resolved through
 * the other tables' Tem: the list keeps every non-empty entry, and the single field its first.
 */
using System;
using System.Collections.Generic;

public abstract class TemplateTable<T> where T : TemplateTable<T>, new()
{
	public string key;

	protected static Dictionary<string, T> msData = new Dictionary<string, T>();

	protected static string sCSV = string.Empty;
	protected static bool sInitialized = false;

	public static void SetSerializeCsv(string csv)
	{
		sCSV = csv;
		sInitialized = false;
	}

	/// <summary>Fills the fields from one row; values[0] is the key.</summary>
	protected abstract void Serialize(string[] values);

	protected static void Serialize()
	{
		ConfigManager.Initialize();
		if (sInitialized) {
			return;
		}

		sInitialized = true;
		msData.Clear();

		string[] lines = sCSV.Split(new string[] { "%-%" }, StringSplitOptions.None);

		for (int i = 0; i < lines.Length; i++) {
			string[] valuesL = lines[i].Split(new string[] { "%^%" }, StringSplitOptions.None);
			T template = new T();
			template.key = valuesL[0];
			template.Serialize(valuesL);
			msData.Add(template.key, template);
		}
	}

	/// <summary>The rows that a comma-separated column names, skipping empty entries.</summary>
	protected static List<R> Refs<R>(string column, Func<object[], R> tem)
	{
		List<R> ret = new List<R>();
		foreach (string value in column.Split(',')) {
			if (value != string.Empty) {
				ret.Add(tem(new object[] { value }));
			}
		}
		return ret;
	}

	protected static R First<R>(List<R> list) where R : class
	{
		return list.Count > 0 ? list[0] : null;
	}

	protected static int Int(string value)
	{
		int ret;
		int.TryParse(value, out ret);
		return ret;
	}

	protected static float Float(string value)
	{
		float ret;
		float.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out ret);
		return ret;
	}

	protected static bool Bool(string value)
	{
		bool ret;
		bool.TryParse(value, out ret);
		return ret;
	}

	public static List<T> Lis(params object[] keys)
	{
		Serialize();
		string keyCache = string.Empty;
		foreach (object key in keys) {
			keyCache += key.ToString() + ":";
		}
		List<T> ret = new List<T>();
		foreach (KeyValuePair<string, T> pair in msData) {
			if ((pair.Key + ":").StartsWith(keyCache)) {
				ret.Add(pair.Value);
			}
		}
		return ret;
	}

	public static Dictionary<string, T> Dic()
	{
		Serialize();
		return msData;
	}

	public static T Tem(params object[] keys)
	{
		Serialize();
		string key = string.Join(":", keys);
		T ret;
		return msData.TryGetValue(key, out ret) ? ret : null;
	}
}
