/*
 * Builds a race track from level JSON and streams it around the host rider each frame. Serialize
 * instantiates road segments and map elements in list order and takes the finish from the nearest
 * terminal. InitPlayers places rivals on a lane grid, and AddPlayer links each AI to the host.
 * While playing, LateUpdate uses the host's z to retire passed elements, activate the next one
 * ahead, rank all racers, update progress and move road segments from a ring buffer to the front.
 * ToJson writes the edited scene back in the shape Serialize reads.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameWorldMap : MonoBehaviour
{
    public System.Action onGameCompleted;
    public Action<Motorcycle, Motorcycle, int> onAIBeAttacked;

    /// <summary>
    /// Distances along z from the host: an element starts once it is closer ahead than
    /// ActivateRange and is destroyed once it is further behind than DestroyRange.
    /// </summary>
    public float ActivateRange = 50;
    public float DestroyRange = 25;

    /// <summary>
    /// Rival spawn grid: aiGenerateWidth is split into lanes across x, with one row of depth
    /// aiGenerateGridHeight per rival, starting aiGenerateOffsetZ ahead.
    /// </summary>
    public int aiGenerateWidthSegments = 7;
    public float aiGenerateWidth = 8, aiGenerateGridHeight = 4, aiGenerateOffsetZ = 4;
    /// <summary>
    /// The road is kept laid out at least this far ahead of the host.
    /// </summary>
    public float cycleMapViewDistance = 100;

    private List<MapElement> mActivateds = new List<MapElement>();

    /// <summary>
    /// z of the nearest terminal plus 1; it stays at MaxValue when there is no terminal, so
    /// progress stays near 0.
    /// </summary>
    [HideInInspector]
    public float length = float.MaxValue;

    public Transform mapSegmentsNode
    {
        get
        {
            if (!mMapSegmentsNode) mMapSegmentsNode = YHUtils.AddChild(new GameObject("MapSegments"), transform).transform;
            return mMapSegmentsNode;
        }
    }

    public Transform mapElementsNode
    {
        get
        {
            if (!mMapElementsNode) mMapElementsNode = YHUtils.AddChild(new GameObject("MapElements"), transform).transform;
            return mMapElementsNode;
        }
    }

    private Transform mMapSegmentsNode;
    private Transform mMapElementsNode;

    [HideInInspector]
    public float mapLength;

    [HideInInspector]
    public float gameProgress;

    private bool mIsPlaying;

    private List<Motorcycle> mPlayers = new List<Motorcycle>();

    private int mMapElementLength;
    /// <summary>
    /// Next element to activate; elements are taken strictly in array order, which ToJson writes
    /// sorted by z.
    /// </summary>
    private int mMapElementIndex;
    private MapElement[] mMapElements;
    private MotorcycleHost mHost;
    private Transform mHostTrans;

    /// <summary>
    /// Ring of loaded segments reused in turn to extend the road; the index grows without bound and
    /// is taken modulo the length.
    /// </summary>
    private MapSegmentObject[] mMapSegmentBuffer;
    private int mMapSegmentBufferIndex;
    /// <summary>
    /// z where the next recycled segment is placed.
    /// </summary>
    private float mCycleMapFillLength;

    private void LateUpdate()
    {
        if (mIsPlaying && mHostTrans)
        {
            float selfz = mHostTrans.localPosition.z;

            // At most one element is removed per frame, because removing shifts the list; elements
            // already destroyed elsewhere are dropped the same way.
            for (int i = 0, imax = mActivateds.Count; i < imax; i++)
            {
                if (mActivateds[i])
                {
                    if (selfz - mActivateds[i].refz > DestroyRange)
                    {
                        Destroy(mActivateds[i].gameObject);
                        mActivateds.RemoveAt(i);
                        break;
                    }
                }
                else
                {
                    mActivateds.RemoveAt(i);
                    break;
                }
            }

            // At most one element is activated per frame, and only the next one in order.
            if (mMapElementIndex < mMapElementLength)
            {
                if (mMapElements[mMapElementIndex].transform.localPosition.z - selfz < ActivateRange)
                {
                    mMapElements[mMapElementIndex].Enter();
                    mActivateds.Add(mMapElements[mMapElementIndex]);
                    mMapElementIndex++;
                }
            }

            SortPlayerRank();

            // Example: the host at z 150 with length 300 gives 0.5.
            gameProgress = selfz / length;

            if (gameProgress > 1 && onGameCompleted != null)
            {
                gameProgress = 1;
                onGameCompleted();
            }

            // Example: two 50-long segments at 0 and 50 start the fill at 100; with the host at z
            // 10 and a view of 100 the target is 110, so segment 0 moves to z 100 and the fill
            // reaches 150.
            while (mCycleMapFillLength < selfz + cycleMapViewDistance)
            {
                var mapSegment = mMapSegmentBuffer[mMapSegmentBufferIndex % mMapSegmentBuffer.Length];
                mapSegment.segmentObject.transform.localPosition = new Vector3(0, 0, mCycleMapFillLength);

                mCycleMapFillLength += mapSegment.length;
                mMapSegmentBufferIndex++;
            }
        }
    }

    private void OnAIBeAttacked(Motorcycle sender, Motorcycle aggressor, int combo)
    {
        if (onAIBeAttacked != null)
        {
            onAIBeAttacked(sender, aggressor, combo);
        }
    }

    public void Play()
    {
        mIsPlaying = true;

        foreach (var player in mPlayers)
        {
            player.Play();
        }
    }

    public void Stop()
    {
        mIsPlaying = false;

        foreach (var player in mPlayers)
        {
            player.Stop();
        }
    }

    public void InitPlayers(List<AITemplate> aiList)
    {
        // Example with width 8 and 7 lanes: the step is about 1.14 and lane centres run from about
        // -3.43 to 3.43.
        float aiGenerateStepWidth = aiGenerateWidth / aiGenerateWidthSegments;
        float aiGenerateStartWidth = (aiGenerateStepWidth - aiGenerateWidth) * 0.5f;
        float aiGenerateOffsetPosZ = aiGenerateOffsetZ;

        List<int> aiGeneratePosIndices = new List<int>(aiGenerateWidthSegments);

        foreach (var ai in aiList)
        {
            aiGeneratePosIndices.Clear();

            for (int i = 0; i < aiGenerateWidthSegments; i++)
            {
                // Inserting each index at a random place up to its own position yields a random
                // lane order for this rival.
                aiGeneratePosIndices.Insert(UnityEngine.Random.Range(0, i + 1), i);
            }

            for (int i = 0; i < aiGenerateWidthSegments; i++)
            {
                Vector3 genpos = new Vector3(aiGenerateStartWidth + aiGeneratePosIndices[i] * aiGenerateStepWidth, 0, aiGenerateOffsetPosZ);

                // The box covers one lane cell raised 0.5 above the ground; the first empty lane
                // wins, and a rival with no free lane is not created.
                if (!Physics.CheckBox(genpos + new Vector3(0, 0.5f, 0), new Vector3(aiGenerateStepWidth * 0.5f, 0.45f, aiGenerateGridHeight * 0.5f)))
                {
                    MotorcycleAI.Create(this, ai).transform.position = genpos;
                    break;
                }
            }

            // Each rival moves on to the next row, even one that was not placed.
            aiGenerateOffsetPosZ += aiGenerateGridHeight;
        }
    }

    public void SortPlayerRank()
    {
        // Sorted by descending z, so rank 0 is the racer furthest ahead.
        mPlayers.Sort((m1, m2) =>
        {
            if (m1.transform.position.z < m2.transform.position.z) return 1;
            else if (m1.transform.position.z > m2.transform.position.z) return -1;
            else return 0;
        });

        for (int i = 0, imax = mPlayers.Count; i < imax; i++) mPlayers[i].rank = i;
    }

    public LitJson.JsonData ToJson()
    {
        LitJson.JsonData obj = new LitJson.JsonData();

        LitJson.JsonData mapSegmentsArray = new LitJson.JsonData();
        mapSegmentsArray.SetJsonType(LitJson.JsonType.Array);

        foreach (Transform child in mapSegmentsNode)
        {
            LitJson.JsonData mapSegment = new LitJson.JsonData();
            mapSegment["path"] = child.name;
            // posZ is truncated to whole units.
            mapSegment["posZ"] = (int)child.localPosition.z ;
            mapSegment["length"] = GameWorldUtils.CalcMapSegmentLength(child.gameObject);
            mapSegmentsArray.Add(mapSegment);
        }

        obj["MapSegments"] = mapSegmentsArray;

        LitJson.JsonData mapElementsArray = new LitJson.JsonData();
        mapElementsArray.SetJsonType(LitJson.JsonType.Array);

        List<MapElement> elements = new List<MapElement>();

        foreach (var element in mapElementsNode.GetComponentsInChildren<MapElement>())
        {
            elements.Add(element);
        }

        // Orders by z, then x, then y ascending, matching the in-order activation in LateUpdate.
        elements.Sort((i1, i2) =>
        {
            if (i1.transform.localPosition.z > i2.transform.localPosition.z) return 1;
            else if (i1.transform.localPosition.z == i2.transform.localPosition.z)
            {
                if (i1.transform.localPosition.x > i2.transform.localPosition.x) return 1;
                else if (i1.transform.localPosition.x == i2.transform.localPosition.x)
                {
                    if (i1.transform.localPosition.y > i2.transform.localPosition.y) return 1;
                    else if (i1.transform.localPosition.y == i2.transform.localPosition.y) return 0;
                }
            }
            return -1;
        });

        foreach (var element in elements)
        {
            mapElementsArray.Add(element.ToJson());
        }

        obj["MapElements"] = mapElementsArray;

        return obj;
    }

    public void Serialize(string levelResPath, bool needShadowMap)
    {
        // Loads the level text asset from Resources and parses it.
        Serialize(LitJson.JsonMapper.ToObject(Resources.Load<TextAsset>(levelResPath).text), needShadowMap);
    }

    public void Serialize(LitJson.JsonData jsonData, bool needShadowMap)
    {
        LitJson.JsonData mapSegmentsArray = jsonData["MapSegments"];
        // MapSegments needs at least one entry, since the last one sets mapLength.
        int seglen = mapSegmentsArray.Count;
        mMapSegmentBuffer = new MapSegmentObject[seglen];
        for (int i = 0; i < seglen; i++)
        {
            var seg = YHUtils.Instantiate(mapSegmentsArray[i]["path"].ToString(), mapSegmentsNode);
            seg.transform.localPosition = new Vector3(0, 0, (int)mapSegmentsArray[i]["posZ"]);

            MapSegmentObject mapSegment = new MapSegmentObject();
            mapSegment.length = (int)mapSegmentsArray[i]["length"];
            mapSegment.segmentObject = seg.transform;

            mMapSegmentBuffer[i] = mapSegment;
        }
        mapLength = mMapSegmentBuffer[seglen - 1].segmentObject.localPosition.z + mMapSegmentBuffer[seglen - 1].length;
        mCycleMapFillLength = mapLength;

        LitJson.JsonData mapElementsArray = jsonData["MapElements"];
        mMapElementLength = mapElementsArray.Count;

        // With no elements the array stays unassigned and LateUpdate never reads it, because its
        // index check fails.
        if (mMapElementLength > 0)
        {
            mMapElements = new MapElement[mMapElementLength];
        }

        length = float.MaxValue;
        for (int i = 0; i < mMapElementLength; i++)
        {
            var element = mapElementsArray[i];

            // Each element's prefab path comes from its JSON entry, and the element reads the rest
            // of its data itself.
            var mapElement = YHUtils.Instantiate(element["path"].ToString(), mapElementsNode).GetComponent<MapElement>();
            mapElement.Serialize(element);

            mMapElements[i] = mapElement;

            if (mapElement.type == MapElementType.Terminal)
            {
                // When there are several terminals, the nearest one is kept.
                length = Mathf.Min(length, mapElement.transform.position.z + 1f);
            }
        }

        // The shadow map is optional and is applied only when asked for.
        if (needShadowMap && jsonData.Keys.Contains("ShadowMap"))
        {
            LitJson.JsonData shadowMap = jsonData["ShadowMap"];
            GameWorldUtils.SetShadowMap(Resources.Load<Texture>(shadowMap["path"].ToString()), (float)(double)shadowMap["width"], (float)(double)shadowMap["height"], (float)(double)shadowMap["offset"]);
        }
    }

    public void AddPlayer(Motorcycle player)
    {
        MotorcycleAI playerAI = player as MotorcycleAI;

        if (playerAI)
        {
            // An AI gets the current host, which may still be null, and forwards its be-attacked
            // events through onAIBeAttacked.
            playerAI.host = mHost;
            playerAI.onBeAttacked += OnAIBeAttacked;
        }
        else
        {
            // Any non-AI player is taken as the host, and AIs added earlier receive it now.
            mHost = (MotorcycleHost)player;
            mHostTrans = mHost.transform;

            foreach (MotorcycleAI ai in mPlayers)
            {
                if (ai)
                {
                    ai.host = mHost;
                }
            }
        }

        mPlayers.Add(player);
    }

    public void RemovePlayer(Motorcycle player)
    {
        if (player as MotorcycleHost)
        {
            // Losing the host clears its transform, which halts the streaming in LateUpdate.
            mHost = null;
            mHostTrans = null;
        }

        mPlayers.Remove(player);
    }

    /// <summary>
    /// One loaded road segment and its length along z.
    /// </summary>
    public class MapSegmentObject
    {
        public float length;
        public Transform segmentObject;
    }
}
