namespace ComponentEngine
{
    /// <summary>
    /// 本地施法碰撞体记录（DomeSceneCore.localcastColobj）
    /// </summary>
    public class Colobj
    {
    }
}
