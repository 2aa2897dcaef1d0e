/*
 * Base behaviour for a chasing boss. It keeps a set distance ahead of the target and switches
 * sides of the road at random, while spawning rocket pickups at fixed z intervals. It flies an
 * incoming warhead around in a spiral until it reaches its attack point. Each hit removes one HP
 * and may move the boss to its next attribute stage; at zero HP the boss breaks into physics
 * pieces. Create must be used, because it sets the template before Init reads it. The car and
 * helicopter subclasses add attacks on top.
 */
using UnityEngine;
using DG.Tweening;

public class Boss : MonoBehaviour
{
    public Transform target;

    private float mFollowLerp;
    private float mFollowTargetX;
    private float mNextWeaponGenerateZ;

    private Transform mWarheadRoot;
    private Transform mWarheadRotate;
    private Transform mWarheadObject;

    private Motorcycle mAggressor;

    private Transform mTriggerEffect;

    public event System.Action onDeath;

    #region property
    private Vector3 mVelocity = Vector3.zero;
    public Vector3 velocity
    {
        get { return mVelocity; }
    }

    public Transform attackTarget { get; private set; }
    public BossTemplate template { get; private set; }
    public BossAttributeTemplate attribute { get; private set; }
    public int HP { get; private set; }

    #endregion

    /// <summary>
    /// Chooses the subclass from the template type and adds it to a freshly instantiated prefab.
    /// The template is assigned before Init runs, because Init reads it.
    /// </summary>
    public static Boss Create(BossTemplate template)
    {
        Boss ret = null;
        switch (template.type) {
            case BossType.car:
                ret = YHUtils.Instantiate(template.prefabPath).AddComponent<BossCar>();
                break;
            case BossType.copter:
                ret = YHUtils.Instantiate(template.prefabPath).AddComponent<BossCopter>();
                break;
        }
        ret.template = template;
        ret.Init();
        return ret;
    }

    protected virtual void Init()
    {
        attackTarget = transform.Find("attackTarget");
        // Warhead root and rotate node are child nodes: the root travels toward the attack point,
        // while the spinning child carries the warhead in a spiral around the root's path.
        mWarheadRoot = YHUtils.AddChild(new GameObject("warheadRoot"), transform).transform;
        mWarheadRotate = YHUtils.AddChild(new GameObject("warheadRotateNode"), mWarheadRoot).transform;

        HP = template.maxHP;
        RefreshAttribute();

        // The boss starts on the left road edge at keepDistance, and the first pickup appears once
        // the boss nears generateRocketInterval.
        mFollowTargetX = -template.halfRoadWidth;
        transform.position = new Vector3(
            mFollowTargetX,
            template.driveHeight,
            attribute.keepDistance);

        mNextWeaponGenerateZ = attribute.generateRocketInterval;
    }

    /// <summary>
    /// Reschedules itself every second. When the boss is within 0.3 of its side target, there is a
    /// 50% chance it flips to the opposite side; resetting mFollowLerp makes the sideways move ramp
    /// up again.
    /// </summary>
    void OnRandomFollow()
    {
        if (Mathf.Abs(mFollowTargetX - transform.position.x) < 0.3f && Random.Range(0, 2) == 0) {
            mFollowLerp = 0;
            mFollowTargetX = -mFollowTargetX;
        }
        Invoke("OnRandomFollow", 1f);
    }

    /// <summary>
    /// Maps the fraction of HP lost onto the attribute list. With maxHP 10 and three stages, HP 10
    /// to 7 gives index 0, HP 6 to 4 gives index 1 and HP 3 to 1 gives index 2. It is only called
    /// with HP above zero, which keeps the index inside the list.
    /// </summary>
    void RefreshAttribute()
    {
        int attributeIndex = (int)((float)(template.maxHP - HP) / template.maxHP * template.attributeList.Count);
        BossAttributeTemplate newAttribute = template.attributeList[attributeIndex];
        if (newAttribute != attribute) {
            BossAttributeTemplate oldAttribute = attribute;
            attribute = newAttribute;
            OnAttributeChanged(newAttribute, oldAttribute);
        }
    }

    protected virtual void OnAttributeChanged(BossAttributeTemplate newAttribute, BossAttributeTemplate oldAttribute)
    {
        // An empty triggerEffect leaves any current effect running. The effect is replaced only
        // when its name differs from the previous stage's.
        if (newAttribute.triggerEffect != string.Empty) {
            if (oldAttribute == null || oldAttribute.triggerEffect != newAttribute.triggerEffect) {
                if (mTriggerEffect) {
                    Destroy(mTriggerEffect.gameObject);
                }
                mTriggerEffect = GameManager.PlayITOEffect(newAttribute.triggerEffect, transform, 0);
            }
        }
    }

    protected virtual void Update()
    {
        if (target) {
            float deltaTime = Time.deltaTime;
            float zDistance = transform.position.z - target.position.z;
            mFollowLerp = Mathf.Clamp01(mFollowLerp + deltaTime);
            // Forward speed eases toward 80 while the boss is less than keepDistance ahead of the
            // target, and toward 0 otherwise.
            mVelocity.z = Mathf.Lerp(mVelocity.z, zDistance < attribute.keepDistance ? 80 : 0, deltaTime);
            // Sideways speed scales with distance to the side target, the squared ramp and forward
            // speed. With an offset of 4, a ramp of 0.5 and forward speed 80, the result is 4 ×
            // 0.25 × 80 × 0.1 = 8 units per second.
            mVelocity.x = (mFollowTargetX - transform.position.x) * mFollowLerp * mFollowLerp * mVelocity.z* 0.1f;
            transform.position += mVelocity * deltaTime;
        }

        Vector3 selfPosition = transform.position;
        // A rocket pickup is placed 50 units before the boss reaches each interval point, halfway
        // toward the side opposite the boss's target, and removed after 10 seconds. At most one
        // pickup spawns per frame.
        if (selfPosition.z + 50 > mNextWeaponGenerateZ) {
            Transform rocket = YHUtils.Instantiate("Entities/Boss/rocket").transform;
            GameManager.PlayITOEffect("daoju", rocket, 0);
            rocket.position = new Vector3(-mFollowTargetX * 0.5f, 0, mNextWeaponGenerateZ);
            Destroy(rocket.gameObject, 10);
            mNextWeaponGenerateZ += attribute.generateRocketInterval;

            // Restarting the side-switch timer delays the next flip check to 2 seconds after each
            // pickup.
            CancelInvoke("OnRandomFollow");
            Invoke("OnRandomFollow", 2f);
        }

        if (mWarheadObject) {
            if (mAggressor) {
                // The attack target and the warhead root are both children of the boss, so their
                // local positions can be compared directly. The root moves 20 units per second
                // toward the target.
                mWarheadRoot.LookAt(attackTarget);
                float deltaMove = Time.deltaTime * 20;
                if (Vector3.Distance(mWarheadRoot.localPosition, attackTarget.localPosition) <= deltaMove) {
                    SampleSound2D.PlayEffect("1003");
                    GameManager.PlayITOEffect("baozha", attackTarget, 5).position = mWarheadObject.position;
                    Transform trailEffect = mWarheadObject.GetChild(0);
                    // The trail is detached before the warhead is destroyed, so it stays visible
                    // for 2 seconds.
                    trailEffect.parent = null;
                    Destroy(trailEffect.gameObject, 2);
                    Destroy(mWarheadObject.gameObject);
                    mAggressor = null;

                    if (--HP > 0) {
                        RefreshAttribute();
                    } else {
                        if (onDeath != null) {
                            onDeath();
                        }

                        // Each mesh is darkened, detached and thrown along the boss's travel
                        // direction. Destroying only this component then stops the boss logic
                        // while the pieces fall.
                        MeshRenderer[] mrs = GetComponentsInChildren<MeshRenderer>();
                        for (int i = 0, imax = mrs.Length; i < imax; i++) {
                            MeshRenderer mr = mrs[i];
                            mr.material.color = new Color(.1f, .1f, .1f, 1);
                            GameObject go = mr.gameObject;
                            go.transform.parent = null;
                            Rigidbody rigidbody = go.AddComponent<Rigidbody>();
                            rigidbody.velocity = velocity.normalized * 32;
                            rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
                            rigidbody.mass = 16;
                            rigidbody.drag = .3f;
                        }
                        Destroy(this);
                    }
                } else {
                    mWarheadRoot.localPosition += mWarheadRoot.forward * deltaMove;
                }
            } else {
                // When the attacking motorcycle no longer exists but a warhead is still held, the
                // warhead explodes where it is.
                SampleSound2D.PlayEffect("1003");
                GameManager.PlayITOEffect("baozha", null, 5).position = mWarheadObject.position;
                Transform trailEffect = mWarheadObject.GetChild(0);
                trailEffect.parent = null;
                Destroy(trailEffect.gameObject, 2);
                Destroy(mWarheadObject.gameObject);
            }
        }
    }

    /// <summary>
    /// Takes over a warhead. The root copies the warhead's pose, and the warhead spins from a
    /// random angle through five relative 0.5-second turns while swinging out to local x = 2 and
    /// back. Together these make a spiral lasting about 1.7 to 2 seconds.
    /// </summary>
    public virtual void BeAttacked(Transform warhead, Motorcycle aggressor)
    {
        mAggressor = aggressor;
        mWarheadRoot.position = warhead.position;
        mWarheadRoot.rotation = warhead.rotation;
        mWarheadObject = warhead;
        mWarheadObject.parent = mWarheadRotate;
        mWarheadRotate.localEulerAngles = new Vector3(0, 0, Random.Range(0, 360));
        mWarheadRotate.DOLocalRotate(new Vector3(0, 0, 360), .5f, RotateMode.FastBeyond360)
            .SetLoops(5).SetRelative().SetEase(Ease.Linear);
        mWarheadObject.DOLocalMoveX(2, 0.85f + Random.Range(0, 0.15f))
            .SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutSine);
        GameManager.PlayITOEffect("trail", mWarheadObject, 0);
        SampleSound2D.PlayEffect("1001");
        GameApplication.Instance.TapticImpact(YHApplication.TapticImpactType.Medium);
    }

    /// <summary>
    /// Starts the side-switch loop; subclasses add their attack schedule.
    /// </summary>
    public virtual void Play()
    {
        OnRandomFollow();
    }
}
