/*
 * Asset-load callback that places a loaded wall model and passes it to the scene together with the
 * event's id, state and active frame. OnAssetLoad reads every field, so they must be set before
 * the load callback runs.
 */
using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 载入场景墙体模型的请求：载入后按出生位置、朝向（欧拉角）、缩放摆好，交给场景（DomeSceneCore.SetSceneBlockModel）
    /// </summary>
    public class EventBornSync : IAssetEvent
    {
        public int iEventId;
        public int iActiveFrame;
        public EEventStatus state;
        public Vector3 bornPos;
        public Vector3 bornDir;
        public float scale = 1f;
        public string strModelName;

        public EventBornSync(string assetName)
            : base(assetName)
        {
        }

        public override bool OnAssetLoad(Asset asset)
        {
            DomeSceneCore scene = DomeSceneCore.Instance;
            // Returns false without creating anything if the asset, its main object or the scene
            // is missing.
            if (asset == null || asset.main_asset == null || scene == null)
            {
                return false;
            }
            GameObject ob = (GameObject)Object.Instantiate(asset.main_asset);
            ob.name = strModelName;
            ob.transform.position = bornPos;
            ob.transform.eulerAngles = bornDir;
            // Multiplies the prefab's own scale rather than replacing it: a scale of 2 on a prefab
            // at (1,1,2) gives (2,2,4).
            ob.transform.localScale *= scale;
            scene.SetSceneBlockModel(iEventId, ob, state, iActiveFrame);
            return true;
        }

        public override void OnAssetLoadFailed(string error)
        {
            Debuger.LogError(string.Format("scene wall {0} load failed: {1}", strModelName, error));
        }
    }
}
