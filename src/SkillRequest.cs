/// <summary>
/// 技能请求。
/// </summary>
public class SkillRequest : IAssetEvent
{
    public SkillRequest(string assetName)
        : base(assetName)
    {
    }

    public override bool OnAssetLoad(Asset asset)
    {
        // The asset name is the skill id as decimal text, e.g. "1001" gives 1001; other text makes
        // int.Parse throw.
        int skillId = int.Parse(AssetName);
        Control.skillManager.FinishLoadSkillResData(skillId, (Skill)asset.main_asset);
        return true;
    }

    public override void OnAssetLoadFailed(string error)
    {

    }
}
