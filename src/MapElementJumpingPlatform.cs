/*
 * Uses the accelerator resource folder. On Enter it adds a Rocket component to a child named
 * weaponRocket, and leaves rocket null when the lookup finds nothing.
 */
using UnityEngine;

using LitJson;

public class MapElementJumpingPlatform : MapElement
{
    public override MapElementType type { get { return MapElementType.JumpingPlatform; } }

    public override string resPathPrefix
    {
        get
        {
            return "Entities/MapElement/Accelerator/";
        }
    }

    public Rocket rocket { get; private set; }

    #region implement methods
    public override void Enter()
    {
        base.Enter();
        GameObject rocketGO = YHUtils.FindGameObjectByName(gameObject, "weaponRocket");
        rocket = rocketGO ? rocketGO.AddComponent<Rocket>() : null;
    }

    #endregion
}
