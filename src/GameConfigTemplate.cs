/*
 * Parses the settings row that GameManager.Init reads as the first entry of Lis(), which returns
 * every row when given no keys. The three list columns name shop and trial items by their table
 * keys.
 */
using System.Collections.Generic;

/// <summary>The game's settings; GameManager.config is its one row.</summary>
public class GameConfigTemplate : TemplateTable<GameConfigTemplate>
{
	public List<MotorcycleTemplate> Shop_MotorcycleList;
	public List<WeaponTemplate> Shop_WeaponList;
	public List<WeaponTemplate> TrialWeaponList;
	public float Motor_attribute_max;
	public float Weapon_attribute_max;
	public float Pursuit_Range;
	public float Motorcycle_BrokenEffect_HP_Ratio;
	/// <summary>
	/// Parsed with the invariant culture, so "1.5" gives 1.5 on any system, while "1,5" gives 0.
	/// </summary>
	public float BulletTime_duration;

	protected override void Serialize(string[] values)
	{
		Shop_MotorcycleList = Refs(values[1], MotorcycleTemplate.Tem);
		Shop_WeaponList = Refs(values[2], WeaponTemplate.Tem);
		TrialWeaponList = Refs(values[3], WeaponTemplate.Tem);
		Motor_attribute_max = Float(values[4]);
		Weapon_attribute_max = Float(values[5]);
		Pursuit_Range = Float(values[6]);
		Motorcycle_BrokenEffect_HP_Ratio = Float(values[7]);
		BulletTime_duration = Float(values[8]);
	}
}
