using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 翅膀：角色身上的翅膀模型及其待机/飞行动画
    /// </summary>
    public sealed class WingComponent : DomeComponent
    {
        private GameObject model;
        private Animation animation;

        /// <summary>
        /// 翅膀节点（没有翅膀时为 null）
        /// </summary>
        public Transform wing_node;

        public void SetModel(GameObject ob)
        {
            model = ob;
            wing_node = ob != null ? ob.transform : null;
            animation = null;
            if (ob != null)
            {
                animation = ob.GetComponent<Animation>();
                if (!animation)
                {
                    animation = ob.GetComponentInChildren<Animation>();
                }
            }
        }

        public void SetModelActive(bool active)
        {
            if (model != null)
            {
                model.SetActive(active);
            }
        }

        /// <summary>
        /// 定住当前姿势
        /// </summary>
        public void FreezeAnimation()
        {
            if (animation)
            {
                animation.Stop();
            }
        }

        public void PlayIdle()
        {
            PlayLoop(AnimationName.IDLE(IsScene, false, true), 1f);
        }

        public void PlayMove(float scale)
        {
            PlayLoop(AnimationName.MOVE(IsScene, false, true, false), scale);
        }

        private static bool IsScene
        {
            get { return DomeSceneCore.Instance != null && DomeSceneCore.Instance.eSceneType == ESceneType.EScene; }
        }

        /// <summary>
        /// 循环播放名字以 "_key" 结尾（或等于 key）的动画，scale 越大播得越慢
        /// </summary>
        private void PlayLoop(string key, float scale)
        {
            if (!animation || string.IsNullOrEmpty(key))
            {
                return;
            }
            key = key.ToLower();
            foreach (AnimationState state in animation)
            {
                string name = state.name.ToLower();
                if (name == key || name.EndsWith("_" + key))
                {
                    if (animation.clip == state.clip && animation.isPlaying)
                    {
                        return;
                    }
                    state.speed = 1f / Mathf.Max(scale, 0.01f);
                    animation.wrapMode = WrapMode.Loop;
                    animation.clip = state.clip;
                    animation.Play();
                    return;
                }
            }
        }
    }
}
