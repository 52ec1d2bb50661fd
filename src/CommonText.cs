/*
 * Holds shared color tables and builds GUIStyle arrays for eight font sizes and three alignments,
 * with one style per entry of textColors. Each style reads CommonFont.commonFont and the size
 * value when it is built, so styles made earlier do not follow later font changes. Calling Init
 * again replaces every array with new styles. Callers choose a color by indexing a style array
 * with the same index used in textColors.
 */
using UnityEngine;

/// <summary>
/// 公共文字样式：每种字号、每种对齐一组样式，下标即文字颜色 textColors 的下标。
/// 须在 CommonFont.Load 之后初始化。
/// </summary>
public static class CommonText
{
    /// <summary>
    /// 文字颜色：0-8 同物品品质（白、绿、蓝、紫、橙、金、粉、红、黑），其后为界面用色
    /// </summary>
    public static Color[] textColors = new Color[]
    {
        new Color(1f, 1f, 1f),          // 0 白（默认）
        new Color(0.2f, 0.9f, 0.2f),    // 1 绿
        new Color(0.2f, 0.6f, 1f),      // 2 蓝
        new Color(0.75f, 0.3f, 1f),     // 3 紫
        new Color(1f, 0.55f, 0.1f),     // 4 橙
        new Color(1f, 0.85f, 0.2f),     // 5 金
        new Color(1f, 0.45f, 0.75f),    // 6 粉
        new Color(1f, 0.15f, 0.15f),    // 7 红
        new Color(0f, 0f, 0f),          // 8 黑
        new Color(0.6f, 0.6f, 0.6f),    // 9 灰
        new Color(0.6f, 0.4f, 0.2f),    // 10 棕
        new Color(1f, 0.95f, 0.7f),     // 11 浅黄
        new Color(0.3f, 0.95f, 0.95f),  // 12 青
        new Color(0.1f, 0.5f, 0.1f),    // 13 深绿
        new Color(0.55f, 0.5f, 0.45f),  // 14 未选中的页签
        new Color(0.6f, 0.85f, 1f),     // 15 浅蓝
        new Color(0.3f, 0.2f, 0.1f),    // 16 深色正文
    };

    /// <summary>
    /// 富文本颜色名，下标即物品品质
    /// </summary>
    public static string[] strTextColors = new string[]
    {
        "#ffffff", "#33e633", "#3399ff", "#bf4dff", "#ff8c1a", "#ffd933", "#ff73bf", "#ff2626", "#000000",
    };

    /// <summary>
    /// Each array is null until Init runs and then has textColors.Length entries. For example,
    /// str20leftStyles[13] is size 20, left aligned, in the deep green color.
    /// </summary>
    public static GUIStyle[] str16leftStyles, str16middleStyles, str16rightStyles;
    public static GUIStyle[] str18leftStyles, str18middleStyles, str18rightStyles;
    public static GUIStyle[] str20leftStyles, str20middleStyles, str20rightStyles;
    public static GUIStyle[] str22leftStyles, str22middleStyles, str22rightStyles;
    public static GUIStyle[] str24leftStyles, str24middleStyles, str24rightStyles;
    public static GUIStyle[] str26leftStyles, str26middleStyles, str26rightStyles;
    public static GUIStyle[] str28leftStyles, str28middleStyles, str28rightStyles;
    public static GUIStyle[] str30leftStyles, str30middleStyles, str30rightStyles;

    /// <summary>
    /// 按当前字体与字号建立所有样式
    /// </summary>
    public static void Init()
    {
        MakeStyles(CommonFont.Size16, out str16leftStyles, out str16middleStyles, out str16rightStyles);
        MakeStyles(CommonFont.Size18, out str18leftStyles, out str18middleStyles, out str18rightStyles);
        MakeStyles(CommonFont.Size20, out str20leftStyles, out str20middleStyles, out str20rightStyles);
        MakeStyles(CommonFont.Size22, out str22leftStyles, out str22middleStyles, out str22rightStyles);
        MakeStyles(CommonFont.Size24, out str24leftStyles, out str24middleStyles, out str24rightStyles);
        MakeStyles(CommonFont.Size26, out str26leftStyles, out str26middleStyles, out str26rightStyles);
        MakeStyles(CommonFont.Size28, out str28leftStyles, out str28middleStyles, out str28rightStyles);
        MakeStyles(CommonFont.Size30, out str30leftStyles, out str30middleStyles, out str30rightStyles);
    }

    /// <summary>
    /// Builds three separate arrays for one size, so changing a style for one alignment does not
    /// affect the other two.
    /// </summary>
    private static void MakeStyles(int size, out GUIStyle[] left, out GUIStyle[] middle, out GUIStyle[] right)
    {
        left = MakeStyles(size, TextAnchor.MiddleLeft);
        middle = MakeStyles(size, TextAnchor.MiddleCenter);
        right = MakeStyles(size, TextAnchor.MiddleRight);
    }

    private static GUIStyle[] MakeStyles(int size, TextAnchor alignment)
    {
        // The array length follows textColors, so adding a color adds a style at the same index.
        // strTextColors is not used here and covers only indices 0 to 8.
        GUIStyle[] styles = new GUIStyle[textColors.Length];
        for (int i = 0; i < styles.Length; i++)
        {
            styles[i] = new GUIStyle();
            styles[i].font = CommonFont.commonFont;
            styles[i].fontSize = size;
            styles[i].alignment = alignment;
            // Rich text is on, so callers can embed color tags, such as values from strTextColors,
            // inside label text.
            styles[i].richText = true;
            styles[i].normal.textColor = textColors[i];
        }
        return styles;
    }
}
