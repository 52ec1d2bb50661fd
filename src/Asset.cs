/// <summary>
/// 载入的资源：技能为 Skill，模型和特效为 GameObject，声音为 AudioClip
/// </summary>
public class Asset
{
    public UnityEngine.Object main_asset;

    public Asset(UnityEngine.Object mainAsset)
    {
        main_asset = mainAsset;
    }
}
