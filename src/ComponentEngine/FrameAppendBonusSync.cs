/*
 * Frame-sync message that adds an attribute bonus. The constructor sets only the role, frame and
 * type; the bonus fields are filled in afterwards.
 */
namespace ComponentEngine
{
    /// <summary>
    /// 附加属性加成
    /// </summary>
    public class FrameAppendBonusSync : FrameSync
    {
        public int iBonusRefid;
        public EnumAttrType attrName;
        public int iBonusValue;
        public char bonusType;

        public FrameAppendBonusSync(int role, uint frameno)
            : base(role, frameno, EFrameSyncType.EAppendBonus)
        {
        }
    }
}
