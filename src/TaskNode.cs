/*
 * Tracks one task's progress toward its template value through the states processing, completed
 * and getted, and converts to and from a JSON object holding key, state and instanceValue. Only
 * processing tasks take progress, and only completed ones can be collected.
 */
using UnityEngine;
using LitJson;

public class TaskNode
{
    public enum State
    {
        processing,
        completed,
        getted
    }

    public TaskNode(TaskTemplate t)
    {
        template = t;

        state = TaskNode.State.processing;
        instanceValue = 0;
        initialValue = 0;
        progress = 0;
    }

    public State state { get; private set; }
    public TaskTemplate template { get; private set; }

    public int instanceValue { get; private set; }
    public int initialValue { get; private set; }

    public float progress { get; private set; }

    public string description
    {
        get
        {
            // The template's description text is a format string filled in with the target value.
            return string.Format(template.description.text, template.value);
        }
    }

    public void Complete(TaskType type, int value)
    {
        if (type == template.type && state == State.processing)
        {
            // With a template value of 5, a count of 4 on top of 3 clamps to 5, progress becomes
            // exactly 1.0 and the task completes.
            instanceValue = Mathf.Clamp(value + instanceValue, 0, template.value);
            progress = (float)instanceValue / template.value;

            if (progress == 1)
            {
                state = State.completed;
            }
        }
    }

    public void CompleteImmediate()
    {
        if (state == State.processing)
        {
            progress = 1;
            instanceValue = template.value;
            state = State.completed;
        }
    }

    public void Get()
    {
        if (state == State.completed)
        {
            state = State.getted;
        }
    }

    public JsonData ToJson()
    {
        var data = new JsonData();

        data["key"] = template.key;
        data["state"] = (int)state;
        data["instanceValue"] = instanceValue;

        // Saving also moves initialValue to the saved count, so initialValue marks the progress as
        // of the last save.
        initialValue = instanceValue;

        return data;
    }

    public static TaskNode Serialize(JsonData jd)
    {
        var taskNode = new TaskNode(TaskTemplate.Tem((string)jd["key"]));
        taskNode.instanceValue = (int)jd["instanceValue"];
        taskNode.initialValue = taskNode.instanceValue;

        // The state is stored as its int value, and tasks already completed or collected reload
        // with full progress.
        taskNode.state = (State)(int)jd["state"];

        if (taskNode.state == State.processing)
        {
            taskNode.progress = (float)taskNode.instanceValue / taskNode.template.value;
        }
        else
        {
            taskNode.progress = 1f;
        }

        return taskNode;
    }
}
