// Stand-in for Unity's built-in components and assets: cameras, colliders, renderers, meshes, materials,
// textures, audio and legacy animation. Nothing renders; what the scripts read back is kept.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float farClipPlane { get; set; } = 1000f;
        /// <summary>Where the camera renders: the screen when null.</summary>
        public RenderTexture targetTexture { get; set; }

        /// <summary>The camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindWithTag("MainCamera");
                return go == null ? null : go.GetComponent<Camera>();
            }
        }

        /// <summary>Perspective projection: viewport x, y in 0..1 (y up), z the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float f = 1f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
            float aspect = (float)Screen.width / Screen.height;
            float z = Math.Abs(local.z) < 1e-5f ? 1e-5f : local.z;
            return new Vector3(0.5f + local.x * f / (aspect * z) * 0.5f, 0.5f + local.y * f / z * 0.5f, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
    }

    [Flags]
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4,
    }

    /// <summary>Moves its transform; the ground is the plane y = 0 (scenes hold no geometry).</summary>
    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float height { get; set; } = 2f;
        public float radius { get; set; } = 0.5f;
        public float slopeLimit { get; set; } = 45f;
        public bool isGrounded { get; private set; }

        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 p = transform.position + motion;
            isGrounded = p.y <= 0f;
            if (isGrounded) p.y = 0f;
            transform.position = p;
            return isGrounded ? CollisionFlags.Below : CollisionFlags.None;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
    }

    /// <summary>The scenes hold no colliders, so every query hits nothing.</summary>
    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }

    public class Renderer : Component
    {
        private Material[] mats = new Material[] { new Material((Shader)null) };

        public bool enabled { get; set; } = true;
        public bool receiveShadows { get; set; }
        /// <summary>
        /// Unity's material getter gives this renderer its own copy on first read; here the stored
        /// material itself is returned and changed.
        /// </summary>
        public Material material { get { return mats[0]; } set { mats[0] = value; } }
        public Material[] materials { get { return mats; } }

        internal override Component CopyFor(GameObject go)
        {
            Renderer r = (Renderer)base.CopyFor(go);
            r.mats = mats.Select(m => m == null ? null : new Material(m)).ToArray();
            return r;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
        public Mesh sharedMesh { get; set; }
    }

    public enum MeshTopology
    {
        Triangles = 0,
        Lines = 3,
    }

    public enum PrimitiveType
    {
        Sphere,
        Capsule,
        Cylinder,
        Cube,
        Plane,
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        private int[] indices = new int[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            uv = new Vector2[0];
            indices = new int[0];
        }

        public void MarkDynamic() { }

        /// <summary>
        /// The topology and submesh are ignored here; Unity builds that submesh with them.
        /// </summary>
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) { this.indices = indices; }
    }

    public class Shader : Object
    {
        /// <summary>Shaders are art: a blank placeholder named after the shader.</summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Shader shader { get; set; }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader == null ? "Material" : shader.name;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            textures = new Dictionary<string, Texture>(source.textures);
        }

        public Color GetColor(string prop)
        {
            Color c;
            return colors.TryGetValue(prop, out c) ? c : Color.white;
        }

        public void SetColor(string prop, Color color) { colors[prop] = color; }
        public void SetFloat(string prop, float value) { floats[prop] = value; }
        public void SetTexture(string prop, Texture texture) { textures[prop] = texture; }
        public void SetTexture(int nameID, Texture texture) { textures[nameID.ToString()] = texture; }

        private Texture GetTexture(string prop)
        {
            Texture t;
            return textures.TryGetValue(prop, out t) ? t : null;
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    /// <summary>A texture a camera renders into (nothing is rendered here).</summary>
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            name = "RenderTexture";
        }

        /// <summary>
        /// This does nothing here; Unity frees the texture's hardware resources.
        /// </summary>
        public void Release() { }
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            name = string.Empty;
        }

        /// <summary>Takes a PNG's size (nothing is decoded); false, and the texture unchanged, for other data.</summary>
        public bool LoadImage(byte[] data)
        {
            // Unity's LoadImage also accepts JPG data, which this stub rejects with false.
            byte[] sig = { 137, 80, 78, 71, 13, 10, 26, 10 };
            if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(sig)) return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }

    public class Font : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float maxDistance { get; set; } = 500f;
        public bool loop { get; set; }
        public bool mute { get; set; }

        /// <summary>Clips have no length here: a source plays until Stop (or another Play).</summary>
        public bool isPlaying { get; private set; }

        /// <summary>The clips PlayOneShot was given, in order.</summary>
        public readonly List<AudioClip> oneShots = new List<AudioClip>();

        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        /// <summary>
        /// The volumeScale is ignored here.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) oneShots.Add(clip); }
    }

    public class Terrain : Behaviour
    {
    }

    public enum DetailRenderMode
    {
        GrassBillboard,
        VertexLit,
        Grass,
    }

    public sealed class DetailPrototype
    {
        public float bendFactor { get; set; }
        public Color dryColor { get; set; }
        public Color healthyColor { get; set; }
        public float maxHeight { get; set; }
        public float maxWidth { get; set; }
        public float minHeight { get; set; }
        public float minWidth { get; set; }
        public float noiseSpread { get; set; }
        public GameObject prototype { get; set; }
        public Texture2D prototypeTexture { get; set; }
        public DetailRenderMode renderMode { get; set; }
        public bool usePrototypeMesh { get; set; }
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; }
    }

    public static class Graphics
    {
        public static void DrawTexture(Rect screenRect, Texture texture, Material mat)
        {
            // The material is ignored here; Unity draws the texture with it.
            GUI.Record("Texture", screenRect, texture == null ? string.Empty : "[" + texture.name + "]");
        }
    }

    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2,
    }

    public enum AnimationCullingType
    {
        AlwaysAnimate,
        BasedOnRenderers,
    }

    public class AnimationClip : Object
    {
        public float length { get; internal set; }
    }

    public class AnimationState : TrackedReference
    {
        internal float startTime;
        internal bool playing;

        public AnimationClip clip { get; internal set; }
        public string name { get { return clip.name; } }
        public float length { get { return clip.length; } }
        public float speed { get; set; } = 1f;
        public bool enabled { get; set; }
        public WrapMode wrapMode { get; set; }

        /// <summary>Play time of the clip: set it to jump, read it for how far the clip has run.</summary>
        public float time
        {
            get { return playing ? (Time.time - startTime) * speed : 0f; }
            set { startTime = Time.time - (speed == 0 ? 0 : value / speed); }
        }

        internal bool Running(WrapMode mode)
        {
            if (!playing) return false;
            if ((wrapMode == WrapMode.Default ? mode : wrapMode) == WrapMode.Loop) return true;
            return speed == 0 || time < length;
        }
    }

    /// <summary>Legacy animation: named clips (they come with the model placeholders) play for their length.</summary>
    public class Animation : Behaviour, IEnumerable
    {
        private List<AnimationState> states = new List<AnimationState>();

        public AnimationClip clip { get; set; }
        public WrapMode wrapMode { get; set; }
        public AnimationCullingType cullingType { get; set; }

        internal void AddClip(string clipName, float length)
        {
            AnimationClip c = new AnimationClip { name = clipName, length = length };
            states.Add(new AnimationState { clip = c });
            if (clip == null) clip = c;
        }

        internal override Component CopyFor(GameObject go)
        {
            Animation a = (Animation)base.CopyFor(go);
            a.states = states.Select(s => new AnimationState { clip = s.clip, speed = s.speed, wrapMode = s.wrapMode }).ToList();
            return a;
        }

        public AnimationState this[string name]
        {
            get { return states.FirstOrDefault(s => s.name == name); }
        }

        public IEnumerator GetEnumerator() { return states.ToList().GetEnumerator(); }

        public bool isPlaying { get { return states.Any(s => s.Running(wrapMode)); } }

        public bool Play()
        {
            AnimationState state = clip == null ? null : this[clip.name];
            if (state == null) return false;
            foreach (AnimationState s in states) s.playing = false;
            state.playing = true;
            state.enabled = true;
            state.startTime = Time.time;
            return true;
        }

        public void Stop()
        {
            foreach (AnimationState s in states)
            {
                s.playing = false;
                s.enabled = false;
            }
        }

        public void Rewind()
        {
            foreach (AnimationState s in states) s.startTime = Time.time;
        }

        /// <summary>
        /// This does nothing here; Unity applies the current animation states to the object.
        /// </summary>
        public void Sample() { }
    }
}
