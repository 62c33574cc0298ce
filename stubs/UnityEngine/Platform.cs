// Stand-in for the Unity engine: the device side - Application (Android), Screen, Input, PlayerPrefs, SystemInfo,
// Android Java bridge (a device at rest, but for the camera service's torches) and IMGUI (answered by the host's "gui" command).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum UserAuthorization { WebCam = 1, Microphone = 2 }
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public static class Application
    {
        /// <summary>
        /// These values are fixed, unlike Unity, which reports the running platform and the
        /// player's real settings.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return true; } }
        public static string identifier { get { return "com.veldarex.ar"; } }
        public static string version { get { return "1.0.1"; } }
        public static string productName { get { return "Veldarex"; } }

        /// <summary>The device's storage: $PLAYER_DATA, default "player-data" in the working directory.</summary>
        internal static string DeviceRoot
        {
            get { return Path.GetFullPath(Environment.GetEnvironmentVariable("PLAYER_DATA") is string s && s.Length > 0 ? s : "player-data"); }
        }
        public static string persistentDataPath
        {
            get
            {
                string p = Path.Combine(DeviceRoot, "Android/data/com.veldarex.ar/files");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static string temporaryCachePath { get { return Path.Combine(DeviceRoot, "Android/data/com.veldarex.ar/cache"); } }
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static string streamingAssetsPath { get { return "file://" + Path.Combine(dataPath, "StreamingAssets"); } }
        public static NetworkReachability internetReachability
        {
            get { return EngineHost.NetworkOn ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }
        /// <summary>
        /// The mode is ignored and one host switch answers every kind of permission, unlike Unity,
        /// which checks the requested one.
        /// </summary>
        public static bool HasUserAuthorization(UserAuthorization mode) { return EngineHost.PermissionOn; }
        /// <summary>The prompt is answered between frames, as the device's dialog is: the request is done at the next frame.</summary>
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.prompts.Add(op);
            return op;
        }
        public static void Quit() { Engine.quitRequested = true; }
        /// <summary>
        /// This only logs the address, unlike Unity, which hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
        public static int targetFrameRate { get; set; } = 30;
        public static bool runInBackground { get; set; }
    }

    public static class Screen
    {
        static ScreenOrientation current = ScreenOrientation.Portrait;
        static bool Landscape { get { return current == ScreenOrientation.LandscapeLeft || current == ScreenOrientation.LandscapeRight; } }
        public static int width { get { return Landscape ? 1920 : 1080; } }
        public static int height { get { return Landscape ? 1080 : 1920; } }
        public static float dpi { get { return 440f; } }
        public static ScreenOrientation orientation
        {
            get { return current; }
            // Setting AutoRotation leaves the current orientation unchanged, unlike Unity, where
            // it turns on auto-rotation.
            set { if (value != ScreenOrientation.AutoRotation) current = value; }
        }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        public static int sleepTimeout { get; set; }
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Quaternion attitude { get { return EngineHost.GyroAttitude; } }
        /// <summary>
        /// The rotation rate and gravity are fixed values, unlike Unity's, which come from the
        /// device sensors.
        /// </summary>
        public Vector3 rotationRate { get { return Vector3.zero; } }
        public Vector3 gravity { get { return new Vector3(0, -1, 0); } }
        public float updateInterval { get; set; }
    }

    public static class Input
    {
        static readonly Gyroscope gyroscope = new Gyroscope();
        public static Gyroscope gyro { get { return gyroscope; } }
        public static bool GetKeyDown(KeyCode key) { return EngineHost.KeysDown.Contains(key); }
        public static bool GetKey(KeyCode key) { return EngineHost.KeysHeld.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return EngineHost.KeysUp.Contains(key); }
        public static bool anyKey { get { return EngineHost.KeysHeld.Count > 0 || EngineHost.MouseHeld || EngineHost.MouseDown; } }
        public static bool anyKeyDown { get { return EngineHost.KeysDown.Count > 0 || EngineHost.MouseDown; } }
        /// <summary>
        /// Only button 0 is reported; any other button gives false, unlike Unity, which tracks each
        /// mouse button.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && EngineHost.MouseDown; }
        public static bool GetMouseButton(int button) { return button == 0 && EngineHost.MouseHeld; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && EngineHost.MouseUp; }
        public static Vector3 mousePosition { get { return EngineHost.MousePosition; } }
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Mouse X": return EngineHost.MouseX;
                case "Mouse Y": return EngineHost.MouseY;
                case "Mouse ScrollWheel": return EngineHost.ScrollWheel;
                // An unknown axis name gives 0 here, unlike Unity, which throws an
                // ArgumentException for an axis that is not set up.
                default: return 0f;
            }
        }
        /// <summary>
        /// The raw value equals the GetAxis value, because this stub does no smoothing.
        /// </summary>
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
        public static int touchCount { get { return EngineHost.Touches.Count; } }
        public static Touch GetTouch(int index) { return EngineHost.Touches[index]; }
        public static Touch[] touches { get { return EngineHost.Touches.ToArray(); } }
        public static bool touchSupported { get { return true; } }
        public static bool multiTouchEnabled { get; set; } = true;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Menu = 319, Mouse0 = 323, Mouse1 = 324
    }

    /// <summary>Preferences kept in a text file in persistent storage, written on every change.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
        static Dictionary<string, string> Values
        {
            get
            {
                string file = FilePath;
                if (loadedFrom != file)
                {
                    values.Clear();
                    loadedFrom = file;
                    if (File.Exists(file))
                        foreach (string line in File.ReadAllLines(file))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                        }
                }
                return values;
            }
        }
        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
        static string Unescape(string s) { return s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\"); }
        /// <summary>
        /// Each change writes the whole file at once, unlike Unity, which keeps changes in memory
        /// until Save or quit.
        /// </summary>
        static void Set(string key, string value) { Values[key] = value; Save(); }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
        }
        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
        }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(kv => Escape(kv.Key) + "\t" + Escape(kv.Value)));
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// These values are fixed, unlike Unity, which reads them from the device.
        /// </summary>
        public static float batteryLevel { get { return 1f; } }
        public static string deviceUniqueIdentifier { get { return "veldarex-player"; } }
        public static string deviceModel { get { return "Android Player"; } }
        public static string operatingSystem { get { return "Android OS"; } }
        public static bool supportsGyroscope { get { return true; } }
    }

    /// <summary>Java bridge of a device at rest: calls return default values, arrays of zeros; except the camera service
    /// (getSystemService("camera")), which lists the device's cameras and switches their torches (EngineHost.Torches).</summary>
    public class AndroidJavaObject : IDisposable
    {
        const string CameraManager = "android.hardware.camera2.CameraManager";
        readonly string className;
        /// <summary>
        /// The constructor arguments are ignored and no Java object is created, unlike Unity, which
        /// constructs the object through JNI.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        static T Default<T>()
        {
            // An array result always has 16 zeroed elements, whatever the Java side would return.
            if (typeof(T).IsArray) return (T)(object)Array.CreateInstance(typeof(T).GetElementType(), 16);
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject("java.lang.Object");
            if (typeof(T) == typeof(string)) return (T)(object)"";
            return default(T);
        }
        public T Call<T>(string methodName, params object[] args)
        {
            if (methodName == "getSystemService" && "camera".Equals(args[0])) return (T)(object)new AndroidJavaObject(CameraManager);
            if (className == CameraManager && methodName == "getCameraIdList") return (T)(object)EngineHost.Torches.Keys.ToArray();
            return Default<T>();
        }
        public void Call(string methodName, params object[] args)
        {
            if (className == CameraManager && methodName == "setTorchMode") EngineHost.Torches[(string)args[0]] = (bool)args[1];
        }
        public T Get<T>(string fieldName) { return Default<T>(); }
        public T GetStatic<T>(string fieldName) { return Default<T>(); }
        public T CallStatic<T>(string methodName, params object[] args) { return Default<T>(); }
        public void CallStatic(string methodName, params object[] args) { }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    /// <summary>IMGUI: labels are recorded for the host; a button or toolbar entry answers the host's "gui LABEL".</summary>
    public static class GUI
    {
        public static void Label(Rect position, string text) { EngineHost.GuiLabels.Add(text); }
        public static bool Button(Rect position, string text)
        {
            if (EngineHost.GuiClick == null || EngineHost.GuiClick != text) return false;
            EngineHost.GuiClick = null;
            return true;
        }
        public static int Toolbar(Rect position, int selected, string[] texts)
        {
            int i = EngineHost.GuiClick == null ? -1 : Array.IndexOf(texts, EngineHost.GuiClick);
            if (i < 0) return selected;
            EngineHost.GuiClick = null;
            return i;
        }
    }
}
