/*
 * A rocket pickup: Awake starts a light effect and an endless spin and bob. AppendToPlayer stops
 * those tweens, moves the rocket onto the player's mount point over 0.15 s and removes the light
 * effect.
 */
using UnityEngine;
using DG.Tweening;

public class Rocket : MonoBehaviour
{
    Transform mLastRayLightEffect;

    public Transform warHead
    {
        get
        {
            // The warhead is searched for again on every read; nothing is cached.
            return YHUtils.FindGameObjectByName(gameObject, "warhead").transform;
        }
    }

    void Awake()
    {
        mLastRayLightEffect = GameManager.PlayEffect("RayLight", transform);

        transform.DOLocalRotate(new Vector3(0, 360, 0), 3.0f, RotateMode.FastBeyond360).SetLoops(-1).SetRelative().SetEase(Ease.Linear);

        transform.DOLocalMoveY(0.3f, 1.0f).SetLoops(-1, LoopType.Yoyo).SetRelative().SetEase(Ease.InOutSine);
    }

    public Rocket AppendToPlayer(Player player)
    {
        transform.parent = player.rockectMountPoint;
        // Kills the idle spin and bob first; otherwise they would work against the move to the
        // mount point.
        transform.DOKill();
        transform.DOLocalRotate(Vector3.zero, 0.15f).SetEase(Ease.InSine);
        transform.DOLocalMove(Vector3.zero, 0.15f).SetEase(Ease.InSine);
        Object.Destroy(mLastRayLightEffect.gameObject);
        return this;
    }
}
