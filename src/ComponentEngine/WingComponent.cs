/*
 * Holds a character's wing model and plays its looping idle and move animations. SetModel must run
 * first, because it caches the Animation that the other methods use. Passing null clears the node
 * and the animation, so later play calls receive a null Animation.
 */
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
                // The Animation is looked up on the root object first. Only if the root has none
                // are its children searched.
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
            // Idle always passes 1 as the last argument, where PlayMove passes the caller's scale.
            AnimationName.PlayLoop(animation, AnimationName.IDLE(AnimationName.IsScene, false, true), 1f);
        }

        public void PlayMove(float scale)
        {
            AnimationName.PlayLoop(animation, AnimationName.MOVE(AnimationName.IsScene, false, true, false), scale);
        }
    }
}
