namespace ComponentEngine
{
    /// <summary>
    /// YarnFabric.Attach* 的结果位（0 表示被拒绝）
    /// </summary>
    [System.Flags]
    public enum EYarnAttachStatus : uint
    {
        kAttachSuccess = 1,
        kAttachSqueeze = 2,
    }
}
