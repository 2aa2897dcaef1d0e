/*
 * Keeps the current set of tasks, stored as a JSON array in PlayerPrefs, and forwards gameplay
 * events to them. Awake loads the saved tasks or draws a new set of three templates. The event
 * methods pass a count to every task, and each task ignores events of other types; Complete does
 * not save progress. canRefresh is true only when every task is collected and the refresh time has
 * passed.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class TaskManager : MonoBehaviour
{
    static TaskManager _instance;
    public static TaskManager Instance
    {
        get
        {
            // Awake sets _instance, so the first access adds the component to the application's
            // object and later accesses reuse it.
            return _instance ?? GameApplication.Instance.gameObject.AddComponent<TaskManager>();
        }
    }

    #region"public属性和方法"

    public List<TaskNode> taskNodes = new List<TaskNode>();

    public bool hasCompletedTask
    {
        get
        {
            foreach (var task in taskNodes)
            {
                if (task.state == TaskNode.State.completed)
                {
                    return true;
                }
            }

            return false;
        }
    }

    public bool allTaskGetted
    {
        get
        {
            foreach (var task in taskNodes)
            {
                if (task.state != TaskNode.State.getted)
                {
                    return false;
                }
            }

            return true;
        }
    }

    public int refreshRemainingTimes
    {
        get
        {
            // The value is clamped at 0 once nowTime passes the stored time, and it is in
            // nowTime's units.
            return (int)System.Math.Max(0, mNextRefreshTime - GameManager.nowTime);
        }
    }

    public bool canRefresh
    {
        get
        {
            return (refreshRemainingTimes == 0) && allTaskGetted;
        }
    }

    #endregion

    #region"读写标记"
    static readonly string task_archives_key = "task_archives";
    static readonly string task_refresh_time_key = "task_refresh_time";
    static readonly string task_seekindex_key = "task_seekindex";

    static int taskSeekIndex
    {
        get
        {
            return PlayerPrefs.GetInt(task_seekindex_key, 0);
        }

        set
        {
            PlayerPrefs.SetInt(task_seekindex_key, value);
        }
    }
    #endregion

    #region"MonoBehaviour内建函数"
    void Awake()
    {
        _instance = this;

        // A missing refresh time reads as 0, so on a first run a refresh is possible as soon as
        // all tasks are collected.
        mNextRefreshTime = long.Parse(PlayerPrefs.GetString(task_refresh_time_key, "0"));

        string archives = PlayerPrefs.GetString(task_archives_key, string.Empty);

        // With no archive, or an empty array, a fresh set is drawn instead of loaded.
        if (archives == string.Empty || archives == "[]")
        {
            ResetTask();
        }
        else
        {
            taskNodes.Clear();
            JsonData data = JsonMapper.ToObject(archives);

            foreach (JsonData jd in data)
            {
                taskNodes.Add(TaskNode.Serialize(jd));
            }
        }
    }
    #endregion

    #region"公共方法"

    public void Save()
    {
        JsonData data = new JsonData();
        data.SetJsonType(JsonType.Array);

        foreach (TaskNode tn in taskNodes)
        {
            data.Add(tn.ToJson());
        }

        PlayerPrefs.SetString(task_archives_key, data.ToJson());
        PlayerPrefs.Save();
    }

    public void ResetTask()
    {
        var templates = TaskTemplate.Lis();
        int index = taskSeekIndex;

        taskNodes.Clear();

        // The start is clamped so three templates fit. With 10 templates and a seek index of 9, it
        // picks 7, 8 and 9 and stores 10, so later resets keep drawing the last three.
        if (index > templates.Count - 3)
        {
            index = templates.Count - 3;
        }

        taskNodes.Add(new TaskNode(templates[index++]));
        taskNodes.Add(new TaskNode(templates[index++]));
        taskNodes.Add(new TaskNode(templates[index++]));

        taskSeekIndex = index;

        // Save also flushes the seek index written just above, since that setter does not call
        // PlayerPrefs.Save.
        Save();
    }

    long mNextRefreshTime;

    public void ResetRefreshTime()
    {
        mNextRefreshTime = GameManager.nextDay00Time;
        PlayerPrefs.SetString(task_refresh_time_key, mNextRefreshTime.ToString());
        PlayerPrefs.Save();
    }
    #endregion

    #region"完成情况"

    void Complete(TaskType type, int value = 1)
    {
        // Zero or negative counts are ignored, as with GetCoin(0).
        if (value > 0)
        {
            foreach (var task in taskNodes)
            {
                task.Complete(type, value);
            }
        }
    }

    public void BeatPlayer()
    {
        Complete(TaskType.beat);
    }

    public void Win()
    {
        Complete(TaskType.win);
    }

    public void Pass()
    {
        Complete(TaskType.pass);
    }

    public void PassWithFullBlood()
    {
        Complete(TaskType.fullBloodPass);
    }

    public void Accelerate()
    {
        Complete(TaskType.accelerate);
    }

    public void GetCoin(int count)
    {
        Complete(TaskType.coin, count);
    }

    public void DriveMeters(int count)
    {
        Complete(TaskType.meters, count);
    }

    public void HitTreasure()
    {
        Complete(TaskType.treasure);
    }
    #endregion
}
