/*
 * Animates a dropped item. InitData sends it along an arc to a nearby ground point. It then spins
 * in place until the local player comes within 3 units or 5 seconds pass, when it arcs to the
 * player and is handed to the scene manager as picked up. If the dungeon is finished first,
 * LateUpdate picks it up at once. InitData relies on the transform that Awake caches.
 */
using UnityEngine;

public class DropState : MonoBehaviour
{
    private const float DROP_RANGE = 2.0f;
    private const float DROP_TIME = 0.5f;
    private const float DROP_HEIGHT = 1.5f;
    private const float FLY_TO_PLAYER_RADIUS = 3.0f;

    private Vector3 endPos;
    private Vector3 startPos;
    private float startTime;
    private long lGoodsId;
    private Transform trans;
    private bool isStart;
    private bool isDrop;
    private bool isFlyToPlayer;
    private bool isFinishFlyToPlayer;

    private Quaternion initRotation;
    private float per;

    private float fDuration = 5;//停留时间 在地上

    private Transform localPlayer;

    private GameObject fly;

    private Props dropData;

    public DropState()
    {
    }

    #region unity 内部函数
    void Awake()
    {
        trans = transform;
        initRotation = trans.rotation;
        // All child colliders are switched off, and the position is set directly each frame.
        gameObject.layer = Layers.LAYER_DROP;
        //禁止Collider
        Collider[] colliders = gameObject.GetComponentsInChildren<Collider>();
        if (colliders != null && colliders.Length > 0)
        {
            foreach (Collider collider in colliders)
            {
                collider.enabled = false;
            }
        }
    }

    /// <summary>
    /// Runs only after the landing arc has ended. The timeout check and the distance check can both
    /// call BeginToFly in one frame; its guard makes the second call return.
    /// </summary>
    void Update()
    {
        if (!isStart)//还未掉落
        {
            return;
        }

        trans.Rotate(Vector3.up, Time.deltaTime * 2.0f);

        fDuration -= Time.deltaTime;

        if (isFlyToPlayer)
        {
            return;
        }

        //停留超时后飞向玩家
        if (fDuration <= 0)
        {
            BeginToFly();
        }

        //如果玩家一定范围内飞向玩家
        if (localPlayer != null)
        {
            float distance = Vector3.Distance(localPlayer.position, trans.position);

            if (distance < FLY_TO_PLAYER_RADIUS)
            {
                BeginToFly();
            }
        }
    }


    void LateUpdate()
    {
        //通关后还没拾取的掉落立即拾取，计入本关奖励
        if (SceneManager.hadFinishFuben)
        {
            PickUpProp();
            return;
        }

        if (isDrop)//进入掉落状态
        {
            // The arc height is (-4p²+4p) × 1.5: 0 at both ends and 1.5 at p = 0.5, while x and z
            // move linearly over 0.5 s. Example: p = 0.25 gives 0.75 × 1.5 = 1.125.
            per = (Time.time - startTime) / DROP_TIME;
            if (per <= 1) //进行掉落
            {
                float y = (-4 * per * per + 4 * per) * DROP_HEIGHT;
                Vector3 pos = startPos + (endPos - startPos) * per;
                pos.y += y;
                trans.position = pos;
            }
            else
            {
                isDrop = false;
                trans.rotation = initRotation;
                isStart = true;
            }
            return;
        }

        if (isFlyToPlayer && !isFinishFlyToPlayer)//飞行状态
        {
            per = (Time.time - startTime) / DROP_TIME;
            if (per <= 1) //进行掉落
            {
                float y = (-4 * per * per + 4 * per) * DROP_HEIGHT;
                Vector3 pos = startPos + (endPos - startPos) * per;
                pos.y += y;
                trans.position = pos;
            }
            else
            {
                // After the flight the item is snapped to the terrain and picked up, which
                // destroys it.
                isFinishFlyToPlayer = true;
                Vector3 p = trans.position;
                Utils.GetTerrainPos(ref p, DROP_RANGE, DROP_RANGE * 5);
                trans.position = p;
                PickUpProp();
            }
        }
    }

    private void PickUpProp()
    {
        Control.sceneManager.AddDrop(dropData);
        Destroy(gameObject);
    }

    //直接飞行到玩家
    private void BeginToFly()
    {
        // If an "xishou" child exists, all descendants except the root are hidden and then that
        // child is shown. The target is one unit above the player's position at this moment; the
        // player is not followed afterwards.
        if (isFlyToPlayer)
        {
            return;
        }

        if (fly != null)
        {
            Transform[] trans = gameObject.GetComponentsInChildren<Transform>();
            foreach (Transform tran in trans)
            {
                if (tran == this.trans)
                {
                    continue;
                }
                tran.gameObject.SetActive(false);
            }
            fly.SetActive(true);
        }


        startTime = Time.time;
        startPos = trans.position;
        endPos = localPlayer.position + Vector3.up;

        isFlyToPlayer = true;
    }

    //destroy
    public void DestroySelf()
    {
        Destroy(gameObject);
    }

    public void InitData(Props data, Object effect)
    {
        dropData = data;
        // startPos must hold the current position before GetDropPos, which offsets from it.
        startPos = trans.position;
        endPos = GetDropPos();
        Utils.GetTerrainPos(ref endPos, DROP_RANGE, DROP_RANGE * 5); //掉落点处理
        startTime = Time.time;
        if (effect)
        {
            GameObject effectInstance = (GameObject)Object.Instantiate(effect);
            if (effect)
            {
                effectInstance.transform.parent = transform;
                effectInstance.transform.localPosition = Vector3.zero;
            }
        }

        isDrop = true;
        localPlayer = PlayerManager.playerGameObject.transform;
        fly = GetChildrenGameObject(gameObject, "xishou");
        if (fly != null)
        {
            fly.SetActive(false);
        }
    }

    /// <summary>
    /// An exact name match returns at once. Otherwise the last descendant whose name contains the
    /// text is returned, or null if none does. The search includes go itself.
    /// </summary>
    private GameObject GetChildrenGameObject(GameObject go, string name)
    {
        if (go == null)
        {
            return null;
        }
 
        Transform[] trans = go.GetComponentsInChildren<Transform>();
        if (trans == null)
        {
            return null;
        }
        GameObject result = null;
        foreach (Transform tran in trans)
        {
            if (tran.name == name)
            {
                return tran.gameObject;
            }
            else if (tran.name.Contains(name))
            {
                result = tran.gameObject; 
                continue;
            }
        }

        return result;
    }

    #endregion

    //掉落点处理
    private Vector3 GetDropPos()
    {
        // Picks a random x and z offset of up to 2 units each and casts down from fAbsoluteHeight
        // on layer mask 1. A hit within 1.5 of the start height is accepted. Otherwise the point
        // steps half a unit back toward the start, for up to 4 tries, before falling back to
        // startPos.
        float r0 = Random.Range(-1f, 1f) * DROP_RANGE;

        float r1 = Random.Range(-1f, 1f) * DROP_RANGE;

        Vector3 dir = new Vector3(r0, 0.0f, r1);

        dir.Normalize();

        Vector3 centerpoint = new Vector3(startPos.x + r0, SceneManager.sceneCore.fAbsoluteHeight, startPos.z + r1);

        int attempt = 0;

        bool bResult = false;

        while (attempt < 4)
        {
            RaycastHit hit;
            if (Physics.Raycast(centerpoint, -Vector3.up, out hit, float.PositiveInfinity, 1))
            {
                if (Mathf.Abs(hit.point.y - startPos.y) < DROP_HEIGHT)
                {
                    centerpoint.y = hit.point.y;
                    bResult = true;
                    break;
                }

                centerpoint -= (dir * 0.5f);
                attempt++;
            }
            else
            {
                centerpoint -= (dir * 0.5f);
                attempt++;
            }
        }

        if (!bResult)
        {
            centerpoint = startPos;
        }

        return centerpoint;
    }
}
