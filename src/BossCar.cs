/*
 * Car boss that lobs grenades at the rider. Update tilts the body with its velocity and aims the
 * cannon at the target. Play starts a cycle: wait attackCD, fire a random-length burst spaced by
 * attackCombInterval, then repeat, always reading the current attribute stage. Grenades damage a
 * motorcycle they touch and explode on their own once the boss component is gone.
 */
using UnityEngine;
using DG.Tweening;

public class BossCar : Boss
{
    private Transform mBodyRoot;
    private Transform mWheelRoot;
    private Transform mCannon;
    private Transform mFollowNode;
    private int mAttackTimes;

    /// <summary>
    /// Grenade projectile that keeps a reference to its boss. Its collider and layer are set on
    /// Awake, before any physics contact.
    /// </summary>
    public class Grenade : MonoBehaviour
    {
        public BossCar parentBoss;
        public int ATK;
        private bool mHitGround;

        private void Awake()
        {
            gameObject.AddComponent<SphereCollider>().material = Resources.Load<PhysicMaterial>("Physic Material/slippy");
            gameObject.layer = GameWorldUtils.Layer_Grenade;
        }

        void Update()
        {
            // The boss component is destroyed on death, so its grenades still in flight explode
            // here.
            if (!parentBoss) {
                GameManager.PlayITOEffect("baozha02", null, 5).position = transform.position;
                Destroy(gameObject);
            }
        }

        void OnCollisionEnter(Collision collision)
        {
            Motorcycle motor = collision.gameObject.GetComponent<Motorcycle>();
            if (motor) {
                GameManager.PlayITOEffect("baozha02", motor.transform, 5).position = collision.contacts[0].point;
                motor.BeAttacked(ATK);
                Destroy(gameObject);
            } else {
                if (!mHitGround) {
                    Rigidbody rigidbody = gameObject.GetComponent<Rigidbody>();
                    // Only the first non-motorcycle contact runs this. It removes vertical speed
                    // and clamps forward speed to zero or less, so the grenade does not bounce
                    // upward or forward.
                    rigidbody.velocity = new Vector3(rigidbody.velocity.x, 0, Mathf.Min(rigidbody.velocity.z, 0));
                    mHitGround = true;
                }
            }
        }
    }

    protected override void Init()
    {
        base.Init();
        // The follow node is an unparented node that stays at x = 0 and tracks the boss's z each
        // frame. It is handed to GameManager.TranslateEffectSimulationWorldToCustom with each
        // grenade, and destroyed with this component.
        mFollowNode = new GameObject("__BossCar__FollowNode").transform;
        mCannon = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "cannon").transform;
        mBodyRoot = YHUtils.FindGameObjectByName(gameObject, "body").transform;
        mWheelRoot = YHUtils.FindGameObjectByName(gameObject, "wheel").transform;
    }

    protected override void Update()
    {
        base.Update();

        mFollowNode.position = new Vector3(0, 0, transform.position.z);

        if (target) {
            float lerp = Time.deltaTime;
            // Pitch wobbles with forward speed, while yaw and roll follow sideways speed. Wheels
            // copy only the body yaw.
            mBodyRoot.localRotation = Quaternion.Slerp(mBodyRoot.localRotation, 
                Quaternion.Euler(Mathf.Sin(Time.time * 16) * velocity.z * 0.1f, velocity.x * 2, -velocity.x), 
                lerp * 8);
            mWheelRoot.localEulerAngles = Vector3.up * mBodyRoot.localEulerAngles.y;
            mCannon.LookAt(target);
        }
    }

    void OnDestroy()
    {
        if (mFollowNode) {
            Destroy(mFollowNode.gameObject);
        }
    }

    void PreAttack()
    {
        // Random.Range on ints excludes its upper bound, so the +1 makes attackMaxComb reachable.
        // For example, min 2 and max 3 gives a burst of 2 or 3 shots.
        mAttackTimes = Random.Range(attribute.attackMinComb, attribute.attackMaxComb + 1);
        ExcuteAttack();
    }

    void ExcuteAttack()
    {
        SampleSound2D.PlayEffect("1028");
        GameManager.PlayITOEffect("weapon11", mCannon, 1).localPosition = new Vector3(0, 0, 1.8f);
        Grenade grenade = GameManager.PlayITOEffect("grenade", null, 5).gameObject.AddComponent<Grenade>();
        GameManager.TranslateEffectSimulationWorldToCustom(grenade.transform, mFollowNode);
        grenade.ATK = attribute.ATK;
        grenade.parentBoss = this;
        grenade.transform.position = mCannon.position + mCannon.forward * 1.8f;
        Rigidbody rigidbody = grenade.gameObject.AddComponent<Rigidbody>();
        // The grenade inherits the boss's forward speed before the cannon impulse, so it is
        // launched relative to the moving car.
        rigidbody.velocity = new Vector3(0, 0, velocity.z);
        rigidbody.AddForce(mCannon.forward * 32, ForceMode.Impulse);
        rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
        // The count drops after each shot, so a burst of 1 fires once and then waits attackCD.
        if (--mAttackTimes > 0) {
            Invoke("ExcuteAttack", attribute.attackCombInterval);
        } else {
            Invoke("PreAttack", attribute.attackCD);
        }
    }

    public override void Play()
    {
        base.Play();
        Invoke("PreAttack", attribute.attackCD);
    }
}
