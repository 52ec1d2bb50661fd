/// <summary>
/// 引导步骤类型（数值即引导表 ti_yindao.dat 步骤串 "type@..." 中的 type，从 1 起按此顺序）
/// </summary>
public enum MyGuideType : byte
{
    /// <summary> 对话 </summary>
    ETalk = 1,
    /// <summary> 打开界面 </summary>
    EOpenUI = 2,
    /// <summary> 拖动示意 </summary>
    EMoveUIArea = 3,
    /// <summary> 获得技能 </summary>
    EGetSkill = 4,
    /// <summary> 等待界面事件 </summary>
    EEvent = 5,
    /// <summary> 点击界面区域 </summary>
    EClickUIArea = 6,
}
