/// <summary>
/// Weapon kinds; default(WeaponType) is None, the first member, valued 0.
/// </summary>
public enum WeaponType
{
	None,
	gun,
	stick
}
