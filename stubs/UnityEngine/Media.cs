// Stand-in for the Unity engine: textures (decoded/encoded with StbImageSharp/StbImageWriteSharp), the device camera,
// audio, cameras (render nothing: a render clears the target), physics raycasts on box colliders, renderers, animator.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, BGRA32 = 14 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
    }

    /// <summary>A texture of Color32 pixels, bottom row first as in Unity.</summary>
    public class Texture2D : Texture
    {
        internal Color32[] pixels;
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Resize(width, height);
        }

        /// <summary>
        /// Stays true even after Apply with makeNoLongerReadable set, because the Apply overloads
        /// do nothing here; in Unity that call frees the CPU copy and isReadable turns false.
        /// </summary>
        public bool isReadable { get { return true; } }
        public bool Resize(int w, int h)
        {
            width = w; height = h;
            pixels = new Color32[Math.Max(0, w * h)];
            return true;
        }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }
        public Color32[] GetPixels32(int miplevel) { return GetPixels32(); }
        public void SetPixels32(Color32[] colors) { SetPixels32(colors, 0); }
        public void SetPixels32(Color32[] colors, int miplevel)
        {
            if (colors.Length != pixels.Length) throw new ArgumentException("Texture2D.SetPixels32: size of data to be filled was larger than the size of data on the texture.");
            Array.Copy(colors, pixels, pixels.Length);
        }
        public Color[] GetPixels() { return GetPixels(0); }
        public Color[] GetPixels(int miplevel) { return pixels.Select(c => (Color)c).ToArray(); }
        public void SetPixels(Color[] colors) { SetPixels(colors, 0); }
        public void SetPixels(Color[] colors, int miplevel)
        {
            if (colors.Length != pixels.Length) throw new ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than the size of data on the texture.");
            for (int i = 0; i < pixels.Length; i++) pixels[i] = colors[i];
        }
        public Color GetPixel(int x, int y) { return pixels[Wrap(y, height) * width + Wrap(x, width)]; }
        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }
        int Wrap(int i, int size)
        {
            if (wrapMode == TextureWrapMode.Clamp) return Mathf.Clamp(i, 0, size - 1);
            return ((i % size) + size) % size;
        }
        /// <summary>Bilinear sample at normalised coordinates (texel centres at (i + 0.5) / size).</summary>
        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f, y = v * height - 0.5f;
            int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
            float fx = x - x0, fy = y - y0;
            Color a = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
            Color b = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Color.Lerp(a, b, fy);
        }

        public bool LoadImage(byte[] data) { return LoadImage(data, false); }
        /// <summary>
        /// The format stays as it was built and markNonReadable is ignored; Unity changes the
        /// texture's format to fit the loaded image and makes it unreadable when markNonReadable is
        /// true.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            StbImageSharp.ImageResult img;
            try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            Resize(img.Width, img.Height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int s = ((height - 1 - y) * width + x) * 4;
                    pixels[y * width + x] = new Color32(img.Data[s], img.Data[s + 1], img.Data[s + 2], img.Data[s + 3]);
                }
            return true;
        }

        byte[] TopDownBytes()
        {
            byte[] data = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[(height - 1 - y) * width + x];
                    int d = (y * width + x) * 4;
                    data[d] = c.r; data[d + 1] = c.g; data[d + 2] = c.b; data[d + 3] = c.a;
                }
            return data;
        }
        public byte[] EncodeToPNG()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(TopDownBytes(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }
        public byte[] EncodeToJPG() { return EncodeToJPG(75); }
        public byte[] EncodeToJPG(int quality)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WriteJpg(TopDownBytes(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
                return ms.ToArray();
            }
        }

        /// <summary>Copies a block of RenderTexture.active (black when none is active) into this texture.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            RenderTexture rt = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y;
                    Color32 c = rt != null && sx < rt.width && sy < rt.height ? rt.pixels[sy * rt.width + sx] : new Color32(0, 0, 0, 255);
                    SetPixel(destX + x, destY + y, c);
                }
        }
    }

    public class RenderTexture : Texture
    {
        internal Color32[] pixels;
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width; this.height = height; this.depth = depth;
            pixels = new Color32[width * height];
        }
        public bool Create() { return true; }
        public void Release() { }
        internal void Clear(Color c) { Color32 v = c; for (int i = 0; i < pixels.Length; i++) pixels[i] = v; }
    }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
    }

    /// <summary>The device camera: each frame is the host's camera picture scaled to the requested size, or black.</summary>
    public class WebCamTexture : Texture
    {
        static Texture2D cachedPicture;
        static Color32[] cachedFrame;
        static int cachedW, cachedH;
        bool playing;

        public static WebCamDevice[] devices
        {
            // The same two devices every time, whatever the host has; Unity lists the cameras the
            // device really has.
            get { return new[] { new WebCamDevice { name = "Back Camera" }, new WebCamDevice { name = "Front Camera", isFrontFacing = true } }; }
        }
        public WebCamTexture() : this(devices[0].name, 640, 480, 30) { }
        public WebCamTexture(int requestedWidth, int requestedHeight) : this(devices[0].name, requestedWidth, requestedHeight, 30) { }
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            this.deviceName = deviceName;
            this.requestedWidth = requestedWidth > 0 ? requestedWidth : 640;
            this.requestedHeight = requestedHeight > 0 ? requestedHeight : 480;
            this.requestedFPS = requestedFPS;
        }
        public string deviceName { get; set; }
        public int requestedWidth { get; set; }
        public int requestedHeight { get; set; }
        public float requestedFPS { get; set; }
        public bool isPlaying { get { return playing; } }
        /// <summary>
        /// True on every frame while playing; in Unity it is true only on frames when a new camera
        /// image arrived.
        /// </summary>
        public bool didUpdateThisFrame { get { return playing; } }
        public int videoRotationAngle { get { return 0; } }
        public bool videoVerticallyMirrored { get { return false; } }
        /// <summary>
        /// While playing, the size is exactly the requested one; Unity uses the nearest resolution
        /// the camera supports, which may differ.
        /// </summary>
        public override int width { get { return playing ? requestedWidth : 16; } set { } }
        public override int height { get { return playing ? requestedHeight : 16; } set { } }
        public void Play() { playing = true; }
        public void Pause() { playing = false; }
        public void Stop() { playing = false; }

        public Color32[] GetPixels32() { return GetPixels32(null); }
        public Color32[] GetPixels32(Color32[] colors)
        {
            int w = width, h = height;
            Texture2D pic = EngineHost.CameraPicture;
            if (cachedFrame == null || cachedPicture != pic || cachedW != w || cachedH != h)
            {
                Color32[] frame = new Color32[w * h];
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                        frame[y * w + x] = pic == null ? new Color32(0, 0, 0, 255) : pic.pixels[(y * pic.height / h) * pic.width + x * pic.width / w];
                cachedFrame = frame; cachedPicture = pic; cachedW = w; cachedH = h;
            }
            // Without a matching array, the cached frame itself is returned, and all instances
            // share it, so writing into it changes what later calls return; Unity hands out a new
            // array.
            if (colors != null && colors.Length == cachedFrame.Length) { Array.Copy(cachedFrame, colors, colors.Length); return colors; }
            return cachedFrame;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect, pivot = pivot }; }
        /// <summary>
        /// pixelsPerUnit is dropped; Unity uses it for the sprite's size in world units.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot); }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public int channels { get; private set; }

        /// <summary>Reads a PCM WAV header; the clip itself plays silence.</summary>
        internal static AudioClip FromWav(byte[] wav, string name)
        {
            AudioClip clip = new AudioClip { name = name, frequency = 44100, channels = 1 };
            int bits = 16;
            for (int pos = 12; pos + 8 <= wav.Length;)
            {
                string id = System.Text.Encoding.ASCII.GetString(wav, pos, 4);
                int size = BitConverter.ToInt32(wav, pos + 4);
                if (id == "fmt ")
                {
                    clip.channels = BitConverter.ToInt16(wav, pos + 10);
                    clip.frequency = BitConverter.ToInt32(wav, pos + 12);
                    bits = BitConverter.ToInt16(wav, pos + 22);
                }
                else if (id == "data")
                {
                    clip.samples = size / Math.Max(1, clip.channels * bits / 8);
                    clip.length = (float)clip.samples / clip.frequency;
                }
                pos += 8 + size + (size & 1);
            }
            return clip;
        }
    }

    /// <summary>Plays silence: while playing, time advances with the frame clock until the clip's end.</summary>
    public class AudioSource : Behaviour
    {
        bool playing, paused;
        public AudioClip clip { get; set; }
        public float time { get; set; }
        public bool isPlaying { get { return playing; } }
        public bool mute { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public float spatialBlend { get; set; }
        public bool playOnAwake { get; set; } = true;
        public void Play()
        {
            if (!paused) time = 0;
            paused = false;
            playing = clip != null;
        }
        public void Stop() { playing = paused = false; time = 0; }
        public void Pause() { if (playing) { playing = false; paused = true; } }
        public void UnPause() { if (paused) { paused = false; playing = true; } }
        internal override void EngineUpdate()
        {
            if (!playing) return;
            // Pitch plays no part here; in Unity a higher pitch makes time advance faster.
            time += Time.deltaTime;
            if (time < clip.length) return;
            if (loop) time -= clip.length;
            else { time = 0; playing = false; }   // as Unity: a finished source reads time 0
        }
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    /// <summary>A camera: projection and picking maths; rendering only clears the target to the background colour.</summary>
    public class Camera : Behaviour
    {
        readonly List<KeyValuePair<CameraEvent, CommandBuffer>> buffers = new List<KeyValuePair<CameraEvent, CommandBuffer>>();
        Matrix4x4? customProjection;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture { get; set; }

        public static Camera main
        {
            get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")); }
        }
        public static Camera current { get; private set; }
        public static Camera[] allCameras
        {
            get { return Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Camera>()).Where(c => c.enabled).ToArray(); }
        }

        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Mathf.RoundToInt(rect.width * Screen.width); } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Mathf.RoundToInt(rect.height * Screen.height); } }
        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
                return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
            }
        }
        public float aspect { get { return pixelHeight == 0 ? 1 : (float)pixelWidth / pixelHeight; } }
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (customProjection.HasValue) return customProjection.Value;
                if (orthographic) return Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
                return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            }
            set { customProjection = value; }
        }
        public void ResetProjectionMatrix() { customProjection = null; }
        /// <summary>World to camera space (right-handed, looking down -z); the transform's scale plays no part.</summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get { return Matrix4x4.Scale(new Vector3(1, 1, -1)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Rect pr = pixelRect;
            float nx = (position.x - pr.x) / pr.width * 2f - 1f, ny = (position.y - pr.y) / pr.height * 2f - 1f;
            Matrix4x4 inv = (projectionMatrix * worldToCameraMatrix).inverse;
            Vector3 near = inv.MultiplyPoint(new Vector3(nx, ny, -1f));
            Vector3 far = inv.MultiplyPoint(new Vector3(nx, ny, 1f));
            return new Ray(orthographic ? near : transform.position, far - near);
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 cam = worldToCameraMatrix.MultiplyPoint3x4(position);
            Vector3 ndc = projectionMatrix.MultiplyPoint(cam);
            Rect pr = pixelRect;
            return new Vector3(pr.x + (ndc.x + 1f) / 2f * pr.width, pr.y + (ndc.y + 1f) / 2f * pr.height, -cam.z);
        }

        public void Render()
        {
            current = this;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.isActiveAndEnabled) Engine.Call(mb, "OnPreRender");
            if (targetTexture != null && clearFlags != CameraClearFlags.Depth && clearFlags != CameraClearFlags.Nothing) targetTexture.Clear(backgroundColor);
            current = null;
        }
        public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer) { buffers.Add(new KeyValuePair<CameraEvent, CommandBuffer>(evt, buffer)); }
        public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer) { buffers.RemoveAll(b => b.Key == evt && b.Value == buffer); }
        public CommandBuffer[] GetCommandBuffers(CameraEvent evt) { return buffers.Where(b => b.Key == evt).Select(b => b.Value).ToArray(); }
    }

    public sealed class FlareLayer : Behaviour { }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public static bool Raycast(Ray ray) { return Raycast(ray, out RaycastHit hit); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, DefaultRaycastLayers);
        }
        /// <summary>Nearest hit of the ray on the enabled box colliders of active objects.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float best = maxDistance;
            bool found = false;
            foreach (GameObject g in Engine.SceneObjects().ToArray())
            {
                if (!g.activeInHierarchy || ((1 << g.layer) & layerMask) == 0) continue;
                foreach (BoxCollider box in g.GetComponents<BoxCollider>())
                {
                    if (!box.enabled) continue;
                    Matrix4x4 toBox = (g.transform.localToWorldMatrix * Matrix4x4.TRS(box.center, Quaternion.identity, box.size)).inverse;
                    Vector3 o = toBox.MultiplyPoint3x4(ray.origin), d = toBox.MultiplyVector(ray.direction);
                    float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
                    for (int a = 0; a < 3; a++)
                    {
                        if (Mathf.Abs(d[a]) < 1e-9f) { if (o[a] < -0.5f || o[a] > 0.5f) { tMax = -1; break; } continue; }
                        float t1 = (-0.5f - o[a]) / d[a], t2 = (0.5f - o[a]) / d[a];
                        tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
                        tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
                    }
                    if (tMax < 0 || tMin > tMax) continue;
                    // A ray that starts inside a box hits it at the origin with distance 0,
                    // because a negative tMin is raised to 0; Unity's raycasts don't report
                    // colliders that contain the ray's origin.
                    Vector3 local = o + d * Mathf.Max(tMin, 0);
                    Vector3 world = g.transform.localToWorldMatrix.MultiplyPoint3x4(Vector3.Scale(local, box.size) + box.center);
                    float dist = Vector3.Distance(ray.origin, world);
                    // The normal is the reversed ray direction, not the normal of the face that
                    // was hit, as Unity gives.
                    if (dist <= best) { best = dist; found = true; hitInfo = new RaycastHit { point = world, distance = dist, collider = box, normal = -ray.direction }; }
                }
            }
            return found;
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader and never null; Unity returns null when no shader has that
        /// name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source) { shader = source.shader; props = new Dictionary<string, object>(source.props); }
        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        /// <summary>
        /// Always true; Unity returns false when the shader has no property of that name.
        /// </summary>
        public bool HasProperty(string name) { return true; }
        public void SetColor(string name, Color value) { props[name] = value; }
        public Color GetColor(string name) { return props.TryGetValue(name, out object v) ? (Color)v : Color.white; }
        public void SetTexture(string name, Texture value) { props[name] = value; }
        public Texture GetTexture(string name) { return props.TryGetValue(name, out object v) ? (Texture)v : null; }
        public void SetMatrix(string name, Matrix4x4 value) { props[name] = value; }
        public Matrix4x4 GetMatrix(string name) { return props.TryGetValue(name, out object v) ? (Matrix4x4)v : Matrix4x4.identity; }
        public void SetFloat(string name, float value) { props[name] = value; }
        public float GetFloat(string name) { return props.TryGetValue(name, out object v) ? (float)v : 0f; }
    }

    public class Renderer : Component
    {
        Material instance;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }
        public Material material
        {
            // sharedMaterial keeps the original here; in Unity, once material is read or set,
            // sharedMaterial returns that same instance.
            get { return instance ?? (instance = sharedMaterial != null ? new Material(sharedMaterial) : new Material(Shader.Find("Standard"))); }
            set { instance = value; }
        }
        public ShadowCastingMode shadowCastingMode { get; set; }
        public bool receiveShadows { get; set; } = true;
    }
    public class MeshRenderer : Renderer { }

    public class Mesh : Object
    {
        /// <summary>
        /// Arrays are stored and handed out by reference, so editing a returned array edits the
        /// mesh; Unity copies on each get and set.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
        public Color[] colors { get; set; } = new Color[0];
        public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; colors = new Color[0]; }
        /// <summary>
        /// Does nothing; Unity computes normals from the vertices and triangles.
        /// </summary>
        public void RecalculateNormals() { }
        public void RecalculateBounds() { }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
        /// <summary>
        /// Both properties share one mesh; in Unity, reading mesh gives this filter its own copy of
        /// the shared mesh.
        /// </summary>
        public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public bool IsName(string name) { return stateName == name; }
    }

    /// <summary>Keeps its parameters; no clips are played.</summary>
    public class Animator : Behaviour
    {
        internal readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public float speed { get; set; } = 1f;
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) ? (int)v : 0; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) ? (float)v : 0f; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && (bool)v; }
        /// <summary>
        /// Stays true until ResetTrigger, as no transition consumes it; Unity clears a trigger when
        /// a transition uses it.
        /// </summary>
        public void SetTrigger(string name) { parameters[name] = true; }
        public void ResetTrigger(string name) { parameters.Remove(name); }
        public void Play(string stateName) { }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { stateName = "" }; }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys { get; set; } = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
        public GradientAlphaKey[] alphaKeys { get; set; } = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };
        /// <summary>Linear blend between the keys around time (clamped to the first and last key).</summary>
        public Color Evaluate(float time)
        {
            Color c = Blend(colorKeys.Select(k => new KeyValuePair<float, Color>(k.time, k.color)).ToArray(), time);
            float a = Blend(alphaKeys.Select(k => new KeyValuePair<float, Color>(k.time, new Color(k.alpha, 0, 0))).ToArray(), time).r;
            return new Color(c.r, c.g, c.b, a);
        }
        static Color Blend(KeyValuePair<float, Color>[] keys, float t)
        {
            keys = keys.OrderBy(k => k.Key).ToArray();
            if (keys.Length == 0) return Color.white;
            if (t <= keys[0].Key) return keys[0].Value;
            for (int i = 1; i < keys.Length; i++)
                if (t <= keys[i].Key) return Color.Lerp(keys[i - 1].Value, keys[i].Value, (t - keys[i - 1].Key) / (keys[i].Key - keys[i - 1].Key));
            return keys[keys.Length - 1].Value;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum CameraEvent { BeforeDepthTexture = 0, AfterDepthTexture = 1, BeforeDepthNormalsTexture = 2, AfterDepthNormalsTexture = 3, BeforeGBuffer = 4, AfterGBuffer = 5, BeforeLighting = 6, AfterLighting = 7, BeforeFinalPass = 8, AfterFinalPass = 9, BeforeForwardOpaque = 10, AfterForwardOpaque = 11, BeforeImageEffectsOpaque = 12, AfterImageEffectsOpaque = 13, BeforeSkybox = 14, AfterSkybox = 15, BeforeForwardAlpha = 16, AfterForwardAlpha = 17 }
    public enum BuiltinRenderTextureType { CurrentActive = 1, CameraTarget = 2 }
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }

    public struct RenderTargetIdentifier
    {
        internal BuiltinRenderTextureType type;
        public RenderTargetIdentifier(BuiltinRenderTextureType type) { this.type = type; }
        public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) { return new RenderTargetIdentifier(type); }
    }

    /// <summary>Records commands; nothing is drawn.</summary>
    public class CommandBuffer
    {
        readonly List<string> commands = new List<string>();
        public string name { get; set; }
        /// <summary>
        /// Counts recorded commands, not bytes as in Unity.
        /// </summary>
        public int sizeInBytes { get { return commands.Count; } }
        /// <summary>For the host's screen: what each recorded Blit draws (a camera device's name for a webcam feed).</summary>
        internal IEnumerable<string> BlitSources { get { return commands.Select(c => c.Substring("Blit ".Length)); } }
        public void Blit(Texture source, RenderTargetIdentifier dest, Material mat) { commands.Add("Blit " + (source is WebCamTexture w ? w.deviceName : source?.name)); }
        public void Clear() { commands.Clear(); }
        public void Release() { commands.Clear(); }
    }
}
