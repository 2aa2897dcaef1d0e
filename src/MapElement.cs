/*
 * Declares the kinds of placeable level pieces and their shared base class. Each piece reports a
 * type and a resource folder, loads and saves x and z through JSON, and marks itself running on
 * Enter.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using LitJson;
using YHAPI;

public enum MapElementType
{
    UnKnow,
    Gem,
    AirBlock,
    Walker,
    Vehicle,
    Terminal,
    Obstacle,
    Accelerator,
    SlowZone,
    JumpingPlatform,
    Animated
}

public abstract class MapElement : MonoBehaviour
{
    private bool mIsRunning = false;

    /// <summary>
    /// Only subclasses can change this value; Enter sets it to true and some pieces clear it when
    /// hit.
    /// </summary>
    public bool isRunning
    {
        get
        {
            return mIsRunning;
        }
        protected set
        {
            mIsRunning = value;
        }
    }

    public virtual float refz
    {
        get
        {
            // The default reference z is the local z, and several subclasses override it.
            return transform.localPosition.z;
        }
    }

    public abstract MapElementType type { get; }

    public abstract string resPathPrefix { get; }

    public virtual void Enter()
    {
        isRunning = true;
    }

    public virtual void Serialize(JsonData jsonData)
    {
        // y is forced to 0; subclasses that need height read py themselves.
        transform.localPosition = new Vector3((float)(double)jsonData["px"], 0, (float)(double)jsonData["pz"]);
    }

    public virtual JsonData ToJson()
    {
        JsonData jd = new JsonData();

        // path joins the resource folder and the object name, so renaming the object changes the
        // saved path.
        jd["path"] = resPathPrefix + name;

        jd["px"] = transform.localPosition.x;
        jd["pz"] = transform.localPosition.z;
        return jd;
    }
}
