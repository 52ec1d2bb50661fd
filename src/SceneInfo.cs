/*
 * Activates inactive child areas of this object whose horizontal distance from a centre is within
 * a range, a few per frame, and reports how much is done. SetScene fixes the centre either at a
 * point or at a Transform to follow. Update re-centres on the followed Transform when it drifts,
 * then activates queued areas. Once the queue empties it sets isDone and may call the scene
 * manager.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 场景分块加载：场景的各个区域是本物体的子物体。SetScene 后，中心点 range 范围内（水平距离）未激活的区域
/// 每帧激活几个，Progress 为已加载的比例，全部加载完 isDone 为 true。
/// 跟随某个物体时，物体离开上次的中心超过半个范围就重新按新位置加载。
/// </summary>
public class SceneInfo : MonoBehaviour
{
    private const int LOAD_PER_FRAME = 4;

    private Vector3 center;
    private Transform follow;
    private float fRange;
    private SceneLoadMode loadMode;
    private List<GameObject> waitLoad = new List<GameObject>();
    private int iTotal;

    /// <summary> 范围内的区域是否都已加载 </summary>
    public bool isDone { get; private set; }

    /// <summary> 加载进度 0~1 </summary>
    public float Progress
    {
        // The share of areas activated out of those queued at the last Load. With 10 queued and 4
        // left this gives (10-4)/10 = 0.6. An empty queue gives 1 after Load and 0 before any
        // Load.
        get { return iTotal == 0 ? (isDone ? 1f : 0f) : (float)(iTotal - waitLoad.Count) / iTotal; }
    }

    public void SetScene(Vector3 pos, SceneLoadMode mode, float range)
    {
        follow = null;
        Load(pos, mode, range);
    }

    public void SetScene(Transform trans, SceneLoadMode mode, float range)
    {
        follow = trans;
        // A null Transform keeps the previous centre, and following stops because follow is null.
        Load(trans != null ? trans.position : center, mode, range);
    }

    private static float HorizontalDist(Vector3 a, Vector3 b)
    {
        float dx = a.x - b.x, dz = a.z - b.z;
        return Mathf.Sqrt(dx * dx + dz * dz);
    }

    private void Load(Vector3 pos, SceneLoadMode mode, float range)
    {
        center = pos;
        loadMode = mode;
        fRange = range;
        waitLoad.Clear();
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject area = transform.GetChild(i).gameObject;
            // Height is ignored and an area exactly at the range counts. Areas already active are
            // never queued again.
            if (!area.activeSelf && HorizontalDist(area.transform.position, center) <= fRange)
            {
                waitLoad.Add(area);
            }
        }
        iTotal = waitLoad.Count;
        isDone = iTotal == 0;
    }

    void Update()
    {
        // With range 100, moving more than 50 from the centre queues the areas again, which also
        // restarts Progress.
        if (follow != null && HorizontalDist(follow.position, center) > fRange * 0.5f)
        {
            Load(follow.position, loadMode, fRange);
        }

        if (waitLoad.Count == 0)
            return;

        // Ten queued areas take three frames: 4, then 4, then 2.
        for (int i = 0; i < LOAD_PER_FRAME && waitLoad.Count > 0; i++)
        {
            if (waitLoad[0] != null)
            {
                waitLoad[0].SetActive(true);
            }
            waitLoad.RemoveAt(0);
        }

        if (waitLoad.Count == 0)
        {
            isDone = true;
            // 进入场景时，加载完成后再检查一次场景是否可以开始
            if (Control.sceneManager != null && Control.gameStatus != Control.STATUS_GAMELOOP)
            {
                Control.sceneManager.FinishSceneLoad();
            }
        }
    }
}
