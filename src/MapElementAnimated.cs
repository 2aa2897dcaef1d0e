/*
 * Loads a placed, animated prop from JSON position and rotation, sets its first child's visibility
 * to initialVisible, and writes the same fields back out. When the level starts, Enter acts on
 * launchMode: it launches at once, checks once a second until the main camera passes the prop in
 * world z, or does nothing. Launching makes that first child visible and plays the first
 * DOTweenPath found under it. Serialize must run before Enter, because only Serialize caches the
 * child root.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Enums;
using LitJson;
using YHAPI;

public class MapElementAnimated : MapElement
{
    public bool initialVisible;

    public enum LaunchMode : int
    {
        immediate = 0,
        offscreen = 1,
        none = 2
    }

    /// <summary>
    /// Defaults to offscreen, so a prop added in the inspector waits for the camera unless this is
    /// changed.
    /// </summary>
    public LaunchMode launchMode = LaunchMode.offscreen;

    public override MapElementType type { get { return MapElementType.Animated; } }

    public override string resPathPrefix
    {
        get
        {
            return "Entities/MapElement/Animated/";
        }
    }

    #region implement methods

    public override void Serialize(JsonData jsonData)
    {
        // Each of the six keys must be present and hold a number that LitJson reads as a double,
        // which the cast then narrows to float.
        transform.localPosition = new Vector3((float)(double)jsonData["px"], (float)(double)jsonData["py"], (float)(double)jsonData["pz"]);
        transform.localRotation = Quaternion.Euler((float)(double)jsonData["rx"], (float)(double)jsonData["ry"], (float)(double)jsonData["rz"]);

        mRootNode = transform.GetChild(0).gameObject;
        if (mRootNode.activeSelf != initialVisible)
        {
            mRootNode.SetActive(initialVisible);
        }
    }

    public override JsonData ToJson()
    {
        JsonData jd = new JsonData();

        jd["path"] = resPathPrefix + name;

        jd["px"] = transform.localPosition.x;
        jd["py"] = transform.localPosition.y;
        jd["pz"] = transform.localPosition.z;

        jd["rx"] = transform.localRotation.eulerAngles.x;
        jd["ry"] = transform.localRotation.eulerAngles.y;
        jd["rz"] = transform.localRotation.eulerAngles.z;

        return jd;
    }

    Transform mCameraTrans;
    GameObject mRootNode;
    public override void Enter()
    {
        base.Enter();
        switch (launchMode)
        {
            case LaunchMode.immediate:
                Launch();
                break;
            case LaunchMode.offscreen:
                mCameraTrans = Camera.main.transform;
                // The first check comes after one second and then one comes every second;
                // OnLaunchTest cancels the repeat when it launches.
                InvokeRepeating("OnLaunchTest", 1, 1);
                break;
            default:

                break;
        }
    }

    public override float refz
    {
        get
        {
            // Returns a constant instead of the local z that the base class reports.
            return 999999;
        }
    }

    void OnLaunchTest()
    {
        Vector3 ccPos = mCameraTrans.position;
        // Compares world z. For example, with the prop at z 200 and the camera at 201, the prop
        // launches on that tick.
        if (ccPos.z > transform.position.z)
        {
            CancelInvoke("OnLaunchTest");
            Launch();
        }
    }

    void Launch()
    {
        if (!mRootNode.activeSelf)
        {
            mRootNode.SetActive(true);
        }

        // Only the first DOTweenPath in the child hierarchy is played; a child without one is only
        // made visible.
        DOTweenPath dp = mRootNode.GetComponentInChildren<DOTweenPath>();
        if (dp)
        {
            dp.DOPlay();
        }
    }
    #endregion
}
