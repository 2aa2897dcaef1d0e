/*
 * Loads an obstacle at the base x and z and reports a refz 150 units past that z. On Enter every
 * child rigidbody becomes dynamic and every child collider becomes solid, so the parts react to
 * physics.
 */
using UnityEngine;
using DG.Tweening;
using LitJson;

public class MapElementObstacle : MapElement
{
    public override MapElementType type { get { return MapElementType.Obstacle; } }
    public override string resPathPrefix
    {
        get
        {
            return "Entities/MapElement/Obstacle/";
        }
    }

    float mRefz;
    #region implement methods

    public override void Serialize(JsonData jsonData)
    {
        base.Serialize(jsonData);
        // This value is cached at load time, so moving the obstacle afterwards does not update it;
        // for example, z 40 gives 190.
        mRefz = transform.localPosition.z + 150;
    }

    public override void Enter()
    {
        base.Enter();
        Rigidbody[] rs = gameObject.GetComponentsInChildren<Rigidbody>();
        Collider[] cs = gameObject.GetComponentsInChildren<Collider>();
        foreach (var r in rs)
        {
            r.isKinematic = false;
        }

        foreach (var c in cs)
        {
            c.isTrigger = false;
        }
    }

    public override float refz
    {
        get
        {
            return mRefz;
        }
    }
    #endregion
}
