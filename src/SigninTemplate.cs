/// <summary>One sign-in day and the gems it gives.</summary>
public class SigninTemplate : TemplateTable<SigninTemplate>
{
	public int gem;

	protected override void Serialize(string[] values)
	{
		gem = Int(values[1]);
	}
}
