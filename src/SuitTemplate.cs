/// <summary>A rider's suit texture.</summary>
public class SuitTemplate : TemplateTable<SuitTemplate>
{
	public string texPath;

	protected override void Serialize(string[] values)
	{
		texPath = values[1];
	}
}
