/// <summary>
/// 发射原点：施法者、目标点、跟随目标
/// </summary>
public enum EmitOriginRule {
	BaseOnMaster,
	BaseOnTarget,
	BaseOnTarget_Follow
}
