/// <summary>An attack animation (its key is the animator state) and when its hit lands.</summary>
public class WeaponMotionTemplate : TemplateTable<WeaponMotionTemplate>
{
	public float attackTriggerDelay;
	public bool mirror;

	protected override void Serialize(string[] values)
	{
		attackTriggerDelay = Float(values[1]);
		mirror = Bool(values[2]);
	}
}
