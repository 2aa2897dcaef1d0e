using System.Collections.Generic;

/// <summary>A level: the map JSON in Resources, its rivals and its boss, if any.</summary>
public class LevelTemplate : TemplateTable<LevelTemplate>
{
	public string mapPath;
	public List<AITemplate> aiList;
	public BossTemplate boss;

	protected override void Serialize(string[] values)
	{
		mapPath = values[1];
		aiList = Refs(values[2], AITemplate.Tem);
		boss = First(Refs(values[3], BossTemplate.Tem));
	}
}
