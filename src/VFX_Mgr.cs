/*
 * Serializable records describing a visual effect or a sound effect placed on a timeline. The
 * default VisualEffect constructor names the effect from a static counter. The copy constructors
 * duplicate every field of the source, which lets an editor clone an entry without sharing it.
 */
using System;

[Serializable]
public class VisualEffect
{
    /// <summary>
    /// The counter is shared by every VisualEffect. Only the parameterless constructor advances it,
    /// and it is incremented before use, so the first generated name ends in 1.
    /// </summary>
    public static int vfx_counter = 0;
    public string name;                                    // 特效名称
    public string asset;                                    // asset路径

    public float start_point;                              // 出现时间点
    public float scale = 1.0f;                             // 缩放比例
    public float valid_time = 1.0f;                        // 有效时长

    public string binding = T._("无");                     // 绑定点类型id

    public float binding_time = -1.0f;                     // 绑定时长 -1:和效果时长一致 0:不自动解除绑定 x:绑定时长

    public UnityEngine.Vector3 offset = UnityEngine.Vector3.zero;  // 位置偏移
    public UnityEngine.Vector3 euler = UnityEngine.Vector3.zero;   // 旋转偏移

    public VisualEffect()
    {
        name = T._("特效") + ++vfx_counter;
    }

    public VisualEffect(string name)
    {
        this.name = name;
    }

    /// <summary>
    /// offset and euler are structs, so the copy gets its own vectors. Neither the named nor the
    /// copy constructor touches the counter.
    /// </summary>
    public VisualEffect(VisualEffect source)
    {
        this.name = source.name;
        this.asset = source.asset;
        this.start_point = source.start_point;
        this.valid_time = source.valid_time;
        this.binding = source.binding;
        this.scale = source.scale;
        this.binding_time = source.binding_time;
        this.offset = source.offset;
        this.euler = source.euler;
    }
}
[Serializable]
public class SoundEffect
{
    public string name;                                    // 音效名称
    public string asset;                                   // 资源路径

    public float start_point;                              // 出现时间点
    public bool is_loop = false;                           // 是否循环

    public float valid_time = 1.0f;                        // 有效时长

    public SoundEffect()
    {
    }

    /// <summary>
    /// Copies each field of the source into a new record.
    /// </summary>
    public SoundEffect(SoundEffect source)
    {
        this.name = source.name;
        this.asset = source.asset;
        this.start_point = source.start_point;
        this.valid_time = source.valid_time;
        this.is_loop = source.is_loop;
    }
}
