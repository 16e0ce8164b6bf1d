// Stand-in for the Unity engine: assets and components that only draw. They hold what is set and draw nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        [SerializeField] int m_Width;
        [SerializeField] int m_Height;

        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
    }

    public class AudioClip : Object
    {
        public float length { get { return 0f; } }
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            properties = new Dictionary<string, object>(source.properties);
            name = source.name;
        }

        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public int renderQueue { get; set; }

        public void SetColor(string propertyName, Color value) { properties[propertyName] = value; }
        public Color GetColor(string propertyName) { object v; return properties.TryGetValue(propertyName, out v) ? (Color)v : Color.white; }
        public void SetTexture(string propertyName, Texture value) { properties[propertyName] = value; }
        public Texture GetTexture(string propertyName) { object v; return properties.TryGetValue(propertyName, out v) ? (Texture)v : null; }
        public void SetFloat(string propertyName, float value) { properties[propertyName] = value; }
        public float GetFloat(string propertyName) { object v; return properties.TryGetValue(propertyName, out v) ? (float)v : 0f; }
        public bool HasProperty(string propertyName) { return true; }
    }

    public class Font : Object
    {
        [SerializeField] Material m_Material;

        public Material material { get { return m_Material; } set { m_Material = value; } }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Color[] colors { get; set; } = new Color[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
        public Bounds bounds { get; set; }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material sharedMaterial
        {
            get { return m_Materials.FirstOrDefault(); }
            set { m_Materials = new[] { value }; }
        }

        public Material material
        {
            get { return sharedMaterial; }
            set { sharedMaterial = value; }
        }

        public Material[] materials { get { return m_Materials; } set { m_Materials = value; } }
        public Material[] sharedMaterials { get { return m_Materials; } set { m_Materials = value; } }
        public bool isVisible { get { return m_Enabled && gameObject.activeInHierarchy; } }
        public int sortingOrder { get; set; }
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;

        public Mesh mesh { get { return m_Mesh ?? (m_Mesh = new Mesh()); } set { m_Mesh = value; } }
        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
    }

    public class Camera : Behaviour
    {
        [SerializeField] float m_OrthographicSize = 1f;
        [SerializeField] bool m_Orthographic = true;
        [SerializeField] int m_CullingMask = -1;
        [SerializeField] float m_Depth;
        [SerializeField] Color m_BackgroundColor = Color.black;

        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public bool isOrthoGraphic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
        public float depth { get { return m_Depth; } set { m_Depth = value; } }
        public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public float pixelWidth { get { return Screen.width; } }
        public float pixelHeight { get { return Screen.height; } }

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));
            }
        }

        public static Camera mainCamera { get { return main; } }

        public static Camera[] allCameras { get { return Object.FindObjectsOfType<Camera>(); } }

        /// <summary>Orthographic projection: the screen's centre is the camera's position, its height 2 * orthographicSize.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = transform.InverseTransformPoint(position);
            float halfHeight = m_OrthographicSize, halfWidth = m_OrthographicSize * aspect;
            return new Vector3(0.5f + local.x / (2f * halfWidth), 0.5f + local.y / (2f * halfHeight), local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = m_OrthographicSize, halfWidth = m_OrthographicSize * aspect;
            return transform.TransformPoint(new Vector3((position.x - 0.5f) * 2f * halfWidth, (position.y - 0.5f) * 2f * halfHeight, position.z));
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            return new Ray(ViewportToWorldPoint(new Vector3(position.x, position.y, 0f)), transform.forward);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), transform.forward);
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    /// <summary>Holds its clip and settings; Play only marks it playing.</summary>
    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_Mute;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] float m_Pitch = 1f;
        bool playing;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool isPlaying { get { return playing; } }
        public float time { get; set; }

        /// <summary>The last clip started through PlayOneShot.</summary>
        public AudioClip LastOneShot { get; private set; }

        public void Play() { playing = m_Clip != null; }
        public void Play(ulong delay) { Play(); }
        public void Stop() { playing = false; }
        public void Pause() { playing = false; }
        public void PlayOneShot(AudioClip clip) { LastOneShot = clip; }
        public void PlayOneShot(AudioClip clip, float volumeScale) { LastOneShot = clip; }
    }
}
