namespace ComponentEngine
{
    /// <summary>
    /// 事务/动作的类型位与相互关系掩码：
    /// respect_* 中的类型正在进行时本条不能加入；squeeze_* 中的类型会被本条挤掉。
    /// 为值类型，AffairBase/ActionBase 的 metainfo 字段无需创建即可在构造函数里赋值。
    /// </summary>
    public struct YarnMeta
    {
        public uint base_type;
        public uint respect_affairs;
        public uint respect_actions;
        public uint squeeze_affairs;
        public uint squeeze_actions;
    }
}
