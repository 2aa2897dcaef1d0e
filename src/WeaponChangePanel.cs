/*
 * Supplies weapon-specific values to the shared ItemChangePanel: its reward ad tag, its text keys,
 * the configured attribute maximum, and the current attribute value and icon from the weapon's
 * shop data. Create builds the panel through the base factory and attaches the weapon, which the
 * casts below rely on.
 */
using UnityEngine;

public class WeaponChangePanel : ItemChangePanel
{
	public static void Create(ShopDataWeapon sdw, Transform parent, System.Action closeCallback)
	{
		var wcp = Create<WeaponChangePanel>(parent, closeCallback);
		wcp.shopData = sdw;
	}

	public override GameManager.eAdsTag adsTag
	{
		get
		{
			return GameManager.eAdsTag.reward_change_weapon;
		}
	}

	public override string attributeNameKey
    {
        get
        {
            return "@7001";
        }
    }
	
	public override float attributeMaxValue
	{
		get
		{
			return GameManager.config.Weapon_attribute_max;
		}
	}

	public override float attributeValue
	{
		get
		{
			return ((ShopDataWeapon)shopData).attribute.refValue;
		}
	}

	public override string descriptionKey
	{
		get
		{
			return "@2018";
		}
	}

	public override string displayIcon
    {
		get
        {
			return ((ShopDataWeapon)shopData).template.icon;
		}
	}
}
