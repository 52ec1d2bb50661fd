/*
 * Rebuilds parts of an existing character under root, and does nothing when root is null. Unless
 * strCategory is listed in CharacterElement.notSkinElement, the whole element map goes to
 * CharacterDownloader.Generate. "all" also builds each element whose isSkinElement is false with
 * GenerateModel, while a listed category rebuilds only elements[strCategory].
 */
using System;

using UnityEngine;


using ComponentEngine;

public class ModifyElementsSync : BornSync
{
    public GameObject root;
    public DomeUnitCore unit;

    public String strCategory = "all";
    public override void OnCharacterLoad(GameObject character)
    {
        if (root != null)
        {
            if (!CharacterElement.notSkinElement.Contains(strCategory))
            {
                CharacterDownloader.Generate(root, elements);
            }
            if (strCategory == "all")
            {
                foreach (CharacterElement element in elements.Values)
                {
                    if (!element.isSkinElement)
                    {
                        CharacterDownloader.GenerateModel(unit, root, element);
                    }
                }
            }
            else if (CharacterElement.notSkinElement.Contains(strCategory))
            {
                CharacterDownloader.GenerateModel(unit, root, elements[strCategory]);
            }
        }

    }

}
