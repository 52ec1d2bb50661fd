/*
 * Describes one costume part by category, material name and bundle name. isSkinElement is false
 * only for categories in the shared static notSkinElement list, and Clone builds a new instance
 * from the same three strings.
 */
using System.Collections.Generic;

/// <summary>
/// 角色部件（时装）：部件类别、材质名、部件模型名。
/// 类别在 notSkinElement 中的部件（武器 xy、翅膀 cb）是挂在同名骨骼上的独立模型，其余是换装的身体部件。
/// </summary>
public class CharacterElement
{
    /// <summary>
    /// 挂点部件的类别
    /// </summary>
    public static List<string> notSkinElement = new List<string>() { "xy", "cb" };

    public string strCategory;
    public string strMaterialName;
    public string strAssetBundleName;

    public CharacterElement(string category, string materialName, string assetBundleName)
    {
        strCategory = category;
        strMaterialName = materialName;
        strAssetBundleName = assetBundleName;
    }

    public bool isSkinElement
    {
        // The match is exact and case-sensitive. A null category is not in the list, so it counts
        // as a skin part.
        get { return !notSkinElement.Contains(strCategory); }
    }

    public static CharacterElement Clone(CharacterElement source)
    {
        return new CharacterElement(source.strCategory, source.strMaterialName, source.strAssetBundleName);
    }
}
