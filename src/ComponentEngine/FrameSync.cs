/*
 * Base record for the frame-sync messages; each subclass here passes its own fixed EFrameSyncType
 * through this constructor, so actionType tells which subclass a message is.
 */
namespace ComponentEngine
{
    /// <summary>
    /// 帧同步消息基类：某单位（iRole）在某帧（iBeginFrameo）发生的一件事
    /// </summary>
    public class FrameSync
    {
        public int iRole;
        public uint iBeginFrameo;
        public EFrameSyncType actionType;

        public FrameSync(int role, uint frameno, EFrameSyncType type)
        {
            this.iRole = role;
            this.iBeginFrameo = frameno;
            this.actionType = type;
        }
    }
}
