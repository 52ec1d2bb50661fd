/*
 * Frame-sync record tagged ERevive by its constructor; type and iCurrHp stay zero until the caller
 * fills them.
 */
namespace ComponentEngine
{
    /// <summary>
    /// 回血（type 0）或复活（type 1），iCurrHp 为之后的气血
    /// </summary>
    public class FrameReviveSync : FrameSync
    {
        public int type;
        public int iCurrHp;

        public FrameReviveSync(int role, uint frameno)
            : base(role, frameno, EFrameSyncType.ERevive)
        {
        }
    }
}
