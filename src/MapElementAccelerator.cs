/*
 * An accelerator piece that uses the base x and z loading and saving and its own resource folder.
 */
using UnityEngine;

using LitJson;

public class MapElementAccelerator : MapElement
{
    public override MapElementType type { get { return MapElementType.Accelerator; } }

    public override string resPathPrefix
    {
        get
        {
            return "Entities/MapElement/Accelerator/";
        }
    }
}
