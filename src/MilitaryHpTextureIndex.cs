/// <summary>
/// CommonTexture2.militaryHpTexture 的下标
/// </summary>
public enum MilitaryHpTextureIndex
{
    /// <summary> 怪物指向箭头 ui_guaiwujiantou </summary>
    HICON_ENEMY = 3,
    /// <summary> 精英/世界BOSS 指向箭头 ui_guaiwubaowujiantou </summary>
    HICON_WORLD_BOSS = 4,
    /// <summary> 精英/世界BOSS 指向箭头的黄色标记 ui_huba </summary>
    HICON_WORLD_BOSS_YELLOW = 5,
}
