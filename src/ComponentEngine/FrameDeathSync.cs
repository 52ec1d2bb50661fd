/*
 * Frame-sync death message; the big and small types are assigned after construction, not by the
 * constructor.
 */
namespace ComponentEngine
{
    /// <summary>
    /// 死亡（iBigType 5 = 直接移除）
    /// </summary>
    public class FrameDeathSync : FrameSync
    {
        public int iBigType;
        public int iSmallType;

        public FrameDeathSync(int role, uint frameno)
            : base(role, frameno, EFrameSyncType.EDeath)
        {
        }
    }
}
