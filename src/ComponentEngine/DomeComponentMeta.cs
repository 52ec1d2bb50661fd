/*
 * A static registry of components grouped into numbered boxes, shared process-wide. RegistryObject
 * always files a component under ESCENE_BOX. GetListenComponent filters a box by interface type to
 * pick the receivers of an event.
 */
using System;
using System.Collections.Generic;

namespace ComponentEngine
{
    /// <summary>
    /// 组件注册表：注册过的组件按所实现的事件接口被分发（按注册顺序）。
    /// 目前所有组件都登记在场景盒 ComponentEnum.ESCENE_BOX 中。
    /// </summary>
    public static class DomeComponentMeta
    {
        private static Dictionary<int, List<DomeComponent>> boxes = new Dictionary<int, List<DomeComponent>>();

        /// <summary>
        /// Creates an empty box on first request, so any id yields a list and an unknown box
        /// returns no components.
        /// </summary>
        private static List<DomeComponent> GetBox(int box)
        {
            List<DomeComponent> list;
            if (!boxes.TryGetValue(box, out list))
            {
                list = new List<DomeComponent>();
                boxes.Add(box, list);
            }
            return list;
        }

        public static void RegistryObject(DomeComponent component)
        {
            if (component == null)
            {
                return;
            }
            List<DomeComponent> list = GetBox((int)ComponentEnum.ESCENE_BOX);
            // Duplicates are ignored, so each component appears once, in the order it was first
            // registered.
            if (!list.Contains(component))
            {
                list.Add(component);
            }
        }

        /// <summary>
        /// 反注册，重复调用无害
        /// </summary>
        public static void UnRegistryObject(DomeComponent component)
        {
            if (component == null)
            {
                return;
            }
            GetBox((int)ComponentEnum.ESCENE_BOX).Remove(component);
        }

        /// <summary>
        /// 返回盒中实现了 listen 接口的组件（新列表，绝不为 null）
        /// </summary>
        public static List<DomeComponent> GetListenComponent(Type listen, int box)
        {
            // Returns a fresh list, so the caller can register or unregister components while
            // iterating over it.
            List<DomeComponent> result = new List<DomeComponent>();
            foreach (DomeComponent component in GetBox(box))
            {
                if (listen.IsInstanceOfType(component))
                {
                    result.Add(component);
                }
            }
            return result;
        }
    }
}
