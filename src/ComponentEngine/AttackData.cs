/*
 * Passed by ref so the pre-check can write fTime, canMove and canRot into the caller's copy.
 */
namespace ComponentEngine
{
	/// <summary>
	/// 释放技能前的预检结果：ActionComponent.PreCheckSkillAction 填入将要播放的动作的时长和可否移动、转向。
	/// </summary>
	public struct AttackData
	{
		public Skill skillData;

		public float fTime;

		public bool canMove;

		public bool canRot;
	}
}
