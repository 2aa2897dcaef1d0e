/*
 * Supplies motorcycle-specific values to the shared ItemChangePanel: its reward ad tag, its text
 * keys, the configured attribute maximum, and the current attribute value and icon read from the
 * motorcycle's shop data. Create builds the panel through the base factory and then attaches the
 * motorcycle.
 */
using UnityEngine;

public class MotorChangePanel : ItemChangePanel
{
	public static void Create(ShopDataMotorcycle sdm, Transform parent, System.Action closeCallback)
	{
		var mcp = Create<MotorChangePanel>(parent, closeCallback);
		mcp.shopData = sdm;
	}

	public override GameManager.eAdsTag adsTag
    {
		get
        {
			return GameManager.eAdsTag.reward_change_motor;
		}
	}

	public override string attributeNameKey
    {
        get
        {
            return "@8001";
        }
    }

	public override float attributeMaxValue
    {
		get
        {
			return GameManager.config.Motor_attribute_max;
		}
	}

	public override float attributeValue
    {
		get
        {
			// The cast relies on shopData holding a ShopDataMotorcycle, which Create assigns.
			return ((ShopDataMotorcycle)shopData).attribute.refValue;
		}
	}

	public override string descriptionKey
	{
		get
        {
			return "@2019";
		}
	}

	public override string displayIcon
    {
		get
        {
			return ((ShopDataMotorcycle)shopData).template.icon;
		}
	}
}
