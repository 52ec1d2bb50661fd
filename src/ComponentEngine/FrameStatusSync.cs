/*
 * Frame-sync record tagged EStatusSync whose iStatus payload the caller sets after construction.
 */
namespace ComponentEngine
{
    /// <summary>
    /// 单位状态（塔等的损毁阶段）
    /// </summary>
    public class FrameStatusSync : FrameSync
    {
        public int iStatus;

        public FrameStatusSync(int role, uint frameno)
            : base(role, frameno, EFrameSyncType.EStatusSync)
        {
        }
    }
}
