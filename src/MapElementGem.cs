/*
 * Turns a gem into a trigger collectible that loads only its position from JSON. Enter starts an
 * endless spin and bob, and after that the first rigidbody carrying a MotorcycleHost that enters
 * the trigger collects the gem. Collecting it plays an effect, notifies onHostGetted, disables the
 * collider and pops the gem upward.
 */
using UnityEngine;
using DG.Tweening;
using LitJson;

public class MapElementGem : MapElement
{
    /// <summary>
    /// This field is static, so every gem shares one handler list, and it is invoked once for each
    /// gem collected.
    /// </summary>
    public static System.Action onHostGetted;

    public override MapElementType type { get { return MapElementType.Gem; } }

    public override string resPathPrefix
    {
        get
        {
            return "Entities/MapElement/Treasure/";
        }
    }

    #region implement methods

    public override void Serialize(JsonData jsonData)
    {
        transform.localPosition = new Vector3((float)(double)jsonData["px"], (float)(double)jsonData["py"], (float)(double)jsonData["pz"]);
        gameObject.layer = GameWorldUtils.Layer_Gem;
        GetComponent<Collider>().isTrigger = true;
    }

    void OnTriggerEnter(Collider other)
    {
        // isRunning blocks pickups before Enter, and clearing it below stops the same gem from
        // being collected twice.
        if (!isRunning) return;

        Rigidbody playerRigidbody = other.GetComponentInParent<Rigidbody>();
        if (playerRigidbody && playerRigidbody.GetComponent<MotorcycleHost>())
        {
            isRunning = false;

            GameManager.PlayEffect("Explode", transform).parent = transform.parent;
            if (onHostGetted != null)
            {
                onHostGetted();
            }

            GetComponent<Collider>().enabled = false;

            // Kills the looping spin and bob on this transform so they don't mix with the one-unit
            // upward move.
            transform.DOKill();
            transform.DOLocalMoveY(1.0f, 0.3f).SetEase(Ease.OutBack).SetRelative();
            SampleSound2D.PlayEffect("1010");
        }
    }

    public override JsonData ToJson()
    {
        JsonData jd = new JsonData();

        jd["path"] = resPathPrefix + name;

        jd["px"] = transform.localPosition.x;
        jd["py"] = transform.localPosition.y;
        jd["pz"] = transform.localPosition.z;
        return jd;
    }

    public override void Enter()
    {
        base.Enter();

        transform.DOLocalRotate(new Vector3(0, 360, 0), 1.0f, RotateMode.FastBeyond360).SetRelative().SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);

        transform.DOLocalMoveY(0.3f, 0.5f).SetRelative().SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
    }
    #endregion
}
