// Stand-in for the host's part of the app: the Unity player. It builds scenes by name (the scene table does what
// the Unity scenes would), runs frames and feeds the device input typed on stdin, one command per line:
//   frames N | wait SECONDS | tap NAME | key KEYCODE | click X Y | click NAME | drag DX DY | pinch D | swipe NAME DX
//   set NAME VALUE | gui LABEL | camera FILE|none | pick FILE|none | network on|off | permission on|off | gyro X Y Z W
//   native scene ID | native return | show | quit
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zalravik.Slam;

public static class Program
{
    static readonly Vector2 Center = new Vector2(540, 960);

    public static int Main(string[] args)
    {
        Console.OutputEncoding = new UTF8Encoding(false);
        EngineHost.SceneBuilder = BuildScene;
        EngineHost.LoadScene(args.Length > 0 ? args[0] : "StartNull");
        // Runs two frames, or up to ten while a scene load is pending, before reading input;
        // afterwards frames run only when a command asks for them, whereas a real player runs
        // frames continuously.
        for (int i = 0; i < 2 || EngineHost.SceneLoadPending && i < 10; i++) Frame();
        Console.WriteLine("player: ready, scene " + EngineHost.ActiveScene);
        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            if (line == "quit") break;
            try { Run(line); }
            catch (Exception e) { Console.WriteLine("player: " + line + ": " + e.Message); }
        }
        EngineHost.Shutdown();
        Console.WriteLine("player: quit");
        return 0;
    }

    static bool BuildScene(string name)
    {
        switch (name)
        {
            case "StartNull": new GameObject("ClearZalravikImagesCache").AddComponent<ClearZalravikImagesCache>(); return true;
            case "Main": new GameObject("Initialize").AddComponent<Initialize>(); return true;
            case "SlamDemo": BuildSlamDemo(); return true;
            default: return false;
        }
    }

    /// <summary>The tracker demo scene: the engine object with the demo GUI, and the model placement tool with its panels.</summary>
    static void BuildSlamDemo()
    {
        GameObject engine = new GameObject("ZalraVikSlamCamera");
        engine.AddComponent<ZalraVikSlamEngine>().cameraMode = ZALRAVIK_SLAM_CAMERA_MODE.SINGLE;
        engine.AddComponent<ZalravikSimple>();

        GameObject tool = new GameObject("ZalraVikPlayModeTool");
        GameObject model = new GameObject("Model");
        Transform panels = new GameObject("Panels", typeof(RectTransform)).transform;
        panels.SetParent(tool.transform);
        ZalraVikPlayModeTool playMode = tool.AddComponent<ZalraVikPlayModeTool>();
        Wire(playMode, "m_UIPos", Panel(panels, "Pos", HiARUIComponentPR.COMPONENT_MODE.POSITION));
        Wire(playMode, "m_UIRot", Panel(panels, "Rot", HiARUIComponentPR.COMPONENT_MODE.ROTATION));
        Wire(playMode, "m_saveBtn", Ui<Button>(panels, "BtnSave"));
        Wire(playMode, "m_controolerRoot", panels);
        playMode.m_modelRoot = model;
    }

    static HiARUIComponentPR Panel(Transform parent, string prefix, HiARUIComponentPR.COMPONENT_MODE mode)
    {
        Transform root = new GameObject(prefix + "Panel", typeof(RectTransform)).transform;
        root.SetParent(parent);
        HiARUIComponentPR panel = root.gameObject.AddComponent<HiARUIComponentPR>();
        panel.ZalravikUIComponentMode = mode;
        Wire(panel, "m_valueTet", Ui<Text>(root, prefix + "Value"));
        foreach (string axis in new[] { "x", "y", "z" })
        {
            string name = prefix + axis.ToUpperInvariant();
            Wire(panel, "m_" + axis + "MinInput", Ui<InputField>(root, name + "Min"));
            Wire(panel, "m_" + axis + "MaxInput", Ui<InputField>(root, name + "Max"));
            Wire(panel, "m_" + axis + "Slider", Ui<Slider>(root, name));
        }
        return panel;
    }

    static T Ui<T>(Transform parent, string name) where T : Component
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent);
        return go.AddComponent<T>();
    }

    static void Wire(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    static void Frame()
    {
        EngineHost.Frame();
        Thread.Sleep(2);
    }

    static void Frames(int n) { for (int i = 0; i < n && !EngineHost.QuitRequested; i++) Frame(); }

    static void Run(string line)
    {
        string[] parts = line.Split(new[] { ' ' }, 2);
        string cmd = parts[0], arg = parts.Length > 1 ? parts[1].Trim() : "";
        string[] a = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        switch (cmd)
        {
            case "frames": Frames(int.Parse(arg)); break;
            // Seconds become frames at a fixed 30 per second, so "wait 1.5" runs 45 frames; a real
            // player's frame rate varies with device and load.
            case "wait": Frames((int)Math.Round(F(arg) * 30)); break;
            case "tap": Tap(arg); break;
            case "key":
                // A lone digit names its Alpha key ("key 3" gives Alpha3), and the key is held for
                // exactly one frame, however long a real press lasts.
                KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), arg.Length == 1 && char.IsDigit(arg[0]) ? "Alpha" + arg : arg, true);
                EngineHost.KeysDown.Add(key);
                EngineHost.KeysHeld.Add(key);
                Frame();
                EngineHost.KeysHeld.Remove(key);
                break;
            case "click": Click(a.Length == 2 && float.TryParse(a[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x) ? new Vector2(x, F(a[1])) : SeenAt(arg)); break;
            case "drag": Drag(new Vector2(F(a[0]), F(a[1]))); break;
            case "pinch": Pinch(F(arg)); break;
            case "swipe": Swipe(a[0], F(a[1])); break;
            case "set": Set(a[0], arg.Substring(a[0].Length).Trim()); break;
            case "gui": EngineHost.GuiClick = arg; Frame(); break;
            case "camera": EngineHost.CameraPicture = arg == "none" ? null : Picture(arg); break;
            case "pick": NativeGallery.NextPickedImage = arg == "none" ? null : Path.GetFullPath(arg); break;
            case "network": EngineHost.NetworkOn = arg == "on"; break;
            case "permission": EngineHost.PermissionOn = arg == "on"; break;
            case "gyro": EngineHost.GyroAttitude = new Quaternion(F(a[0]), F(a[1]), F(a[2]), F(a[3])); break;
            case "native":
                if (a[0] == "scene") DataInteraction.SetSceneID(a.Length > 1 ? a[1] : "");
                else if (a[0] == "return") DataInteraction.returnToAR();
                else throw new ArgumentException("native scene ID | native return");
                break;
            case "show": Show(); break;
            default: Console.WriteLine("player: unknown command " + cmd); break;
        }
    }

    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static Texture2D Picture(string file)
    {
        Texture2D t = new Texture2D(2, 2);
        if (!t.LoadImage(File.ReadAllBytes(file))) throw new InvalidDataException("not a picture: " + file);
        return t;
    }

    static GameObject Newest(string name, Func<GameObject, bool> filter)
    {
        return Active().Where(g => g.name == name && filter(g)).OrderByDescending(g => g.GetInstanceID()).FirstOrDefault()
            ?? throw new ArgumentException("nothing active named " + name);
    }

    static GameObject[] Active()
    {
        return EngineHost.RootObjects().SelectMany(r => r.GetComponentsInChildren<Transform>()).Select(t => t.gameObject).ToArray();
    }

    static void Tap(string name)
    {
        Button button = Newest(name, g => g.GetComponent<Button>() is Button b && b.isActiveAndEnabled && b.interactable).GetComponent<Button>();
        EngineHost.PointerOverUI = true;
        // onClick is invoked directly, with no EventSystem raycast, so a button covered by other
        // UI or off screen still fires, unlike with a real touch.
        try { button.onClick.Invoke(); }
        catch (Exception e) { Debug.LogException(e); }
        Frame();
    }

    /// <summary>Where an object is seen on screen, through the first camera (highest depth) that has it in view.</summary>
    static Vector2 SeenAt(string name)
    {
        GameObject go = Newest(name, g => true);
        foreach (Camera cam in Camera.allCameras.OrderByDescending(c => c.depth))
        {
            Vector3 p = cam.WorldToScreenPoint(go.transform.position);
            if (p.z > 0 && p.x >= 0 && p.y >= 0 && p.x <= Screen.width && p.y <= Screen.height) return new Vector2(p.x, p.y);
        }
        throw new ArgumentException(name + " is not in view of any camera");
    }

    static Touch T(int id, Vector2 pos, Vector2 delta, TouchPhase phase)
    {
        return new Touch { fingerId = id, position = pos, rawPosition = pos, deltaPosition = delta, phase = phase, deltaTime = Time.deltaTime, tapCount = 1 };
    }

    static void Press(Vector2 pos, Vector2 delta, TouchPhase phase)
    {
        EngineHost.MousePosition = pos;
        EngineHost.MouseDown = phase == TouchPhase.Began;
        EngineHost.MouseUp = phase == TouchPhase.Ended;
        EngineHost.MouseHeld = phase != TouchPhase.Ended;
        EngineHost.MouseX = delta.x / 20f;
        EngineHost.MouseY = delta.y / 20f;
        EngineHost.Touches.Add(T(0, pos, delta, phase));
    }

    static void Click(Vector2 pos)
    {
        Press(pos, Vector2.zero, TouchPhase.Began); Frame();
        Press(pos, Vector2.zero, TouchPhase.Ended); Frame();
    }

    static void Drag(Vector2 delta)
    {
        Press(Center, Vector2.zero, TouchPhase.Began); Frame();
        Press(Center + delta, delta, TouchPhase.Moved); Frame();
        Press(Center + delta, Vector2.zero, TouchPhase.Ended); Frame();
    }

    static void Pinch(float d)
    {
        Vector2 half = new Vector2(100, 0), grow = new Vector2(d / 2, 0);
        Press(Center - half, Vector2.zero, TouchPhase.Began);
        EngineHost.Touches.Add(T(1, Center + half, Vector2.zero, TouchPhase.Began)); Frame();
        Press(Center - half - grow, -grow, TouchPhase.Moved);
        EngineHost.Touches.Add(T(1, Center + half + grow, grow, TouchPhase.Moved)); Frame();
        Press(Center - half - grow, Vector2.zero, TouchPhase.Ended);
        EngineHost.Touches.Add(T(1, Center + half + grow, Vector2.zero, TouchPhase.Ended)); Frame();
        EngineHost.MouseHeld = false;
    }

    /// <summary>Drags a scroll view: begin, one drag step of DX, end; handlers that are not active and enabled hear nothing.</summary>
    static void Swipe(string name, float dx)
    {
        GameObject go = Newest(name, g => g.GetComponent<ScrollRect>() != null);
        PointerEventData data = new PointerEventData(EventSystem.current) { position = Center, pressPosition = Center, delta = new Vector2(dx, 0) };
        Behaviour[] handlers = go.GetComponents<Behaviour>().Where(b => b.isActiveAndEnabled).ToArray();
        // The drag handlers are called directly, bypassing the EventSystem's raycast and drag
        // threshold, so a DX below that threshold still counts as a drag.
        foreach (IBeginDragHandler h in handlers.OfType<IBeginDragHandler>()) h.OnBeginDrag(data);
        foreach (IDragHandler h in handlers.OfType<IDragHandler>()) h.OnDrag(data);
        Frame();
        foreach (IEndDragHandler h in handlers.OfType<IEndDragHandler>()) h.OnEndDrag(data);
        Frame();
    }

    static void Set(string name, string value)
    {
        GameObject go = Newest(name, g => g.GetComponent<Slider>() != null || g.GetComponent<InputField>() != null);
        if (go.GetComponent<Slider>() is Slider slider) slider.value = F(value);
        else
        {
            InputField field = go.GetComponent<InputField>();
            // The whole text arrives in one assignment, then onEndEdit is raised by hand, instead
            // of the character-by-character edits of a real keyboard.
            field.text = value;
            field.onEndEdit.Invoke(value);
        }
        Frame();
    }

    /// <summary>The "screen": the active hierarchy with components, texts, values and states.</summary>
    static void Show()
    {
        Console.WriteLine("=== screen " + Screen.width + "x" + Screen.height + " " + Screen.orientation + ", scene " + EngineHost.ActiveScene + ", frame " + Time.frameCount
            + ", torch " + (EngineHost.Torches["0"] ? "on" : "off"));
        foreach (GameObject root in EngineHost.RootObjects()) Show(root.transform, 0);
        foreach (string label in EngineHost.GuiLabels) Console.WriteLine("gui \"" + label + "\"");
        Console.WriteLine("=== end");
    }

    static void Show(Transform t, int depth)
    {
        if (!t.gameObject.activeSelf || (t.gameObject.hideFlags & HideFlags.HideInHierarchy) != 0) return;
        StringBuilder sb = new StringBuilder(new string(' ', depth * 2)).Append(t.name);
        Component[] comps = t.gameObject.GetComponents<Component>().Where(c => !(c is Transform)).ToArray();
        if (comps.Length > 0) sb.Append(" [").Append(string.Join(" ", comps.Select(c => c is Behaviour b && !b.enabled ? c.GetType().Name + "(off)" : c.GetType().Name))).Append(']');
        foreach (Component c in comps)
        {
            if (c is Text text) sb.Append(" text=\"").Append(text.text).Append('"');
            if (c is Graphic g && g.color.a < 1f) sb.Append(" alpha=").Append(g.color.a.ToString("0.##", CultureInfo.InvariantCulture));
            if (c is Slider s) sb.Append(" value=").Append(s.value.ToString(CultureInfo.InvariantCulture));
            if (c is InputField f) sb.Append(" input=\"").Append(f.text).Append('"');
            if (c is Camera cam) foreach (string src in cam.GetCommandBuffers(UnityEngine.Rendering.CameraEvent.BeforeForwardOpaque).SelectMany(b => b.BlitSources)) sb.Append(" background=\"").Append(src).Append('"');
            if (c is Animator an) foreach (var p in an.parameters) sb.Append(' ').Append(p.Key).Append('=').Append(p.Value);
        }
        if (depth > 0 && t.localScale != Vector3.one) sb.Append(" scale=").Append(t.localScale.ToString("F2"));
        if (Quaternion.Angle(t.localRotation, Quaternion.identity) > 0f) sb.Append(" rotation=").Append(t.localEulerAngles.ToString("F1"));
        Console.WriteLine(sb.ToString());
        foreach (Transform c in t) Show(c, depth + 1);
    }
}
