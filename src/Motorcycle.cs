/*
 * Drives one rider's motorcycle: Create instantiates the prefab, applies an attribute level, and
 * then Init finds the wheels, chassis and effects and sets up a state machine with running,
 * jumping, hangTime and outControl states. Each LateUpdate steps that state machine, then leans
 * the chassis, spins the wheel meshes and shows or hides the crown when rank changes. FixedUpdate
 * keeps the body level. The running state steers toward targetX inside raycast track boundaries,
 * applies torque or brakes, counts down boost and fever, drives surface effects and tire traces,
 * and attacks rivals once a buffer fills. Hits pass through fever and shield before reducing HP,
 * and at zero HP Death lets the chassis fall away and removes this component; Play must run first
 * so attacks are enabled and HPProgress has its starting HP.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using ALVOFEN;
using UnityEngine;

public class Motorcycle : MonoBehaviour
{
	/// <summary>
	/// Every mcf_ field below is overwritten by SetAttribute, which Create calls, so these
	/// inspector values only last until creation.
	/// </summary>
	public Single mcf_max_yaw_angle = 30f;
	public Single mcf_yaw_sensitivity = 8f;
	public Single mcf_max_motorTorque = 2000f;
	public Single mcf_idle_drive_rpm = 100f;
	public Single mcf_max_rpm = 500f;
	public Single mcf_accelerate_sprintForce = 8f;
	public Single mcf_accelerate_max_motorTorque = 4000f;
	public Single mcf_accelerate_max_rpm = 1000f;
	public Single mcf_accelerate_duration = 3f;
	public Single mcf_jump_sprintForce = 8f;
	public Single mcf_max_brakeTorque = 2500f;
	public Single mcf_horizontal_sensitivity = 0.15f;
	public Single mcf_bullet_time_velocity = 36f;

    [HideInInspector]
    public Single targetX;
    [HideInInspector]
    public Boolean drive;
    /// <summary>
    /// Caps rear wheel rpm at mcf_idle_drive_rpm and brakes when it is exceeded, the same as while
    /// the rider is attacking.
    /// </summary>
    public Boolean idlingDrive;
    /// <summary>
    /// Gates surface effects, slow-zone drag and tire trace drawing in the running state.
    /// </summary>
    public Boolean enableTireTrace;
	/// <summary>
	/// Effect played while the rear wheel rolls on the Road layer; an empty name plays nothing.
	/// </summary>
	public String defaultTireEffectName = String.Empty;

	public Player player { get; private set; }
	/// <summary>
	/// Rank 0 shows a spinning crown; LateUpdate compares this against mLastRank to detect changes.
	/// </summary>
	public Int32 rank = 99;
	/// <summary>
	/// Bikes sharing a groupID are skipped by every target search here, so teammates cannot hit
	/// each other.
	/// </summary>
	public Int32 groupID;
	/// <summary>
	/// Set from attribute.maxHP and copied to mInitialHP by Play.
	/// </summary>
	public Int32 HP;

	public MotorcycleTemplate template { get; private set; }
	public MotorcycleAttributeTemplate attribute { get; private set; }
	public GameWorldMap gameWorldMap { get; private set; }

    public event Action<MapElementJumpingPlatform> onHangTimeEnter;
    public event Action onHangTimeExit;
    public event Action<Motorcycle, Motorcycle, Int32> onBeAttacked;
    public event Action onTriggerAttack;
    public event Action<Boolean> onAccelerate;

    protected Transform mSelfTrans;
    protected Boolean mIsPlaying;
    protected Boolean mCanAttack = true;

	private LiteFSM mMainFSM;
	private Rigidbody mRigidbody;
	private GameObject mColliderBody;
	private Transform mChassis;
	private GameObject mAccelerateNode;
	private Transform mRearwheel;
	private Transform mFrontwheel;
	private Transform mRearwheelParent;
	private Transform mFrontwheelParent;
	private WheelCollider mRearwheelCollider;
	private WheelCollider mFrontwheelCollider;
	private Int32 mBoundaryLayerMask;
	private Int32 mWheelContactLayerMask;
	private Int32 mMotorcycleLayerMask;
	private LineRenderer mTireTrace;
	/// <summary>
	/// Lower bound on forward speed used for steering, eased toward 16 while driving so a slow bike
	/// can still move sideways.
	/// </summary>
	private Single mMinHorizontalOffsetFactor;
	private Single mFeverTimeRemaining;
	private Single mRearWheelRpmFactor = 1f;
	private GameObject mFeverEffectObject;
	private Single mAccelerateTimeRemaining;
	private Boolean mIsAccelerating;
	/// <summary>
	/// Time of the last boost that took effect; StartAccelerate ignores further kicks for 0.3 s
	/// after it.
	/// </summary>
	private Single mLastAccelerateTime;
	private ParticleSystem[] mAccelerateEffects;
	private Dictionary<String, ParticleSystem> mTireEffects = new Dictionary<String, ParticleSystem>();
	/// <summary>
	/// Copied from the platform's rocket flag at takeoff; only then are the hang-time events
	/// raised.
	/// </summary>
	private Boolean mNeedEnterHangTime;
	private MapElementJumpingPlatform mLastHitJumpingPlatform;
	/// <summary>
	/// Empty means no tire effect is playing; otherwise it is the key of the playing effect in
	/// mTireEffects.
	/// </summary>
	private String mLastPlayingTireEffectName = String.Empty;
	/// <summary>
	/// Starts at -1 so the first LateUpdate always sees a rank change.
	/// </summary>
	private Int32 mLastRank = -1;
	/// <summary>
	/// Time a target has stayed in range; it must reach the weapon's attackBufferTime before an
	/// attack fires.
	/// </summary>
	private Single mAttackBufferTime;
	private Transform mBrokenEffect;
	/// <summary>
	/// Starts at 1 so HPProgress returns HP itself before Play records the real starting HP.
	/// </summary>
	private Int32 mInitialHP = 1;
	private GameObject mShieldEffect;

	/// <summary>
	/// The template must be assigned before SetAttribute, which reads template.attributeList, and
	/// Init runs last so that the map registration and part lookups see a configured bike.
	/// </summary>
	public static T Create<T>(MotorcycleTemplate template, Int32 motorLevel, GameWorldMap gameWorldMap) where T : Motorcycle
	{
		var instance = YHUtils.Instantiate(template.prefabPath, gameWorldMap.transform).AddComponent<T>();
		instance.template = template;
		instance.SetAttribute(motorLevel);
        instance.Init(gameWorldMap);
		return instance;
	}

    protected virtual void Init(GameWorldMap map)
	{
        isFever = false;
        gameWorldMap = map;
        gameWorldMap.AddPlayer(this);
		mBoundaryLayerMask = YHUtils.NameToLayer("Road", "Boundary", "AccelerationRibbon");
		mWheelContactLayerMask = YHUtils.NameToLayer("Road", "AccelerationRibbon");
		mMotorcycleLayerMask = YHUtils.NameToLayer("Motor");
        mSelfTrans = transform;
		mRigidbody = gameObject.GetComponent<Rigidbody>();
		// Rotation is frozen so physics cannot tip the bike; FixedUpdate reads freezeRotation to
		// decide how to level it.
		mRigidbody.centerOfMass = Vector3.zero;
		mRigidbody.freezeRotation = true;
		mFrontwheel = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "frontwheel").transform;
		mRearwheel = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "rearwheel").transform;
		mFrontwheelParent = mFrontwheel.parent;
		mRearwheelParent = mRearwheel.parent;
		mRearwheelCollider = YHUtils.FindComponent<WheelCollider>(gameObject, "rearwheelCollider");
		mFrontwheelCollider = YHUtils.FindComponent<WheelCollider>(gameObject, "frontwheelCollider");
		// Rear wheel rpm is scaled by radius over 0.26 before it is compared with rpm limits; a
		// radius of 0.52 gives a factor of 2, so 400 rpm counts as 800.
		mRearWheelRpmFactor = mRearwheelCollider.radius / 0.26f;
		mRearwheelCollider.gameObject.layer = GameWorldUtils.Layer_Wheel;
		mFrontwheelCollider.gameObject.layer = GameWorldUtils.Layer_Wheel;
		// After reparenting, the wheel colliders follow the root transform, so the lean that
		// Aligning applies to mChassis does not tilt them.
		mRearwheelCollider.transform.parent = mSelfTrans;
		mFrontwheelCollider.transform.parent = mSelfTrans;

		mChassis = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "chassis").transform;
		player = Player.Create(mChassis);
		mColliderBody = YHUtils.FindGameObjectByName(mChassis.gameObject, "body");
		mColliderBody.layer = GameWorldUtils.Layer_Motor;
		gameObject.layer = GameWorldUtils.Layer_Motor;
		mAccelerateNode = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "accelerate");
		// One particle effect is created under each child of the accelerate node and stopped at
		// once; StartAccelerate and StopAccelerate toggle them.
		if (mAccelerateNode && mAccelerateNode.transform.childCount > 0)
		{
			mAccelerateEffects = new ParticleSystem[mAccelerateNode.transform.childCount];
			for (var i = 0; i < mAccelerateEffects.Length; i++)
			{
				mAccelerateEffects[i] = GameManager.PlayITOEffect("penhuo", mAccelerateNode.transform.GetChild(i)).GetComponent<ParticleSystem>();
				mAccelerateEffects[i].Stop();
			}
		}

		// Only the running state has no enter handler; Play switches into it, and the other states
		// return to it.
		mMainFSM = new LiteFSM();
		mMainFSM.Add("running", null, OnRunningUpdate, null);
		mMainFSM.Add("jumping", OnJumpingEnter, OnJumpingUpdate, null);
		mMainFSM.Add("hangTime", OnHangTimeEnter, OnHangTimeUpdate, null);
		mMainFSM.Add("outControl", OnOutControlEnter, OnOutControlUpdate, null);
	}

	/// <summary>
	/// The state machine runs before Aligning so the lean uses this frame's velocity.
	/// </summary>
	protected virtual void LateUpdate()
	{
		Single deltaTime = Time.deltaTime;

		mMainFSM.Update(deltaTime);
		Aligning(deltaTime);

		// A rank change to 0 starts an endless 360° spin on the crown; a change away from 0 stops
		// it. DOKill runs before the new tween so repeated wins do not stack rotations.
		if (rank != mLastRank)
		{
			if (rank == 0)
			{
				player.crown.enabled = true;
				player.crown.transform.DOKill();
				player.crown.transform.localRotation = Quaternion.identity;
				player.crown.transform.DOLocalRotate(new Vector3(0f, 360f, 0f), 2f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
			}
			else if (mLastRank == 0)
			{
				player.crown.transform.DOKill();
				player.crown.enabled = false;
			}
			mLastRank = rank;
			OnRankChanged();
		}
	}

	/// <summary>
	/// With rotation frozen, pitch is mapped to -180..180 and eased toward 0 while yaw and roll are
	/// zeroed; for example, 350° becomes -10°, and one step with a fixedDeltaTime of 0.02 gives
	/// -9.8°. Otherwise, during takeoff, pitch is kept and only yaw and roll are cleared.
	/// </summary>
	private void FixedUpdate()
	{
		if (mRigidbody.freezeRotation)
		{
			Single pitchAngle = mSelfTrans.eulerAngles.x;
			if (pitchAngle > 180f)
			{
				pitchAngle = pitchAngle - 360f;
			}
			mSelfTrans.eulerAngles = new Vector3(Mathf.Lerp(pitchAngle, 0f, Time.fixedDeltaTime), 0f, 0f);
		}
		else
		{
			mSelfTrans.eulerAngles = new Vector3(mSelfTrans.eulerAngles.x, 0f);
		}
	}

	protected virtual void OnDestroy()
	{
		if (gameWorldMap)
		{
			gameWorldMap.RemovePlayer(this);
		}
	}

	/// <summary>
	/// Handles one grounded frame: jump takeoff when the front wheel touches a jumping platform,
	/// otherwise steering, timers, surface effects, torque, animation and tire traces, and then an
	/// attack check that runs in either case.
	/// </summary>
	private void OnRunningUpdate(LiteFSMState state)
	{
		//接触跳台时
		if (mFrontwheelCollider.GetGroundHit(out var wheelHit) && wheelHit.collider.gameObject.layer == GameWorldUtils.Layer_AccelerationRibbon && wheelHit.collider.GetComponent<MapElement>().type == MapElementType.JumpingPlatform)
		{
			//向上起跳
			mSelfTrans.up = wheelHit.normal;
			// The bike is first tilted to the platform normal, and the forward direction after
			// that tilt becomes the launch direction.
			Vector3 startFoward = mSelfTrans.forward;
			Single radius = mRearwheelCollider.radius * mSelfTrans.lossyScale.x;
			mRearwheelCollider.GetWorldPose(out var position, out var _);
			Vector3 normal = wheelHit.normal;
			Vector3 hitPoint = wheelHit.point;
			// This is the signed distance from the rear wheel centre to the platform plane; the
			// offset moves the bike so the wheel sits exactly one radius above it, e.g. radius 0.3
			// and distance 0.1 shift it 0.2 along the normal.
			float distanceToPlane 
				= (Vector3.Dot(normal, position) - Vector3.Dot(normal, hitPoint)) / Vector3.Dot(normal, normal);
			Vector3 offset 
				= (radius - distanceToPlane) * normal;
			mSelfTrans.position += offset;
			position = position + offset;
			// If the wheel centre is still below height radius, the bike is pushed along the
			// launch direction by heightDiff divided by the sine of its angle to world forward:
			// heightDiff 0.1 with cos 0.8 moves it 0.1667.
			float heightDiff = radius - position.y;
			if (heightDiff > 0f)
			{
				float cosAngle 
					= Vector3.Dot(startFoward, Vector3.forward);
				mSelfTrans.position += startFoward * Mathf.Sqrt((heightDiff * heightDiff) / (1f - (cosAngle * cosAngle)));
			}
            // Launch velocity replaces the current one, and the constraints leave only pitch
            // rotation free.
            mRigidbody.drag = 0.1f;
			mRigidbody.velocity = startFoward * mcf_jump_sprintForce;
			mRigidbody.constraints = RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
			// The boost also adds mcf_accelerate_sprintForce along forward on top of the jump
			// velocity, unless a boost took effect within the last 0.3 s.
			StartAccelerate(mcf_accelerate_duration);
			state.Performer.NextState = "jumping";
			mLastHitJumpingPlatform = wheelHit.collider.GetComponent<MapElementJumpingPlatform>();
			mNeedEnterHangTime = mLastHitJumpingPlatform.rocket;
			StopTireEffect();
		}
		else
		{
			// Upward speed is dropped from this copy, which is written back only when steering
			// applies.
			Vector3 velocity = mRigidbody.velocity;
			if (velocity.y > 0f)
			{
				velocity.y = 0f;
			}
			//移动
			Boolean isRearWheelGrounded = mRearwheelCollider.GetGroundHit(out var rearWheelHit);
			// With deltaTime 0.02 the floor rises from 0 to 0.32 in the first frame, and it decays
			// back toward 0 when not driving.
			mMinHorizontalOffsetFactor = Mathf.Lerp(mMinHorizontalOffsetFactor, drive ? 16f : 0f, state.DeltaTime);
			Single curForwardVelocity = drive ? Mathf.Max(velocity.z, mMinHorizontalOffsetFactor) : velocity.z;
			//转弯
			if (curForwardVelocity > 0.01f)
			{
				// Sideways speed is forward speed times the clamped steering factor: a target 2
				// units right with sensitivity 0.15 gives 0.3, so at 20 forward the bike moves 6
				// sideways; 10 units or more saturates at 1.
				velocity.x = curForwardVelocity * ClampTargetX();
				mRigidbody.velocity = velocity;
			}
			//加速衰减
			if (mIsAccelerating)
			{
				// Boost and fever time only run down while on the ground, because this code runs
				// only in the running state.
				mAccelerateTimeRemaining -= state.DeltaTime;
				if (mAccelerateTimeRemaining < 0f)
				{
					StopAccelerate();
				}
			}
			if (isFever)
			{
				mFeverTimeRemaining -= state.DeltaTime;
				if (mFeverTimeRemaining < 0f)
				{
					StopFever();
				}
			}
			if (enableTireTrace)
			{
				// Drag is reset to 0.1 plus any slow-zone drag only while tire tracing is enabled.
				Single drag = 0;
				if (isRearWheelGrounded && mRearwheelCollider.rpm > 1f)
				{
					Int32 layer = rearWheelHit.collider.gameObject.layer;
					if (layer == GameWorldUtils.Layer_SlowZone)
					{
						MapElementSlowZone slowZone = rearWheelHit.collider.gameObject.GetComponent<MapElementSlowZone>();
						if (slowZone)
						{
							drag = slowZone.drag;
							PlayTireEffect(slowZone.ITOEffectName);
						}
						else
						{
							StopTireEffect();
						}
					}
					else if (layer == GameWorldUtils.Layer_Road)
					{
						PlayTireEffect(defaultTireEffectName);
					}
					else
					{
						StopTireEffect();
					}
				}
				else
				{
					StopTireEffect();
				}
				mRigidbody.drag = 0.1f + drag;
			}
			//加速
			if (drive)
			{
				mFrontwheelCollider.brakeTorque = 0f;
				// Rolling the rear wheel onto the AccelerationRibbon layer keeps triggering boosts; the
				// 0.3 s gate in StartAccelerate limits how often they kick.
				if (isRearWheelGrounded && rearWheelHit.collider.gameObject.layer == GameWorldUtils.Layer_AccelerationRibbon)
				{
					StartAccelerate(mcf_accelerate_duration);
				}
				if (mIsAccelerating)
				{
					// While boosting, full boost torque is applied until scaled rpm passes
					// mcf_accelerate_max_rpm: 400 rpm times factor 2 is 800, which is under 1000,
					// so torque stays on.
					mRearwheelCollider.motorTorque = mRearwheelCollider.rpm * mRearWheelRpmFactor > mcf_accelerate_max_rpm ? 0f : mcf_accelerate_max_motorTorque;
				}
				else
				{
					// Idling or attacking lowers the rpm cap to the idle value and also brakes the
					// front wheel once it is exceeded, holding the bike near that speed.
					Single rpmLimit = idlingDrive || player.attacking ? mcf_idle_drive_rpm : mcf_max_rpm;
					Boolean exceed = mRearwheelCollider.rpm * mRearWheelRpmFactor > rpmLimit;
					mRearwheelCollider.motorTorque = exceed ? 0f : mcf_max_motorTorque;
					if (idlingDrive || player.attacking)
					{
						if (exceed)
						{
							mFrontwheelCollider.brakeTorque = mcf_max_brakeTorque;
						}
					}
				}
			}
			else
			{
				mFrontwheelCollider.brakeTorque = mcf_max_brakeTorque;
				mRearwheelCollider.motorTorque = 0f;
				StopAccelerate();
			}
			// Animation speed is 1 while boosting, 0.5 when driving normally and 0 otherwise.
			if (mIsAccelerating)
			{
				player.aniSpeedValue = 1f;
			}
			else if (drive && !idlingDrive)
			{
				player.aniSpeedValue = 0.5f;
			}
			else
			{
				player.aniSpeedValue = 0f;
			}
			player.aniRunning = mRearwheelCollider.rpm > 0.01f;
			//绘制轮胎印
			if (enableTireTrace)
			{
				// A trace ends when the rear wheel is airborne or barely slipping; the old line
				// fades out after 5 s, and the next slipping frame starts a new one.
				if (!isRearWheelGrounded || Mathf.Abs(rearWheelHit.sidewaysSlip) <= 0.01f)
				{
					if (mTireTrace)
					{
						UnityEngine.Object.Destroy(mTireTrace.gameObject, 5f);
					}
					mTireTrace = null;
				}
				else
				{
					// Each slipping frame appends one point to the line at the rear wheel's
					// contact point.
					mTireTrace = mTireTrace ?? YHUtils.Instantiate("Effect/TireTrace/TireTrace").GetComponent<LineRenderer>();
					mTireTrace.positionCount++;
					mTireTrace.SetPosition(mTireTrace.positionCount - 1, CalcRearWheelContactPoint());
				}
			}
		}
		//攻击回合
		if (mCanAttack && mIsPlaying && player.CanAttack())
		{
			// The buffer grows by frame time while a target is found and shrinks back toward 0
			// when none is found; with a 0.5 s buffer at 60 fps, about 30 frames of contact are
			// needed before each Attack, which empties the buffer again.
			var target = DetectAttackTarget();
			if (target)
			{
				if (mAttackBufferTime >= player.weapon.attackBufferTime)
				{
					Attack(target);
					mAttackBufferTime = 0f;
				}
				else
				{
					mAttackBufferTime += Time.deltaTime;
				}
			}
			else if (mAttackBufferTime > 0f)
			{
				mAttackBufferTime -= Time.deltaTime;
				mAttackBufferTime = Mathf.Max(0f, mAttackBufferTime);
			}
		}
	}

	/// <summary>
	/// Full boost torque keeps the rear wheel spinning up the ramp.
	/// </summary>
	private void OnJumpingEnter(LiteFSMState state)
	{
		mRearwheelCollider.motorTorque = mcf_accelerate_max_motorTorque;
		mFrontwheelCollider.brakeTorque = 0f;
		player.aniRunning = true;
	}

	/// <summary>
	/// Steering continues on the ramp; once both wheels leave the ground, rotation is frozen again
	/// so FixedUpdate levels the pitch in the air.
	/// </summary>
	private void OnJumpingUpdate(LiteFSMState state)
	{
		player.aniSpeedValue = 1;
		Vector3 velocity = mRigidbody.velocity;
		velocity.x = velocity.z * ClampTargetX();
		mRigidbody.velocity = velocity;
		if (!mFrontwheelCollider.isGrounded && !mRearwheelCollider.isGrounded)
		{
			mRigidbody.freezeRotation = true;
			state.Performer.NextState = "hangTime";
		}
	}

	/// <summary>
	/// The hang-time enter event is raised only for platforms whose rocket flag was set at takeoff.
	/// </summary>
	private void OnHangTimeEnter(LiteFSMState state)
	{
		mRearwheelCollider.motorTorque = 0f;
		mFrontwheelCollider.brakeTorque = 0f;
		if (mNeedEnterHangTime && onHangTimeEnter != null)
		{
			onHangTimeEnter(mLastHitJumpingPlatform);
		}
	}

	/// <summary>
	/// Forward speed is blended toward mcf_bullet_time_velocity with TickTime as the blend factor,
	/// e.g. 20 toward 36 at 0.5 gives 28; after the configured bullet-time duration the bike
	/// returns to running.
	/// </summary>
	private void OnHangTimeUpdate(LiteFSMState state)
	{
		Vector3 velocity = mRigidbody.velocity;
		velocity.z = mcf_bullet_time_velocity;
		velocity = Vector3.Lerp(mRigidbody.velocity, velocity, state.TickTime);
		velocity.x = velocity.z * ClampTargetX();
		mRigidbody.velocity = velocity;
		if (state.TickTime > GameManager.config.BulletTime_duration)
		{
			state.Performer.NextState = "running";
			if (mNeedEnterHangTime && onHangTimeExit != null)
			{
				onHangTimeExit();
			}
		}
	}

	private void OnOutControlEnter(LiteFSMState state)
	{
		mRearwheelCollider.motorTorque = 0f;
		mFrontwheelCollider.brakeTorque = 0f;
	}

	/// <summary>
	/// Steering is suspended for 0.3 s of knockback; targetX is then reset to the current position
	/// so the bike does not swerve back.
	/// </summary>
	private void OnOutControlUpdate(LiteFSMState state)
	{
		if (state.TickTime > 0.3f)
		{
			targetX = mSelfTrans.position.x;
			state.Performer.NextState = "running";
		}
	}

	/// <summary>
	/// Records the starting HP for HPProgress and sets mIsPlaying, which the attack check requires.
	/// </summary>
	public virtual void Play()
	{
		player.InterruptAttack(true);
		mMainFSM.NextState = "running";
		mIsPlaying = true;
		mInitialHP = HP;
	}
	
	public virtual void Stop()
	{
		mIsPlaying = false;
		player.InterruptAttack(true);
	}

	public virtual void ShowEmoji(Boolean happy)
	{
	}
	
	/// <summary>
	/// Drops the bike: the chassis gets its own Rigidbody, inherits the current velocity and is
	/// kicked up and back at a point behind its origin, offsetX pushing it sideways. The wheel
	/// colliders, the main Rigidbody and this component are then destroyed, and OnDestroy
	/// unregisters the bike from the map.
	/// </summary>
	public void Death(Single offsetX = 0f)
	{
		HP = 0;
		SampleSound2D.PlayEffect("1008");
		player.crown.enabled = false;
		mChassis.GetComponent<Collider>().enabled = true;
		Rigidbody r = mChassis.gameObject.AddComponent<Rigidbody>();
		r.drag = 0.3f;
		r.mass = 200f;
		r.interpolation = RigidbodyInterpolation.Interpolate;
		r.velocity = mRigidbody.velocity;
		r.AddForceAtPosition(new Vector3(offsetX, 9f, 3f), mChassis.localToWorldMatrix.MultiplyPoint(new Vector3(0f, 0.3f, -1.5f)), ForceMode.VelocityChange);
		player.transform.parent = mSelfTrans;
		player.ExcuteDeath(mRigidbody.velocity);
		Collider[] colliders = mColliderBody.GetComponents<Collider>();
		foreach (Collider bodyCollider in colliders)
		{
			Destroy(bodyCollider);
		}
		if (mAccelerateNode)
		{
			Destroy(mAccelerateNode);
		}
		Destroy(mRearwheelCollider.gameObject);
		Destroy(mFrontwheelCollider.gameObject);
		Destroy(mRigidbody);
		Destroy(this);
	}

	/// <summary>
	/// Levels are 1-based and clamped: level 0 uses the first entry and any level past the list
	/// uses the last.
	/// </summary>
	public void SetAttribute(Int32 level)
	{
		SetAttribute(template.attributeList[Mathf.Clamp(level - 1, 0, template.attributeList.Count - 1)]);
	}

	/// <summary>
	/// Also resets HP to the template maximum, so calling this mid-race restores health.
	/// </summary>
	public void SetAttribute(MotorcycleAttributeTemplate attribute)
	{
		this.attribute = attribute;
		mcf_horizontal_sensitivity = attribute.mcf_horizontal_sensitivity;
		mcf_max_brakeTorque = attribute.mcf_max_brakeTorque;
		mcf_max_motorTorque = attribute.mcf_max_motorTorque;
		mcf_max_yaw_angle = attribute.mcf_max_yaw_angle;
		mcf_idle_drive_rpm = attribute.mcf_idle_drive_rpm;
		mcf_max_rpm = attribute.mcf_max_rpm;
		mcf_yaw_sensitivity = attribute.mcf_yaw_sensitivity;
		mcf_accelerate_duration = attribute.mcf_accelerate_duration;
		mcf_accelerate_max_motorTorque = attribute.mcf_accelerate_max_motorTorque;
		mcf_accelerate_max_rpm = attribute.mcf_accelerate_max_rpm;
		mcf_accelerate_sprintForce = attribute.mcf_accelerate_sprintForce;
		mcf_jump_sprintForce = attribute.mcf_jump_sprintForce;
        mcf_bullet_time_velocity = attribute.mcf_bullet_time_velocity;
        HP = attribute.maxHP;
	}

	/// <summary>
	/// At most one shield effect exists; its presence is what hasShield reports.
	/// </summary>
	public void AppendShield()
	{
		if (!mShieldEffect)
		{
			mShieldEffect = GameManager.PlayITOEffect("shieldrotating", transform).gameObject;
		}
	}

	/// <summary>
	/// Consumes the shield, if any, with a break effect and sound.
	/// </summary>
	public void ExpendShield()
	{
		if (mShieldEffect)
		{
			Destroy(mShieldEffect);
			mShieldEffect = null;
			GameManager.PlayITOEffect("shieldbroken", transform, 2f);
			SampleSound2D.PlayEffect("1034");
		}
	}

	/// <summary>
	/// Capacity values other than acc and fever start nothing.
	/// </summary>
	public void StartCapacity()
	{
		switch (template.capacity)
		{
			case MotorCapacity.acc:
				StartAccelerate(template.capacityDuration);
				break;
			case MotorCapacity.fever:
				StartFever(template.capacityDuration);
				break;
		}
	}

	public void StartFever()
	{
		StartFever(attribute.feverDuration);
	}

	/// <summary>
	/// Fever time is overwritten while boost time takes the larger value; the effect object is
	/// created only when fever was not already on, so repeated calls just refresh the timer.
	/// </summary>
	public void StartFever(Single duration)
	{
		mFeverTimeRemaining = duration;
		StartAccelerate(duration);
		if (!isFever)
		{
			isFever = true;
			mFeverEffectObject = GameManager.PlayITOEffect("wudi", transform).gameObject;
		}
	}
	
	/// <summary>
	/// Remaining time grows to the larger value even inside the 0.3 s gate. Past the gate, each
	/// call adds mcf_accelerate_sprintForce along forward and raises onAccelerate(true), so a call
	/// 0.2 s after the last kick only extends the time.
	/// </summary>
	public void StartAccelerate(Single duration)
	{
		mAccelerateTimeRemaining = Mathf.Max(duration, mAccelerateTimeRemaining);
		if (Time.time - mLastAccelerateTime > 0.3f)
		{
			if (!mIsAccelerating)
			{
				mIsAccelerating = true;
				if (mAccelerateEffects != null)
				{
					for (var i = 0; i < mAccelerateEffects.Length; i++)
					{
						mAccelerateEffects[i].Play();
					}
				}
			}
			mLastAccelerateTime = Time.time;
			mRigidbody.velocity += mSelfTrans.forward * mcf_accelerate_sprintForce;
			onAccelerate?.Invoke(true);
		}
	}

    /// <summary>
    /// Fever absorbs the hit entirely and a shield absorbs one hit; otherwise HP drops, the attack
    /// is interrupted and the bike keeps 85% of its speed. Smoke starts once the HP ratio falls
    /// below the configured threshold. The event's aggressor is null.
    /// </summary>
    public void BeAttacked(Int32 ATK)
    {
        if (isFever)
        {
            onBeAttacked?.Invoke(this, null, 0);
            return;
        }
        if (hasShield)
        {
            ExpendShield();
            onBeAttacked?.Invoke(this, null, 0);
            return;
        }
        player.InterruptAttack(true);
        HP = Mathf.Max(HP - ATK, 0);
        SampleSound2D.PlayEffect("1007");
        onBeAttacked?.Invoke(this, null, 0);
        if (HP > 0)
        {
            Vector3 velocity = mRigidbody.velocity * 0.85f;
            player.Hurt(false, velocity);
            mRigidbody.velocity = velocity;
            if (HPProgress < GameManager.config.Motorcycle_BrokenEffect_HP_Ratio 
                && mBrokenEffect == null)
            {
                mBrokenEffect = GameManager.PlayITOEffect("SmokeDarkSoftTrail", transform);
            }
        }
        else
        {
            Death();
        }
    }
    
    protected virtual void OnRankChanged()
	{
	}
    
	/// <summary>
	/// The hit effect plays even when fever or a shield absorbs the hit. A weapon with an empty
	/// prefabPath knocks the bike out of control, adding 12 to sideways speed away from the
	/// aggressor; at zero HP the death push of 2 also points away from it.
	/// </summary>
	protected virtual void BeAttacked(Motorcycle aggressor, Vector3 hitPoint, Int32 combo)
	{
		Boolean right = aggressor.transform.position.x - mSelfTrans.position.x > 0f;
		GameManager.PlayITOEffect(aggressor.player.weapon.hitEffect, mChassis, 1f).position 
			= aggressor.player.weapon.hitEffectToHead ? player.hatMountPoint.position : hitPoint;
		if (isFever)
		{
			onBeAttacked?.Invoke(this, aggressor, combo);
			return;
		}
		if (hasShield)
		{
			ExpendShield();
			onBeAttacked?.Invoke(this, aggressor, combo);
			return;
		}
		player.InterruptAttack(true);
		HP = Mathf.Max(HP - aggressor.player.weaponAttribute.ATK, 0);
		SampleSound2D.PlayEffect("1007");
		onBeAttacked?.Invoke(this, aggressor, combo);
		if (HP > 0)
		{
			Vector3 velocity = mRigidbody.velocity * 0.85f;
			if (aggressor.player.weapon.prefabPath == String.Empty)
			{
				mMainFSM.NextState = "outControl";
				velocity.x += right ? -12 : 12;
				player.mainAnimator.Play("drive");
			}
			else
			{
				player.Hurt(right, velocity);
			}
			mRigidbody.velocity = velocity;
			if (HPProgress < GameManager.config.Motorcycle_BrokenEffect_HP_Ratio 
				&& mBrokenEffect == null)
			{
				mBrokenEffect = GameManager.PlayITOEffect("SmokeDarkSoftTrail", transform);
			}
		}
		else
		{
			Boolean left = aggressor.transform.position.x - mSelfTrans.position.x < 0f;
			Death(left ? 2 : -2);
		}
	}

	/// <summary>
	/// Only the nearest hit counts, and only if it has a Rigidbody carrying a Motorcycle of another
	/// group.
	/// </summary>
	private Motorcycle Linecast(Vector3 origin, Vector3 destination, out RaycastHit hitInfo)
	{
		if (Physics.Linecast(origin, destination, out hitInfo, mMotorcycleLayerMask) && hitInfo.rigidbody)
		{
			Motorcycle mtc = hitInfo.rigidbody.GetComponent<Motorcycle>();
			if (mtc && mtc.groupID != groupID)
			{
				return mtc;
			}
		}
		return null;
	}

	/// <summary>
	/// Lines start 0.5 above the rider in its local space and end at origin plus each direction, so
	/// a direction's length sets its reach; the first direction that hits wins.
	/// </summary>
	private Motorcycle DetectAttackTarget()
	{
		RaycastHit hitInfo;
		var origin = player.transform.localToWorldMatrix.MultiplyPoint(new Vector3(0f, 0.5f, 0f));
		for (Int32 i = 0, length =  player.attackDetectDirections.Length; i < length; i++)
		{
			var target = Linecast(origin, origin + player.attackDetectDirections[i], out hitInfo);
			if (target)
			{
				return target;
			}
		}
		return null;
	}

	/// <summary>
	/// The callback handed to player.Attack resolves hits with the combo value it receives; a stick
	/// weapon uses the reference point and attack distance, and other weapons hit the chosen target
	/// directly.
	/// </summary>
	public void Attack(Motorcycle target)
	{
		onTriggerAttack?.Invoke();
		Boolean right = target.transform.position.x - mSelfTrans.position.x > 0f;
		player.Attack(target, (combo) =>
		{
			if (player.weapon.type == WeaponType.stick)
			{
				Vector3 origin = player.attackRefPoint.position;
				Single distance = player.weaponAttribute.attackDistance;
				if (player.weapon.attackMultipleTargets)
				{
					// At most 8 colliders inside the sphere are examined.
					Collider[] candidates = new Collider[8];
					Int32 length = Physics.OverlapSphereNonAlloc(origin, distance, candidates, mMotorcycleLayerMask, QueryTriggerInteraction.Ignore);
					for (Int32 i = 0; i < length; i++)
					{
						Motorcycle mtc = candidates[i].GetComponentInParent<Motorcycle>();
						if (mtc && mtc.groupID != groupID)
						{
							mtc.BeAttacked(this, Vector3.zero, combo);
						}
					}
				}
				else
				{
					// Eight lines fan out from 0.5236 rad in 0.2618 rad steps up to 2.3562 rad;
					// sine stays positive, so all lines lean toward the target's side, while
					// cosine turns negative after the fourth, so later lines reach backward.
					var offsetOfXAxis = !right ? -distance : distance;
					Matrix4x4 matrix = player.attackRefPoint.localToWorldMatrix;
					Vector3 end;
					RaycastHit hitInfo;
					var angle = 0.5235988f;
					for (Int32 i = 0; i < 8; i++)
					{
						end = matrix.MultiplyPoint(new Vector3(Mathf.Sin(angle) * offsetOfXAxis, 0f, Mathf.Cos(angle) * distance));
						angle += 0.2617994f;
						Motorcycle mtc = Linecast(origin, end, out hitInfo);
						if (mtc)
						{
							mtc.BeAttacked(this, hitInfo.point, combo);
							if (player.weapon.prefabPath == String.Empty)
							{
								// A hit with an empty weapon prefabPath nudges this bike's target
								// 1.5 away from the victim.
								targetX += !right ? 1.5f : -1.5f;
							}
							break;
						}
					}
				}
			}
			else
			{
				// The hit point is placed 0.3 from the target's spine toward the attacker.
				if (target && target.HP > 0 && target.player)
				{
					var hitPoint = target.player.spinePoint.position;
					var source = player.spinePoint.position;
					target.BeAttacked(this, hitPoint + (source - hitPoint).normalized * 0.3f, combo);
				}
			}
		});
	}

	/// <summary>
	/// Lean comes from sideways speed: velocity.x 2 with sensitivity 8 gives 16° (capped at
	/// mcf_max_yaw_angle), so the chassis yaws 4° and rolls -16°, and aniTurnValue becomes 16/30 ≈
	/// 0.53 with a 30° cap.
	/// </summary>
	private void Aligning(Single deltaTime)
	{
		Single angle = Mathf.Clamp(mRigidbody.velocity.x * mcf_yaw_sensitivity, -mcf_max_yaw_angle, mcf_max_yaw_angle);
		mChassis.localRotation = Quaternion.Slerp(mChassis.localRotation, Quaternion.Euler(0, angle * 0.25f, -angle), deltaTime * 8f);
		angle = mChassis.localEulerAngles.z;
		if (angle > 180f)
		{
			angle = angle - 360f;
		}
		player.aniTurnValue = -angle / mcf_max_yaw_angle;
		float wheelRotateFactor = 6f * deltaTime;
		// Wheel meshes turn by rpm times 6·deltaTime, clamped to 16° per frame.
		mFrontwheel.localRotation = mFrontwheel.localRotation * Quaternion.Euler(Mathf.Clamp(mFrontwheelCollider.rpm * wheelRotateFactor, -16f, 16f), 0, 0);
		mRearwheel.localRotation = mRearwheel.localRotation * Quaternion.Euler(Mathf.Clamp(mRearwheelCollider.rpm * wheelRotateFactor, -16f, 16f), 0, 0);
	}

	/// <summary>
	/// The boundary X is pulled 0.675 back from the hit toward the bike: a right wall at 5 gives
	/// 4.325. If the ray hits nothing, 0 is returned and used as that bound.
	/// </summary>
	private Single CalcBoundaryPoint(Vector3 dir)
	{
		Vector3 origin = mSelfTrans.localToWorldMatrix.MultiplyPoint(new Vector3(0f, 0.25f, 0f));
		if (Physics.Raycast(origin, dir, out var hitInfo, Single.MaxValue, mBoundaryLayerMask))
		{
			return hitInfo.point.x - dir.x * 0.675f;
		}
		return 0f;
	}

	/// <summary>
	/// Returns a point 0.01 above the road along the wheel's up axis, or Vector3.zero when nothing
	/// is below.
	/// </summary>
	private Vector3 CalcRearWheelContactPoint()
	{
		RaycastHit hitInfo;
		Vector3 down = mRearwheelParent.localToWorldMatrix.MultiplyVector(Vector3.down);
		if (Physics.Raycast(mRearwheel.position, down, out hitInfo, Single.MaxValue, mWheelContactLayerMask))
		{
			return hitInfo.point - down * 0.01f;
		}
		return Vector3.zero;
	}

	/// <summary>
	/// This is the only place onAccelerate(false) is raised, and only when a boost was active.
	/// </summary>
	private void StopAccelerate()
	{
		if (mIsAccelerating)
		{
			mIsAccelerating = false;
			onAccelerate?.Invoke(false);
			if (mAccelerateEffects != null)
			{
				for (var i = 0; i < mAccelerateEffects.Length; i++)
				{
					mAccelerateEffects[i].Stop();
				}
			}
		}
	}

	private void StopFever()
	{
		if (isFever)
		{
			isFever = false;
			if (mFeverEffectObject)
			{
				Destroy(mFeverEffectObject);
			}
		}
	}

	/// <summary>
	/// Each effect name gets one cached particle system created on first use; switching names stops
	/// the previous one, and an empty name only stops.
	/// </summary>
	private void PlayTireEffect(String effectName)
	{
		if (mLastPlayingTireEffectName != effectName)
		{
			StopTireEffect();
			if (effectName != String.Empty)
			{
				if (!mTireEffects.ContainsKey(effectName))
				{
					mTireEffects[effectName] = GameManager.PlayITOEffect(effectName, transform).GetComponent<ParticleSystem>();
				}
				mTireEffects[effectName].Play();
				mLastPlayingTireEffectName = effectName;
			}
		}
	}

	/// <summary>
	/// Stops emitting but lets live particles finish.
	/// </summary>
	private void StopTireEffect()
	{
		if (mLastPlayingTireEffectName != String.Empty)
		{
			mTireEffects[mLastPlayingTireEffectName].Stop(true, ParticleSystemStopBehavior.StopEmitting);
			mLastPlayingTireEffectName = String.Empty;
		}
	}

	/// <summary>
	/// Writes the clamped target back into targetX, so steering can never aim past a wall; two
	/// boundary raycasts run per call.
	/// </summary>
	private Single ClampTargetX()
	{
		targetX = Mathf.Clamp(targetX, CalcBoundaryPoint(Vector3.left), CalcBoundaryPoint(Vector3.right));
		return Mathf.Clamp((targetX - mSelfTrans.position.x) * mcf_horizontal_sensitivity, -1f, 1f);
	}

  public bool isFever { get; private set; }
  /// <summary>
  /// Uses Unity's object-to-bool conversion, so a destroyed effect also reads as no shield.
  /// </summary>
  public bool hasShield { get { return mShieldEffect; } }
  /// <summary>
  /// Current HP over the HP recorded at Play, e.g. 30 of 100 gives 0.3.
  /// </summary>
  public float HPProgress { get { return (float)HP / mInitialHP; } }
	public LiteFSM mainFSM { get { return mMainFSM; } }
	public Rigidbody mainRigidbody { get { return mRigidbody; } }
}
