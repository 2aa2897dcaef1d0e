/*
 * Holds a drag value and an effect name for a slowing zone and reports a fixed large refz instead
 * of its z position. All loading and saving come from the base class.
 */
using UnityEngine;
using DG.Tweening;
using LitJson;

public class MapElementSlowZone : MapElement
{
    public float drag = 0.5f;
    public string ITOEffectName = string.Empty;

    public override MapElementType type { get { return MapElementType.SlowZone; } }

    public override string resPathPrefix
    {
        get
        {
            return "Entities/MapElement/SlowZone/";
        }
    }

    public override float refz
    {
        get
        {
            return 999999;
        }
    }
}
