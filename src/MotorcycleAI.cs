/*
 * Drives a computer-controlled rival. A three-state machine (running, turning, aligning) probes
 * the road with box casts every LateUpdate and sets targetX. The same LateUpdate compares the
 * rival's z with the host's z: it stops driving when the rival is too far ahead, and otherwise
 * scales mcf_max_rpm from the host's value. Create picks a random motorcycle template, then InitAI
 * copies tuning from the AI template and randomizes weapon, hat, suit and the ability to strike
 * back. host must be assigned before Play, which reads its position.
 */
using DG.Tweening;
using UnityEngine;
using ALVOFEN;

public class MotorcycleAI : Motorcycle
{
	public MotorcycleHost host;

	private int mBoxCastForwardLayerMask;

	private int mBoxCastHorizontalLayerMask;

	private Vector3 mBoxCastSize;

	private bool mCanBeatback;

	private int mBeAttackTimes;

	private float mMaxPursuitPos;

	private float mBoxCastDistance;

	private float mPursuitDistance;

	private float mPursuitWidth;

	private float mSpeedScale;

	private float mIdlingScale;

	private float mSprintScale;

	private float mWaitingDistance;

	private MeshRenderer mRankMeshRender;

	private Material mRankMaterial;

	private Transform mEmojiTransform;

	private Material mEmojiMaterial;

	private LiteFSM mAIControllerFSM;

	private bool mIsTurnLeft;

	/// <summary>
	/// Returns the z gap to the nearest hit ahead, or 99999 when nothing is hit, so a clear road
	/// never compares as closer than mBoxCastDistance.
	/// </summary>
	private float forwardHitDistance
	{
		get
		{
			RaycastHit hitInfo;
			return (!BoxCast(Vector3.forward, out hitInfo, mBoxCastForwardLayerMask)) ? 99999f : (hitInfo.point.z - mSelfTrans.position.z);
		}
	}

	/// <summary>
	/// Sideways casts use the horizontal mask, which adds Boundary and AccelerationRibbon but not
	/// Obstacle, so road edges also limit turning; with no hit the result is 99999.
	/// </summary>
	private float leftHitDistance
	{
		get
		{
			RaycastHit hitInfo;
			return (!BoxCast(Vector3.left, out hitInfo, mBoxCastHorizontalLayerMask)) ? 99999f : (mSelfTrans.position.x - hitInfo.point.x);
		}
	}

	private float rightHitDistance
	{
		get
		{
			RaycastHit hitInfo;
			return (!BoxCast(Vector3.right, out hitInfo, mBoxCastHorizontalLayerMask)) ? 99999f : (hitInfo.point.x - mSelfTrans.position.x);
		}
	}

	public AITemplate aiTemplate
	{
		get;
		private set;
	}

	public static MotorcycleAI Create(GameWorldMap gameWorldMap, AITemplate template)
	{
		MotorcycleTemplate motorTemplate = template.motorList[Random.Range(0, template.motorList.Count)];
		MotorcycleAI motorcycleAI = Create<MotorcycleAI>(motorTemplate, template.motorLevel, gameWorldMap);
		motorcycleAI.InitAI(template);
		return motorcycleAI;
	}

	private void InitAI(AITemplate ai)
	{
		aiTemplate = ai;
		mBoxCastDistance = aiTemplate.radarCastDistance;
		mPursuitDistance = aiTemplate.pursuitDistance;
		mPursuitWidth = aiTemplate.pursuitWidth;
		mSpeedScale = aiTemplate.speedScale;
		mIdlingScale = aiTemplate.idlingScale;
		mSprintScale = aiTemplate.sprintScale;
		// These are half extents, so the box is 1 wide, 20 tall and 1.6 deep.
		mBoxCastSize = new Vector3(0.5f, 10f, 0.8f);
		player.SetWeapon(ai.weaponList[Random.Range(0, ai.weaponList.Count)], ai.weaponLevel);
		player.hat = ai.hatList[Random.Range(0, ai.hatList.Count)];
		player.suit = ai.suitList[Random.Range(0, ai.suitList.Count)];
		// attackPossibility acts as a percentage: with 30, Random.Range(0, 100) yields 0..99, so
		// 30 of the 100 values make this true.
		mCanBeatback = ai.attackPossibility > Random.Range(0, 100);
		// A hurtToBeatBack of zero or less lets a rival that can strike back attack from the
		// start; otherwise BeAttacked enables it later.
		mCanAttack = (mCanBeatback && ai.hurtToBeatBack <= 0);
	}

	protected override void Init(GameWorldMap map)
	{
		base.Init(map);
		groupID = 1;
		mBoxCastForwardLayerMask = YHUtils.NameToLayer("Motor", "Vehicle", "Walker", "Obstacle");
		mBoxCastHorizontalLayerMask = YHUtils.NameToLayer("Motor", "Vehicle", "Walker", "Boundary", "AccelerationRibbon");
		mAIControllerFSM = new LiteFSM();
		mAIControllerFSM.Add("running", null, OnRunningUpdate, null);
		mAIControllerFSM.Add("turning", null, OnTurningUpdate, null);
		mAIControllerFSM.Add("aligning", null, OnAligningUpdate, null);
		targetX = mSelfTrans.position.x;
		string path = (Application.systemLanguage != SystemLanguage.Chinese) ? "Entities/Information/ranking_en" : "Entities/Information/ranking_cn";
		mRankMeshRender = YHUtils.Instantiate(path, mSelfTrans).GetComponent<MeshRenderer>();
		mRankMaterial = mRankMeshRender.material;
		// Pursuit speed matching stops once the host passes this z, a fraction of the map length.
		mMaxPursuitPos = map.length * GameManager.config.Pursuit_Range;
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();
		mAIControllerFSM.Update(Time.deltaTime);
		if (host != null)
		{
			Vector3 hostPosition = host.transform.position;
			Vector3 selfPosition = mSelfTrans.position;
			float leadDistance = selfPosition.z - hostPosition.z;
			// mWaitingDistance is set in Play; a rival leading by more than that stops driving
			// until the host catches up.
			if (leadDistance > mWaitingDistance)
			{
				drive = false;
			}
			else
			{
				drive = true;
				if (hostPosition.z < mMaxPursuitPos && Mathf.Abs(leadDistance) < mPursuitDistance && Mathf.Abs(selfPosition.x - hostPosition.x) < mPursuitWidth)
				{
					// Example: host rpm R, rival 5 behind (leadDistance -5), mPursuitDistance 10,
					// mSprintScale 1.5 gives Lerp(1, 1.5, 0.5) = 1.25R; a rival ahead uses
					// mIdlingScale instead, and at zero gap the factor is 1.
					mcf_max_rpm = host.attribute.mcf_max_rpm * Mathf.Lerp(1f, (!(leadDistance > 0f)) ? mSprintScale : mIdlingScale, Mathf.Abs(leadDistance) / mPursuitDistance);
				}
				else
				{
					mcf_max_rpm = host.attribute.mcf_max_rpm * mSpeedScale;
				}
			}
		}
	}

	protected override void OnRankChanged()
	{
		if (rank == 0)
		{
			mRankMeshRender.enabled = false;
			return;
		}
		mRankMeshRender.enabled = true;
		// Atlas cells are two columns 0.36 apart and rows 0.125 down; for example, rank 3 gives
		// offset (0.36, -0.125).
		mRankMaterial.mainTextureOffset = new Vector2((rank % 2) * 0.36f, -0.125f * (rank / 2));
	}

	protected override void BeAttacked(Motorcycle aggressor, Vector3 hitPoint, int combo)
	{
		base.BeAttacked(aggressor, hitPoint, combo);
		// Hits are counted only when mCanBeatback is set; once the count reaches hurtToBeatBack,
		// attacking stays enabled.
		if (mCanBeatback && ++mBeAttackTimes >= aiTemplate.hurtToBeatBack)
		{
			mCanAttack = true;
		}
		if (HP <= 0)
		{
			mRankMeshRender.enabled = false;
			Object.Destroy(base.gameObject, 8f);
		}
	}

	private bool BoxCast(Vector3 direction, out RaycastHit hitInfo, int layerMask)
	{
		Vector3 position = mSelfTrans.position;
		// Puts the box centre at half its height plus 0.25, so its bottom stays 0.25 above y = 0
		// whatever the bike's height.
		position.y = mBoxCastSize.y + 0.25f;
		return Physics.BoxCast(position, mBoxCastSize, direction, out hitInfo, Quaternion.identity, mBoxCastDistance, layerMask);
	}

	private void OnRunningUpdate(LiteFSMState state)
	{
		// While running, targetX eases toward the current x so steering settles.
		targetX = Mathf.Lerp(targetX, mSelfTrans.position.x, state.TickTime);
		if (forwardHitDistance < mBoxCastDistance)
		{
			float leftDistance = leftHitDistance;
			float rightDistance = rightHitDistance;
			// Turns only if one side has more than 1 unit free, choosing the wider side; a tie
			// picks right.
			if (leftDistance > 1f || rightDistance > 1f)
			{
				mIsTurnLeft = (leftDistance > rightDistance);
				state.Performer.NextState = "turning";
			}
		}
		else if (Mathf.Abs(mSelfTrans.position.x) > 3.5f)
		{
			// With a clear road but more than 3.5 from centre, it heads back toward centre if that
			// side has over 1.5 free.
			mIsTurnLeft = (mSelfTrans.position.x > 0f);
			if (mIsTurnLeft)
			{
				if (leftHitDistance > 1.5f)
				{
					state.Performer.NextState = "aligning";
				}
			}
			else if (rightHitDistance > 1.5f)
			{
				state.Performer.NextState = "aligning";
			}
		}
	}

	private void OnTurningUpdate(LiteFSMState state)
	{
		float forwardDistance = forwardHitDistance;
		if (forwardDistance < mBoxCastDistance)
		{
			// Steering grows with time in the state, reaching full after 0.5 s, and with obstacle
			// closeness; for example, cast distance 10 and hit at 4 give 0.6, shifting targetX 3
			// units; Max keeps at least 0.03 of that.
			float turnFactor = Mathf.Clamp01(state.TickTime * 2f) * Mathf.Max(0.3f, mBoxCastDistance - forwardDistance) / mBoxCastDistance;
			if (mIsTurnLeft)
			{
				if (leftHitDistance < 1f)
				{
					state.Performer.NextState = "running";
				}
				else
				{
					targetX = mSelfTrans.position.x - turnFactor * 5f;
				}
			}
			else if (rightHitDistance < 1f)
			{
				state.Performer.NextState = "running";
			}
			else
			{
				targetX = mSelfTrans.position.x + turnFactor * 5f;
			}
		}
		else
		{
			state.Performer.NextState = "running";
		}
	}

	private void OnAligningUpdate(LiteFSMState state)
	{
		// Returns to running once within 3 of centre or once forwardHitDistance no longer exceeds
		// mBoxCastDistance.
		if (!(Mathf.Abs(mSelfTrans.position.x) > 3f) || !(forwardHitDistance > mBoxCastDistance))
		{
			state.Performer.NextState = "running";
			return;
		}
		// Eases targetX toward x = 3 or -3, on the side the bike is already on.
		targetX = Mathf.Lerp(targetX, (!mIsTurnLeft) ? (-3) : 3, state.TickTime);
		if (mIsTurnLeft)
		{
			if (leftHitDistance < 1f)
			{
				state.Performer.NextState = "running";
			}
		}
		else if (rightHitDistance < 1f)
		{
			state.Performer.NextState = "running";
		}
	}

	public override void Play()
	{
		base.Play();
		mAIControllerFSM.NextState = "running";
		// Offsets the waiting distance by the starting lead: starting 20 ahead with
		// waitingDistance 30 makes the rival wait when more than 50 ahead.
		mWaitingDistance = aiTemplate.waitingDistance + (base.transform.position.z - host.transform.position.z);
	}

	public override void Stop()
	{
		base.Stop();
		mRankMeshRender.enabled = false;
		// Destroys the rival at once if it is more than 5 behind the host, otherwise after 5 s.
		Object.Destroy(base.gameObject, (!(host.transform.position.z - mSelfTrans.position.z > 5f)) ? 5 : 0);
	}

	public override void ShowEmoji(bool happy)
	{
		// The emoji object is created on first use and reused afterwards.
		if (!mEmojiTransform)
		{
			mEmojiTransform = YHUtils.Instantiate("Entities/Information/emoji", mSelfTrans).transform;
			mEmojiMaterial = mEmojiTransform.GetComponent<MeshRenderer>().material;
			mEmojiTransform.localScale = Vector3.zero;
		}
		// Killing running tweens lets repeated calls restart the pop: a 0.3 s grow, then a 0.1 s
		// shrink after a 1 s delay, both unaffected by Time.timeScale.
		mEmojiTransform.DOKill();
		mEmojiTransform.DOScale(1f, 0.3f).SetEase(Ease.OutBack).SetUpdate(isIndependentUpdate: true);
		mEmojiTransform.DOScale(0f, 0.1f).SetEase(Ease.Linear).SetUpdate(isIndependentUpdate: true)
			.SetDelay(1f);
		// Picks one of four columns; happy shifts down by 0.5, plus 0 or 0.25, so each mood uses
		// eight cells.
		mEmojiMaterial.mainTextureOffset = new Vector2(Random.Range(0, 4) * 0.25f, (0f - ((!happy) ? 0f : 0.5f)) - Random.Range(0, 2) * 0.25f);
	}
}
