using System.Collections.Generic;

/// <summary>A message shown or sent by the game; its text is a StringTemplate key.</summary>
public class MessageTemplate : TemplateTable<MessageTemplate>
{
	public StringTemplate text;

	protected override void Serialize(string[] values)
	{
		text = First(Refs(values[1], StringTemplate.Tem));
	}
}
