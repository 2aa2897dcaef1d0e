/*
 * Builds an in-memory table of weapon definitions from one configuration text and answers lookups
 * against it. SetSerializeCsv only stores the text and marks the table stale. The next Lis, Dic or
 * Tem call runs Serialize, which parses every row into a WeaponTemplate keyed by its first field.
 * Later calls reuse the same static dictionary until new text is set. Reference columns are
 * resolved through the Tem lookups of other template classes, so each weapon holds the full list
 * and, separately, its first entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponTemplate 
{
	public string key;
	/// <summary>
	/// Each list/single pair in this class follows one rule: the list comes from a comma-separated
	/// column, and the single field is the first list entry, or null when the column has no
	/// non-empty entries.
	/// </summary>
	public List<StringTemplate> nameList = new List<StringTemplate>();
	public StringTemplate name;
	public List<QualityTemplate> qualityList = new List<QualityTemplate>();
	public QualityTemplate quality;
	public int unlockLevel;
	public string getIAP;
	public int getGemPrice;
	public int getAdsTimes;
	public string prefabPath;
	public string icon;
	public List<SoundTemplate> soundList = new List<SoundTemplate>();
	public SoundTemplate sound;
	public List<WeaponMotionTemplate> motionList = new List<WeaponMotionTemplate>();
	public WeaponMotionTemplate motion;
	public WeaponType type;
	public bool attackMultipleTargets;
	public float attackBufferTime;
	public string attackEffect;
	public string hitEffect;
	public bool hitEffectToHead;

    public bool singleHand;
    

    public List<WeaponAttributeTemplate> attributeList = new List<WeaponAttributeTemplate>();
    public WeaponAttributeTemplate attribute;

    


    /// <summary>
    /// Shared by every caller; its keys are the raw first column of each row.
    /// </summary>
    protected static Dictionary<string, WeaponTemplate> msData = new Dictionary<string, WeaponTemplate>();

    protected static string sCSV = string.Empty;
    /// <summary>
    /// Set to true before parsing starts, so if a row throws, the table stays partly filled and is
    /// not rebuilt until SetSerializeCsv runs again.
    /// </summary>
    protected static bool sInitialized = false;

    public static void SetSerializeCsv(string csv)
    {
        sCSV = csv;
        // Clearing the flag makes the next lookup re-parse the new text; nothing is parsed here.
        sInitialized = false;
    }

    protected static void Serialize()
    {
        if (sInitialized) {
            return;
        }

        sInitialized = true;
        ConfigManager.Initialize();

        // Cleared so that a re-parse never mixes old rows with new ones.
        msData.Clear();

        // Rows are separated by "%-%" and fields by "%^%". Each row must supply at least 19 fields
        // (indices 0 to 18), or the indexing below throws.
        string[] lines = sCSV.Split(new string[] { "%-%" }, System.StringSplitOptions.None);

        for (int i = 0; i < lines.Length; i++) {
            string[] valuesL = lines[i].Split(new string[] { "%^%" }, System.StringSplitOptions.None);
            string[] valuesM;

            WeaponTemplate template = new WeaponTemplate();
            template.key = valuesL[0];
            valuesM = valuesL[1].Split(new char[] { ','});
            // Empty entries, such as those from ",," or a trailing comma, are skipped, so "a,,b,"
            // yields two references.
            for (int m = 0; m < valuesM.Length; m++) {
                if (valuesM[m] != string.Empty) {
                    template.nameList.Add(StringTemplate.Tem(valuesM[m]));
                }
            }
            if (template.nameList.Count > 0) {
                template.name = template.nameList[0];
            }
            valuesM = valuesL[2].Split(new char[] { ','});
            for (int m = 0; m < valuesM.Length; m++) {
                if (valuesM[m] != string.Empty) {
                    template.qualityList.Add(QualityTemplate.Tem(valuesM[m]));
                }
            }
            if (template.qualityList.Count > 0) {
                template.quality = template.qualityList[0];
            }
            // A field that does not parse leaves the numeric or bool field at its default of 0 or
            // false.
            int.TryParse(valuesL[3], out template.unlockLevel);
            template.getIAP = valuesL[4];
            int.TryParse(valuesL[5], out template.getGemPrice);
            int.TryParse(valuesL[6], out template.getAdsTimes);
            template.prefabPath = valuesL[7];
            template.icon = valuesL[8];
            valuesM = valuesL[9].Split(new char[] { ','});
            for (int m = 0; m < valuesM.Length; m++) {
                if (valuesM[m] != string.Empty) {
                    template.soundList.Add(SoundTemplate.Tem(valuesM[m]));
                }
            }
            if (template.soundList.Count > 0) {
                template.sound = template.soundList[0];
            }
            valuesM = valuesL[10].Split(new char[] { ','});
            for (int m = 0; m < valuesM.Length; m++) {
                if (valuesM[m] != string.Empty) {
                    template.motionList.Add(WeaponMotionTemplate.Tem(valuesM[m]));
                }
            }
            if (template.motionList.Count > 0) {
                template.motion = template.motionList[0];
            }
            try {
                template.type = (WeaponType)System.Enum.Parse(typeof(WeaponType), valuesL[11]);
            } catch {
                template.type = WeaponType.None;
            }
            bool.TryParse(valuesL[12], out template.attackMultipleTargets);
            float.TryParse(valuesL[13], out template.attackBufferTime);
            template.attackEffect = valuesL[14];
            template.hitEffect = valuesL[15];
            bool.TryParse(valuesL[16], out template.hitEffectToHead);
            bool.TryParse(valuesL[17], out template.singleHand);
            valuesM = valuesL[18].Split(new char[] { ','});
            for (int m = 0; m < valuesM.Length; m++) {
                if (valuesM[m] != string.Empty) {
                    template.attributeList.Add(WeaponAttributeTemplate.Tem(valuesM[m]));
                }
            }
            if (template.attributeList.Count > 0) {
                template.attribute = template.attributeList[0];
            }
            // A repeated key makes Add throw, which stops parsing at that row.
            msData.Add(template.key, template);

        }
    }

    /// <summary>
    /// Matches keys by prefix on whole ":"-separated segments. For example, Lis("gun") builds
    /// "gun:", which matches "gun:2" (tested as "gun:2:") but not "gunner". With no arguments the
    /// prefix is empty and every weapon is returned.
    /// </summary>
    public static List<WeaponTemplate> Lis(params object[] keys)
    {
        Serialize();
        string keyCache = string.Empty;
        foreach (object key in keys) {
            keyCache += key.ToString() + ":";
        }
        List<WeaponTemplate> ret = new List<WeaponTemplate>();
        foreach (KeyValuePair<string, WeaponTemplate> pair in msData) {
            if ((pair.Key.ToString() + ":").StartsWith(keyCache)) {
                ret.Add(pair.Value);
            }
        }
        return ret;
    }

	/// <summary>
	/// Returns the live cached dictionary, so changes made by a caller change what every later
	/// lookup sees.
	/// </summary>
	public static Dictionary<string, WeaponTemplate> Dic()
    {
        Serialize();
        return msData;
    }

    /// <summary>
    /// Joins the keys with ":" into one exact key, so Tem("gun", 2) looks up "gun:2". It returns
    /// null when there is no such row, and it needs at least one key.
    /// </summary>
    public static WeaponTemplate Tem(params object[] keys)
    {
        Serialize();
		string key = keys[0].ToString();
        if (keys.Length > 1) {
            for (int i = 1; i < keys.Length; i++) {
                key += ":" + keys[i].ToString();
            }
        }
        WeaponTemplate ret;
		if (msData.TryGetValue(key.ToString(), out ret)) {
            return ret;
        } else {
            return null;
        }
    }
}
