/*
 * Holds a static translation table, loaded from a resource under Lang/ either as a binary gettext
 * MO file or as PO-style msgid/msgstr text, and the _ method maps a source string to its
 * translation or returns it unchanged. Each load clears the previous table, so only the last
 * language loaded is active. The rest defines small game types: camera and slow-motion timers that
 * undo their changes in OnTimeUp, dialog handlers for quitting and leaving a Fuben, monster
 * template data with skill parsing, asset events that spawn a drop and its quality effect, and a
 * plain Drop record.
 */
using System;
using System.Text;
using System.IO;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class T
{
    /// <summary>
    /// One MO table entry: the byte length of a string and its absolute offset in the file.
    /// </summary>
    struct StringOffsetTable
    {
        public int Length;
        public int Offset;
    };
    /// <summary>
    /// Null until a language loads, and reset to null by LoadLanguage(null), in which case _
    /// returns every key unchanged.
    /// </summary>
    static Hashtable textTable;

    public T()
    {
    }

    /// <summary>
    /// Seeks to an absolute offset, decodes length bytes as UTF-8 and splits on NUL, so an entry
    /// holding several NUL-separated forms yields several strings; callers keep only the first.
    /// </summary>
    static string[] ReadStrings(BinaryReader reader, int offset, int length)
    {
        reader.BaseStream.Seek(offset, SeekOrigin.Begin);
        byte[] bytes = reader.ReadBytes(length);
        return Encoding.GetEncoding("utf-8").GetString(bytes, 0, bytes.Length).Split('\0');
    }

    public static bool LoadMO(string filename)
    {
        // Resources.Load takes a path relative to a Resources folder with no file extension.
        string data = "Lang/" + filename;


        TextAsset all_text = Resources.Load(data, typeof(TextAsset)) as TextAsset;

        if (all_text == null)
        {
            Debuger.LogError("[GetText] " + data + " file not found.");
            return false;
        }


        Debuger.Log("[GetText] loading: " + data);

        if (textTable == null)
        {
            textTable = new Hashtable();
        }
        textTable.Clear();

        MemoryStream stream = new MemoryStream(all_text.bytes);
        BinaryReader reader = new BinaryReader(stream);


        // Header fields are read in MO header order; magic number and revision are only logged,
        // not checked.
        uint magicNumber = reader.ReadUInt32();
        Debuger.Log("magicNumber: " + magicNumber);
        int revision = reader.ReadInt32();
        Debuger.Log("revision: " + revision);
        int stringCount = reader.ReadInt32();
        Debuger.Log("stringCount: " + stringCount);
        int originalTableOffset = reader.ReadInt32();
        Debuger.Log("originalTableOffset: " + originalTableOffset);
        int translationTableOffset = reader.ReadInt32();
        Debuger.Log("translationTableOffset: " + translationTableOffset);

        StringOffsetTable[] original = new StringOffsetTable[stringCount];
        StringOffsetTable[] translation = new StringOffsetTable[stringCount]; ;
        // Both tables hold stringCount (length, offset) int32 pairs and are read completely first,
        // because ReadStrings later moves the stream position.
        reader.BaseStream.Seek(originalTableOffset, SeekOrigin.Begin);
        for (int i = 0; i < stringCount; i++)
        {
            original[i].Length = reader.ReadInt32();
            original[i].Offset = reader.ReadInt32();
        }

        reader.BaseStream.Seek(translationTableOffset, SeekOrigin.Begin);
        for (int i = 0; i < stringCount; i++)
        {
            translation[i].Length = reader.ReadInt32();
            translation[i].Offset = reader.ReadInt32();
        }


        for (int i = 0; i < stringCount; i++)
        {
            string[] origions = ReadStrings(reader, original[i].Offset, original[i].Length);
            string[] translations = ReadStrings(reader, translation[i].Offset, translation[i].Length);

            if (origions.Length == 0 || translations.Length == 0) continue;

            // The first translation for a key wins.
            if (!textTable.ContainsKey(origions[0]))
            {
                textTable.Add(origions[0], translations[0]);
            }
        }
        original = null;
        translation = null;
        reader.Close();
        stream.Close();
        reader = null;
        stream = null;

        
        // The table already holds decoded strings, so the text asset can be unloaded.
        Resources.UnloadAsset(all_text);

        return true;
    }

    public static bool LoadLanguage(string filename)
    {
        // Null selects the built-in strings: the table is dropped and false is returned.
        if (filename == null)
        {
            Debuger.Log("[GetText] loading default language.");
            textTable = null;
            return false;
        }
        string data = "Lang/" + filename;
        TextAsset all_text = Resources.Load(data, typeof(TextAsset)) as TextAsset;

        if (all_text == null)
        {
            Debuger.LogError("[GetText] " + data + " file not found.");
            return false;
        }


        Debuger.Log("[GetText] loading: " + data);

        if (textTable == null)
        {
            textTable = new Hashtable();
        }
        textTable.Clear();

        StringReader reader = new StringReader(all_text.text);

        string msgid = null;
        string msgstr = null;
        string line;

        while ((line = reader.ReadLine()) != null)
        {
            // Example: the line msgid "Hi" has length 10, and Substring(7, 2) strips the prefix
            // and closing quote, leaving Hi; msgstr lines do the same with offsets 8 and 9.
            if (line.StartsWith("msgid \""))
                msgid = line.Substring(7, line.Length - 8);
            else if (line.StartsWith("msgstr \""))
                msgstr = line.Substring(8, line.Length - 9);
            else if (msgid != null && msgstr != null)
            {
                if (!textTable.ContainsKey(msgid))
                {
                    textTable.Add(msgid, msgstr);
                }
                msgid = null;
                msgstr = null;
            }
        }
        // Stores a final pair when the text ends without a line after its msgstr.
        if (msgid != null && msgstr != null && !textTable.ContainsKey(msgid))
        {
            textTable.Add(msgid, msgstr);
        }
        reader.Close();
        Resources.UnloadAsset(all_text);
        return true;
    }

    /// <summary>
    /// Example: a key whose stored translation is empty, or a key absent from the table, is
    /// returned as is; a null key returns null.
    /// </summary>
    public static string _(string key)
    {
        if (key != null && textTable != null && textTable.ContainsKey(key))
        {
            string str = (string)textTable[key];
            if (str.Length > 0)
            {
                key = str;
            }
        }
        return key;
    }

    
}

/********************************************************************************/
//摄像机特殊查看处理
public class CameraLookTimer : EventTimer 
{
    /// <summary>
    /// Camera distance from before the look, put back when the timer ends.
    /// </summary>
    float lastDis = 0;
    
    public CameraLookTimer(int endTime, bool isRemove, Transform lookAt, float dis)
        : base(endTime, isRemove)
    {
        // The current distance is saved so the camera can return to it, with or without a target.
        lastDis = Control.sceneManager.GetCameraDist();
        if (lookAt != null)
        {
            Control.sceneManager.SetCamera(lookAt, dis, lookAt.position);

            Control.sceneManager.SetTargetFlag(true);
        }
    }

    public override void OnTimeUp()
    {
        // Returns the camera to the controlled player even when no target was set, so that
        // transform must exist when OnTimeUp runs.
        Control.sceneManager.SetCamera(PlayerManager.CurrControlPlayerTrans, lastDis, PlayerManager.CurrControlPlayerTrans.position);

        Control.sceneManager.SetTargetFlag(false);
    }
}

//结束副本的慢动作
public class FubenSlowMotionTimer : EventTimer
{
    public bool hadFinishFuben = false;

    public FubenSlowMotionTimer(bool finish, int endTime, bool isRemove)
        : base(endTime, isRemove)
    {
        hadFinishFuben = finish;

        // Time.timeScale is global in Unity, so all scaled time runs at 0.12 until OnTimeUp
        // restores 1.0; one game second then takes about 8.3 real seconds.
        Time.timeScale = 0.12f;
        
    }

    public override void OnTimeUp()
    {
        Time.timeScale = 1.0f;

        // The completion screen opens only when the timer was made for a finished Fuben and the
        // player is still in one.
        if (hadFinishFuben && PlayerManager.IsInFuben)
        {
            ChooseFubenGUI.OpenCompleteFubenGUI(true);
        }
    }
}

/********************************************************************************/
public class ExitGameEvent : IGUIEvent
{
    public ExitGameEvent() { }

    /// <summary>
    /// Both buttons quit the game.
    /// </summary>
    public void ProcessOK()
    {
        Control.QuitGame();
    }

    public void ProcessCancel()
    {
        Control.QuitGame();
    }
}

//退出游戏提示
public class ExitGameQuestion : IGUIEvent
{
    /// <summary>
    /// True from construction until either button is pressed.
    /// </summary>
    public static bool ShowExitQuestion = false;

    public ExitGameQuestion()
    {
        ShowExitQuestion = true;
    }

    public void ProcessOK()
    {
        ShowExitQuestion = false;

        Control.guiManager.CloseGUI();

        Control.QuitGame();
    }

    public void ProcessCancel()
    {
        ShowExitQuestion = false;

        Control.guiManager.CloseGUI();
    }
}

//离开副本
public class EndFubenQuestion : IGUIEvent
{
    public byte bType;

    public EndFubenQuestion(byte type)
    {
        bType = type;
    }

    public void ProcessOK()
    {
        // Type 0 resets the Fuben; type 1 logs the player out of it before the scene exits; other
        // values only close the dialog.
        if (bType == 0)
            Control.sceneManager.ResetFuben();
        else if (bType == 1)
        {
            Control.playerManager.LogoutFuben();
            Control.sceneManager.ExitFuben();
        }

        Control.guiManager.CloseGUI(1);
    }

    public void ProcessCancel()
    {
        Control.guiManager.CloseGUI(1);
    }
}
/********************************************************************************/
//monster base info
public class BaseMonster
{
    public int iMonster;
    public ComponentEngine.EMonsterType Type;
    public string strName;
    public string strIcon;
    public string strModel;
    public int iLevel;
    public bool isHaveSlowMotion;

    public int iCamp;
    public int iBlindVisual;
    public int iBornVisual;
    public int iBornAction;
    public int iHitVisual;
    public int iNormalDeathVisual;
    public int iCritDeathVisual;
    public string strAiScript;
    public int iDropId;
    public int[] iEvent;
    public string strDes;
    public float fScale;
    public float fVisualScale;
    public Color skinColor;

    public string strSkinTex;
    public int[] skills;
    public int iMaxHp;
    public int iMaxEnergy;
    public int fRecoveryHp;
    public int fRecoveryEnergy;
    public int iAttack;         //攻击
    public int iDefense;        //防御
    public int fAttackInterval; //攻击间隔
    public int fMoveSpeed;      //移动速度
    public int iPoFang;         //破防
    public int iHit;            //命中
    public int iDodge;          //闪避
    public int iCrit;           //暴击
    public int fAttackRecHp;  //吸血
    public int fAttackRecEnergy; //吸魔
    public int iTenacity;       //韧性
    public int fCritHurtRate;   //暴击伤害倍率
    public int fReduceSkillCold;//技能冷却缩减
    public int fHarmAddRate;    //伤害加成
    public int fHarmRedRate;    //韧性伤害减少
    public int iUpdateExperience;//击杀经验
    public int iMaxArmor;//最大护甲值
    public float fArmorRecovery; //护甲能量恢复
    public int iDodgeNeed;      //躲闪需求值
    public int iCritNeed;       //暴击需求值
    public int iDefenseNeed;          //防御需求值
    public float fAlertRange;   //警戒距离
    public float fChaseRange;   //追击距离

    public BaseMonster() { }

    //setter for skills
    public void SetSkill(string str_skill)
    {
        // Reset first, so a null or empty string leaves an empty array rather than the previous
        // skills.
        skills = new int[0];
        if (str_skill == null)
            return;
        List <int> ls = new List<int>();

        string[] cont = str_skill.Split('|');
        if (cont == null) return;
        for (int i = 0; i < cont.Length; ++i)
        {
            try
            {
                // Example: "101|x|205" gives [101, 205], because the entry that fails to parse is
                // skipped.
                ls.Add(Int32.Parse(cont[i]));
            }
            catch (Exception ) 
            { }
        }

        skills = ls.ToArray();
    }
}
/********************************************************************************/
public class DropAssetEvent : IAssetEvent
{
    Props dropData;
    Vector3 dropPos;

    public DropAssetEvent(string asset, Props drop, Vector3 pos)
        : base(asset)
    {
        dropData = drop;
        dropPos = pos;
    }
    /// <summary>
    /// Indexed by the drop's quality, so with six entries the quality must be 0–5.
    /// </summary>
    private static string[] drop_effect = { "gx_baiguang", "gx_lvguang", "gx_languang", "gx_ziguang", "gx_chengguang", "gx_jinguang" };

    public override bool OnAssetLoad(Asset asset)
    {
        GameObject props = UnityEngine.Object.Instantiate(asset.main_asset, dropPos, Quaternion.identity) as GameObject;


        DropState ds = props.AddComponent<DropState>();
        ds.InitData(dropData, null);

        // Only ids above 1000 get an effect; ids up to 1000 spawn the model alone.
        if (dropData.iTempleteId > 1000)
        {
            // The effect is attached to the spawned drop by DropEffectAssetEvent once it loads.
            Control.assetManager.LoadAsset(new DropEffectAssetEvent(drop_effect[dropData.iQuality], props), Resource.S_DIR + "ef/sk/");
        }
        
        return true;
    }

    //有可能加载失败
    public override void OnAssetLoadFailed(string error)
    {
    }
}

public class DropEffectAssetEvent : IAssetEvent
{
    public GameObject root;

    public DropEffectAssetEvent(string asset, GameObject data)
        : base(asset)
    {
        root = data;
    }

    public override bool OnAssetLoad(Asset asset)
    {
        // The drop may be gone before its effect loads; the load is then reported as not handled.
        if (root == null)
            return false;

        GameObject dropeff = UnityEngine.Object.Instantiate(asset.main_asset, root.transform.position, Quaternion.identity) as GameObject;
        // Parenting and zeroing the local position keep the effect on the drop as it moves.
        dropeff.transform.parent = root.transform;
        dropeff.transform.localPosition = Vector3.zero;

        return true;
    }

    public override void OnAssetLoadFailed(string error)
    {
    }
}

/// <summary>
/// Plain data for one dropped item, with no behaviour of its own.
/// </summary>
public class Drop
{
    public bool isShowCase = false;
    public long lLootRefid;      //ID
    public int iDonorRefid;       //捐赠者ID
    public int iOwnerRefid;          //归属者ID
    public int iFrameNumber;         //捐赠者生成时间
    public int iAddtionCount;        //拾取状态

    public byte bIdType;
    public int iItemId;                   //Id
    public int iItemCount;
    public string strItemName;
    public string strItemIcon;
    public byte bPinZhi;             //品质
    public int iLevel;
    public string strDes;
    public string strModel;
    public Vector3 pos;

    public byte bigType;
    public byte smallType;
    public byte bPos;
    public byte bPro;
}
