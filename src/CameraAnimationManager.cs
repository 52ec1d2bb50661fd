/*
 * Moves Camera.main along a list of points over a duration in unscaled time, so it still runs
 * while timeScale is zero. MoveCamera disables the camera's CameraFollow. Stop enables it again
 * when the animation completes, when a new MoveCamera starts or when the camera transform is gone.
 * Each LateUpdate, Apply places the camera on the sampled path and turns it toward the sampled
 * look point.
 */
using UnityEngine;

/// <summary>
/// 镜头动画：主摄像机在给定时间内（真实时间）沿路径点移动，同时看向目标点；播放时暂停跟随摄像机
/// </summary>
public class CameraAnimationManager : MonoBehaviour
{
    private Transform cameraTrans;
    private CameraFollow follow;
    private Vector3[] path;
    private Vector3[] lookTargets;
    private float fDuration;
    private float fPassTime;
    private bool isPlaying;

    /// <summary>
    /// 播放镜头动画
    /// </summary>
    /// <param name="time">时长（秒）</param>
    /// <param name="pathPoints">摄像机经过的位置</param>
    /// <param name="lookPoints">摄像机看向的位置（多个时随进度依次过渡）</param>
    public void MoveCamera(float time, Vector3[] pathPoints, Vector3[] lookPoints)
    {
        Camera cam = Camera.main;
        if (cam == null || pathPoints == null || pathPoints.Length == 0)
            return;

        // A running animation is ended first, so its follow component is re-enabled before it is
        // taken again.
        Stop();
        cameraTrans = cam.transform;
        follow = cam.GetComponent<CameraFollow>();
        if (follow != null)
        {
            follow.enabled = false;
        }
        path = pathPoints;
        lookTargets = lookPoints;
        fDuration = time;
        fPassTime = 0f;
        isPlaying = true;
        // The camera jumps to the first point at once, not on the next frame.
        Apply(0f);
    }

    private void Stop()
    {
        if (isPlaying && follow != null)
        {
            follow.enabled = true;
        }
        isPlaying = false;
        follow = null;
    }

    private static Vector3 Sample(Vector3[] points, float t)
    {
        if (points.Length == 1)
            return points[0];
        // The points are spread evenly over t. With 3 points and t 0.75, f is 1.5 and i is 1, so
        // the result is halfway between points 1 and 2. The Min keeps t 1 on the last segment with
        // a fraction of 1.
        float f = t * (points.Length - 1);
        int i = Mathf.Min((int)f, points.Length - 2);
        return Vector3.Lerp(points[i], points[i + 1], f - i);
    }

    private void Apply(float t)
    {
        if (cameraTrans == null)
            return;
        cameraTrans.position = Sample(path, t);
        if (lookTargets != null && lookTargets.Length > 0)
        {
            Vector3 dir = Sample(lookTargets, t) - cameraTrans.position;
            // A look point almost on the camera has no usable direction, so the rotation is left
            // unchanged.
            if (dir.sqrMagnitude > 0.0001f)
            {
                float yaw = (float)System.Math.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
                float pitch = -(float)System.Math.Atan2(dir.y, System.Math.Sqrt(dir.x * dir.x + dir.z * dir.z)) * Mathf.Rad2Deg;
                cameraTrans.rotation = Quaternion.Euler(pitch, yaw, 0f);
            }
        }
    }

    void LateUpdate()
    {
        if (!isPlaying)
            return;
        if (cameraTrans == null)
        {
            Stop();
            return;
        }

        fPassTime += Time.unscaledDeltaTime;
        // A duration of zero or below jumps to the end and stops in a single frame.
        float t = fDuration > 0f ? Mathf.Clamp01(fPassTime / fDuration) : 1f;
        Apply(t);
        if (t >= 1f)
        {
            Stop();
        }
    }
}
