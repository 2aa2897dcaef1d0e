/// <summary>The quality grade of a shop item.</summary>
public class QualityTemplate : TemplateTable<QualityTemplate>
{
	public int level;

	protected override void Serialize(string[] values)
	{
		level = Int(values[1]);
	}
}
