/*
 * Keeps its own transform behind and above a target. The goal is the target position plus a height
 * and a backward distance, turned by angle about the vertical. Each LateUpdate moves part of the
 * way toward the goal and aims at the target, or at the look point while that flag is on.
 */
using UnityEngine;

/// <summary>
/// 跟随摄像机：摄像机在目标后上方（水平距离 dist、高度 height、绕目标的水平角度 angle），平滑跟随并看向目标。
/// 特殊查看时（SetTargetFlag(true)）看向 SetLookPoint 给出的点。
/// </summary>
public class CameraFollow : MonoBehaviour
{
    private Transform target;           //跟随目标
    private float fDist = 10f;          //水平距离
    private float fAngle = 0f;          //水平角度（度）
    private float fHeight = 10f;        //高度
    private Vector3 lookPoint;          //特殊查看点
    private bool isLookPoint;           //是否看向特殊查看点

    /// <summary> 平滑速度：越大跟得越紧 </summary>
    public float SmoothTime = 10f;

    public void SetTarget(Transform trans)
    {
        target = trans;
        if (target != null)
        {
            // A new target is snapped to at once. Later changes to distance, angle or height are
            // only approached gradually.
            transform.position = GetGoalPosition();
            LookAt(target.position);
        }
    }

    public void SetDist(float dist)
    {
        fDist = dist;
    }

    public float GetDist()
    {
        return fDist;
    }

    public void SetAngle(float angle)
    {
        fAngle = angle;
    }

    public void SetCameraHeight(float height)
    {
        fHeight = height;
    }

    /// <summary>
    /// 设置特殊查看点
    /// </summary>
    public void SetLookPoint(Vector3 point)
    {
        lookPoint = point;
    }

    /// <summary>
    /// true 看向特殊查看点，false 看向跟随目标
    /// </summary>
    public void SetTargetFlag(bool ok)
    {
        isLookPoint = ok;
    }

    private Vector3 GetGoalPosition()
    {
        // With angle 0, height 10 and distance 10 the goal is target + (0,10,-10). With angle 90
        // it is target + (-10,10,0).
        return target.position + Quaternion.Euler(0f, fAngle, 0f) * new Vector3(0f, fHeight, -fDist);
    }

    private void LookAt(Vector3 point)
    {
        Vector3 dir = point - transform.position;
        if (dir.sqrMagnitude < 0.0001f)
            return;
        float yaw = (float)System.Math.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
        // Pitch is negated because a positive X rotation tilts down in Unity, so a target below
        // the camera gives a positive pitch.
        float pitch = -(float)System.Math.Atan2(dir.y, System.Math.Sqrt(dir.x * dir.x + dir.z * dir.z)) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(pitch, yaw, 0f);
    }

    void LateUpdate()
    {
        if (target == null)
            return;

        // The blend factor is deltaTime times SmoothTime. At 60 fps with 10, about a sixth of the
        // gap closes each frame. Lerp clamps the factor, so a factor of 1 or more snaps straight
        // to the goal.
        transform.position = Vector3.Lerp(transform.position, GetGoalPosition(), Time.deltaTime * SmoothTime);
        LookAt(isLookPoint ? lookPoint : target.position);
    }
}
