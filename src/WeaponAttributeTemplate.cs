/// <summary>One upgrade level of a weapon.</summary>
public class WeaponAttributeTemplate : TemplateTable<WeaponAttributeTemplate>
{
	/// <summary>
	/// ATK and attackTimes parse as ints, and the other columns as invariant-culture floats; any
	/// column that fails to parse becomes 0.
	/// </summary>
	public int ATK;
	public float attackDistance;
	public float attackInterval;
	/// <summary>
	/// Column 4 is an int, so "3" gives 3 but "3.0" gives 0.
	/// </summary>
	public int attackTimes;
	public float modelScale;
	public float refValue;
	public int upgradeCoinCost;

	protected override void Serialize(string[] values)
	{
		ATK = Int(values[1]);
		attackDistance = Float(values[2]);
		attackInterval = Float(values[3]);
		attackTimes = Int(values[4]);
		modelScale = Float(values[5]);
		refValue = Float(values[6]);
		upgradeCoinCost = Int(values[7]);
	}
}
