/*
 * Counts frames in Update and, once at least half a second of real time has passed, divides the
 * count by the elapsed time and starts over. OnGUI draws the last result in the top-left corner
 * only while IsShowFPS is set.
 */
using UnityEngine;

/// <summary>
/// 显示帧率：每半秒（真实时间）统计一次
/// </summary>
public class ShowFps : MonoBehaviour
{
    private const float UPDATE_INTERVAL = 0.5f;

    private bool isShowFPS = false;
    private float fLastTime;
    private int iFrames;
    private float fFps;

    public bool IsShowFPS
    {
        get { return isShowFPS; }
        set { isShowFPS = value; }
    }

    private void Start()
    {
        fLastTime = Time.realtimeSinceStartup;
    }

    private void Update()
    {
        iFrames++;
        float now = Time.realtimeSinceStartup;
        if (now - fLastTime >= UPDATE_INTERVAL)
        {
            // For example, 30 frames over 0.52 seconds gives about 57.7.
            fFps = iFrames / (now - fLastTime);
            iFrames = 0;
            fLastTime = now;
        }
    }

    private void OnGUI()
    {
        if (isShowFPS)
        {
            GUI.Label(new Rect(5, 5, 150, 30), string.Format("FPS: {0:F1}", fFps));
        }
    }
}
