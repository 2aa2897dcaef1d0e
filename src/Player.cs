/*
 * Drives one rider model: it equips weapon, suit and hat models, feeds driving and IK values to
 * the Animator, and plays attacks. A caller checks CanAttack, then calls Attack with a target and
 * a hit callback. Attack picks a motion and starts a stick or gun coroutine that turns the weapon
 * toward the target's side, waits the motion's trigger delay, fires the callback and then resets
 * attack state. Gun attacks rerun the coroutine once per shot, while Hurt knocks the hat off and
 * ExcuteDeath hands the rig over to physics and removes the component.
 */
using UnityEngine;
using System.Collections;

public class Player : MonoBehaviour
{
	/// <summary>
	/// AddComponent on an active object runs Awake at once, so the returned Player already has its
	/// mount points, crown and animator hashes set up.
	/// </summary>
	static public Player Create(Transform parent)
	{
		return YHUtils.Instantiate ("Entities/Player/player", parent).AddComponent<Player> ();
	}

	public Transform ikTarget;
	public IKType ikType;
	public Transform attackRefPoint;
	public MeshRenderer crown;

	/// <summary>
	/// Raised when a gun burst ends with all its shots fired, passing the weapon's attack interval
	/// as the cooldown length.
	/// </summary>
	public System.Action<float> onGunAttackOver;
	/// <summary>
	/// Raised between gun shots with the shots fired so far and the burst total, e.g. (1, 3) then
	/// (2, 3) for a three-shot weapon.
	/// </summary>
	public System.Action<int,int> onGunAttack;

	/// <summary>
	/// True from Attack until the attack coroutine finishes or InterruptAttack runs.
	/// </summary>
	public bool attacking;

	private GameObject			mWeaponObject;
	private MeleeWeaponTrail	mWeaponTrail;
	private GameObject			mWeaponFireEffectObject;

	/// <summary>
	/// Offsets in the rider's local XZ plane, each as long as the weapon's attack distance, rebuilt
	/// by SetWeapon.
	/// </summary>
	public Vector3[]			attackDetectDirections;

	private SuitTemplate		mSuitTemplate;

	private GameObject			mHat;
	private HatTemplate			mHatTemplate;
	public Transform			hatMountPoint;

	/// <summary>
	/// Shots already fired in the current gun burst; also the index passed to the hit callback.
	/// </summary>
	private	int					mAttackTimes;

	private	Motorcycle			mAttackTarget;
	private	System.Action<int>	mAttackTrigger;

	private	WeaponMotionTemplate		mAttackMotion;

	private	Transform	mBip001Spine;
	private	Transform	mLeftWeaponMountPoint;
	private	Transform	mRightWeaponMountPoint;
	private Transform	mLastAttackEffect;

	private	int			mSpeedValueID = -1;
	private	int			mTurnValueID = -1;
	private	int			mRunningID = -1;
	private	int			mAniMirrorID = -1;
	private	int			mDriveStateID = -1;
	private	int			mShootingID = -1;

	private Animator	mAnimator;

	/// <summary>
	/// Start or end time of the last attack; CanAttack measures the cooldown from it, and 0 lets
	/// the next attack through at once.
	/// </summary>
	private	float		mLastAttackTime;

	public float aniSpeedValue
	{
		set
		{
			// Damped over 0.15 seconds, so the parameter eases toward the value and has to be set
			// every frame to settle.
			mAnimator.SetFloat (mSpeedValueID, value, 0.15f, Time.deltaTime);
		}
	}

	public float aniTurnValue
	{
		set { mAnimator.SetFloat(mTurnValueID, value); }
	}

	public bool aniRunning
	{
		set { mAnimator.SetBool(mRunningID, value); }
	}

	public Animator mainAnimator { get { return mAnimator; } }

	public Transform rockectMountPoint { get { return YHUtils.FindGameObjectByNameInAllChildren (gameObject, "weaponRocket").transform; } }

	public Transform spinePoint{ get{ return mBip001Spine; } }

	public WeaponTemplate weapon { get; private set; }
	public WeaponAttributeTemplate weaponAttribute { get; private set; }

	public bool weaponVisiable
	{
		get
		{
			return mWeaponObject && mWeaponObject.activeSelf;
		}

		set
		{
			if (mWeaponObject) mWeaponObject.SetActive (value);
		}
	}

	public SuitTemplate suit
	{
		get { return mSuitTemplate; }

		set
		{
			if (value != null)
			{
				mSuitTemplate = value;
				// Reading material gives this renderer its own material instance before the suit
				// texture from Resources is applied.
				YHUtils.FindGameObjectByName(gameObject, "SkinMesh").GetComponent<SkinnedMeshRenderer>().material.mainTexture = Resources.Load<Texture> (mSuitTemplate.texPath);
			} else
			{
				// A null suit only logs an error and keeps the current suit.
				Debug.LogError ("角色套装不能为空!!!");
			}
		}
	}

	public HatTemplate hat
	{
		get { return mHatTemplate; }

		set
		{
			// Assigning the current template again does nothing; a new one replaces the old hat
			// model, and null just removes it.
			if (mHatTemplate != value)
			{
				mHatTemplate = value;

				if (mHat) Destroy (mHat);

				if (mHatTemplate != null)
				{
					mHat = YHUtils.Instantiate (mHatTemplate.prefabPath, hatMountPoint);
				}
			}
		}
	}

	protected virtual void Awake()
	{
		attackRefPoint = YHUtils.AddChild (new GameObject("__AttackRefPoint"), transform).transform;
		hatMountPoint = YHUtils.FindGameObjectByNameInAllChildren (gameObject, "Hat").transform;
		mBip001Spine = YHUtils.FindGameObjectByNameInAllChildren (gameObject, "Bip001 Spine").transform;

		crown = YHUtils.Instantiate ("Entities/Information/crown", hatMountPoint).GetComponent<MeshRenderer>();
		crown.enabled = false;

		mAnimator = GetComponent<Animator> ();

		mSpeedValueID = Animator.StringToHash("SpeedValue");
		mTurnValueID = Animator.StringToHash("TurnValue");
		mRunningID = Animator.StringToHash("Running");
		mAniMirrorID = Animator.StringToHash("AniMirror");
		mShootingID = Animator.StringToHash ("Shooting");

		// Full-path hash of the driving state, which CanAttack compares with the current state of
		// layer 0.
		mDriveStateID = Animator.StringToHash("Base Layer.drive");
	}

	private void OnAnimatorIK(int layerIndex)
	{
		// Only acts while ikTarget is set: with no hand IK the head and body half-turn toward the
		// target; otherwise the head looks fully, the body stays, and the chosen hand is pulled
		// halfway toward it.
		if (ikTarget)
		{
			mAnimator.SetLookAtPosition (ikTarget.transform.position);

			if (ikType == IKType.none)
			{
				mAnimator.SetLookAtWeight(1f, 0.5f, 0.5f);
			} else
			{
				mAnimator.SetLookAtWeight(1f, 0f, 1f);

				AvatarIKGoal ikMode = ikType == IKType.leftHand ? AvatarIKGoal.LeftHand : AvatarIKGoal.RightHand;
				mAnimator.SetIKPosition (ikMode, ikTarget.transform.position);
				mAnimator.SetIKPositionWeight (ikMode, 0.5f);
			}
		}
	}

	public void SetWeapon(ShopDataWeapon shopDataWeapon)
	{
		SetWeapon (shopDataWeapon.template, shopDataWeapon.attribute);
	}

	public void SetWeapon(WeaponTemplate weaponTemplate, int weaponLevel)
	{
		// weaponLevel is 1-based and clamped to the list: with three attribute entries, level 0
		// uses index 0 and level 5 uses index 2.
		SetWeapon (weaponTemplate, weaponTemplate.attributeList[Mathf.Clamp(weaponLevel - 1, 0, weaponTemplate.attributeList.Count - 1)]);
	}

	public void SetWeapon(WeaponTemplate template, WeaponAttributeTemplate attribute)
	{
		weapon = template;
		weaponAttribute = attribute;

		// DestroyImmediate takes the old model out of the hierarchy now, before the mount points
		// below are searched, rather than at frame end.
		if (mWeaponObject) DestroyImmediate (mWeaponObject);

		mWeaponFireEffectObject = null;

		float attackRange = attribute.attackDistance;

		if (template.type == WeaponType.gun)
		{
			mLeftWeaponMountPoint = YHUtils.FindGameObjectByNameInAllChildren (gameObject, "weaponGunL").transform;
			mRightWeaponMountPoint = YHUtils.FindGameObjectByNameInAllChildren (gameObject, "weaponGunR").transform;

			attackDetectDirections = new Vector3[11];  // 11 directions, 60° from 60 to 120

			float anglePart = 60f / (attackDetectDirections.Length - 1);  // 6 = 60/10

			for (int i = 0, imax = attackDetectDirections.Length; i < imax; i++)
			{
				// Example with range 5: i = 5 gives 90 degrees and the offset (0, 0, 5) along
				// local +z; i = 0 gives about (2.5, 0, 4.33).
				float angle = (60f + i * anglePart) * Mathf.Deg2Rad;
				attackDetectDirections[i] = new Vector3 (Mathf.Cos(angle) * attackRange, 0f, Mathf.Sin(angle) * attackRange);
			}
		} else 
		{
			mLeftWeaponMountPoint = YHUtils.FindGameObjectByNameInAllChildren (gameObject, "weaponL").transform;
			mRightWeaponMountPoint = YHUtils.FindGameObjectByNameInAllChildren (gameObject, "weaponR").transform;

			if (template.attackMultipleTargets)
			{
				attackDetectDirections = new Vector3[ 7];  // default 7 180° from 0 to 180

				float anglePart = 180f / (attackDetectDirections.Length - 1);  // default 30 180/6

				for (int i = 0, imax = attackDetectDirections.Length; i < imax; i++)
				{
					// i = 0 gives (range, 0, 0) to the right, i = 3 gives about (0, 0, range)
					// ahead, and i = 6 gives (-range, 0, 0) to the left.
					float angle = i * anglePart * Mathf.Deg2Rad;
					attackDetectDirections[i] = new Vector3 (Mathf.Cos(angle) * attackRange, 0f, Mathf.Sin(angle) * attackRange);
				}
			} else
			{
				// A single-target weapon only checks straight left and right along x.
				attackDetectDirections = new Vector3[2];
				attackDetectDirections[0] = new Vector3 (attackRange, 0f);
				attackDetectDirections[1] = new Vector3 (-attackRange, 0f);
			}
		}

		if (template.prefabPath != string.Empty)
		{
			// The model starts on the left mount; ResetAttackDirection moves it to the target-side
			// hand at each attack.
			mWeaponObject = YHUtils.Instantiate (template.prefabPath, mLeftWeaponMountPoint, Vector3.zero, Quaternion.identity, Vector3.one * attribute.modelScale);

			mWeaponTrail = YHUtils.FindComponent<MeleeWeaponTrail> (mWeaponObject, "trail");
			
			mWeaponFireEffectObject = YHUtils.FindGameObjectByName (mWeaponObject, "fire");

			if (mWeaponFireEffectObject) mWeaponFireEffectObject.SetActive (false);

			if (mWeaponTrail)
			{
				// The trail stays off until an attack turns it on for 2 seconds.
				mWeaponTrail.Emit = false;
				mWeaponTrail.root = transform;
			}
		}

			// Multi-target weapons use a low central point; otherwise the point sits higher and
			// further back with a weapon model than without one.
			if (weapon.attackMultipleTargets)
			{
				attackRefPoint.localPosition = new Vector3 (0f, 0.5f, 0f);
			} else
			{
				attackRefPoint.localPosition = mWeaponObject ? new Vector3 (0f, 1f, -0.25f) : new Vector3 (0f, 0.8f, -0.1f);
			}
	}

	public void FlyOut<T>(GameObject go, Vector3 velocity)where T:Collider
	{
		// Null objects are ignored; otherwise the object is detached to world space and given a
		// collider of type T and a 10 kg body moving at the given velocity.
		if (go)
		{
			go.transform.parent = null;
			go.AddComponent<T> ();
			Rigidbody rig = go.AddComponent<Rigidbody> ();
			rig.interpolation = RigidbodyInterpolation.Interpolate;
			rig.mass = 10f;
			rig.drag = 0.3f;
			rig.velocity = velocity;
		}
	}

	public void ExcuteDeath(Vector3 velocity)
	{
		// Every child body becomes non-kinematic with its collider enabled and the same launch
		// velocity, so the rig falls as a ragdoll.
		Rigidbody[] rigs = GetComponentsInChildren<Rigidbody> ();
		
		foreach (Rigidbody rig in rigs)
		{
			rig.isKinematic = false;
			rig.GetComponent<Collider> ().enabled = true;
			rig.velocity = velocity;
			rig.interpolation = RigidbodyInterpolation.Interpolate;
		}

		FlyOut<BoxCollider> (mWeaponObject, velocity);
		FlyOut<SphereCollider> (mHat, velocity);

		Destroy (this);
		// The Animator is removed as well so it stops posing the bones over the physics; Destroy
		// takes effect at the end of the frame.
		Destroy (mAnimator);

		if (mWeaponTrail) Destroy (mWeaponTrail.gameObject);
	}
	
	public void Hurt(bool mirror, Vector3 rigVelocity)
	{
		// The hat flies sideways (negative x when mirror is true), upward and forward on top of
		// the rig's velocity.
		FlyOut<SphereCollider> (mHat, rigVelocity + new Vector3(mirror ? -2 : 2, 2, 4));
		// Clearing both fields leaves the flying hat alone on later hat changes and lets the same
		// template be equipped again.
		mHat = null;
		mHatTemplate = null;

	    mAnimator.SetBool(mAniMirrorID, mirror);
		mAnimator.Play ("hurt");
	}

	public bool CanAttack()
	{
		// Needs the weapon cooldown to have passed and layer 0 to rest in the driving state, not
		// in a transition.
		return Time.time - mLastAttackTime > weaponAttribute.attackInterval
			&& !mAnimator.IsInTransition(0) && mAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash == mDriveStateID;
	}

	public void InterruptAttack(bool killAttackEffect = true)
	{
		// Cancels any running stick or gun coroutine, so no further hit callback fires.
		StopAllCoroutines ();

		mAnimator.SetBool(mShootingID, false);
		
		mAttackTrigger = null;

		mAttackTimes = 0;

		mLastAttackTime = Time.time;

		ikTarget = null;
		ikType = IKType.none;
		
		attacking = false;
		
		if (mLastAttackEffect)
		{
			// With killAttackEffect false the effect is left to play out, as after a finished
			// stick swing.
			if (killAttackEffect) Destroy (mLastAttackEffect.gameObject);
		}
	}

	public void Attack(Motorcycle target, System.Action<int> onAttackTrigger)
	{
		mAttackTarget = target;
		mAttackTrigger = onAttackTrigger;

	    // Picks a random motion from the weapon's list, so the list must not be empty.
	    mAttackMotion = weapon.motionList[Random.Range(0, weapon.motionList.Count)];
	    
		if (weapon.attackEffect != string.Empty)
		{
			mLastAttackEffect = GameManager.PlayITOEffect(weapon.attackEffect, transform, 2f);

		    // True when the target is on the +x side; the effect's first child is then unflipped,
		    // otherwise mirrored on x, and scaled by the weapon model size.
		    bool mirror = mAttackTarget.transform.position.x - transform.position.x > 0f;
		    
		    if (mLastAttackEffect.childCount > 0)
		    {
		        mLastAttackEffect.GetChild(0).transform.localScale = new Vector3((mirror ? 1 : -1), 1f, 1f) * weaponAttribute.modelScale;
		    }
		}
		
		mAnimator.CrossFade(mAttackMotion.key, 0.15f);

		mLastAttackTime = Time.time;

		// Stops any earlier attack coroutine before the new one starts.
		StopAllCoroutines ();

		attacking = true;
		
		switch (weapon.type)
		{
		    case WeaponType.gun:
		        mAnimator.SetBool(mShootingID, true);
		        StartCoroutine(ExcuteGunAttack());
		        break;

		    case WeaponType.stick:
                StartCoroutine(ExcuteStickAttack());
		        break;
		}
	}

	private bool ResetAttackDirection()
	{
		bool right = mAttackTarget.transform.position.x - transform.position.x > 0f;
		
		if (mWeaponObject)
		{
			YHUtils.AddChild (mWeaponObject, right ? mRightWeaponMountPoint : mLeftWeaponMountPoint, Vector3.zero, Quaternion.identity, Vector3.one * weaponAttribute.modelScale);

			if (mWeaponTrail)
			{
				mWeaponTrail.Emit = true;
				mWeaponTrail.emitTime = 2f;
			}
		}
		
		// AniMirror follows the target's side and is inverted when the motion's mirror flag is
		// set.
		mAnimator.SetBool(mAniMirrorID, mAttackMotion.mirror ? !right : right);

		return right;
	}
	
	private IEnumerator ExcuteStickAttack()
	{
		ResetAttackDirection ();
		
		// Waits the motion's trigger delay, then the next physics step, before reporting the hit.
		yield return new WaitForSeconds(mAttackMotion.attackTriggerDelay);

		yield return new WaitForFixedUpdate ();

		if (mAttackTrigger != null) mAttackTrigger (0);

		// Resets state and starts the cooldown, but keeps the swing effect alive.
		InterruptAttack (false);
	}
	
	private IEnumerator ExcuteGunAttack()
	{
		// Each shot reruns this, re-aiming the weapon and IK at the target's spine, so a target
		// that changes sides is followed.
		bool right = ResetAttackDirection ();
		
	    ikTarget = mAttackTarget.player.spinePoint;

		if (weapon.singleHand)
		{
			ikType = right ? IKType.rightHand : IKType.leftHand;
		}

	    yield return new WaitForSeconds(mAttackMotion.attackTriggerDelay);

        yield return new WaitForFixedUpdate ();
        
		
		if (mWeaponFireEffectObject)
		{
			// Switching the effect off and on again restarts it for every shot.
			mWeaponFireEffectObject.SetActive (false);
			mWeaponFireEffectObject.SetActive (true);
		}

		if (weapon.sound != null)
		{
			SampleSound2D.PlayEffect (weapon.sound.key);
		}
		
		if (mAttackTrigger != null) mAttackTrigger (mAttackTimes);

		// Example with attackTimes 3: shots report 0, 1 and 2; after the third the count reaches
		// 3, the burst ends, the cooldown starts and onGunAttackOver fires.
		bool hasAttackTimes = (++mAttackTimes < weaponAttribute.attackTimes);
		
		// Another shot follows only if shots remain and the target still exists with HP above 0.
		if (hasAttackTimes && mAttackTarget && mAttackTarget.HP > 0)
		{
			if (onGunAttack != null) onGunAttack (mAttackTimes, weaponAttribute.attackTimes);

			StartCoroutine (ExcuteGunAttack());
		} else
		{
			mAnimator.SetBool(mShootingID, false);

			mAttackTrigger = null;

			attacking = false;
			
			ikTarget = null;
			ikType = IKType.none;

			mAttackTimes = 0;

			if (hasAttackTimes)
			{
				// The target dropped out before the burst was used up, so the cooldown is cleared,
				// the next attack may start at once, and onGunAttackOver is not raised.
				mLastAttackTime = 0f;
			} else
			{
				mLastAttackTime = Time.time;

				if (onGunAttackOver != null) onGunAttackOver (weaponAttribute.attackInterval);
			}
		}
	}

	/// <summary>
	/// Which hand, if any, OnAnimatorIK pulls toward ikTarget; none keeps only the look-at.
	/// </summary>
	public enum IKType
	{
		none,
		leftHand,
		rightHand,
	}
}
