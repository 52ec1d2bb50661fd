namespace ComponentEngine
{
	/// <summary>
	/// 开始一次新的技能释放。
	/// </summary>
	public delegate void PlaySkillDelegate(SkillHelper skill_helper);
}
