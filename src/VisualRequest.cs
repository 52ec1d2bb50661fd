/// <summary>
/// Asset event for a visual asset whose load handler only returns true and whose failure handler
/// does nothing.
/// </summary>
public class VisualRequest : IAssetEvent
{
    public VisualRequest(string assetName) : base(assetName)
	{
    }

    public override bool OnAssetLoad(Asset asset)
    {
        return true;
    }

    public override void OnAssetLoadFailed(string error)
    {

    }
}
