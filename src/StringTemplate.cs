/// <summary>One text of the game in the language that ConfigManager reads.</summary>
public class StringTemplate : TemplateTable<StringTemplate>
{
	public string text;

	protected override void Serialize(string[] values)
	{
		text = values[1];
	}
}
