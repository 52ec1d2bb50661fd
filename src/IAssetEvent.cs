/// <summary>
/// 资源加载请求：AssetManager 按 目录 + AssetName 载入资源后回调 OnAssetLoad，载入失败时回调 OnAssetLoadFailed
/// </summary>
public abstract class IAssetEvent
{
    private string strAssetName;

    public IAssetEvent(string assetName)
    {
        strAssetName = assetName;
    }

    /// <summary>
    /// 资源名（不含目录和扩展名）
    /// </summary>
    public string AssetName
    {
        get { return strAssetName; }
    }

    /// <summary>
    /// 资源载入完成；返回是否已处理
    /// </summary>
    public abstract bool OnAssetLoad(Asset asset);

    /// <summary>
    /// 资源载入失败
    /// </summary>
    public abstract void OnAssetLoadFailed(string error);
}
