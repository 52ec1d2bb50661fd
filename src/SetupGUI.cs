/*
 * Shows the settings window: player ID, support contacts, music and sound toggles, a redeem-code
 * box, and buttons for the notice, exit and, on one channel only, a statement. LoadSetupInfo is
 * static and fills the contact, notice and statement text from a data file. It also sets values
 * owned by StoreManager, ChooseFubenGUI and StoreGUI, so it can run before any window instance
 * exists. Init builds the layout and reads both toggles from Config. Draw renders through Window
 * each frame, and every click goes through GUIEvent, which checks focus, input and the guide
 * before acting.
 */
using System;
using UnityEngine;

/// <summary>
/// 设置界面GUI
/// </summary>
public class SetupGUI : IGUI
{
    private GuiData gData;
    private GUIResource guiRes;

    /// <summary>
    /// These static fields outlive Close and later instances. Init refreshes the ID and the toggles
    /// but never the texts that LoadSetupInfo set.
    /// </summary>
    private static string strPlayerId;
    private static bool isSound;
    private string strExchangeNum;
    private float fTime = 2.0f;
    private static bool isMuise = true;
    private static string strNotice = string.Empty;
    private static string strStatement = string.Empty;
    private static string strPhoneNumber = string.Empty;
    private static string strQQ = string.Empty;

    public SetupGUI()
    {
        
    }

    public static void LoadSetupInfo()
    {
        FileIO io = new FileIO("ti_youxi_peizhi.dat", true);

        if (io.CheckFile())
        {
            try
            {
                // The record layout is a short count, then for each record one int that is read
                // and dropped, four strings, two ints and one string. Every record writes the same
                // fields, so with a count of 3 only the third record's values remain. With a count
                // of 0 nothing changes and the texts stay empty.
                int count = io.GetShort();
                Debuger.Log("ti_youxi_peizhi count = " + count);

                for (int i = 0; i < count; i++)
                {
                    io.GetInt();
                    strPhoneNumber = io.GetString();
                    strQQ = io.GetString();
                    strStatement = io.GetString();
                    strNotice = io.GetString();
                    StoreManager.VIP_GIFT = io.GetInt();
                    ChooseFubenGUI.iGuideScene = io.GetInt();
                    StoreGUI.strShowInfo = io.GetString();
                }
            }
            catch (Exception e)
            {
                // A read failure is only logged. Fields assigned before the failure keep their new
                // values and the rest keep their old ones.
                Debuger.Log(e.ToString());
            }
        }

        // This sits outside the CheckFile branch, so the FileIO is closed whether or not the file
        // was found.
        io.Close();
    }

    public void Init()
    {
        this.gData = new GuiData();
        this.gData.isShow = false;
        this.gData.id = GUIType.SETUP;

        this.guiRes = new GUIResource("SetupGUI", true, -1, -1, false);
        // The position comes from the resource origin, truncated to int.
        this.gData.x = (int)this.guiRes.ox;
        this.gData.y = (int)this.guiRes.oy;
        this.gData.width = this.guiRes.width;
        this.gData.height = this.guiRes.height;

        // The toggles are re-read from Config on every Init, so the window shows the values that
        // GUIEvent saved last time.
        isMuise = Config.GetIsMusic();
        isSound = Config.GetIsSoundEffect();
        strPlayerId = Config.DEVICE_ID; 
        strExchangeNum = string.Empty;
    }

    public void Open()
    {
        this.gData.isShow = true;
    }

    public void Close()
    {
        this.gData.isShow = false;
        // gData is dropped here, which is why Draw checks it for null.
        this.gData = null;

        if (null != guiRes)
        {
            guiRes.Free();
            guiRes = null;
        }
    }

    public void Action()
    {
    }

    public void Draw()
    {
        if (null != this.gData)
        {
            if (this.gData.isShow)
            {
                GUI.BeginGroup(new Rect(this.gData.x, this.gData.y, this.gData.width, this.gData.height));
                this.Window(this.gData.id);
                GUI.EndGroup();
            }
        }
    }

    private void Window(int windowId)
    {
        Graphics.DrawTextureWithPixBorder(guiRes.rects[2], guiRes.images[2], 60);
        GUI.DrawTexture(guiRes.rects[24], this.guiRes.images[24]);

        GUI.DrawTexture(guiRes.rects[3], this.guiRes.images[3]);

        // The statement button exists only when the channel ID equals "104". Because &&
        // short-circuits, MyGUI.Button is not called at all on other channels.
        if (DeviceInterface.GetChannelID() == "104"
            && MyGUI.Button(guiRes.rects[4], "免责声明", CommonStyle.blueSquareBtnStyle))
        {
            GUIEvent(GUIEventType.SET_UP_STATEMENT);
        } 

        GUI.Label(guiRes.rects[42], "我的ID：", CommonText.str16rightStyles[16]);
        GUI.Label(guiRes.rects[10], strPlayerId, CommonText.str16leftStyles[16]);
        GUI.Label(guiRes.rects[27], "客服电话：", CommonText.str16rightStyles[16]);
        GUI.Label(guiRes.rects[28], "客服QQ：", CommonText.str16rightStyles[16]);
        GUI.Label(guiRes.rects[29], strPhoneNumber, CommonText.str16leftStyles[16]);
        GUI.Label(guiRes.rects[31], strQQ, CommonText.str16leftStyles[16]);

        GUI.Label(guiRes.rects[7], "游戏音乐：", CommonText.str16rightStyles[16]);
        GUI.Label(guiRes.rects[8], "游戏音效：", CommonText.str16rightStyles[16]);

        // Both toggles draw the same box image 12. The tick image 13 is added at rect 13 or rect
        // 15 only while that setting is on.
        GUI.DrawTexture(guiRes.rects[12], this.guiRes.images[12]);
        if (isMuise)
        {
            GUI.DrawTexture(guiRes.rects[13], this.guiRes.images[13]);
        }

        GUI.DrawTexture(guiRes.rects[14], this.guiRes.images[12]);
        if (isSound)
        {
            GUI.DrawTexture(guiRes.rects[15], this.guiRes.images[13]);
        }

        // These invisible buttons sit on the tick rects, so clicking the tick area toggles music
        // or sound.
        if (GUI.Button(guiRes.rects[13], string.Empty, GUIStyle.none))
        {
            GUIEvent(GUIEventType.SET_UP_MUISE);
        }

        if (GUI.Button(guiRes.rects[15], string.Empty, GUIStyle.none))
        {
            GUIEvent(GUIEventType.SET_UP_SOUND);
        }

        GUI.DrawTexture(guiRes.rects[16], this.guiRes.images[3]);

        GUI.Label(guiRes.rects[17], "兑换码：", CommonText.str16rightStyles[16]);
        GUI.DrawTexture(guiRes.rects[30], this.guiRes.images[30]);
        // GUI.TextField returns the edited text each frame, and assigning it back is what keeps
        // the typed characters.
        strExchangeNum = GUI.TextField(guiRes.rects[32], strExchangeNum, CommonText.str16leftStyles[0]);

        if (GUI.Button(guiRes.rects[18], "兑   换", CommonStyle.greenSquareBtnStyle))
        {
            GUIEvent(GUIEventType.SET_UP_EXCHANGE);
        }

        if (GUI.Button(guiRes.rects[20], "游戏公告", CommonStyle.bigGreenSquareBtnStyle))
        {
            GUIEvent(GUIEventType.SET_UP_NOTICE);
        }

        if (GUI.Button(guiRes.rects[22], "退出游戏", CommonStyle.bigGrayBtnStyle))
        {
            GUIEvent(GUIEventType.SET_UP_EXIT);
        }

        if (GUI.Button(guiRes.rects[76], string.Empty, CommonStyle.closeBtnStyle))
        {
            GUIEvent(GUIEventType.CLOSE_GUI);
        }
    }

    public int CurrentClickButton()
    {
        return -1;
    }

    public void DrawHintBox(Rect targetposition, bool showme, HintType type)
    {
    }

    public GuiData GetGUIData()
    {
        return this.gData;
    }

    public void GUIEvent(int eventType)
    {
        // The event is recorded before the checks below, so the manager sees the attempted event
        // even when it is then ignored.
        Control.guiManager.currentGUIEventType = eventType;

        if (!gData.isFocus || !Control.inputManager.enabled)
        {
            return;
        }

        if (!Control.myGuideManager.CanTriggerUiEvent())
        {
            return;
        }

        // 音效
        if (eventType < GUIEventType.EVENT_DELAY_LINE)
        {
            // Only event values below EVENT_DELAY_LINE play the click sound.
            Control.audioManager.PlaySound("ui/anjian", 0f, 0f);
        }

        switch (eventType)
        {
            case GUIEventType.CLOSE_GUI: // 关闭界面
                Control.guiManager.CloseGUI(this.gData.id);
                break;
            case GUIEventType.SET_UP_MUISE: // 游戏音乐
                // The static flag is flipped first and then persisted, so the next Init reads the
                // same value back.
                isMuise = !isMuise;
                Config.SetIsMusic(isMuise);
                break;
            case GUIEventType.SET_UP_SOUND: // 游戏音效
                isSound = !isSound;
                Config.SetIsSoundEffect(isSound);
                break;
            case GUIEventType.SET_UP_EXCHANGE: // 兑换码
                // A null or empty code shows a tip and returns without sending. Any other text,
                // including spaces only, is sent to ExchangeSncode.
                if (this.strExchangeNum == null || this.strExchangeNum == string.Empty)
                {
                    Control.guiManager.OpenGUI(new TipsInfoGUI(2, "输入内容不能为空"));
                    return;
                }
                else
                {
                    Control.netManager.ExchangeSncode(this.strExchangeNum);
                }
                break;
            case GUIEventType.SET_UP_NOTICE: // 游戏公告
                // Shows the notice text set by LoadSetupInfo. If no file was loaded, the window
                // opens with empty text.
                Control.guiManager.OpenGUI(new ShowDesGUI("游戏公告", strNotice));
                break;
            case GUIEventType.SET_UP_EXIT: // 关闭游戏
                DeviceInterface.ExitSDK();
                break;
            case GUIEventType.SET_UP_STATEMENT: // 免责声明
                Control.guiManager.OpenGUI(new ShowDesGUI("免责声明", strStatement));
                break;
            case GUIEventType.MORE_GAME: // 更多游戏
                DeviceInterface.MoreGames();
                break;
            default:
                break;
        }
    }

    public void SetFoucs(bool ok)
    {
        gData.isFocus = ok;
    }

    public void SetGUIResourceList()
    {
        // Adds this window's resource to the manager's shared list.
        Control.guiManager.guiResources.Add(guiRes);
    }
}
