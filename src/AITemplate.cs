/*
 * Parses one rival row: column 0 is the key, then fifteen columns follow in a fixed order, so a
 * column added or moved in the table shifts every later field. Reference columns become lists of
 * other tables' rows, and a number that fails to parse reads as 0.
 */
using System.Collections.Generic;

/// <summary>A rival rider: what it may ride and wield, and how it drives and fights.</summary>
public class AITemplate : TemplateTable<AITemplate>
{
	public List<MotorcycleTemplate> motorList;
	public int motorLevel;
	public List<WeaponTemplate> weaponList;
	public int weaponLevel;
	public List<HatTemplate> hatList;
	public List<SuitTemplate> suitList;
	public float radarCastDistance;
	public float pursuitDistance;
	public float pursuitWidth;
	public float speedScale;
	public float idlingScale;
	public float sprintScale;
	public int hurtToBeatBack;
	public float waitingDistance;
	/// <summary>
	/// Parsed with int.TryParse, so "50" gives 50, while "50%" or "0.5" gives 0.
	/// </summary>
	public int attackPossibility;

	protected override void Serialize(string[] values)
	{
		motorList = Refs(values[1], MotorcycleTemplate.Tem);
		motorLevel = Int(values[2]);
		weaponList = Refs(values[3], WeaponTemplate.Tem);
		weaponLevel = Int(values[4]);
		hatList = Refs(values[5], HatTemplate.Tem);
		suitList = Refs(values[6], SuitTemplate.Tem);
		radarCastDistance = Float(values[7]);
		pursuitDistance = Float(values[8]);
		pursuitWidth = Float(values[9]);
		speedScale = Float(values[10]);
		idlingScale = Float(values[11]);
		sprintScale = Float(values[12]);
		hurtToBeatBack = Int(values[13]);
		waitingDistance = Float(values[14]);
		attackPossibility = Int(values[15]);
	}
}
