/*
 * Loads the config tables. Initialize reads each table's text from Resources/Config (a text table
 * from the folder of the current language first) and hands it to that table's SetSerializeCsv,
 * once. Rows may stand on lines of their own: line breaks are dropped before the text is handed on.
 */
using System;
using UnityEngine;

public static class ConfigManager
{
	static bool sInitialized;

	/// <summary>Turns the language picked from the system into the one the text tables are read in.</summary>
	public static event Func<string, string> onLanguageConvert;

	static string sLanguage;

	public static void Initialize()
	{
		if (sInitialized) {
			return;
		}
		sInitialized = true;

		SystemLanguage system = Application.systemLanguage;
		sLanguage = system == SystemLanguage.Chinese || system == SystemLanguage.ChineseSimplified || system == SystemLanguage.ChineseTraditional ? "chinese" : "english";
		if (onLanguageConvert != null) {
			sLanguage = onLanguageConvert(sLanguage);
		}

		StringTemplate.SetSerializeCsv(Load("StringTemplate"));
		MessageTemplate.SetSerializeCsv(Load("MessageTemplate"));
		SoundTemplate.SetSerializeCsv(Load("SoundTemplate"));
		QualityTemplate.SetSerializeCsv(Load("QualityTemplate"));
		HatTemplate.SetSerializeCsv(Load("HatTemplate"));
		SuitTemplate.SetSerializeCsv(Load("SuitTemplate"));
		SigninTemplate.SetSerializeCsv(Load("SigninTemplate"));
		WeaponMotionTemplate.SetSerializeCsv(Load("WeaponMotionTemplate"));
		WeaponAttributeTemplate.SetSerializeCsv(Load("WeaponAttributeTemplate"));
		WeaponTemplate.SetSerializeCsv(Load("WeaponTemplate"));
		MotorcycleAttributeTemplate.SetSerializeCsv(Load("MotorcycleAttributeTemplate"));
		MotorcycleTemplate.SetSerializeCsv(Load("MotorcycleTemplate"));
		AITemplate.SetSerializeCsv(Load("AITemplate"));
		BossAttributeTemplate.SetSerializeCsv(Load("BossAttributeTemplate"));
		BossTemplate.SetSerializeCsv(Load("BossTemplate"));
		LevelTemplate.SetSerializeCsv(Load("LevelTemplate"));
		ThemeTemplate.SetSerializeCsv(Load("ThemeTemplate"));
		TaskTemplate.SetSerializeCsv(Load("TaskTemplate"));
		GameConfigTemplate.SetSerializeCsv(Load("GameConfigTemplate"));
	}

	static string Load(string table)
	{
		TextAsset asset = Resources.Load<TextAsset>("Config/" + sLanguage + "/" + table) ?? Resources.Load<TextAsset>("Config/" + table);
		return asset.text.Replace("\r", string.Empty).Replace("\n", string.Empty);
	}
}
