namespace ComponentEngine
{
    /// <summary>
    /// 怪物小类（数值即怪物表 ti_guaiwu 的类型字节）。
    /// 代码按数值判断：1 普通怪（显示血条、总会被击退），2 精英（不计入清场），3 BOSS（出场警告，击杀即通关），
    /// 3 及以上不显示头顶血条。
    /// </summary>
    public enum EMonsterType
    {
        ECommon = 1,
        EElite = 2,
        EBOSS = 3,
        EWorldBOSS = 4,
    }
}
