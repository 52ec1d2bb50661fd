/*
 * Holds the components of a unit or a scene in insertion order. AddComponent creates a component,
 * links it, stores it and activates it. RemoveComponent and Del deactivate components only after
 * taking them out of the list. Typed properties such as Action or CombatPart do a fresh lookup on
 * each read, so they return null when that component is absent.
 */
using System;
using System.Collections.Generic;

namespace ComponentEngine
{
    /// <summary>
    /// 组件容器：单位（DomeUnitCore）与场景（DomeSceneCore）的基类，每种组件最多一个
    /// </summary>
    public class DomeComponentManager
    {
        /// <summary>
        /// 单位的实际id
        /// </summary>
        public int iRealId;
        /// <summary>
        /// 单位大类
        /// </summary>
        public EUnitType uType;

        private List<DomeComponent> components = new List<DomeComponent>();

        /// <summary>
        /// 添加组件；同类组件已存在时直接返回已有的那个
        /// </summary>
        public T AddComponent<T>() where T : DomeComponent, new()
        {
            // The match uses as, so a subclass satisfies a request for its base type; asking for a
            // base type returns the first derived instance found.
            T component = GetComponent<T>();
            if (component != null)
            {
                return component;
            }
            // Entity is set before Activated runs, so the hook can already reach its owner.
            component = new T();
            component.Entity = this;
            components.Add(component);
            component.Activated();
            return component;
        }

        public T GetComponent<T>() where T : DomeComponent
        {
            // Scans in insertion order and returns the first match.
            for (int i = 0; i < components.Count; i++)
            {
                T component = components[i] as T;
                if (component != null)
                {
                    return component;
                }
            }
            return null;
        }

        /// <summary>
        /// 移除组件（先移出列表再反激活）
        /// </summary>
        public void RemoveComponent(Type type)
        {
            for (int i = 0; i < components.Count; i++)
            {
                // Removes only the first component of that type; when there is no match, nothing
                // happens.
                if (type.IsInstanceOfType(components[i]))
                {
                    DomeComponent component = components[i];
                    // Taken out of the list before Deactivated runs, so the hook no longer finds
                    // itself through GetComponent.
                    components.RemoveAt(i);
                    component.Deactivated();
                    return;
                }
            }
        }

        /// <summary>
        /// 返回组件列表的副本，调用者可在遍历时移除组件
        /// </summary>
        public List<DomeComponent> GetAllComponents()
        {
            return new List<DomeComponent>(components);
        }

        /// <summary>
        /// 释放：反激活并移除全部组件
        /// </summary>
        public virtual void Del()
        {
            List<DomeComponent> all = GetAllComponents();
            // The list is cleared before any hook runs, so every lookup during Deactivated returns
            // null. The hooks run in insertion order.
            components.Clear();
            foreach (DomeComponent component in all)
            {
                component.Deactivated();
            }
        }

        public PositionComponent Position
        {
            get { return GetComponent<PositionComponent>(); }
        }

        public CombatPartComponent CombatPart
        {
            get { return GetComponent<CombatPartComponent>(); }
        }

        public ActionComponent Action
        {
            get { return GetComponent<ActionComponent>(); }
        }

        public DrawComponent Draw
        {
            get { return GetComponent<DrawComponent>(); }
        }

        public AIComponent AI
        {
            get { return GetComponent<AIComponent>(); }
        }

        public AttackQueueComponent AttackQueue
        {
            get { return GetComponent<AttackQueueComponent>(); }
        }

        public MountComponent Mount
        {
            get { return GetComponent<MountComponent>(); }
        }

        public WingComponent Wing
        {
            get { return GetComponent<WingComponent>(); }
        }

        public StatusComponent Status
        {
            get { return GetComponent<StatusComponent>(); }
        }

        public PosSignComponent PosSign
        {
            get { return GetComponent<PosSignComponent>(); }
        }

        public RoleTransparentComponent RoleTransparent
        {
            get { return GetComponent<RoleTransparentComponent>(); }
        }

        /// <summary>
        /// 是否骑乘中
        /// </summary>
        public bool HasMount
        {
            get
            {
                MountComponent mount = Mount;
                // Mounted only when the component exists and also has a mount_node.
                return mount != null && mount.mount_node != null;
            }
        }

        public static implicit operator bool(DomeComponentManager manager)
        {
            return !ReferenceEquals(manager, null);
        }
    }
}
