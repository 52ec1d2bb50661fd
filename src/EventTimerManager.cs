/*
 * Advances every registered timer each frame using unscaled time, so timers keep running while
 * timeScale is 0.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 定时器管理器：每帧按真实时间推进所有定时器
/// </summary>
public class EventTimerManager : MonoBehaviour
{
    private List<EventTimer> timers = new List<EventTimer>();

    public void Add(EventTimer timer)
    {
        if (timer != null && !timers.Contains(timer))
        {
            timers.Add(timer);
        }
    }

    public void Clear()
    {
        timers.Clear();
    }

    void Update()
    {
        if (timers.Count == 0)
            return;

        float delta = Time.unscaledDeltaTime;
        // The loop iterates over a copy and rechecks membership, so OnTimeUp can add or remove
        // timers, or call Clear, without breaking the loop.
        foreach (EventTimer timer in timers.ToArray())
        {
            if (!timers.Contains(timer))
                continue;
            timer.fPassTime += delta;
            if (timer.fPassTime >= timer.iEndTime)
            {
                if (timer.isRemove)
                {
                    timers.Remove(timer);
                }
                else
                {
                    // A repeating timer restarts from zero and drops any overshoot, so firing can
                    // drift later over time.
                    timer.fPassTime = 0f;
                }
                timer.OnTimeUp();
            }
        }
    }
}
