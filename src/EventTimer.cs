/// <summary>
/// 定时器：到时后调用 OnTimeUp，时间按真实时间计算（不受 Time.timeScale 影响）
/// </summary>
public class EventTimer
{
    /// <summary> 定时时长（秒） </summary>
    public int iEndTime;
    /// <summary> 到时后是否移除；否则重新计时 </summary>
    public bool isRemove;
    /// <summary> 已经过的时间（秒） </summary>
    public float fPassTime;

    public EventTimer(int endTime, bool isRemove)
    {
        iEndTime = endTime;
        this.isRemove = isRemove;
        fPassTime = 0f;
    }

    public virtual void OnTimeUp()
    {
    }
}
