/*
 * Loads a rotated, scaled trigger volume from JSON. The base class places it at x and z with y at
 * 0; this class then applies rotation and scale and makes the collider a trigger on the Obstacle
 * layer. ToJson adds the same rotation and scale keys to the base path, x and z, so saving and
 * loading stay symmetric.
 */
using UnityEngine;
using DG.Tweening;
using LitJson;

public class MapElementAirBlock : MapElement
{
    public override MapElementType type { get { return MapElementType.AirBlock; } }
    public override string resPathPrefix
    {
        get
        {
            return "Entities/MapElement/AirBlock/";
        }
    }

    #region implement methods
    public override void Serialize(JsonData jsonData)
    {
        base.Serialize(jsonData);
        // Rotations are saved from eulerAngles, so the stored values lie in 0–360; for example,
        // -10 round-trips as 350.
        transform.localRotation = Quaternion.Euler((float)(double)jsonData["rx"], (float)(double)jsonData["ry"], (float)(double)jsonData["rz"]);
        transform.localScale = new Vector3((float)(double)jsonData["sx"], (float)(double)jsonData["sy"], (float)(double)jsonData["sz"]);

        gameObject.layer = GameWorldUtils.Layer_Obstacle;
        gameObject.GetComponent<Collider>().isTrigger = true;
    }

    public override JsonData ToJson()
    {
        JsonData jd = base.ToJson();

        jd["rx"] = transform.localRotation.eulerAngles.x;
        jd["ry"] = transform.localRotation.eulerAngles.y;
        jd["rz"] = transform.localRotation.eulerAngles.z;

        jd["sx"] = transform.localScale.x;
        jd["sy"] = transform.localScale.y;
        jd["sz"] = transform.localScale.z;

        return jd;
    }
    #endregion
}
