/*
 * Draws a full-screen tinted texture whose alpha moves toward a target at 0.3 per second, so
 * FadeIn and FadeOut each take about 3.3 seconds. DrawAlpha reuses the same static texture and
 * colour for partial overlays.
 */
using UnityEngine;

public class FadeInOut : MonoBehaviour
{
    public static Texture2D fadeOutTexture;
    private float alpha;
    private float target;
    private float fadeSpeed = 0.3f;
    private int drawDepth = -1000;
    private float fadeDir = -1;

    public static Color color = new Color(0, 0, 0, 0);

    void Awake()
    {
        this.SetTexture();
    }

    void OnGUI()
    {
        if (alpha != target && Event.current.type == EventType.Repaint)   // 每帧只在重绘时推进一次
        {
            alpha += fadeDir * fadeSpeed * Time.deltaTime;
            // Clamping stops alpha exactly at 0 or 1, which equals the target, so the fade ends.
            alpha = Mathf.Clamp01(alpha);
        }

        color.a = alpha;
        GUI.color = color;
        GUI.depth = drawDepth;
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeOutTexture);
    }

    public void FadeIn()
    {
        alpha = 1.0f;
        target = 0f;
        fadeDir = -1f;
    }

    public void FadeOut()
    {
        alpha = 0f;
        target = 1.0f;
        fadeDir = 1f;
    }

    public void SetTexture()
    {
        fadeOutTexture = (Texture2D)Resources.Load("UI/fade", typeof(Texture2D));
    }

    public static void DrawAlpha(Rect rect, float alpha = -1)
    {
        // -1 selects the default of 0.5. GUI.color is restored afterwards, but the shared static
        // colour keeps the new alpha.
        if (alpha == -1)
            alpha = 0.5f;
        color.a = alpha;
        Color c = GUI.color;
        GUI.color = color;
        GUI.DrawTexture(rect, fadeOutTexture);
        GUI.color = c;
    }

}
