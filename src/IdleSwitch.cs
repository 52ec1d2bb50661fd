/*
 * Switches a model between two idle clips found by name on its Animation component. Update plays
 * the second clip once after the model has looped the first one for eight seconds, then returns to
 * looping idle. Any other clip, or a stopped animation, restarts the wait.
 */
using UnityEngine;

/// <summary>
/// 待机动作切换：模型在常规待机（daiji1）中每隔一段时间播放一次另一个待机动作（daiji2），播完回到常规待机。
/// NeedSwith 为 false（如佩戴翅膀时）时不切换。
/// </summary>
public class IdleSwitch : MonoBehaviour
{
    private const string IDLE_KEY = "daiji1";
    private const string SWITCH_KEY = "daiji2";
    private const float SWITCH_INTERVAL = 8f;

    public bool NeedSwith = true;

    private Animation anim;
    private AnimationState idleState;
    private AnimationState switchState;
    private float fNextSwitchTime;

    void Start()
    {
        anim = GetComponent<Animation>();
        if (!anim)
        {
            anim = GetComponentInChildren<Animation>();
        }
        if (anim)
        {
            foreach (AnimationState state in anim)
            {
                string name = state.name.ToLower();
                // Names are compared in lower case and match either the bare key or a name ending
                // in _daiji1 or _daiji2.
                if (name == IDLE_KEY || name.EndsWith("_" + IDLE_KEY))
                {
                    idleState = state;
                }
                else if (name == SWITCH_KEY || name.EndsWith("_" + SWITCH_KEY))
                {
                    switchState = state;
                }
            }
        }
        fNextSwitchTime = Time.time + SWITCH_INTERVAL;
    }

    void Update()
    {
        // A model lacking either clip is left alone every frame.
        if (!anim || idleState == null || switchState == null)
        {
            return;
        }
        if (anim.clip == switchState.clip)
        {
            // 切换动作播完回到常规待机
            if (!anim.isPlaying)
            {
                anim.wrapMode = WrapMode.Loop;
                anim.clip = idleState.clip;
                anim.Play();
                // The timer restarts only on return, so the next switch comes after another 8 s of
                // idle.
                fNextSwitchTime = Time.time + SWITCH_INTERVAL;
            }
            return;
        }
        if (anim.clip != idleState.clip || !anim.isPlaying)
        {
            // 不在待机（跑动、技能等），重新计时
            fNextSwitchTime = Time.time + SWITCH_INTERVAL;
            return;
        }
        // Example: if idle resumes at 10 s, the switch plays at or after 18 s, provided the model
        // is still idle.
        if (NeedSwith && Time.time >= fNextSwitchTime)
        {
            anim.wrapMode = WrapMode.Once;
            anim.clip = switchState.clip;
            anim.Play();
        }
    }
}
