/*
 * Parses a theme row: its levels come from column 1 in the order listed, and the fog colour is
 * three int columns, each 0 when it fails to parse.
 */
using System.Collections.Generic;

/// <summary>A theme: its levels in order and its environment.</summary>
public class ThemeTemplate : TemplateTable<ThemeTemplate>
{
	public List<LevelTemplate> levelList;
	public string skybox;
	public int fogR;
	public int fogG;
	public int fogB;
	public string defaultTireEffect;

	protected override void Serialize(string[] values)
	{
		levelList = Refs(values[1], LevelTemplate.Tem);
		skybox = values[2];
		fogR = Int(values[3]);
		fogG = Int(values[4]);
		fogB = Int(values[5]);
		defaultTireEffect = values[6];
	}
}
