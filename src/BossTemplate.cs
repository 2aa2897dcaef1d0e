/*
 * Parses a boss row. Its stages are the BossAttributeTemplate keys listed comma-separated in
 * column 6, kept in the order they are listed.
 */
using System.Collections.Generic;

/// <summary>A boss: car or copter, its prefab, health, road placement and stages.</summary>
public class BossTemplate : TemplateTable<BossTemplate>
{
	public BossType type;
	public string prefabPath;
	public int maxHP;
	public float halfRoadWidth;
	public float driveHeight;
	public List<BossAttributeTemplate> attributeList;

	protected override void Serialize(string[] values)
	{
		// Enum.TryParse is case-sensitive here, so "copter" gives copter, but "Copter" fails and
		// leaves car, the default.
		System.Enum.TryParse(values[1], out type);
		prefabPath = values[2];
		maxHP = Int(values[3]);
		halfRoadWidth = Float(values[4]);
		driveHeight = Float(values[5]);
		attributeList = Refs(values[6], BossAttributeTemplate.Tem);
	}
}

public enum BossType
{
	car,
	copter
}
