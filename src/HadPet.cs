/// <summary>
/// 存档中的一只已获得宠物（pet_state 的一项 "id,level,pos"）
/// </summary>
public class HadPet
{
    public int iPetId;
    public int iLevel;
    /// <summary> 出战位置，-1 表示未出战 </summary>
    public int iPos;
}
