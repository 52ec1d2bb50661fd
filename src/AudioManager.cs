/*
 * Owns four AudioSources added to its own GameObject in Awake: looping background music,
 * occasional special music, one-shot effects and voice. Clips load from SOUND_DIR on first use and
 * stay cached until ClearAllAudio. Update runs on real time: it fires delayed effects once their
 * time passes and, after a scene music start, plays a random special track every fMusicInterval
 * seconds.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 声音管理器：背景音乐、场景特殊音乐、音效和语音。声音文件在 Resources/Sound/ 下。
/// 音乐、音效的开关由 Config 保存，改变时通知这里静音或恢复。
/// </summary>
public class AudioManager : MonoBehaviour
{
    public const string SOUND_DIR = "Sound/";

    private AudioSource musicSource;        //背景音乐
    private AudioSource spMusicSource;      //场景特殊音乐
    private AudioSource soundSource;        //音效
    private AudioSource voiceSource;        //语音

    private Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

    private string[] sceneMusics;           //场景背景音乐
    private string[] spMusics;              //场景特殊音乐
    private EMUSIC_PLAY_MODE playMode;
    private float fMusicInterval;           //特殊音乐间隔（秒）
    /// <summary>
    /// A value of zero or below means special music is off. Only the scene case of PlayMusic arms
    /// it.
    /// </summary>
    private float fNextSpMusicTime = -1f;
    /// <summary>
    /// Starting at -1 makes sequential mode play index 0 first.
    /// </summary>
    private int iMusicIndex = -1;

    private class DelaySound
    {
        public AudioClip clip;
        public float fTime;
        public float fVolume;
    }
    private List<DelaySound> delaySounds = new List<DelaySound>();

    void Awake()
    {
        musicSource = gameObject.AddComponent<AudioSource>();
        musicSource.loop = true;
        spMusicSource = gameObject.AddComponent<AudioSource>();
        soundSource = gameObject.AddComponent<AudioSource>();
        voiceSource = gameObject.AddComponent<AudioSource>();
        // The saved switches are applied at once, so the mutes hold before anything plays.
        SetMusicOn(Config.GetIsMusic());
        SetSoundOn(Config.GetIsSoundEffect());
    }

    /// <summary>
    /// 音乐开关
    /// </summary>
    public void SetMusicOn(bool ok)
    {
        musicSource.mute = !ok;
        spMusicSource.mute = !ok;
    }

    /// <summary>
    /// 音效开关（语音随音效）
    /// </summary>
    public void SetSoundOn(bool ok)
    {
        soundSource.mute = !ok;
        voiceSource.mute = !ok;
    }

    private AudioClip GetClip(string name)
    {
        if (string.IsNullOrEmpty(name))
            return null;
        AudioClip clip;
        // Failed loads are not cached, so a missing name warns again on every call.
        if (!clips.TryGetValue(name, out clip))
        {
            clip = (AudioClip)Resources.Load(SOUND_DIR + name, typeof(AudioClip));
            if (clip == null)
            {
                Debuger.LogWarning("声音不存在 : " + name);
                return null;
            }
            clips[name] = clip;
        }
        return clip;
    }

    /// <summary>
    /// 播放音效
    /// </summary>
    /// <param name="fDelay">延迟多少秒播放</param>
    /// <param name="fVolume">音量（0~1），0 表示原音量</param>
    public void PlaySound(string name, float fDelay = 0f, float fVolume = 0f)
    {
        // Effects are checked against Config at play time as well as muted. Voice has no such
        // check here and relies only on the mute.
        if (!Config.GetIsSoundEffect())
            return;
        AudioClip clip = GetClip(name);
        if (clip == null)
            return;

        // A volume of zero or below means full volume, so exact silence cannot be asked for this
        // way.
        float volume = fVolume > 0f ? fVolume : 1f;
        if (fDelay > 0f)
        {
            // The delay is counted in real time, so it elapses even while Time.timeScale is zero.
            delaySounds.Add(new DelaySound { clip = clip, fTime = Time.realtimeSinceStartup + fDelay, fVolume = volume });
        }
        else
        {
            soundSource.PlayOneShot(clip, volume);
        }
    }

    /// <summary>
    /// 播放语音，新的语音打断旧的；名字为空时不播放
    /// </summary>
    public void PlayVoice(string name)
    {
        AudioClip clip = GetClip(name);
        if (clip == null)
            return;
        voiceSource.Stop();
        voiceSource.clip = clip;
        voiceSource.Play();
    }

    /// <summary>
    /// 设置场景音乐；背景音乐按播放模式选取，特殊音乐每隔 interval 秒随机播放一首。传入 null 表示没有
    /// </summary>
    public void SetSceneMusics(string[] bgMusics, string[] spMusics, EMUSIC_PLAY_MODE mode, float interval)
    {
        sceneMusics = FilterNames(bgMusics);
        this.spMusics = FilterNames(spMusics);
        playMode = mode;
        fMusicInterval = interval;
        // Resetting the index makes the next scene play in sequential mode start from the first
        // track again.
        iMusicIndex = -1;
        fNextSpMusicTime = -1f;
    }

    private static string[] FilterNames(string[] names)
    {
        // null becomes an empty array, so later checks see no tracks instead of failing.
        if (names == null)
            return new string[0];
        List<string> list = new List<string>();
        foreach (string name in names)
        {
            // Empty names and "-1" are dropped. For example, {"a", "-1", ""} becomes {"a"}.
            if (!string.IsNullOrEmpty(name) && name != "-1")
                list.Add(name);
        }
        return list.ToArray();
    }

    /// <summary>
    /// 播放背景音乐：登陆音乐、场景音乐（来自 SetSceneMusics）或通关音乐（只播一次）
    /// </summary>
    public void PlayMusic(EMUSIC_TYPE type)
    {
        string name = null;
        bool loop = true;
        // Every PlayMusic call stops the special music schedule, and only the scene case arms it
        // again.
        fNextSpMusicTime = -1f;
        switch (type)
        {
            case EMUSIC_TYPE.EMUSIC_LOGIN:
                name = CommonSound.UI_LOGIN_MUSIC;
                break;
            case EMUSIC_TYPE.EMUSIC_FINISH:
                name = CommonSound.UI_CLEARANCE;
                loop = false;
                break;
            case EMUSIC_TYPE.EMUSIC_SCENE:
                if (sceneMusics != null && sceneMusics.Length > 0)
                {
                    if (playMode == EMUSIC_PLAY_MODE.EMUSIC_PLAY_RANDOM)
                        iMusicIndex = Random.Range(0, sceneMusics.Length);
                    else
                        iMusicIndex = (iMusicIndex + 1) % sceneMusics.Length;
                    name = sceneMusics[iMusicIndex];
                }
                if (spMusics != null && spMusics.Length > 0 && fMusicInterval > 0f)
                {
                    fNextSpMusicTime = Time.realtimeSinceStartup + fMusicInterval;
                }
                break;
        }

        // An unhandled type, or a scene with no music, leaves name null. GetClip then returns null
        // and the music stops.
        AudioClip clip = GetClip(name);
        if (clip == null)
        {
            musicSource.Stop();
            musicSource.clip = null;
            return;
        }
        // The same clip already playing is not restarted, so a repeated scene play continues
        // without a gap.
        if (musicSource.clip == clip && musicSource.isPlaying)
            return;
        musicSource.Stop();
        musicSource.clip = clip;
        musicSource.loop = loop;
        musicSource.Play();
    }

    /// <summary>
    /// 停止所有声音，清空场景音乐和缓存的声音
    /// </summary>
    public void ClearAllAudio()
    {
        musicSource.Stop();
        musicSource.clip = null;
        spMusicSource.Stop();
        soundSource.Stop();
        voiceSource.Stop();
        delaySounds.Clear();
        sceneMusics = null;
        spMusics = null;
        fNextSpMusicTime = -1f;
        clips.Clear();
    }

    void Update()
    {
        float now = Time.realtimeSinceStartup;
        // The loop runs backwards, so RemoveAt does not skip the next entry.
        for (int i = delaySounds.Count - 1; i >= 0; i--)
        {
            if (now >= delaySounds[i].fTime)
            {
                soundSource.PlayOneShot(delaySounds[i].clip, delaySounds[i].fVolume);
                delaySounds.RemoveAt(i);
            }
        }

        if (fNextSpMusicTime > 0f && now >= fNextSpMusicTime && spMusics != null && spMusics.Length > 0)
        {
            AudioClip clip = GetClip(spMusics[Random.Range(0, spMusics.Length)]);
            if (clip != null)
            {
                spMusicSource.PlayOneShot(clip, 1f);
            }
            // The next time is counted from now, not from the old schedule, so a late frame never
            // causes a burst of tracks.
            fNextSpMusicTime = now + fMusicInterval;
        }
    }
}
