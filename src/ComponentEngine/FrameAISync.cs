/*
 * Frame-sync message for AI display: either a chat line with a duration, or standby. The
 * constructor sets only the role, frame and type.
 */
namespace ComponentEngine
{
    /// <summary>
    /// AI 表现：喊话或待机
    /// </summary>
    public class FrameAISync : FrameSync
    {
        public enum AiType
        {
            EChat,
            EStandy,
        }

        public AiType type;
        public string strMsg;
        public float fDuration;

        public FrameAISync(int role, uint frameno)
            : base(role, frameno, EFrameSyncType.EAi)
        {
        }
    }
}
