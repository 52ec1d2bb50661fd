/*
 * 技能资源的文本格式
 * 技能资源是 Resources 下的 UTF-8 文本文件，名为技能 id（玩家技能在 Resource.SKILL_DIR，怪物技能在 Resource.S_DIR + "sk/"，
 * 如 Resources/Skill/1001.txt）。读出的对象树就是 Skill（Skill.cs）和它的 Action、BulletSuit、Bullet、Emiter、Hit 等：
 * - 每行 "字段名 值"，字段名就是类的公开字段名；空行和以 # 开头的行不算。
 * - 层次用缩进表示（空格，Tab 算 4 格）：缩进比上一层多的行属于上一层的字段。
 * - 第一行是 "skill"，其下是 Skill 的字段。
 * - 数值、布尔（1/0 或 true/false）、枚举名（多个标志用 | 连接）、字符串（行的其余部分，可含空格）直接写在字段名后；
 *   Vector3 写 "x,y,z"，Vector2 写 "x,y"，Color 写 "r,g,b,a"（0~1）。
 * - 对象字段单独一行写字段名，其下缩进写它的字段；字段名后写类名时建立该子类（如 "shift FixedShift"）。
 * - 列表字段单独一行写字段名，其下每一项以 "-" 开头：对象项写 "- 类名"（省略时为列表的元素类型），其字段缩进写在下面；
 *   数值项写 "- 值"。
 * 例（一个动作，近身圆形范围伤害）：
 *   skill
 *       actions
 *           -
 *               animation gongji1
 *               time 0.8
 *               bullet_suits
 *                   -
 *                       bullet
 *                           target Enemy
 *                           valid_time 0.2
 *                           path
 *                               type Static
 *                           collision
 *                               collide_shape Circular
 *                               end_radius 3
 *                           hit
 *                               anim Stiff
 *                               elems
 *                                   - HurtElem
 *                                       formula attacker.iAttack
 *                       emiters
 *                           -
 *                               emit_count 1
 *                               shape Circular
 *                               mode Spread
 * 读错时 SkillRequest 收到 OnAssetLoadFailed（带行号的原因）。
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// 资源管理：按请求载入资源（技能文本、模型、声音）并回调；按队列生成角色模型（先本地玩家，再首批单位，
/// 之后其他单位）并交给 BornSync.OnCharacterLoad。角色模型和部件在 strCharacterDir（Resource.S_DIR + "ch/"）下。
/// 场景载入完成前不生成角色；首批单位生成完后置 isFinishLoadFirstBorn 并通知 SceneManager.FinishSceneLoad。
/// </summary>
public class AssetManager : MonoBehaviour
{
    /// <summary> 角色模型和部件的目录 </summary>
    internal static string strCharacterDir = "S/ch/";

    /// <summary>
    /// Only Update sets this true, after the first-born queue is drained. SetLocalPlayerAsset,
    /// SetFirstBornAsset and ClearBornQueue reset it.
    /// </summary>
    private bool isFinishFirstBorn;
    private bool isLoadingScene;
    /// <summary>
    /// While true, Update stops after the local player and births nothing else. Born does not clear
    /// it; only FinishLoadLocalPlayer or ClearBornQueue does.
    /// </summary>
    private bool isLoadingLocalPlayer;
    private BornSync localPlayerBorn;
    private Queue<BornSync> firstBornQueue = new Queue<BornSync>();
    private Queue<BornSync> actorBornQueue = new Queue<BornSync>();
    /// <summary>
    /// Shared cache for LoadAsset and Born, keyed by full path (directory plus name), so the same
    /// name in two directories gives two entries.
    /// </summary>
    private Dictionary<string, Object> assets = new Dictionary<string, Object>();

    public static AssetManager Instance
    {
        // Returns the instance held by Control, not necessarily this component.
        get { return Control.assetManager; }
    }

    /// <summary>
    /// 首批单位（本地玩家和第一波怪物、宠物）是否已生成
    /// </summary>
    public bool isFinishLoadFirstBorn
    {
        get { return isFinishFirstBorn; }
    }

    /// <summary>
    /// 资源目录确定之后（安装、更新之后）设置角色目录
    /// </summary>
    public void SetAssetDir()
    {
        strCharacterDir = Resource.S_DIR + "ch/";
    }

    /// <summary>
    /// 载入 dir + 资源名 并回调 ev：技能请求读成 Skill，声音目录下读成 AudioClip，其余为模型 GameObject
    /// </summary>
    public void LoadAsset(IAssetEvent ev, string dir)
    {
        if (ev == null)
            return;
        string path = dir + ev.AssetName;
        Object asset;
        string error = "资源不存在 : " + path;
        // A stored null, which includes a destroyed Unity object, counts as a miss and the asset
        // is loaded again.
        if (!assets.TryGetValue(path, out asset) || asset == null)
        {
            if (ev is SkillRequest)
            {
                // On a parse error LoadSkill replaces error with a message that carries the text's
                // line number. A missing file keeps the default message.
                asset = LoadSkill(path, ev.AssetName, ref error);
            }
            else
            {
                // Only a dir exactly equal to Resource.AUDIO_DIR loads an AudioClip; every other
                // non-skill request loads a GameObject.
                asset = Resources.Load(path, dir == Resource.AUDIO_DIR ? typeof(AudioClip) : typeof(GameObject));
            }
            if (asset != null)
            {
                // Only successful loads are cached, so a missing resource is looked up again on
                // every call.
                assets[path] = asset;
            }
        }

        if (asset == null)
        {
            Debuger.LogWarning(error);
            // Each call with a non-null ev ends in exactly one callback, either failure or
            // success.
            ev.OnAssetLoadFailed(error);
        }
        else
        {
            ev.OnAssetLoad(new Asset(asset));
        }
    }

    public void SetLocalPlayerAsset(BornSync sync)
    {
        localPlayerBorn = sync;
        // The local player also opens a scene load, so Update calls FinishSceneLoad once the first
        // batch is born.
        isLoadingLocalPlayer = true;
        isLoadingScene = true;
        isFinishFirstBorn = false;
    }

    public void SetFirstBornAsset(BornSync sync)
    {
        firstBornQueue.Enqueue(sync);
        isLoadingScene = true;
        isFinishFirstBorn = false;
    }

    public void SetActorBornAsset(BornSync sync)
    {
        // Other units do not start a scene load. Update births them every frame once the
        // first-born gate is passed.
        actorBornQueue.Enqueue(sync);
    }

    /// <summary>
    /// 本地玩家的单位已建好
    /// </summary>
    public void FinishLoadLocalPlayer()
    {
        isLoadingLocalPlayer = false;
    }

    /// <summary>
    /// 释放已载入的资源
    /// </summary>
    public void FreeAssetLoad()
    {
        // Clearing the cache first drops this manager's references, so the unload can release
        // those assets.
        assets.Clear();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 清空待生成的角色
    /// </summary>
    public void ClearBornQueue()
    {
        localPlayerBorn = null;
        firstBornQueue.Clear();
        actorBornQueue.Clear();
        isLoadingLocalPlayer = false;
        isLoadingScene = false;
        isFinishFirstBorn = false;
    }

    void Update()
    {
        // 场景载入（LoadLevel 会销毁场景中的物体）完成之前不生成角色
        if (Control.sceneManager != null && !Control.sceneManager.FinishLoadBaseScene)
            return;

        // 其他单位要用到本地玩家的阵营，所以本地玩家最先生成
        if (localPlayerBorn != null)
        {
            // The field is cleared before Born, so the same sync is never born twice. A new sync
            // set during OnCharacterLoad is kept for the next frame.
            BornSync sync = localPlayerBorn;
            localPlayerBorn = null;
            Born(sync);
        }
        // If OnCharacterLoad calls FinishLoadLocalPlayer synchronously, the first batch is born in
        // the same frame. Otherwise it waits for a later frame.
        if (isLoadingLocalPlayer)
            return;

        while (firstBornQueue.Count > 0)
        {
            Born(firstBornQueue.Dequeue());
        }
        // Example: SetLocalPlayerAsset, then two SetFirstBornAsset. The first open frame births
        // both queued units, sets the finished flag and calls FinishSceneLoad. isLoadingScene is
        // cleared, so later frames do not call FinishSceneLoad again.
        if (isLoadingScene)
        {
            isLoadingScene = false;
            isFinishFirstBorn = true;
            if (Control.sceneManager != null)
            {
                Control.sceneManager.FinishSceneLoad();
            }
        }

        // Because of the return above, other units are never born while the local player is still
        // loading.
        while (actorBornQueue.Count > 0)
        {
            Born(actorBornQueue.Dequeue());
        }
    }

    /// <summary>
    /// 生成角色模型，换上部件，交给 sync
    /// </summary>
    private void Born(BornSync sync)
    {
        string path = strCharacterDir + sync.strModelName;
        Object asset;
        if (!assets.TryGetValue(path, out asset) || asset == null)
        {
            asset = Resources.Load(path, typeof(GameObject));
            // Character models share the cache with LoadAsset, under the character directory path.
            assets[path] = asset;
        }
        GameObject character = (GameObject)Object.Instantiate(asset);
        if (sync.elements != null)
        {
            // Skin parts are attached first, then the other parts on bones. unit is null here, so
            // wing status is not set during birth.
            CharacterDownloader.Generate(character, sync.elements);
            foreach (CharacterElement element in sync.elements.Values)
            {
                if (!element.isSkinElement)
                {
                    CharacterDownloader.GenerateModel(null, character, element);
                }
            }
        }
        sync.OnCharacterLoad(character);
    }

    #region 技能文本

    /// <summary>
    /// One non-blank, non-comment line of skill text: its 1-based number in the file (used in error
    /// messages), its indent width, its first word and the rest of the line.
    /// </summary>
    private class Line
    {
        public int iNo;
        public int iIndent;
        public string strName;
        public string strValue;
    }

    private static Skill LoadSkill(string path, string name, ref string error)
    {
        // Only FormatException is turned into a null result with a message. Any other exception
        // propagates to the LoadAsset caller.
        TextAsset text = (TextAsset)Resources.Load(path, typeof(TextAsset));
        if (text == null)
            return null;
        try
        {
            Skill skill = ParseSkill(text.text);
            skill.name = name;
            return skill;
        }
        catch (FormatException e)
        {
            error = "技能资源 " + path + " : " + e.Message;
            return null;
        }
    }

    private static Skill ParseSkill(string text)
    {
        List<Line> lines = new List<Line>();
        string[] raws = text.Split('\n');
        for (int n = 0; n < raws.Length; n++)
        {
            // Trimming '\r' lets files with CRLF line ends parse the same as LF files.
            string raw = raws[n].TrimEnd('\r', ' ', '\t');
            string body = raw.TrimStart(' ', '\t');
            if (body.Length == 0 || body[0] == '#')
                continue;
            Line line = new Line();
            line.iNo = n + 1;
            // Each leading tab adds 4 and each space adds 1. For example, a tab followed by two
            // spaces gives an indent of 6.
            for (int k = 0; k < raw.Length - body.Length; k++)
            {
                line.iIndent += raw[k] == '\t' ? 4 : 1;
            }
            int space = body.IndexOfAny(new char[] { ' ', '\t' });
            line.strName = space < 0 ? body : body.Substring(0, space);
            // The name is the first word and the value is the trimmed rest. "formula
            // attacker.iAttack" gives name formula and value attacker.iAttack.
            line.strValue = space < 0 ? string.Empty : body.Substring(space + 1).Trim();
            lines.Add(line);
        }
        if (lines.Count == 0 || lines[0].strName != "skill")
            throw new FormatException("第一行应为 skill");

        Skill skill = new Skill();
        int i = 1;
        // The skill's fields are all lines indented deeper than the "skill" line. A line left over
        // after that is at or left of that indent and is rejected.
        ReadFields(skill, lines, ref i, lines[0].iIndent);
        if (i < lines.Count)
            throw new FormatException(string.Format("第 {0} 行缩进不对", lines[i].iNo));
        return skill;
    }

    private static void ReadFields(object obj, List<Line> lines, ref int i, int parentIndent)
    {
        // All readers share the index i. A nested read advances i past its child lines, so this
        // loop resumes at the next sibling. Any line deeper than the parent counts as a field
        // here, so siblings need not line up.
        while (i < lines.Count && lines[i].iIndent > parentIndent)
        {
            Line line = lines[i++];
            FieldInfo field = obj.GetType().GetField(line.strName, BindingFlags.Public | BindingFlags.Instance);
            if (field == null)
                throw new FormatException(string.Format("第 {0} 行 : {1} 没有字段 {2}", line.iNo, obj.GetType().Name, line.strName));
            // The field's current value is passed in. An object field that already holds an
            // instance, such as Bullet.path, is filled in place instead of replaced, unless the
            // line names a subclass.
            field.SetValue(obj, ReadValue(field.FieldType, field.GetValue(obj), line, lines, ref i));
        }
    }

    private static object ReadValue(Type type, object current, Line line, List<Line> lines, ref int i)
    {
        if (IsScalar(type))
            return ParseScalar(type, line);

        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
        {
            // A list is always built new. Items in the text replace the field's initial list
            // instead of being added to it.
            IList list = (IList)Activator.CreateInstance(type);
            Type itemType = type.GetGenericArguments()[0];
            while (i < lines.Count && lines[i].iIndent > line.iIndent)
            {
                Line item = lines[i++];
                // The text after "-" is the scalar value for scalar items, or the class name for
                // object items.
                if (item.strName != "-")
                    throw new FormatException(string.Format("第 {0} 行 : 列表项应以 - 开头", item.iNo));
                // Object items pass null as the current value, so each item is a fresh instance of
                // the element type or of the named subclass.
                list.Add(IsScalar(itemType) ? ParseScalar(itemType, item) : ReadObject(itemType, null, item, lines, ref i));
            }
            return list;
        }
        return ReadObject(type, current, line, lines, ref i);
    }

    private static object ReadObject(Type type, object current, Line line, List<Line> lines, ref int i)
    {
        object obj = current;
        if (line.strValue.Length > 0)
        {
            // A class name is looked up only in the assembly that holds Skill, first as written
            // and then with the ComponentEngine namespace. It must be assignable to the field
            // type; for example "shift FixedShift" needs FixedShift to derive from the field's
            // type.
            Type sub = typeof(Skill).Assembly.GetType(line.strValue) ?? typeof(Skill).Assembly.GetType("ComponentEngine." + line.strValue);
            if (sub == null || !type.IsAssignableFrom(sub))
                throw new FormatException(string.Format("第 {0} 行 : {1} 不是 {2}", line.iNo, line.strValue, type.Name));
            obj = Activator.CreateInstance(sub);
        }
        else if (obj == null)
        {
            obj = Activator.CreateInstance(type);
        }
        ReadFields(obj, lines, ref i, line.iIndent);
        return obj;
    }

    private static bool IsScalar(Type type)
    {
        // Primitive covers int, float, bool and the other built-in numeric types. Any other struct
        // falls through to ReadObject and is read field by field.
        return type.IsPrimitive || type.IsEnum || type == typeof(string)
            || type == typeof(Vector3) || type == typeof(Vector2) || type == typeof(Color);
    }

    private static object ParseScalar(Type type, Line line)
    {
        string value = line.strValue;
        try
        {
            if (type == typeof(string))
                return value;
            if (type == typeof(bool))
                return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
            if (type.IsEnum)
                return Enum.Parse(type, value.Replace('|', ','), true);
            if (type == typeof(Vector3) || type == typeof(Vector2) || type == typeof(Color))
            {
                string[] parts = value.Split(',');
                // Too few parts throws IndexOutOfRangeException, which is reported below as a
                // format error: "1,2" fails for a Vector3. Extra parts are ignored: "1,2,3,4"
                // gives a Vector3 of 1,2,3.
                float[] f = new float[parts.Length];
                for (int k = 0; k < parts.Length; k++)
                {
                    f[k] = float.Parse(parts[k], CultureInfo.InvariantCulture);
                }
                if (type == typeof(Vector3))
                    return new Vector3(f[0], f[1], f[2]);
                if (type == typeof(Vector2))
                    return new Vector2(f[0], f[1]);
                return new Color(f[0], f[1], f[2], f[3]);
            }
            // The invariant culture makes "0.8" parse the same on devices whose locale uses a
            // decimal comma.
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
        catch (Exception e)
        {
            // These exception types become a FormatException that names the line, so LoadSkill
            // reports them. Other exceptions are rethrown unchanged.
            if (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is OverflowException || e is InvalidCastException)
                throw new FormatException(string.Format("第 {0} 行 : {1} 不是 {2}", line.iNo, value, type.Name));
            throw;
        }
    }

    #endregion
}
