/*
 * Static helpers shared across the game, grouped as follows. Screen and GUI scale factors are held
 * in static fields that the Init methods fill from the Screen size. Other helpers parse positions
 * and snap them to the ground, change materials and animations on a model's skinned renderers,
 * look up bones by name, format time text and compute combat formulas. The scale fields stay at 1
 * until their Init methods run. InitImageScale copies the screen scale, so it only gives the right
 * values after InitScreenScale.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using ComponentEngine;

/// <summary>
/// 公共工具：屏幕缩放等
/// </summary>
public static class Utils
{
    /// <summary>
    /// 屏幕相对设计分辨率的缩放
    /// </summary>
    public static float scaleX = 1f;
    public static float scaleY = 1f;

    /// <summary>
    /// 图片相对设计分辨率的缩放
    /// </summary>
    public static float imageScaleX = 1f;
    public static float imageScaleY = 1f;

    /// <summary>
    /// 战斗GUI的等比缩放
    /// </summary>
    public static float fightGUIScale = 1f;

    /// <summary>
    /// 按设计分辨率计算屏幕缩放
    /// </summary>
    public static void InitScreenScale(int designWidth, int designHeight)
    {
        // Float division: a 1280x720 design running at 1920x1080 gives 1.5 on both axes.
        scaleX = (float)Screen.width / designWidth;
        scaleY = (float)Screen.height / designHeight;
    }

    /// <summary>
    /// 图片缩放跟随屏幕缩放（在 InitScreenScale 之后调用）
    /// </summary>
    public static void InitImageScale()
    {
        imageScaleX = scaleX;
        imageScaleY = scaleY;
    }

    /// <summary>
    /// 战斗GUI按宽高中较小的比例等比缩放
    /// </summary>
    public static void InitFightGUIScale(int designWidth, int designHeight)
    {
        // Taking the smaller ratio keeps the aspect and fits both axes: 1920x1200 against 1280x720
        // gives min(1.5, 1.67) = 1.5.
        fightGUIScale = Mathf.Min((float)Screen.width / designWidth, (float)Screen.height / designHeight);
    }

    /// <summary>
    /// "x,y,z" 转为坐标，格式不对时为原点
    /// </summary>
    public static Vector3 ProcessPos(string str)
    {
        if (string.IsNullOrEmpty(str))
            return Vector3.zero;

        string[] parts = str.Split(',');
        float x, y, z;
        // Exactly three parts are needed, and parsing ignores the device locale, so "1.5,0,-2"
        // works everywhere. "1,2" or a bad number gives zero with a warning. NumberStyles.Float
        // also allows spaces around each number.
        if (parts.Length != 3
            || !float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
            || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)
            || !float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z))
        {
            Debuger.LogWarning("坐标格式不对 : " + str);
            return Vector3.zero;
        }
        return new Vector3(x, y, z);
    }

    /// <summary>
    /// 把坐标贴到地面：从上方 up 处向下探测 up + down 的距离，碰到静态场景时取碰撞点的高度，否则不变
    /// </summary>
    public static void GetTerrainPos(ref Vector3 pos, float up, float down)
    {
        RaycastHit hit;
        // The ray starts up above pos and is up + down long: with up 10 and down 5 it covers from
        // 10 above to 5 below. Dynamic layers are masked out.
        if (Physics.Raycast(pos + Vector3.up * up, -Vector3.up, out hit, up + down, ~Layers.LAYER_MASK_DYNAMIC))
        {
            pos.y = hit.point.y;
        }
    }

    /// <summary>
    /// 模型等比缩放
    /// </summary>
    public static void ZoomGameObject(Transform trans, float size)
    {
        // A missing transform or a non-positive size leaves the scale unchanged.
        if (trans == null || size <= 0f)
            return;
        trans.localScale = new Vector3(size, size, size);
    }

    private static void ChangeSkinShader(GameObject go, string shaderName)
    {
        if (go == null)
            return;
        Shader shader = Shader.Find(shaderName);
        foreach (SkinnedMeshRenderer render in go.GetComponentsInChildren<SkinnedMeshRenderer>())
        {
            // Renderer.materials returns this renderer's own material instances, so the change
            // does not touch shared materials.
            foreach (Material mat in render.materials)
            {
                mat.shader = shader;
            }
        }
    }

    /// <summary>
    /// 界面展示模型用的边缘光材质
    /// </summary>
    public static void ChangeCharacterSkinShader(GameObject go)
    {
        ChangeSkinShader(go, "TalraLia/RimLight");
    }

    /// <summary>
    /// 场景中角色用的可渐隐边缘光材质
    /// </summary>
    public static void ChangeActorSkinShader(GameObject go)
    {
        ChangeSkinShader(go, "TalraLia/Transparent/RimLight");
    }

    /// <summary>
    /// 换皮肤贴图
    /// </summary>
    public static void ChangeSkinTexture(GameObject go, Texture2D tex)
    {
        if (go == null || tex == null)
            return;
        foreach (SkinnedMeshRenderer render in go.GetComponentsInChildren<SkinnedMeshRenderer>())
        {
            foreach (Material mat in render.materials)
            {
                mat.mainTexture = tex;
            }
        }
    }

    /// <summary>
    /// 换皮肤颜色
    /// </summary>
    public static void ChangeSkinColor(GameObject go, Color color)
    {
        if (go == null)
            return;
        foreach (SkinnedMeshRenderer render in go.GetComponentsInChildren<SkinnedMeshRenderer>())
        {
            foreach (Material mat in render.materials)
            {
                mat.SetColor("_Color", color);
            }
        }
    }

    /// <summary>
    /// 循环播放模型的动作；动作名可以是完整剪辑名，也可以是剪辑名最后的部分（如 m01_a_daiji1 中的 daiji1）
    /// </summary>
    public static void PlayAniamtion(GameObject go, string name)
    {
        if (go == null)
            return;
        Animation anim = go.GetComponent<Animation>();
        if (!anim)
        {
            anim = go.GetComponentInChildren<Animation>();
        }
        if (!anim)
            return;

        // The first matching state wins. The suffix test needs an underscore before name, so
        // daiji1 matches m01_a_daiji1 but not m01_a_xdaiji1.
        foreach (AnimationState state in anim)
        {
            if (state.name == name || state.name.EndsWith("_" + name))
            {
                // Setting the clip and then calling Play() plays it as the default clip, looping.
                anim.clip = state.clip;
                anim.wrapMode = WrapMode.Loop;
                anim.Play();
                return;
            }
        }
    }

    /// <summary>
    /// 按名字查找模型身上的节点
    /// </summary>
    public static GameObject GetBodyBone(GameObject go, string name)
    {
        if (go == null)
            return null;
        Transform bone = FindNode(go.transform, name);
        return bone == null ? null : bone.gameObject;
    }

    private static Transform FindNode(Transform parent, string name)
    {
        // Depth-first search of the descendants in child order; the starting node itself is never
        // matched.
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.name == name)
                return child;
            Transform found = FindNode(child, name);
            if (found != null)
                return found;
        }
        return null;
    }

    /// <summary>
    /// 把所有子节点按名字加入表中（同名的取最先找到的）
    /// </summary>
    public static void EnumNode(Transform parent, ref Dictionary<string, Transform> bones)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            // Depth-first, so a name is bound to the first node met in pre-order: a child before
            // its own descendants, and an earlier sibling's whole subtree before a later sibling.
            if (!bones.ContainsKey(child.name))
            {
                bones.Add(child.name, child);
            }
            EnumNode(child, ref bones);
        }
    }

    /// <summary>
    /// 系统时间（毫秒）
    /// </summary>
    public static long GetSystemMillisecond()
    {
        // Local clock time in milliseconds, counted from DateTime's zero point rather than the
        // Unix epoch; it jumps if the clock is changed.
        return DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
    }

    /// <summary>
    /// 秒数转为时间文本：type 1 为 "分:秒"，其它为 "时:分:秒"；负数按 0 显示
    /// </summary>
    public static string GetTimeFormat(float seconds, int type)
    {
        // Fractions are dropped: 125.9 s gives "02:05" with type 1, and 3725 s gives "01:02:05"
        // otherwise. Type 1 minutes are not capped, so 3725 s gives "62:05".
        int total = seconds > 0f ? (int)seconds : 0;
        if (type == 1)
        {
            return string.Format("{0:D2}:{1:D2}", total / 60, total % 60);
        }
        return string.Format("{0:D2}:{1:D2}:{2:D2}", total / 3600, total / 60 % 60, total % 60);
    }

    /// <summary>
    /// 名字颜色：自己绿色，同阵营青色；敌方玩家红色，敌方怪物按类型：Boss 橙色，精英黄色，其它白色
    /// </summary>
    public static Color GetNameColor(bool isLocal, EUnitType unitType, EMonsterType monsterType, bool isSameCamp, short camp = 0)
    {
        // The checks run in order, so own and same-camp units are coloured before the unit or
        // monster type is looked at.
        if (isLocal)
            return Color.green;
        if (isSameCamp)
            return Color.cyan;
        if (unitType == EUnitType.EPlayer)
            return Color.red;
        if (monsterType == EMonsterType.EBOSS || monsterType == EMonsterType.EWorldBOSS)
            return new Color(1f, 0.5f, 0f, 1f);
        if (monsterType == EMonsterType.EElite)
            return Color.yellow;
        return Color.white;
    }

    /// <summary>
    /// 每次回复量：上限乘以千分比 rate，至少 1
    /// </summary>
    public static int CalcRecovery(int max, int rate)
    {
        // The long product avoids int overflow. E.g. max 5000, rate 15 → 75; max 50, rate 10 →
        // 0.5, truncated to 0, then raised to 1.
        return Math.Max(1, (int)((long)max * rate / 1000));
    }

    /// <summary>
    /// 最终伤害 = 伤害 × (伤害加成 − 防御减免)，防御减免 = (防御 − 破防) / (攻方防御系数 + 防御)，最多 0.8，至少 1 点
    /// </summary>
    public static int CalcFinaDamage(int damage, CombatPartComponent attacker, float hitAddRate, int defense)
    {
        int need = attacker.iDefenseNeed + defense;
        // E.g. defense 300, iDefenseNeed 700, iPoFang 100: 200 / 1000 = 0.2. With damage 500 and
        // hitAddRate 1 this gives 500 × 0.8 = 400. A need of 0 or less gives no reduction.
        float defend = need <= 0 ? 0f : Math.Min(0.8f, (float)Math.Max(defense - attacker.iPoFang, 0) / need);
        return Math.Max(1, (int)(damage * (hitAddRate - defend)));
    }

    /// <summary>
    /// 暴击率 = (暴击 − 目标韧性) / (目标暴击系数 + 暴击)，最多 0.385
    /// </summary>
    public static float CalcCritRate(int crit, CombatPartComponent target)
    {
        int need = target.iCritNeed + crit;
        if (need <= 0)
            return 0f;
        // E.g. crit 200, iCritNeed 800, iTenacity 50: 150 / 1000 = 0.15. Tenacity above crit gives
        // 0.
        return Math.Min(0.385f, (float)Math.Max(crit - target.iTenacity, 0) / need);
    }
}
