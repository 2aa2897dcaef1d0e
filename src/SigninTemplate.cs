/// <summary>One sign-in day.</summary>
public class SigninTemplate : TemplateTable<SigninTemplate>
{
	protected override void Serialize(string[] values)
	{
	}
}
