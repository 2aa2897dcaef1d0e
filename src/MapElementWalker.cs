/*
 * Runs a pedestrian as a three-state machine. In idle it waits a random 0.5–2.5 s, then walks if
 * the box cast ahead is clear or turns 90 degrees left if blocked. In walk it uses root motion
 * until something comes within 1 unit ahead. In turn it goes to idle or walk once the rotation
 * tween ends. Serialize places the walker with a y rotation and adds a bobbing warning marker, and
 * Enter builds the state machine and caches parts. A hit from a rigidbody moving mostly toward or
 * away from its center turns it into a ragdoll, slows that rigidbody and raises onBeStriked.
 */
using UnityEngine;
using DG.Tweening;
using LitJson;
using YHAPI;

public class MapElementWalker : MapElement {

    public static System.Action<MapElementWalker, Collider> onBeStriked;

    ALVOFEN.LiteFSM mGameFSM;

    int mAnimatorWalkingID;
    Collider mMainCollider;
    Animator mMainAnimator;

    Transform mSelfTrans;
    Transform mRagdollTrans;
    Transform mWarning;

    Vector3 mBoxCastSize = Vector3.zero;
    const float cBoxCastDistance = 1.0f;
    float mNextCheckTickTime;

    /// <summary>
    /// Reads and writes the animator's "walking" bool through the hash that Enter stores.
    /// </summary>
    bool isWalking
    {
        get
        {
            return mMainAnimator.GetBool(mAnimatorWalkingID);
        }

        set
        {
            mMainAnimator.SetBool(mAnimatorWalkingID, value);
        }
    }

    #region implement methods
    public override void Enter()
    {
        base.Enter();

        gameObject.layer = GameWorldUtils.Layer_Walker;
        mSelfTrans = transform;
        mMainAnimator = GetComponent<Animator>();
        mMainCollider = GetComponent<Collider>();
        mMainCollider.isTrigger = true;
        mMainAnimator.applyRootMotion = false;

        mRagdollTrans = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "Bip001 Pelvis").transform;
        // The half extents get 0.05 of padding sideways and a full unit vertically, so things
        // lower or higher ahead also count.
        mBoxCastSize = mMainCollider.bounds.size * 0.5f + new Vector3(0.05f, 1, 0.05f);

        mGameFSM = new ALVOFEN.LiteFSM();
        mGameFSM.Add("walk", OnEnterWalkState, OnUpdateWalkState, OnExitWalkState);
        mGameFSM.Add("idle", OnEnterIdleState, OnUpdateIdleState, null);
        mGameFSM.Add("turn", OnEnterTurnState, null, null);

        // The machine starts in idle, so a walker waits before it first moves.
        mGameFSM.NextState = "idle";

        mAnimatorWalkingID = Animator.StringToHash("walking");
    }

    public override MapElementType type { get { return MapElementType.Walker; } }

    public override string resPathPrefix { get { return "Entities/MapElement/Walker/"; } }

    public override float refz
    {
        get
        {
            // Once the pelvis has been found, refz uses its position, so after the switch to
            // ragdoll the reported z follows the body.
            return mRagdollTrans ? mRagdollTrans.position.z : base.refz;
        }
    }

    public override void Serialize(JsonData jsonData)
    {
        base.Serialize(jsonData);
        transform.localEulerAngles = new Vector3(0, (float)(double)jsonData["ry"], 0);

        // 创建警示标志
        mWarning = YHUtils.Instantiate("Entities/Information/warning", transform).transform;
        mWarning.DOLocalMoveY(0.5f, 0.3f).SetRelative().SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
    }

    public override JsonData ToJson()
    {
        JsonData jd = base.ToJson();
        jd["ry"] = transform.localEulerAngles.y;
        return jd;
    }

    void Update()
    {
        if (!isRunning) return;
        mGameFSM.Update(Time.deltaTime);
    }

    void OnTriggerEnter(Collider other)
    {
        if (!isRunning) return;

        Rigidbody riderRigidbody = other.GetComponentInParent<Rigidbody>();

        Vector3 playerVelocity = Vector3.zero;
        float d = 0.0f;

        if (riderRigidbody)
        {
            playerVelocity = riderRigidbody.velocity;
            Vector3 riderToCenter = transform.position - riderRigidbody.position;
            // d is half the absolute cosine between the direction to the center and the rider's
            // velocity, so it ranges from 0 to 0.5. A head-on hit gives 0.5; a hit 30 degrees off
            // gives about 0.43.
            d = Mathf.Abs(Vector3.Dot(riderToCenter.normalized, playerVelocity.normalized)) * 0.5f;

            // Glancing contacts are ignored and leave the walker running: those more than about
            // 72.5 degrees off, where the cosine is below 0.3.
            if (d < 0.15f)
                return;
        }
        else
        {
            return;
        }

        isRunning = false;
        // Disabling the component stops Update, and the state machine stops with it.
        enabled = false;

        mSelfTrans.DOKill();
        mMainCollider.enabled = false;
        mMainAnimator.enabled = false;

        if (mWarning)
            Destroy(mWarning.gameObject);

        // 激活布娃娃
        GameObject ragDoll = YHUtils.FindGameObjectByName(gameObject, "Bip001");
        ragDoll.SetActive(true);

        // The push scales with d and with the rigidbody's mass over 60. For example, a mass of 60
        // and d of 0.5 pass half the rider's velocity to the ragdoll, and the rider keeps the
        // other half.
        playerVelocity = playerVelocity * d * (riderRigidbody.mass / 60.0f);
        riderRigidbody.velocity = riderRigidbody.velocity * (1.0f - d);

        Rigidbody[] rigidbodies = ragDoll.GetComponentsInChildren<Rigidbody>();
        foreach (var rigidbody in rigidbodies)
        {
            // Each bone's velocity also scales with half its world height, so higher bones fly
            // faster; a bone at y 2 gets the full scaled velocity.
            rigidbody.velocity = rigidbody.position.y * 0.5f * playerVelocity;
        }

        if (onBeStriked != null)
        {
            onBeStriked(this, other);
        }
    }

    bool HasObstacleInView()
    {
        // The cast starts at the collider's center rather than the transform and reaches 1 unit
        // forward.
        return Physics.BoxCast(mMainCollider.bounds.center, mBoxCastSize, mSelfTrans.forward, mSelfTrans.rotation, cBoxCastDistance);
    }

    void OnEnterWalkState(ALVOFEN.LiteFSMState state)
    {
        isWalking = true;
        mMainAnimator.applyRootMotion = true;
    }

    void OnUpdateWalkState(ALVOFEN.LiteFSMState state)
    {
        if (HasObstacleInView())
        {
            state.Performer.NextState = "idle";
        }
    }

    void OnExitWalkState(ALVOFEN.LiteFSMState state)
    {
        mMainAnimator.applyRootMotion = false;
    }

    void OnEnterIdleState(ALVOFEN.LiteFSMState state)
    {
        isWalking = false;
        // A new random wait is drawn on every entry to idle.
        mNextCheckTickTime = Random.Range(0.5f, 2.5f);
    }

    void OnUpdateIdleState(ALVOFEN.LiteFSMState state)
    {
        if (state.TickTime > mNextCheckTickTime)
        {
            state.Performer.NextState = HasObstacleInView() ? "turn" : "walk";
        }
    }

    void OnEnterTurnState(ALVOFEN.LiteFSMState state)
    {
        isWalking = true;

        mSelfTrans.DORotate(new Vector3(0, -90, 0), 0.5f).SetRelative().SetEase(Ease.InOutSine)
            .OnComplete(() =>
            {
                // The choice is made only after the tween completes; a turn that still faces an
                // obstacle goes to idle, which may then turn again.
                state.Performer.NextState = HasObstacleInView() ? "idle" : "walk";
            }
        );
    }
    #endregion
}
