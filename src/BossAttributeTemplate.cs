/// <summary>One stage of a boss fight.</summary>
public class BossAttributeTemplate : TemplateTable<BossAttributeTemplate>
{
	/// <summary>
	/// Kept as the raw text of column 1, with no parsing or lookup.
	/// </summary>
	public string triggerEffect;
	public float keepDistance;
	public float generateRocketInterval;
	public float attackCD;
	public float attackCombInterval;
	public int attackMinComb;
	public int attackMaxComb;
	/// <summary>
	/// Column 8 is parsed as an int, so "12.5" fails to parse and gives 0.
	/// </summary>
	public int ATK;

	protected override void Serialize(string[] values)
	{
		triggerEffect = values[1];
		keepDistance = Float(values[2]);
		generateRocketInterval = Float(values[3]);
		attackCD = Float(values[4]);
		attackCombInterval = Float(values[5]);
		attackMinComb = Int(values[6]);
		attackMaxComb = Int(values[7]);
		ATK = Int(values[8]);
	}
}
