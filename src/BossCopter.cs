/*
 * Helicopter boss that sweeps a line of shots toward the rider. Update rotates and bobs the body
 * and slowly moves the shot line's x toward the target. Each burst starts at the target's current
 * x and walks its impact points from 20 units ahead back toward the rider. A short sphere test at
 * each point deals damage, with a 0.25-second gap enforced between hits. The engine sound starts
 * in Init and is stopped on destroy.
 */
using UnityEngine;
using DG.Tweening;

public class BossCopter : Boss
{
    private Transform mBodyRoot;
    private Transform mCannon;
    private int mAttackTimes;
    private int mMaxAttackTimes;
    private float mShootTargetX;
    private float mLastHitTime;

    protected override void Init()
    {
        base.Init();
        mCannon = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "cannon").transform;
        mBodyRoot = YHUtils.FindGameObjectByName(gameObject, "body").transform;
        SampleSound2D.PlayEffect("1029");
    }

    void OnDestroy()
    {
        if (SampleSound2D.QueryEffect("1029")) {
            SampleSound2D.StopEffect("1029");
        }
    }

    protected override void Update()
    {
        base.Update();

        if (target) {
            float deltaTime = Time.deltaTime * 3;

            // The body is rotated along the direction from a point 8 units ahead of the target
            // toward the body, tilted by sideways speed, and bobs ±0.5 units.
            Vector3 worldDirection = mBodyRoot.position - (target.position + Vector3.forward * 8);
            Quaternion quat = Quaternion.LookRotation(worldDirection.normalized, Vector3.up + new Vector3(velocity.x * 0.1f, 0, 0));
            mBodyRoot.rotation = Quaternion.Slerp(mBodyRoot.rotation, quat, deltaTime);
            mBodyRoot.localPosition = new Vector3(0, Mathf.Sin(Time.time * 6) * .5f);
            // Easing at three times frame time makes the sweep lag behind the rider's sideways
            // moves.
            mShootTargetX = Mathf.Lerp(mShootTargetX, target.position.x, deltaTime);
        }
    }

    void PreAttack()
    {
        mAttackTimes = Random.Range(attribute.attackMinComb, attribute.attackMaxComb + 1);
        mMaxAttackTimes = mAttackTimes;

        mShootTargetX = target.position.x;
        SampleSound2D.PlayEffect("1030");
        ExcuteAttack();
    }

    void ExcuteAttack()
    {
        // The fraction goes from 0 toward 1 across the burst. With 4 shots, the values 0, 0.25,
        // 0.5 and 0.75 put the shots 20, 14.25, 8.5 and 2.75 units ahead of the target.
        float progress = 1 - (float)mAttackTimes / mMaxAttackTimes;
        Vector3 shootTarget = new Vector3(mShootTargetX, 0, target.position.z + Mathf.Lerp(20, -3, progress));
        mCannon.LookAt(shootTarget);
        Transform fireEffect = GameManager.PlayITOEffect("weapon11", mCannon, 0.5f);
        fireEffect.localPosition = new Vector3(0, 0, 1.5f);
        GameManager.TranslateEffectSimulationWorldToCustom(fireEffect, mCannon);
        Transform line = GameManager.PlayITOEffect("saoshedandao", mCannon, 0.15f);
        line.localPosition = new Vector3(0, 0, 2);
        line.DOLocalMoveZ(Random.Range(12f, 24f), 0.15f).SetEase(Ease.Linear);
        GameManager.PlayITOEffect("saoshedibiao", null, 1).position = shootTarget;
        Collider[] hits = new Collider[1];
        // The one-slot buffer registers at most one Motor-layer collider. The test is centred one
        // unit behind the impact point.
        if (Time.time - mLastHitTime > 0.25f && Physics.OverlapSphereNonAlloc(shootTarget - Vector3.forward, 0.5f, hits, YHUtils.NameToLayer("Motor")) == 1) {
            Motorcycle motor = hits[0].GetComponentInParent<Motorcycle>();
            if (motor) {
                mLastHitTime = Time.time;
                GameManager.PlayITOEffect("hit", motor.transform, 1).localPosition = new Vector3(0, 1, 0);
                motor.BeAttacked(attribute.ATK);
            }
        }
        if (--mAttackTimes > 0) {
            Invoke("ExcuteAttack", attribute.attackCombInterval);
        } else {
            Invoke("PreAttack", attribute.attackCD);
            AudioSource audioSource = SampleSound2D.QueryEffect("1030");
            if (audioSource) {
                // Existing tweens on the audio source are stopped before the sound fades to
                // silence over 0.3 seconds.
                DOTween.Kill(audioSource);
                DOTween.To(() => { return audioSource.volume; }, (v) => { audioSource.volume = v; }, 0, 0.3f).SetEase(Ease.Linear);
            }
        }
    }

    public override void Play()
    {
        base.Play();
        // The first burst comes attackCD after Play; each later burst waits attackCD after the
        // previous one ends.
        Invoke("PreAttack", attribute.attackCD);
    }
}
