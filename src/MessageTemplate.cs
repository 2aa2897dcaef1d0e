using System.Collections.Generic;

/// <summary>A message shown or sent by the game; its text is a StringTemplate key.</summary>
public class MessageTemplate : TemplateTable<MessageTemplate>
{
	public List<StringTemplate> textList;
	public StringTemplate text;

	protected override void Serialize(string[] values)
	{
		textList = Refs(values[1], StringTemplate.Tem);
		text = First(textList);
	}
}
