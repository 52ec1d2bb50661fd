/*
 * Frame-sync message for casting a skill, with an optional target position, a playback speed and a
 * computed end frame.
 */
using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 释放技能
    /// </summary>
    public class FrameAttackSync : FrameSync
    {
        public int iSkillId;
        public int iAttackNumber;
        /// <summary>
        /// 技能类型（快捷栏的技能类型）
        /// </summary>
        public byte iSkillType;
        /// <summary>
        /// 指定要跳到的动作 baseid，-1 表示不指定（从技能开头或连招处继续）
        /// </summary>
        public int iActionBaseId = -1;
        public bool hadTargetPos;
        public Vector3 goalPos;
        /// <summary>
        /// 释放时查到的技能数据
        /// </summary>
        public Skill skillData;
        /// <summary>
        /// 播放速度比例（迟到的攻击被压缩时小于 1）
        /// </summary>
        public float fSpeed = 1f;
        public uint iEndFameno;

        public FrameAttackSync(int role, uint frameno)
            : base(role, frameno, EFrameSyncType.EAttack)
        {
        }

        /// <summary>
        /// 结束帧 = 开始帧 + 技能各动作时长之和（每帧 0.1 秒，向上取整）；技能未加载时为下一帧
        /// </summary>
        public void ComputeEndFrameo()
        {
            // A skill stored at cast time is used in preference to looking the skill up again by
            // id.
            Skill skill = skillData != null ? skillData : FightManager.Instance.GetSkill(iSkillId);
            float time = 0f;
            if (skill != null && skill.actions != null)
            {
                foreach (Action action in skill.actions)
                {
                    time += action.time;
                }
            }
            // Example: actions of 0.35 and 0.5 seconds sum to 0.85; times 10 that is 8.5, rounded
            // up to 9, so a cast beginning at frame 100 ends at 109. With no skill the time is 0,
            // and the minimum of 1 gives 101.
            iEndFameno = iBeginFrameo + (uint)Mathf.Max(1, Mathf.CeilToInt(time * 10f));
        }
    }
}
