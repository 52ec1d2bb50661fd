/*
 * Collects static drawing helpers called inside OnGUI. The background and progress bars read
 * element rects and images from shared GUIResource layouts. Other helpers tint, scale, shake or
 * flash a texture for one draw and restore GUI.color afterwards. Shake timing depends on
 * UpdateRotateAroundTime being called each frame. Flying icons are queued by AddIconReadyToFly and
 * advanced, drawn and retired by DrawFlyIcon, so their callbacks fire only while DrawFlyIcon keeps
 * being called.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 界面绘制的公共方法：登陆界面底图、载入条、九宫格、灰化、抖动、缩放、闪烁、飞行图标。
/// 登陆界面 LoginGUI：1 全屏底图，2 标志，3 开始按钮。
/// 载入界面 LoadingGUI：6 场景载入条底框，7 场景载入条；11 资源载入条底框，12 资源载入条。
/// </summary>
public static class Graphics
{
    /// <summary>
    /// 飞行图标
    /// </summary>
    private class FlyIcon
    {
        public Rect from;
        public Rect to;
        /// <summary>
        /// Invoked once, after the icon has been removed from the list.
        /// </summary>
        public System.Action onArrive;
        public Texture2D icon;
        /// <summary>
        /// Time.time at which the flight begins, already including the delay.
        /// </summary>
        public float fStartTime;
        public float fFlyTime;
        public float fWaitTime;
        public float fEndScale;
    }

    private const float SHOCK_TIME = 0.3f;     //每次抖动的时长

    /// <summary>
    /// Shared by all callers; entries are removed only by DrawFlyIcon.
    /// </summary>
    private static List<FlyIcon> flyIcons = new List<FlyIcon>();
    /// <summary>
    /// One GUIStyle per texture, reused across calls.
    /// </summary>
    private static Dictionary<Texture2D, GUIStyle> borderStyles = new Dictionary<Texture2D, GUIStyle>();
    private static float fRotateAroundTime = 0f;    //抖动动画的计时

    public static void DrawBGImage()
    {
        // Stretches image 1 over the whole screen, ignoring its layout rect.
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Resource.loginRes.images[1]);
    }

    public static void DrawLogoImage()
    {
        GUI.DrawTexture(Resource.loginRes.rects[2], Resource.loginRes.images[2]);
    }

    /// <summary>
    /// 场景载入条
    /// </summary>
    public static void DrawLoadingSceneBar(float value, float max)
    {
        DrawBar(Resource.tipsRes, 6, 7, value, max);
    }

    /// <summary>
    /// 资源安装、更新进度条
    /// </summary>
    public static void DrawLoadingResBar(float value, float max)
    {
        DrawBar(Resource.tipsRes, 11, 12, value, max);
    }

    private static void DrawBar(GUIResource res, int bgIndex, int barIndex, float value, float max)
    {
        GUI.DrawTexture(res.rects[bgIndex], res.images[bgIndex]);
        Rect bar = res.rects[barIndex];
        // Example: value 30 of 120 gives 0.25, so the group clips the bar to a quarter of its
        // width; a max of 0 or less shows an empty bar.
        float rate = max > 0 ? Mathf.Clamp01(value / max) : 0f;
        GUI.BeginGroup(new Rect(bar.x, bar.y, bar.width * rate, bar.height));
        // The texture is drawn at full width inside the clipping group, so the bar is revealed
        // rather than squashed.
        GUI.DrawTexture(new Rect(0, 0, bar.width, bar.height), res.images[barIndex]);
        GUI.EndGroup();
    }

    /// <summary>
    /// 横跨屏幕、居中的黑边文字
    /// </summary>
    public static void DrawBlackSideString(float y, float height, string text)
    {
        MyGUI.Label(new Rect(0, y, Screen.width, height), text, CommonText.str22middleStyles[0], 1f);
    }

    /// <summary>
    /// 九宫格：四边各 border 像素不拉伸，中间拉伸
    /// </summary>
    public static void DrawTextureWithPixBorder(Rect rect, Texture2D texture, int border)
    {
        if (texture == null)
            return;

        GUIStyle style;
        if (!borderStyles.TryGetValue(texture, out style))
        {
            style = new GUIStyle();
            style.normal.background = texture;
            borderStyles.Add(texture, style);
        }
        // The border is set on every call because the cached style is shared by all draws of this
        // texture, whatever border they use.
        style.border = new RectOffset(border, border, border, border);
        GUI.Box(rect, string.Empty, style);
    }

    /// <summary>
    /// 灰暗显示（未开启、不可用）
    /// </summary>
    public static void DrawGrayTexture(Rect rect, Texture2D texture)
    {
        Color color = GUI.color;
        // Keeps the current alpha so fades still apply.
        GUI.color = new Color(0.35f, 0.35f, 0.35f, color.a);
        GUI.DrawTexture(rect, texture);
        GUI.color = color;
    }

    /// <summary>
    /// 每隔 interval 秒左右抖动一次，幅度 range 像素
    /// </summary>
    public static void DrawShockTexture(Rect rect, Texture2D texture, float interval, float range)
    {
        // Example with interval 2 and range 10: the shake lasts the first 0.3 s of every 2 s. At t
        // = 0.0375 the sine peaks and the offset is 10 x 0.875 = 8.75 px, falling to 0 after two
        // full swings. If the timer is never advanced, t stays 0 and nothing moves.
        float t = fRotateAroundTime % interval;
        if (t < SHOCK_TIME)
        {
            rect.x += Mathf.Sin(t / SHOCK_TIME * Mathf.PI * 4f) * range * (1f - t / SHOCK_TIME);
        }
        GUI.DrawTexture(rect, texture);
    }

    /// <summary>
    /// 以区域中心缩放
    /// </summary>
    public static void DrawScaleTexture(Rect rect, Vector2 scale, Texture2D texture)
    {
        GUI.DrawTexture(ScaleRect(rect, scale.x, scale.y), texture);
    }

    /// <summary>
    /// 透明度闪烁
    /// </summary>
    public static void DrawFlashTexture(Rect rect, Texture2D texture)
    {
        Color color = GUI.color;
        // Alpha swings between 0.6 and 1.0, one full cycle every 2π/7 s, about 0.9 s.
        GUI.color = new Color(color.r, color.g, color.b, 0.6f + (Mathf.Sin(Time.time * 7f) + 1f) * 0.2f);
        GUI.DrawTexture(rect, texture);
        GUI.color = color;
    }

    /// <summary>
    /// 抖动动画计时（战斗循环中每帧调用）
    /// </summary>
    public static void UpdateRotateAroundTime()
    {
        fRotateAroundTime += Time.deltaTime;
    }

    /// <summary>
    /// 加入一个飞行图标：delay 秒后从 from 飞到 to（fly 秒，同时放大到 endScale 倍），停留 wait 秒后消失并回调 onArrive
    /// </summary>
    public static void AddIconReadyToFly(Rect from, Rect to, System.Action onArrive, Texture2D icon, float delay, float fly, float wait, float endScale)
    {
        FlyIcon flyIcon = new FlyIcon();
        flyIcon.from = from;
        flyIcon.to = to;
        flyIcon.onArrive = onArrive;
        flyIcon.icon = icon;
        flyIcon.fStartTime = Time.time + delay;
        flyIcon.fFlyTime = fly;
        flyIcon.fWaitTime = wait;
        flyIcon.fEndScale = endScale;
        flyIcons.Add(flyIcon);
    }

    /// <summary>
    /// 画出所有飞行图标，到时的移除
    /// </summary>
    public static void DrawFlyIcon()
    {
        // Walks backwards so RemoveAt does not skip the next entry.
        for (int i = flyIcons.Count - 1; i >= 0; i--)
        {
            FlyIcon flyIcon = flyIcons[i];
            float t = Time.time - flyIcon.fStartTime;
            // Still in its delay, so it is not drawn.
            if (t < 0f)
                continue;

            if (t >= flyIcon.fFlyTime + flyIcon.fWaitTime)
            {
                // Removed before the callback runs, so the callback can queue new icons.
                flyIcons.RemoveAt(i);
                if (flyIcon.onArrive != null)
                {
                    flyIcon.onArrive();
                }
                continue;
            }

            // During the wait phase rate stays at 1, and a zero fly time jumps straight to the
            // target. Example: fly 0.5 and t 0.25 give rate 0.5, halfway in both position and
            // scale.
            float rate = flyIcon.fFlyTime > 0f ? Mathf.Clamp01(t / flyIcon.fFlyTime) : 1f;
            Rect rect = new Rect(Mathf.Lerp(flyIcon.from.x, flyIcon.to.x, rate), Mathf.Lerp(flyIcon.from.y, flyIcon.to.y, rate),
                Mathf.Lerp(flyIcon.from.width, flyIcon.to.width, rate), Mathf.Lerp(flyIcon.from.height, flyIcon.to.height, rate));
            float scale = Mathf.Lerp(1f, flyIcon.fEndScale, rate);
            GUI.DrawTexture(ScaleRect(rect, scale, scale), flyIcon.icon);
        }
    }

    private static Rect ScaleRect(Rect rect, float scaleX, float scaleY)
    {
        float width = rect.width * scaleX;
        float height = rect.height * scaleY;
        // Keeps the centre fixed: (100, 100, 40, 40) at 1.5 becomes 60 wide with x = 100 + (40 -
        // 60) / 2 = 90.
        return new Rect(rect.x + (rect.width - width) * 0.5f, rect.y + (rect.height - height) * 0.5f, width, height);
    }
}
