/*
 * SetModel takes an already-created mount model and places it at the rider. It makes sure the
 * model has a CharacterController and reparents the rider's transform under the mount point, so
 * moving the mount carries the rider. PlayIdle and PlayMove drive the Animation that SetModel
 * looked up. Deactivated undoes this in reverse order: it unparents the rider while keeping its
 * world pose, then destroys the mount and clears the references.
 */
using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 坐骑：骑乘时坐骑模型带着角色移动（角色挂在坐骑的骑乘点下），移除组件即下坐骑并销毁坐骑模型
    /// </summary>
    public sealed class MountComponent : DomeComponent
    {
        /// <summary>
        /// 坐骑模型上的骑乘点骨骼名；模型没有时骑在模型根节点上
        /// </summary>
        private const string MOUNT_NODE_NAME = "zuoqi";

        private GameObject gameObject;
        private CharacterController controller;
        private Animation animation;
        private Transform rider;

        /// <summary>
        /// 骑乘点
        /// </summary>
        public Transform mount_node;

        public GameObject GameObject
        {
            get { return gameObject; }
        }

        public Transform Transform
        {
            get { return gameObject != null ? gameObject.transform : null; }
        }

        public CharacterController Controller
        {
            get { return controller; }
        }

        public void SetModel(GameObject model, string skinTex, float radius)
        {
            DomeUnitCore unit = (DomeUnitCore)Entity;
            rider = unit.Transform;
            gameObject = model;
            // Copying the rider's pose first makes the mount appear where the unit stands before
            // the rider is parented under it.
            model.transform.position = rider.position;
            model.transform.rotation = rider.rotation;

            controller = model.GetComponent<CharacterController>();
            // A model without a controller gets one with the unit's own controller height,
            // centered vertically: height 2 gives center (0,1,0). The radius always comes from the
            // caller.
            if (!controller)
            {
                controller = model.AddComponent<CharacterController>();
                controller.height = unit.BaseGameObject.GetComponent<CharacterController>().height;
                controller.center = new Vector3(0, controller.height / 2, 0);
            }
            controller.radius = radius;

            if (!string.IsNullOrEmpty(skinTex))
            {
                Utils.ChangeSkinTexture(model, Resource.GetIcon(skinTex, 60, 60));
            }

            GameObject node = Utils.GetBodyBone(model, MOUNT_NODE_NAME);
            mount_node = node != null ? node.transform : model.transform;
            // After reparenting, zero local position and rotation put the rider exactly on the
            // mount point, facing the mount's way.
            rider.parent = mount_node;
            rider.localPosition = Vector3.zero;
            rider.localRotation = Quaternion.identity;

            // The Animation may sit on a child rather than on the model root, so the children are
            // searched next.
            animation = model.GetComponent<Animation>();
            if (!animation)
            {
                animation = model.GetComponentInChildren<Animation>();
            }
        }

        public void PlayIdle()
        {
            AnimationName.PlayLoop(animation, AnimationName.IDLE(AnimationName.IsScene, false, false), 1f);
        }

        public void PlayMove(float scale)
        {
            AnimationName.PlayLoop(animation, AnimationName.MOVE(AnimationName.IsScene, false, false, false), scale);
        }

        public override void Deactivated()
        {
            if (rider != null)
            {
                // World position and rotation are saved before unparenting and reapplied
                // afterward, so the rider stays where the mount left it instead of jumping.
                Vector3 pos = rider.position;
                Quaternion rot = rider.rotation;
                rider.parent = null;
                rider.position = pos;
                rider.rotation = rot;
                rider = null;
            }
            if (gameObject != null)
            {
                Object.Destroy(gameObject);
                gameObject = null;
            }
            mount_node = null;
            controller = null;
            base.Deactivated();
        }
    }
}
