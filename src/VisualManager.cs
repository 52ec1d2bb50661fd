/*
 * Schedules skill effects, sounds, hidden bones and camera shocks as entries with absolute
 * Time.time deadlines. Update and LateUpdate advance them and must be called from outside, since
 * the class is not a MonoBehaviour. Update spawns each effect model when its start time arrives,
 * detaches it at its unbind time and destroys it at its end time; it also starts sounds, stops
 * looping ones and re-shows bones. LateUpdate first undoes the previous frame's shake, then adds
 * the summed offset of active shocks to the main camera. Loaded assets are cached by path until
 * Free, which also clears every list.
 */
using ComponentEngine;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 特效管理：技能和受击特效（Resource.EFFECT_DIR 下的模型）、音效（Resource.AUDIO_DIR）、镜头震动、隐藏骨骼。
/// 特效在 start_point 秒后出现，绑在指定节点上（binding_time：-1 与特效同时结束，0 一直绑定，x 秒后解除绑定，
/// 留在原地），valid_time 秒后销毁。唯一的实例是 DomeSceneCore.effectManager。
/// </summary>
public class VisualManager
{
    /// <summary> 没有动画的特殊特效显示的时长（秒） </summary>
    private const float SPECIAL_EFFECT_TIME = 2f;

    /// <summary>
    /// One scheduled effect. Its times are absolute Time.time values, and go stays null until Spawn
    /// creates the model.
    /// </summary>
    private class PlayingEffect
    {
        public VisualEffect visual;
        public Transform parent;
        public float fSize;
        public float fStartTime;
        public float fEndTime;
        public float fUnbindTime;
        public GameObject go;
    }

    /// <summary>
    /// source is set only for a looping sound that is playing; one-shot sounds never keep one.
    /// </summary>
    private class PlayingSound
    {
        public SoundEffect sound;
        public GameObject target;
        public float fStartTime;
        public AudioSource source;
    }

    private class HiddenBone
    {
        public GameObject bone;
        public float fShowTime;
    }

    private class Shock
    {
        public float fStartTime;
        public float fEndTime;
        public float fRate;
        public float fRange;
    }

    private List<PlayingEffect> effects = new List<PlayingEffect>();
    private List<PlayingSound> sounds = new List<PlayingSound>();
    private List<HiddenBone> hiddenBones = new List<HiddenBone>();
    private List<Shock> shocks = new List<Shock>();
    /// <summary>
    /// Keyed by path. A failed load stores null, so a missing asset is not reloaded every frame
    /// until Free clears the cache.
    /// </summary>
    private Dictionary<string, Object> assets = new Dictionary<string, Object>();

    /// <summary>
    /// The camera and offset of the last shake, kept so RemoveShake can undo it; lastShakePos is
    /// where that shake left the camera.
    /// </summary>
    private Transform shakenCamera;
    private Vector3 lastShakeOffset;
    private Vector3 lastShakePos;
    private System.Random random = new System.Random();

    public static VisualManager Instance
    {
        get { return DomeSceneCore.effectManager; }
    }

    /// <summary>
    /// 在 parent 上播放特效，size 为缩放倍数
    /// </summary>
    public void PlayVisualEffect(SkillHelper skill, Transform parent, VisualEffect visual, float size = 1f)
    {
        // An empty asset name or "-1" means no effect.
        if (parent == null || visual == null || string.IsNullOrEmpty(visual.asset) || visual.asset == "-1")
            return;
        PlayingEffect effect = new PlayingEffect();
        effect.visual = visual;
        effect.parent = parent;
        effect.fSize = size;
        effect.fStartTime = Time.time + visual.start_point;
        effect.fEndTime = effect.fStartTime + visual.valid_time;
        // E.g. at Time.time 10 with start_point 0.5 and valid_time 2: binding_time 1 unbinds at
        // 11.5. A binding_time of -1 gives 12.5, the end time, so the effect stays bound until
        // destroyed. A binding_time of 0 never unbinds.
        effect.fUnbindTime = visual.binding_time < 0 ? effect.fEndTime : (visual.binding_time == 0 ? float.MaxValue : effect.fStartTime + visual.binding_time);
        effects.Add(effect);
    }

    /// <summary>
    /// 播放一组特效：特效绑在 bones 中的同名骨骼上（没有时绑在 root 上），按概率播放音效，再震动镜头
    /// </summary>
    public void PlayEffectBundle(Transform root, Dictionary<string, Transform> bones, EffectBundle bundle, float size)
    {
        if (root == null || bundle == null)
            return;
        if (bundle.visual != null)
        {
            Transform parent = root;
            // A missing or unknown binding name falls back to root.
            if (bones != null && bundle.visual.binding != null && bones.ContainsKey(bundle.visual.binding))
            {
                parent = bones[bundle.visual.binding];
            }
            PlayVisualEffect(null, parent, bundle.visual, size);
        }
        // NextDouble is in [0, 1), so a probability of 1 or more always plays and 0 or less never
        // does.
        if (random.NextDouble() < bundle.fSoundProbability)
        {
            PlaySoundEffect(root.gameObject, bundle.sound);
        }
        PlayShockEffect(root.position, bundle.shock);
    }

    /// <summary>
    /// 在 parent 上播放一个特效模型（时长为它最长的动画，没有动画时 2 秒），并播放界面音效 sound
    /// </summary>
    public void PlaySpecialEffectBundle(Transform parent, string effect, string sound = "")
    {
        if (parent == null)
            return;
        GameObject asset = LoadAsset(Resource.EFFECT_DIR + effect, typeof(GameObject)) as GameObject;
        if (asset != null)
        {
            float time = 0;
            Animation anim = asset.GetComponent<Animation>();
            if (anim != null)
            {
                // The longest animation on the prefab sets the lifetime; no Animation component,
                // or only zero-length clips, gives 2 s.
                foreach (AnimationState state in anim)
                {
                    time = Mathf.Max(time, state.length);
                }
            }
            VisualEffect visual = new VisualEffect(effect);
            visual.asset = effect;
            visual.valid_time = time > 0 ? time : SPECIAL_EFFECT_TIME;
            visual.binding_time = -1f;
            PlayVisualEffect(null, parent, visual);
        }
        if (!string.IsNullOrEmpty(sound) && Control.audioManager != null)
        {
            Control.audioManager.PlaySound(sound);
        }
    }

    /// <summary>
    /// 在 target 身上播放音效：start_point 秒后开始，循环音效 valid_time 秒后停止
    /// </summary>
    public void PlaySoundEffect(GameObject target, SoundEffect sound)
    {
        if (target == null || sound == null || string.IsNullOrEmpty(sound.asset) || sound.asset == "-1")
            return;
        PlayingSound playing = new PlayingSound();
        playing.sound = sound;
        playing.target = target;
        playing.fStartTime = Time.time + sound.start_point;
        sounds.Add(playing);
    }

    /// <summary>
    /// 震动镜头：start_point 秒后以 shock_rate 次/秒、shock_range 的幅度上下左右晃动 valid_time 秒，逐渐减弱
    /// </summary>
    public void PlayShockEffect(Vector3 pos, ShockEffect shock)
    {
        // A zero or negative duration, rate or range adds nothing.
        if (shock == null || shock.valid_time <= 0 || shock.shock_rate <= 0 || shock.shock_range <= 0)
            return;
        Shock s = new Shock();
        s.fStartTime = Time.time + shock.start_point;
        s.fEndTime = s.fStartTime + shock.valid_time;
        s.fRate = shock.shock_rate;
        s.fRange = shock.shock_range;
        shocks.Add(s);
    }

    /// <summary>
    /// 动作播放期间隐藏 action.hide_bone 骨骼
    /// </summary>
    public void PlayHideEffect(GameObject go, Action action)
    {
        if (go == null || action == null)
            return;
        GameObject bone = Utils.GetBodyBone(go, action.hide_bone);
        if (bone == null)
            return;
        // The bone is hidden now and shown again action.time seconds later by Update, or by Free.
        bone.SetActive(false);
        HiddenBone hidden = new HiddenBone();
        hidden.bone = bone;
        hidden.fShowTime = Time.time + action.time;
        hiddenBones.Add(hidden);
    }

    public void Update()
    {
        float now = Time.time;
        // Walking backwards lets RemoveAt drop entries without skipping the next one.
        for (int i = effects.Count - 1; i >= 0; i--)
        {
            PlayingEffect effect = effects[i];
            if (now < effect.fStartTime)
                continue;
            // If the whole window passed before this check (valid_time 0, for instance), the model
            // is never spawned and the end check below removes the entry.
            if (effect.go == null && now < effect.fEndTime)
            {
                // A destroyed parent, or an asset that fails to load, drops the entry before it
                // ever shows.
                if (effect.parent == null || !Spawn(effect))
                {
                    effects.RemoveAt(i);
                    continue;
                }
            }
            if (now >= effect.fEndTime)
            {
                if (effect.go != null)
                    Object.Destroy(effect.go);
                effects.RemoveAt(i);
            }
            else if (now >= effect.fUnbindTime && effect.go != null && effect.go.transform.parent != null)
            {
                // Detaching leaves the effect at its current world position while the parent moves
                // on.
                effect.go.transform.parent = null;
            }
        }

        for (int i = sounds.Count - 1; i >= 0; i--)
        {
            PlayingSound playing = sounds[i];
            if (now < playing.fStartTime)
                continue;
            // No source yet means the sound has not started. Play returns false for one-shots, so
            // they are removed right after PlayOneShot.
            if (playing.source == null)
            {
                if (playing.target == null || !Play(playing))
                {
                    sounds.RemoveAt(i);
                }
            }
            else if (now >= playing.fStartTime + playing.sound.valid_time)
            {
                // Looping sounds stop valid_time seconds after their start time.
                playing.source.Stop();
                sounds.RemoveAt(i);
            }
        }

        for (int i = hiddenBones.Count - 1; i >= 0; i--)
        {
            if (now >= hiddenBones[i].fShowTime)
            {
                if (hiddenBones[i].bone != null)
                    hiddenBones[i].bone.SetActive(true);
                hiddenBones.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// 镜头跟随之后再加上震动的偏移
    /// </summary>
    public void LateUpdate()
    {
        // Undoing last frame's offset first keeps offsets from piling up across frames.
        RemoveShake();
        float now = Time.time;
        Vector3 offset = Vector3.zero;
        for (int i = shocks.Count - 1; i >= 0; i--)
        {
            Shock shock = shocks[i];
            if (now >= shock.fEndTime)
            {
                shocks.RemoveAt(i);
            }
            else if (now >= shock.fStartTime)
            {
                float time = now - shock.fStartTime;
                // The amplitude fades linearly to zero: a range of 0.2 over 1 s is 0.15 after 0.25
                // s. The x axis runs at 1.3 times the frequency, so the path is not a plain
                // circle.
                float range = shock.fRange * (shock.fEndTime - now) / (shock.fEndTime - shock.fStartTime);
                float angle = 2f * Mathf.PI * shock.fRate * time;
                offset += new Vector3(Mathf.Cos(angle * 1.3f), Mathf.Sin(angle), 0) * range;
            }
        }
        Camera cam = Camera.main;
        // With no active shock the camera is left untouched, and shakenCamera stays null after
        // RemoveShake.
        if (offset == Vector3.zero || cam == null)
            return;
        shakenCamera = cam.transform;
        // The offset is in camera axes, so x and y move the view left-right and up-down on screen.
        lastShakeOffset = shakenCamera.rotation * offset;
        shakenCamera.position += lastShakeOffset;
        lastShakePos = shakenCamera.position;
    }

    /// <summary>
    /// 清除所有特效、音效、震动，显示隐藏的骨骼
    /// </summary>
    public void Free()
    {
        foreach (PlayingEffect effect in effects)
        {
            if (effect.go != null)
                Object.Destroy(effect.go);
        }
        effects.Clear();
        foreach (PlayingSound playing in sounds)
        {
            if (playing.source != null)
                playing.source.Stop();
        }
        sounds.Clear();
        foreach (HiddenBone hidden in hiddenBones)
        {
            if (hidden.bone != null)
                hidden.bone.SetActive(true);
        }
        hiddenBones.Clear();
        shocks.Clear();
        RemoveShake();
        // Clearing the cache also forgets failed loads, so they are tried again later.
        assets.Clear();
    }

    private bool Spawn(PlayingEffect effect)
    {
        Object asset = LoadAsset(Resource.EFFECT_DIR + effect.visual.asset, typeof(GameObject));
        if (asset == null)
            return false;
        effect.go = (GameObject)Object.Instantiate(asset);
        Transform t = effect.go.transform;
        t.parent = effect.parent;
        t.localPosition = effect.visual.offset;
        t.localRotation = Quaternion.Euler(effect.visual.euler);
        // The final scale is the effect's own scale times the size passed to PlayVisualEffect.
        t.localScale = Vector3.one * effect.visual.scale * effect.fSize;
        // An effect whose unbind time has already passed when it spawns is detached straight away.
        if (effect.fUnbindTime <= Time.time)
            t.parent = null;
        return true;
    }

    private bool Play(PlayingSound playing)
    {
        // With sound effects switched off, the entry is simply dropped.
        if (!Config.GetIsSoundEffect())
            return false;
        AudioClip clip = LoadAsset(Resource.AUDIO_DIR + playing.sound.asset, typeof(AudioClip)) as AudioClip;
        if (clip == null)
            return false;
        AudioSource source = playing.target.GetComponent<AudioSource>();
        // The target's existing AudioSource is reused, so a looping sound sets its clip on that
        // source.
        if (source == null)
            source = playing.target.AddComponent<AudioSource>();
        if (!playing.sound.is_loop)
        {
            source.PlayOneShot(clip, 1f);
            return false;
        }
        source.clip = clip;
        source.loop = true;
        source.Play();
        playing.source = source;
        return true;
    }

    private Object LoadAsset(string path, System.Type type)
    {
        Object asset;
        if (!assets.TryGetValue(path, out asset))
        {
            asset = Resources.Load(path, type);
            assets[path] = asset;
        }
        return asset;
    }

    private void RemoveShake()
    {
        // The offset is subtracted only if nothing moved the camera since the shake; if something
        // else set its position, that position is kept.
        if (shakenCamera != null && shakenCamera.position == lastShakePos)
        {
            shakenCamera.position -= lastShakeOffset;
        }
        shakenCamera = null;
    }
}
