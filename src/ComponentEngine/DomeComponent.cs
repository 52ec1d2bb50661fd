/*
 * Base for components that a DomeComponentManager adds and removes, with Activated and Deactivated
 * as the matching hooks.
 */
namespace ComponentEngine
{
    /// <summary>
    /// 组件基类：挂在单位或场景（DomeComponentManager）上，由管理器添加时激活、移除时反激活
    /// </summary>
    public abstract class DomeComponent
    {
        /// <summary>
        /// 组件所属的实体（在 Activated 之前由 AddComponent 设置）
        /// </summary>
        public DomeComponentManager Entity;

        public virtual void Activated()
        {
        }

        public virtual void Deactivated()
        {
        }

        public static implicit operator bool(DomeComponent component)
        {
            // A pure reference test, so if (component) is true for any non-null component.
            return !ReferenceEquals(component, null);
        }
    }
}
