/// <summary>
/// 一组特效（ti_visual.dat 的一行）：视觉特效、音效（按概率播放）和震屏
/// </summary>
public class EffectBundle
{
    public VisualEffect visual;
    public SoundEffect sound;
    public ShockEffect shock;
    /// <summary> 音效播放概率 0..1 </summary>
    public float fSoundProbability = 1.0f;
}
