/*
 * Attaches part models to a character. A part's category is the text before the first underscore
 * of its model name, and the element table keeps at most one part per category. Skin parts go
 * under a child named after the category and other parts under a bone of that name from
 * Utils.GetBodyBone; either node is created under the root when missing. AttachElement always
 * empties the node first, so a part with an empty model name only removes what was there.
 */
using System.Collections.Generic;
using ComponentEngine;
using UnityEngine;

/// <summary>
/// 角色换装。部件模型名的格式为 "类别_名字"（如 "yf_01" 衣服、"ts_01" 头饰、"xy_jian01" 武器、"cb_01" 翅膀），
/// 下划线前的一段就是部件类别。部件模型和角色模型同在 AssetManager 的角色目录中（Resources 下的模型占位文本）。
/// 身体部件放在角色根节点下以类别命名的子节点上；挂点部件放在同名骨骼上（没有该骨骼时在根节点下建立），
/// 实例名为 "部件模型名(Clone)"。换上新部件时先删除该节点上原有的部件。
/// </summary>
public static class CharacterDownloader
{
    /// <summary>
    /// 按部件模型名换上（或加上）该类别的部件；模型名为空时不变
    /// </summary>
    public static void ModifyCharacterElement(ref Dictionary<string, CharacterElement> elements, string assetName, string materialName)
    {
        if (string.IsNullOrEmpty(assetName))
            return;
        if (elements == null)
            elements = new Dictionary<string, CharacterElement>();

        int index = assetName.IndexOf('_');
        // An underscore at position 0, or no underscore at all, makes the whole name the category.
        // "xy_jian01" gives "xy", while "_a" and "cb" stay as they are.
        string category = index > 0 ? assetName.Substring(0, index) : assetName;
        // Any earlier part of the same category is replaced. The ref is needed only to create the
        // table when it is null.
        elements[category] = new CharacterElement(category, materialName, assetName);
    }

    /// <summary>
    /// 按部件表重新生成角色的部件，再交给 unit（可为 null）
    /// </summary>
    public static void ChangeCharacterElement(DomeUnitCore unit, GameObject root, Dictionary<string, CharacterElement> elements, string category)
    {
        if (root == null || elements == null)
            return;
        if (unit != null)
            unit.elements = elements;

        ModifyElementsSync sync = new ModifyElementsSync();
        sync.root = root;
        sync.unit = unit;
        sync.elements = elements;
        sync.strCategory = category;
        // The rebuild runs through ModifyElementsSync.OnCharacterLoad on the existing root rather
        // than on a new model.
        sync.OnCharacterLoad(root);
    }

    /// <summary>
    /// 生成所有身体部件
    /// </summary>
    public static void Generate(GameObject root, Dictionary<string, CharacterElement> elements)
    {
        if (root == null || elements == null)
            return;
        foreach (CharacterElement element in elements.Values)
        {
            if (element.isSkinElement)
            {
                // Skin parts look only for a direct child of the root named after the category.
                AttachElement(GetNode(root.transform, element.strCategory, false), element);
            }
        }
    }

    /// <summary>
    /// 生成一个挂点部件；翅膀交给 unit 的翅膀状态
    /// </summary>
    public static void GenerateModel(DomeUnitCore unit, GameObject root, CharacterElement element)
    {
        if (root == null || element == null)
            return;
        GameObject model = AttachElement(GetNode(root.transform, element.strCategory, true), element);
        // Only category "cb" with a non-null unit reaches the wing status. The model passed may be
        // null if its load failed.
        if (unit != null && element.strCategory == "cb")
        {
            unit.SetWingStatus(model);
        }
    }

    private static Transform GetNode(Transform root, string category, bool findBone)
    {
        Transform node = null;
        if (findBone)
        {
            GameObject bone = Utils.GetBodyBone(root.gameObject, category);
            if (bone != null)
                node = bone.transform;
        }
        else
        {
            node = root.Find(category);
        }
        if (node == null)
        {
            node = new GameObject(category).transform;
            node.parent = root;
            node.localPosition = Vector3.zero;
            node.localRotation = Quaternion.identity;
        }
        return node;
    }

    private static GameObject AttachElement(Transform node, CharacterElement element)
    {
        for (int i = node.childCount - 1; i >= 0; i--)
        {
            GameObject old = node.GetChild(i).gameObject;
            // Destroy is deferred to the end of the frame, so the old part is detached first.
            // Otherwise childCount and Find would still see it in the same frame.
            old.transform.parent = null;
            Object.Destroy(old);
        }
        if (string.IsNullOrEmpty(element.strAssetBundleName))
            return null;

        Object asset = Resources.Load(AssetManager.strCharacterDir + element.strAssetBundleName, typeof(GameObject));
        if (asset == null)
            return null;
        GameObject model = (GameObject)Object.Instantiate(asset);
        // Only the model's root object takes the node's layer; its children keep their own layers.
        model.layer = node.gameObject.layer;
        model.transform.parent = node;
        model.transform.localPosition = Vector3.zero;
        model.transform.localRotation = Quaternion.identity;
        if (!string.IsNullOrEmpty(element.strMaterialName))
        {
            // The texture comes from the same character directory as the models.
            Texture2D tex = (Texture2D)Resources.Load(AssetManager.strCharacterDir + element.strMaterialName, typeof(Texture2D));
            Utils.ChangeSkinTexture(model, tex);
        }
        return model;
    }
}
