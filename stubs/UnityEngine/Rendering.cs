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

        /// <summary>
        /// Format and mipmap are ignored here; Unity creates the texture in the given format, with
        /// mipmaps if asked.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

        Color[] pixels;

        /// <summary>The pixel buffer, width * height, row 0 at the bottom; all transparent black at first.</summary>
        Color[] Pixels
        {
            get
            {
                int size = Mathf.Max(0, width) * Mathf.Max(0, height);
                if (pixels == null || pixels.Length != size) pixels = new Color[size];
                return pixels;
            }
        }

        public Color GetPixel(int x, int y)
        {
            if (width <= 0 || height <= 0) return Color.clear;
            // Out-of-range coordinates are clamped to the edge here; Unity clamps or repeats them
            // by the texture's wrap mode.
            return Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            Pixels[y * width + x] = color;
        }

        /// <summary>Uploads the pixels to the graphics card: nothing to do here.</summary>
        public void Apply() { }

        /// <summary>Copies the screen's rect into the texture at (destX, destY). Nothing is drawn, so the screen reads as transparent black.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    SetPixel(destX + x, destY + y, Color.clear);
        }

        /// <summary>The pixels as a PNG file (8-bit RGBA).</summary>
        public byte[] EncodeToPNG()
        {
            return Png.Encode(Mathf.Max(0, width), Mathf.Max(0, height), Pixels);
        }
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Always 0 here, unlike Unity, which gives the clip's length in seconds; so
        /// PlayClipAtPoint destroys its object with no delay.
        /// </summary>
        public float length { get { return 0f; } }
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            // Any name gives a new Shader here; Unity returns null when no shader of that name is
            // found.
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
        public Vector2 mainTextureOffset
        {
            get { object v; return properties.TryGetValue("_MainTex_Offset", out v) ? (Vector2)v : Vector2.zero; }
            set { properties["_MainTex_Offset"] = value; }
        }

        public void SetColor(string propertyName, Color value) { properties[propertyName] = value; }
        public Color GetColor(string propertyName) { object v; return properties.TryGetValue(propertyName, out v) ? (Color)v : Color.white; }
        public void SetTexture(string propertyName, Texture value) { properties[propertyName] = value; }
        public Texture GetTexture(string propertyName) { object v; return properties.TryGetValue(propertyName, out v) ? (Texture)v : null; }
        public void SetFloat(string propertyName, float value) { properties[propertyName] = value; }
        public float GetFloat(string propertyName) { object v; return properties.TryGetValue(propertyName, out v) ? (float)v : 0f; }
    }

    public class Font : Object
    {
        [SerializeField] Material m_Material;

        public Material material { get { return m_Material; } set { m_Material = value; } }

        /// <summary>Asks the font to render these characters at this size into its texture: nothing to render here.</summary>
        public void RequestCharactersInTexture(string characters, int size) { }

        /// <summary>Glyph metrics of a character in the font's texture. No glyph is ever rendered here, so there are none.</summary>
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size)
        {
            info = new CharacterInfo();
            return false;
        }
    }

    public struct CharacterInfo
    {
        public float width;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Color[] colors { get; set; } = new Color[0];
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
            // Gives the shared material here; Unity copies it for this renderer on first access.
            get { return sharedMaterial; }
            set { sharedMaterial = value; }
        }

        /// <summary>
        /// From the transform here, not from the mesh as in Unity.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;

        public Mesh mesh { get { return m_Mesh ?? (m_Mesh = new Mesh()); } set { m_Mesh = value; } }
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public enum TransparencySortMode { Default = 0, Perspective = 1, Orthographic = 2 }

    public class Camera : Behaviour
    {
        [SerializeField] float m_OrthographicSize = 1f;
        [SerializeField] int m_CullingMask = -1;
        [SerializeField] float m_Depth;
        [SerializeField] Color m_BackgroundColor = Color.black;
        [SerializeField] CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        [SerializeField] TransparencySortMode m_TransparencySortMode;

        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
        public float depth { get { return m_Depth; } set { m_Depth = value; } }
        public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
        public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }
        public TransparencySortMode transparencySortMode { get { return m_TransparencySortMode; } set { m_TransparencySortMode = value; } }
        public float aspect { get { return (float)Screen.width / Screen.height; } }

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

        /// <summary>Renders the camera's view now: nothing is drawn here.</summary>
        public void Render() { }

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
    }

    /// <summary>Holds its clip and settings; no sound is made.</summary>
    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] bool m_Loop;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public float time { get; set; }

        public void Play() { }
        public void Stop() { }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            PlayClipAtPoint(clip, position, 1f);
        }

        /// <summary>Plays the clip from a temporary "One shot audio" object at position, destroyed when the clip ends.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            if (clip == null) return;
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            Destroy(go, clip.length);
        }
    }
}
