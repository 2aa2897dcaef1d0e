/*
 * Drives a traffic vehicle forward along world z. Enter makes its rigidbody dynamic with frozen
 * rotation, turns off the colliders on its mesh parts and caches a box around its main collider.
 * Each frame a forward box cast eases speed toward zero when something lies within 10 units, and
 * toward MaxVelocity otherwise. A collision with a Motor-layer object darkens and detaches every mesh
 * part, plays an effect, destroys the vehicle and raises onBeStriked.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using LitJson;

public class MapElementVehicle : MapElement
{
    public static System.Action<MapElementVehicle, Collision> onBeStriked;

    Rigidbody mRigidbody;
    Transform mSelfTrans;
    Vector3 mBoxCastCenter = Vector3.zero;
    Vector3 mBoxCastSize = Vector3.zero;
    const float cBoxCastDistance = 10.0f;
    float mCurrentVelocity;
    [Range(0, 32.0f)]
    public float MaxVelocity = 2.0f;

    void Awake()
    {
        gameObject.layer = GameWorldUtils.Layer_Vehicle;
    }

    public override void Enter()
    {
        base.Enter();
        // Enter must run before Update, FixedUpdate or collision handling use these cached
        // references; isRunning guards all three.
        mSelfTrans = transform;
        mRigidbody = gameObject.GetComponent<Rigidbody>();
        mRigidbody.centerOfMass = Vector3.zero;
        mRigidbody.freezeRotation = true;
        mRigidbody.isKinematic = false;

        MeshRenderer[] mrs = GetComponentsInChildren<MeshRenderer>();
        for (int i = 0, imax = mrs.Length; i < imax; i++)
        {
            // Every mesh part must carry a Collider. These stay off so that only the main collider
            // takes hits while the vehicle is whole.
            mrs[i].GetComponent<Collider>().enabled = false;
        }

        Bounds bnds = gameObject.GetComponent<Collider>().bounds;
        // The center is stored in local space and mapped back to world space each frame, so it
        // follows the moving body.
        mBoxCastCenter = mSelfTrans.worldToLocalMatrix.MultiplyPoint(bnds.center);
        // These are half extents for BoxCast. For example, bounds of 2×1.5×4 give 1.05×0.8×1.95:
        // slightly wider and taller, but shorter along z.
        mBoxCastSize = bnds.size * 0.5f + new Vector3(0.05f, 0.05f, -0.05f);
    }

    public override MapElementType type { get { return MapElementType.Vehicle; } }

    public override string resPathPrefix
    {
        get
        {
            return "Entities/MapElement/Vehicle/";
        }
    }

    // Dynamic change velocity accroding to distance to obstacles between front.
    void Update()
    {
        if (!isRunning)
            return;

        Vector3 velocity = mRigidbody.velocity;
        if (Physics.BoxCast(mSelfTrans.localToWorldMatrix.MultiplyPoint(mBoxCastCenter), mBoxCastSize, mSelfTrans.forward, mSelfTrans.rotation, cBoxCastDistance))
        {
            // Braking uses twice the acceleration rate. At 60 fps each frame closes about 3.3% of
            // the gap to zero, against about 1.7% toward MaxVelocity.
            mCurrentVelocity = Mathf.Lerp(mCurrentVelocity, 0, Time.deltaTime* 2.0f);
        }
        else
        {
            mCurrentVelocity = Mathf.Lerp(mCurrentVelocity, MaxVelocity, Time.deltaTime);
        }

        // Only z is driven; the x and y velocity from physics are kept.
        velocity.z = mCurrentVelocity;
        mRigidbody.velocity = velocity;
    }

    void FixedUpdate()
    {
        if (!isRunning)
            return;

        // Resets world rotation every physics step, so the vehicle keeps facing +z.
        mSelfTrans.eulerAngles = Vector3.zero;
    }

    void AddRigidbody(MeshRenderer mr)
    {
        GameObject mrgo = mr.gameObject;
        // Each part is moved to the vehicle's parent so it outlives the Destroy of the vehicle
        // below.
        mrgo.transform.parent = mSelfTrans.parent;
        mrgo.GetComponent<Collider>().enabled = true;
        Rigidbody newrg = mrgo.AddComponent<Rigidbody>();
        newrg.interpolation = RigidbodyInterpolation.Interpolate;
        newrg.mass = 16.0f;
        newrg.drag = 0.3f;
    }

    void OnCollisionEnter(Collision collision)
    {
        if (!isRunning)
            return;

        if (collision.gameObject.layer == GameWorldUtils.Layer_Motor)
        {
            // Cleared at once, so later contacts of the same physics step strike nothing.
            isRunning = false;
            MeshRenderer[] mrs = GetComponentsInChildren<MeshRenderer>();
            for (int i = 0, imax = mrs.Length; i < imax; i++)
            {
                mrs[i].material.color = new Color(0.1f, 0.1f, 0.1f, 1.0f);
                AddRigidbody(mrs[i]);
            }
            GameManager.PlayITOEffect("baozha", mSelfTrans, 3.0f).parent = mSelfTrans.parent;
            // Destroy takes effect at the end of the frame, so the onBeStriked call below still
            // gets a live object.
            Object.Destroy(gameObject);

            if (onBeStriked != null)
            {
                onBeStriked(this, collision);
            }
        }
    }
}
