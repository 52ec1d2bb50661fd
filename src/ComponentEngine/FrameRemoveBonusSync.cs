/*
 * Frame-sync record whose only payload, iBonusRefid, identifies the bonus iRole should drop.
 */
namespace ComponentEngine
{
    /// <summary>
    /// 移除属性加成
    /// </summary>
    public class FrameRemoveBonusSync : FrameSync
    {
        public int iBonusRefid;

        public FrameRemoveBonusSync(int role, uint frameno)
            : base(role, frameno, EFrameSyncType.ERemoveBonus)
        {
        }
    }
}
