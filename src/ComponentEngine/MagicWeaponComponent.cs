/*
 * Keeps at most one model under the unit's node. SetModel destroys any previous instance before
 * building the new one, and Deactivated destroys whatever is left.
 */
using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 武魂：把武魂模型挂在单位的 "MagicWeapon" 节点下；模型名为空时卸下
    /// </summary>
    public sealed class MagicWeaponComponent : DomeComponent
    {
        private const string NODE_NAME = "MagicWeapon";

        private string strModel;
        private short sLevel;
        private GameObject model;

        public void SetModel(string name, short level)
        {
            // Skip only when nothing changed and the model is already in place; after an earlier
            // failed load (name set, model null) the same call tries again.
            if (name == strModel && level == sLevel && (model != null || string.IsNullOrEmpty(name)))
            {
                return;
            }
            RemoveModel();
            strModel = name;
            sLevel = level;
            if (string.IsNullOrEmpty(name))
            {
                return;
            }
            Transform node = ((DomeUnitCore)Entity).Transform.Find(NODE_NAME);
            GameObject prefab = Resource.GetPrefab(name);
            // When the node or prefab is missing, the name and level are still recorded but no
            // model exists, so the next identical call retries.
            if (node == null || prefab == null)
            {
                return;
            }
            model = (GameObject)Object.Instantiate(prefab);
            model.name = string.Format("{0}_{1}", name, level);
            model.transform.parent = node;
            model.transform.localPosition = Vector3.zero;
            model.transform.localRotation = Quaternion.identity;
        }

        public override void Deactivated()
        {
            RemoveModel();
            base.Deactivated();
        }

        private void RemoveModel()
        {
            if (model != null)
            {
                Object.Destroy(model);
                model = null;
            }
        }
    }
}
