/*
 * Broad unit categories, numbered implicitly from 0 (EPlayer) to 9 (EMechansiam) in declared
 * order.
 */
namespace ComponentEngine
{
    /// <summary>
    /// 单位大类
    /// </summary>
    public enum EUnitType
    {
        EPlayer,
        EVirtualPlayer,
        EMonster,
        ETower,
        EPet,
        ENpc,
        EStatue,
        ESafeZone,
        ECollection,
        EMechansiam,
    }
}
