/// <summary>A rider's hat prefab.</summary>
public class HatTemplate : TemplateTable<HatTemplate>
{
	public string prefabPath;

	protected override void Serialize(string[] values)
	{
		prefabPath = values[1];
	}
}
