using System.Collections.Generic;

/// <summary>A daily task: what it counts, how many, and its description (formatted with the count).</summary>
public class TaskTemplate : TemplateTable<TaskTemplate>
{
	public TaskType type;
	public int value;
	public StringTemplate description;

	protected override void Serialize(string[] values)
	{
		System.Enum.TryParse(values[1], out type);
		value = Int(values[2]);
		description = First(Refs(values[3], StringTemplate.Tem));
	}
}

public enum TaskType
{
	beat,
	win,
	pass,
	fullBloodPass,
	accelerate,
	coin,
	meters,
	treasure
}
