/// <summary>A sound key's clip path and volume.</summary>
public class SoundTemplate : TemplateTable<SoundTemplate>
{
	public string path;
	public float volume;

	protected override void Serialize(string[] values)
	{
		path = values[1];
		volume = Float(values[2]);
	}
}
