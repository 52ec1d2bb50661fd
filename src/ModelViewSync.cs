/*
 * Hands a loaded display model to the GUI window named by iInGUI. OnCharacterLoad first names and
 * scales the model, switches its shader, starts the "daiji1" animation and applies an optional
 * skin texture, then passes it to that window's SetModel. The main, fashion, activity and skill
 * windows also get an IdleSwitch on the model. When the window is not open, or iInGUI names no
 * handled window, the model is destroyed rather than left in the scene.
 */
using UnityEngine;

/// <summary>
/// 主角展示；
/// </summary>
public class ModelViewSync : BornSync
{
    /// <summary>
    /// Holds an EGUIWindow value as an int and picks which window receives the model.
    /// </summary>
    public int iInGUI;
    public int iModelId;
    public float fSize;
    public string strSkinTex;

    public override void OnCharacterLoad(GameObject character)
    {
        // A null model is ignored.
        if (character == null)
            return;

        character.name = strName;
        Utils.ZoomGameObject(character.transform, fSize);
        Utils.ChangeCharacterSkinShader(character);
        Utils.PlayAniamtion(character, "daiji1");

        if (strSkinTex != null && strSkinTex != string.Empty)
        {
            Texture2D skinTex = Resource.GetIcon(strSkinTex, 60, 60);
            Utils.ChangeSkinTexture(character, skinTex);
        }

        switch (iInGUI)
        {
            case (int)(EGUIWindow.MainGUI):
                MainGUI mainGUI = (MainGUI)Control.guiManager.FindGUI(EGUIWindow.MainGUI);
                if (mainGUI != null)
                {
                    character.AddComponent<IdleSwitch>();
                    mainGUI.SetModel(character);
                    return;
                }
                break;
            case (int)(EGUIWindow.FashionGUI):
            case (int)(EGUIWindow.FashionGUI_Weapon):
            case (int)(EGUIWindow.FashionGUI_Cloth):
                // The three fashion window ids share FashionGUI, which is looked up by the id
                // actually given.
                FashionGUI fashionGUI = (FashionGUI)Control.guiManager.FindGUI((EGUIWindow)iInGUI);
                if (fashionGUI != null)
                {
                    character.AddComponent<IdleSwitch>();
                    fashionGUI.SetModel(character);
                    return;
                }
                break;
            case (int)(EGUIWindow.ActivityMainGUI):
                ActivityMainGUI activityMainGUI =
                    (ActivityMainGUI)Control.guiManager.FindGUI(EGUIWindow.ActivityMainGUI);
                if (activityMainGUI != null)
                {
                    character.AddComponent<IdleSwitch>();
                    activityMainGUI.SetModel(character);
                    return;
                }
                break;
            // A pet model goes to PetGUI with iModelId, and falls back to the pet panel inside
            // ActivityMainGUI when PetGUI itself is not found.
            case (int)(EGUIWindow.PetGUI):
                PetGUI petGUI = (PetGUI)Control.guiManager.FindGUI(EGUIWindow.PetGUI);
                if (petGUI != null)
                {
                    petGUI.SetModel(iModelId, character);
                    return;
                }
                else
                {
                    ActivityMainGUI activityHostGUI =
                        (ActivityMainGUI)Control.guiManager.FindGUI(EGUIWindow.ActivityMainGUI);
                    if (activityHostGUI != null && activityHostGUI.petGUI != null)
                    {
                        activityHostGUI.petGUI.SetModel(iModelId, character);
                        return;
                    }
                }
                break;
            case (int)(EGUIWindow.PetViewGUI):
                PetViewGUI petViewGUI = (PetViewGUI)Control.guiManager.FindGUI((EGUIWindow.PetViewGUI));
                if (petViewGUI != null)
                {
                    petViewGUI.SetModel(character);
                    return;
                }
                break;
            case (int)(EGUIWindow.SkillGUI):
                SkillGUI skillGUI = (SkillGUI)Control.guiManager.FindGUI(EGUIWindow.SkillGUI);
                if (skillGUI != null)
                {
                    skillGUI.SetModel(character);
                    character.AddComponent<IdleSwitch>();
                    return;
                }
                break;
        }
        // Reached only when no window took the model, since each successful hand-off returns
        // early.
        GameObject.Destroy(character);
    }
}
