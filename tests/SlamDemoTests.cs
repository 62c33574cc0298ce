/*
 * Tests the tracker demo scene and the tools around it in two ways. Device.Run scripts target the
 * player's SlamDemo scene and are checked through the log and the screen dumps. In-process tests
 * load a scene through TestKit and step it frame by frame with EngineHost. GUI buttons are pressed
 * by naming them in EngineHost.GuiClick before a frame, and the camera image comes from
 * EngineHost.CameraPicture. EngineHost settings such as PermissionOn and NetworkOn are shared
 * statics, so tests that switch them off set them back at the end. The rest covers the model
 * placement tool and its XML config, scene loading, tweens, text effects and library helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Brinofen.Network;
using DG.Tweening;
using FenraTo.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zalravik.Slam;

/// <summary>The tracker demo scene, the model placement tool, scene loading, tween and text effects, remaining library calls.</summary>
public class SlamDemoTests
{
    /// <summary>
    /// The picture shipped with the build: it is the camera image here, and the demo also copies it
    /// into the device's files.
    /// </summary>
    static string DemoPicture { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets/ZalravikSlamData/demo.jpg"); } }
    /// <summary>
    /// The device's copy of the demo config, the one the placement tool writes and the build stamp
    /// check compares.
    /// </summary>
    static string Config(Device d) { return Path.Combine(d.Files, "ZalravikSlamData/ZalraVikDataConfig.xml"); }

    /// <summary>
    /// The named button counts as clicked during the one frame run here.
    /// </summary>
    static void Gui(string label) { EngineHost.GuiClick = label; EngineHost.Frame(); }

    /// <summary>In-process: the player's SlamDemo scene, with the camera in front of the demo picture.</summary>
    static ZalraVikSlamEngine SlamDemo()
    {
        TestKit.Scene("SlamDemo");
        Texture2D picture = new Texture2D(2, 2);
        // LoadImage replaces the 2 x 2 placeholder with the JPEG's own size.
        picture.LoadImage(File.ReadAllBytes(DemoPicture));
        EngineHost.CameraPicture = picture;
        return GameObject.Find("ZalraVikSlamCamera").GetComponent<ZalraVikSlamEngine>();
    }

    static void AssertNear(float expected, float actual, float tolerance = 1e-3f)
    {
        // Absolute difference against a default tolerance of 1e-3; on failure the message shows
        // both values.
        Assert.True(Math.Abs(expected - actual) <= tolerance, "expected " + expected + ", got " + actual);
    }

    // ---- job 1: the tracker demo ----

    [Fact]
    public void TrackerDemo_TracksLosesStopsSavesHidesReleasesAndCloses()
    {
        using (Device device = new Device())
        {
            string output = device.Run("gui MUTI_2D\ngui InitSlam\ncamera " + DemoPicture + "\nwait 1\nshow\ngui SaveData\n" +
                "gui Tracking\ncamera none\nwait 1\nshow\ngui Tracking\nwait 1\nshow\n" +
                "gui BackGround\nshow\ngui Release\nframes 1\nshow\ngui InitSlam\ngui Close\nshow\n", "SlamDemo");
            string[] screens = output.Split("=== screen").Skip(1).ToArray();
            Assert.Equal(5, screens.Length);
            // The tracker's own log must report one image target built from the demo data.
            Assert.Contains("HiARSLAM create 1 images", output);
            Assert.Contains("gui \"Tracked\"", screens[0]);
            // The camera source line shows while the background is on; after BackGround it must be
            // gone, as screens[3] checks.
            Assert.Contains("camera source 0", screens[0]);
            Assert.Contains("gui \"Tracked\"", screens[1]);   // tracking stopped: the picture going away is not seen
            // With tracking started again and the picture gone, the state falls to Lost.
            Assert.Contains("gui \"Lost\"", screens[2]);
            Assert.DoesNotContain("camera source 0", screens[3]);
            Assert.Contains("gui \"Choose init mode.\"", screens[4]);
            Assert.True(File.Exists(Path.Combine(device.Files, "ZalravikSlamData/demo.jpg")));
            // SaveData wrote the area description file, which must be four lines long.
            Assert.Equal(4, File.ReadAllLines(Path.Combine(device.Files, "ZalravikSlamData/ZalraVikAreaDesc.dat")).Length);
        }
    }

    [Fact]
    public void TrackerDemo_CopiesSlamDataAgainOnlyWhenTheBuildStampDiffers()
    {
        using (Device device = new Device())
        {
            // The first run on an empty device copies the data folder once.
            Assert.Equal(1, TestKit.Count(device.Run("", "SlamDemo"), "copy data folder to persistent path successfully"));
            // An edit to the device copy alone must survive the next run, since its stamp still
            // matches the build's.
            File.WriteAllText(Config(device), File.ReadAllText(Config(device)).Replace("position=\"0,0,0\"", "position=\"1,2,3\""));
            string output = device.Run("show", "SlamDemo");
            Assert.Equal(0, TestKit.Count(output, "copy data folder"));
            Assert.Contains("PosValue [Text] text=\"(1.00, 2.00, 3.00)\"", output);
            // Changing the year in the copy's build stamp makes it differ, so the next run copies
            // the folder again and the edited position is lost.
            File.WriteAllText(Config(device), File.ReadAllText(Config(device)).Replace("2026-", "2025-"));
            output = device.Run("show", "SlamDemo");
            Assert.Equal(1, TestKit.Count(output, "copy data folder to persistent path successfully"));
            Assert.Contains("PosValue [Text] text=\"(0.00, 0.00, 0.00)\"", output);
        }
    }

    [Fact]
    public void TrackedCamera_StandsInFrontOfThePictureAtTheModelSize()
    {
        ZalraVikSlamEngine slam = SlamDemo();
        // In both tracking tests here the distance equals the picture width in pixels, so the
        // camera ends up exactly one model size from the picture.
        slam.targetModelSize = 2f;
        Gui("RECOG_2D");
        Gui("InitSlam");
        TestKit.Frames(2);
        Camera camera = GameObject.Find(ZalraVikSlamEngine.CAMERA_NAME_SINGLE).GetComponent<Camera>();
        AssertNear(2f, camera.transform.position.magnitude);   // 320 px picture, 320 px away, model size 2
        Vector3 seen = camera.WorldToScreenPoint(Vector3.zero);
        // Screen depth 2 puts the origin straight ahead at that distance, and x and y within 30 px
        // of the centre show the picture is centred.
        AssertNear(2f, seen.z);
        Assert.True(Math.Abs(seen.x - Screen.width / 2) < 30 && Math.Abs(seen.y - Screen.height / 2) < 30, seen.ToString());
        Assert.Equal(10f, camera.depth);
        // the portrait screen shows the 640x480 image cropped left and right: a square stays square
        AssertNear(1f, camera.projectionMatrix[0, 0] * Screen.width / (camera.projectionMatrix[1, 1] * Screen.height));
    }

    [Fact]
    public void CameraBackground_CropsThePictureAboutItsCentre()
    {
        TestKit.FreshEngine();
        WebCamTexture texture = new WebCamTexture(640, 480);
        texture.Play();
        foreach (Vector2 viewport in new[] { new Vector2(1080, 1920), new Vector2(1920, 900) })   // x cropped, y cropped
        {
            // With 1 as the constant term, the image centre must map to (0.5, 0.5) for both a
            // portrait and a wide viewport, so the crop is centred on whichever axis is cut.
            Matrix4x4 m = Studio.AffineTransformHelper.TextureAffineTransform(0, texture, viewport);
            Vector4 centre = new Vector4(0.5f, 0.5f, 1, 0);
            AssertNear(0.5f, Vector4.Dot(m.GetColumn(0), centre));
            AssertNear(0.5f, Vector4.Dot(m.GetColumn(1), centre));
        }
    }

    [Fact]
    public void InitSlam_DoesNotWaitForThePermissionPromptAndTheCameraStartsOnceGranted()
    {
        SlamDemo();
        // With permission withheld, InitSlam must return within 10 s on another thread, which
        // shows it does not wait for the prompt.
        EngineHost.PermissionOn = false;
        Gui("RECOG_2D");
        Assert.True(Task.Run(() => Gui("InitSlam")).Wait(10000), "InitSlam blocked the frames");
        EngineHost.PermissionOn = true;
        TestKit.Frames(3);
        // Once permission is granted, a few frames are enough for the camera to start and tracking
        // to place it 1 unit from the picture.
        AssertNear(1f, GameObject.Find(ZalraVikSlamEngine.CAMERA_NAME_SINGLE).transform.position.magnitude);
    }

    [Fact]
    public void IosBinding_MarshalsTheTrackerCallsItDeclares()
    {
        // Resolves the binding's "__Internal" library to the native tracker library in the test
        // folder; returning IntPtr.Zero for any other name leaves that name to the runtime's
        // default lookup.
        NativeLibrary.SetDllImportResolver(typeof(NativePluginIM).Assembly, (name, assembly, path) =>
            name == "__Internal" ? NativeLibrary.Load(Path.Combine(AppContext.BaseDirectory, "libHiARSLAM.so")) : IntPtr.Zero);
        ZalravikSlamVersion version;
        // 0 is the success return, and the version struct is filled through its out parameter.
        Assert.Equal(0, NativePluginIM.zalravikSlamGetVersion(out version));
        Assert.Equal(1u, version.major);
    }

    [Fact]
    public void DoubleAndCalibrationModes_MakeTwoCameras_EyesWithoutCalibrationFilesGetZeroMatrices()
    {
        SlamDemo();
        Gui("RECOG_2D");
        Gui("Double");
        Gui("InitSlam");
        TestKit.Frames(2);
        Camera left = GameObject.Find(ZalraVikSlamEngine.CAMERA_NAME_DOUBLE_L).GetComponent<Camera>();
        Camera right = GameObject.Find(ZalraVikSlamEngine.CAMERA_NAME_DOUBLE_R).GetComponent<Camera>();
        // The right eye takes the right half of the viewport, and both eyes share one pose.
        Assert.Equal(new Rect(0.5f, 0, 0.5f, 1), right.rect);
        AssertNear(1f, left.transform.position.magnitude);
        Assert.Equal(left.transform.position, right.transform.position);

        Gui("Release");
        Gui("Calibration");
        Gui("InitSlam");
        TestKit.Frames(2);
        foreach (string name in new[] { ZalraVikSlamEngine.CAMERA_NAME_CALIB_L, ZalraVikSlamEngine.CAMERA_NAME_CALIB_R })
        {
            ZalraVikCamera eye = GameObject.Find(name).GetComponent<ZalraVikCamera>();
            Assert.NotEqual(Zalravik.Slam.Eye.Single, eye.eye);
            // Without calibration files each eye's projection stays all zero, equal to new
            // Matrix4x4().
            Assert.Equal(new Matrix4x4(), eye.GetComponent<Camera>().projectionMatrix);
        }
    }

    [Fact]
    public void CalibrationReader_ReadsFourRowsIntoSixteenValues_MissingFileGivesZeros()
    {
        // The private reader takes a path and an out float array, so after Invoke the array comes
        // back in args[1].
        MethodInfo read = typeof(CalibrationReader).GetMethod("m_GetFloatFromFile", BindingFlags.Static | BindingFlags.NonPublic);
        string file = Path.Combine(Directory.CreateTempSubdirectory("veldarex-calib-").FullName, "calib_proj_left.txt");
        File.WriteAllText(file, "1 2 3 4\n5 6 7 8\n9 10 11 12\n13 14 15 16.5\n");
        object[] args = { file, null };
        Assert.True((bool)read.Invoke(null, args));
        // Values are read row by row, left to right: 1 to 15, then 16.5.
        Assert.Equal(Enumerable.Range(1, 15).Select(i => (float)i).Append(16.5f), (float[])args[1]);

        // a device whose locale writes decimals with a comma reads the file's dots all the same
        CultureInfo device = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        (device.NumberFormat.NumberDecimalSeparator, device.NumberFormat.NumberGroupSeparator) = (",", ".");
        CultureInfo before = CultureInfo.CurrentCulture;
        // The culture is swapped for this thread only and restored in finally, so later tests keep
        // their own.
        CultureInfo.CurrentCulture = device;
        try
        {
            args = new object[] { file, null };
            Assert.True((bool)read.Invoke(null, args));
            // With "," as decimal and "." as group separator, a culture-bound parse would turn
            // "16.5" into 165.
            Assert.Equal(16.5f, ((float[])args[1])[15]);
        }
        finally { CultureInfo.CurrentCulture = before; }

        args = new object[] { file + ".none", null };
        // A missing file returns false and leaves the out array null.
        Assert.False((bool)read.Invoke(null, args));
        Assert.Null(args[1]);
        Assert.Equal(new float[16], CalibrationReader.GetOffsetRight());   // no /sdcard calibration here
    }

    // ---- job 2: the model placement tool ----

    [Fact]
    public void PlacementTool_MovesTurnsRangesSavesAndShowsOrHidesPanels()
    {
        using (Device device = new Device())
        {
            // "abc" in PosXMin is bad input, so the X position range falls back to ±1; RotZMax 45
            // sets the Z rotation range to ±45, mirrored into RotZMin.
            string output = device.Run("set PosXMin abc\nset RotZMax 45\nset PosX 0.5\nset RotY 10\nshow\ntap BtnSave\n" +
                "click 100 100\nclick 100 100\nclick 100 100\nshow\nclick 100 100\nclick 100 100\nclick 100 100\nshow\n", "SlamDemo");
            string[] screens = output.Split("=== screen").Skip(1).ToArray();
            Assert.Contains("PosValue [Text] text=\"(0.50, 0.00, 0.00)\"", screens[0]);
            Assert.Contains("RotValue [Text] text=\"(0.00, 10.00, 0.00)\"", screens[0]);
            Assert.Contains("PosXMin [InputField] input=\"-1\"", screens[0]);
            Assert.Contains("PosXMax [InputField] input=\"1\"", screens[0]);
            Assert.Contains("RotZMin [InputField] input=\"-45\"", screens[0]);
            // BtnSave wrote the slider values into the device config.
            string xml = File.ReadAllText(Config(device));
            Assert.Contains("position=\"0.5,0,0\"", xml);
            // The rotation passes through a quaternion, so y may come back as 9.99999..., and x
            // may be written as -0.
            Assert.Matches("rotation=\"-?0,(10|9\\.99999\\d*),0\"", xml);
            // Three clicks on the screen hide the panels, and three more show them again.
            Assert.DoesNotContain("Panels", screens[1]);
            Assert.Contains("Panels", screens[2]);
        }
    }

    [Fact]
    public void PanelRanges_FallBackToOneUnitOrThirtyDegreesOnBadInput()
    {
        SlamDemo();
        foreach (string prefix in new[] { "Pos", "Rot" })
        {
            // The fallback half-range is 1 unit for position and 30 degrees for rotation.
            float fallback = prefix == "Pos" ? 1f : 30f;
            InputField min = GameObject.Find(prefix + "XMin").GetComponent<InputField>(), max = GameObject.Find(prefix + "XMax").GetComponent<InputField>();
            Slider slider = GameObject.Find(prefix + "X").GetComponent<Slider>();
            // The cases run in order, each from the state the last one left: a min must be
            // negative and a max positive, or the fallback wins; "-2" in min gives the slider
            // -2..2 and the min field "-2", and the next bad max drops back to the fallback.
            foreach (var (field, typed, expected) in new[] { (min, "x", fallback), (min, "2", fallback), (min, "-2", 2f), (max, "0", fallback), (max, "y", fallback), (max, "3", 3f) })
            {
                // onEndEdit is called directly with the typed text, as if editing had just
                // finished.
                field.onEndEdit.Invoke(typed);
                Assert.Equal((-expected, expected), (slider.minValue, slider.maxValue));
                Assert.Equal((-expected).ToString(), min.text);
            }
        }
    }

    [Fact]
    public void SlamXmlConfig_RoundTripsTheModel_AndIsMadeWithDefaultsWhenMissing()
    {
        // The folder is made and the config removed, so the test starts without a config file.
        Directory.CreateDirectory(SlamDataPath.perFolder);
        File.Delete(SlamDataPath.perFileQyConfig);
        // Reading a missing config creates it with defaults: zero position, the default stamp and
        // no file names.
        Assert.Equal(Vector3.zero, (Vector3)ZalravikSlamDataXmlConfig.GetMoldelPosition().message);
        string xml = File.ReadAllText(SlamDataPath.perFileQyConfig);
        Assert.Contains("timestamp=\"0001-01-01/00:00:00.0000\"", xml);
        Assert.Empty((string[])ZalravikSlamDataXmlConfig.GetStreamingFolderFilesNameFromConfig().message);

        ZalravikSlamDataXmlConfig.SetMoldelPosition(new Vector3(1.5f, -2f, 0.25f));
        ZalravikSlamDataXmlConfig.SetMoldelRotation(Quaternion.Euler(10, 20, 30));
        FileResult position = ZalravikSlamDataXmlConfig.GetMoldelPosition(), rotation = ZalravikSlamDataXmlConfig.GetMoldelRotation();
        Assert.Equal(FILE_STATUS.OK, rotation.status);
        Assert.Equal(new Vector3(1.5f, -2f, 0.25f), (Vector3)position.message);
        // Rotation is compared by angle, since going from Euler angles to a quaternion and back
        // through text loses bits.
        Assert.True(Quaternion.Angle(Quaternion.Euler(10, 20, 30), (Quaternion)rotation.message) < 0.01f);

        try
        {
            // A two-component position cannot be parsed, and SetTimeStamp also reports ERROR on
            // the same file; finally removes it so later tests start without a config.
            File.WriteAllText(SlamDataPath.perFileQyConfig, "<ZalraVikConfig><ZalraVikModel position=\"1,2\"/></ZalraVikConfig>");
            Assert.Equal(FILE_STATUS.ERROR, ZalravikSlamDataXmlConfig.GetMoldelPosition().status);
            Assert.Equal(FILE_STATUS.ERROR, ZalravikSlamDataXmlConfig.SetTimeStamp().status);
        }
        finally { File.Delete(SlamDataPath.perFileQyConfig); }
    }

    // ---- job 3: scene loading ----

    [Fact]
    public void SceneManager_LoadSceneAsyncReportsProgressAndActivates_LoadSceneLoadsAtOnce()
    {
        TestKit.FreshEngine();
        // The scene-building hook leaves a marker object named after the scene, so the test can
        // see when a scene was really built.
        EngineHost.SceneBuilder = name => { new GameObject("built " + name); return true; };
        List<float> progress = new List<float>();
        FenraTo.UI.SceneManager.Instance.LoadSceneAsync("Next", p => progress.Add(p));
        TestKit.Frames(2);
        // Two frames in, the async load has not activated yet.
        Assert.Null(GameObject.Find("built Next"));
        EngineHost.Frame();
        Assert.Equal(new[] { 0.45f, 1f }, progress);   // the load's own progress, then 0.9 reported as loaded
        Assert.Equal("Next", EngineHost.ActiveScene);
        Assert.NotNull(GameObject.Find("built Next"));

        FenraTo.UI.SceneManager.Instance.LoadScene("Other");
        EngineHost.Frame();
        Assert.Equal("Other", EngineHost.ActiveScene);
        // LoadScene replaces the scene, so the earlier scene's marker is gone.
        Assert.Null(GameObject.Find("built Next"));
    }

    [Fact]
    public void CoroutineController_BringsAnEventSystemOnlyWhenTheSceneHasNone()
    {
        TestKit.FreshEngine();
        // With no EventSystem in the scene, the controller adds one as its first child.
        Assert.Equal("EventSystem", CoroutineController.Instance.transform.GetChild(0).name);
        TestKit.FreshEngine();
        // A bare object named EventSystem, with no component, is enough for the controller to add
        // none.
        new GameObject("EventSystem");
        Assert.Equal(0, CoroutineController.Instance.transform.childCount);
    }

    // ---- job 4: tween and text-effect components ----

    /// <summary>Adds a tween component (1 s) and says how to read its value back as a scalar going from 0 (From) to 1 (To).</summary>
    static Func<float> Tween(string kind, PlayStyle style, float delay, Ease ease)
    {
        // The colour tween drives a UI Text, which needs a RectTransform.
        GameObject go = kind == "color" ? new GameObject(kind, typeof(RectTransform)) : new GameObject(kind);
        Transform t = go.transform;
        switch (kind)
        {
            case "position":
                GameObject parent = new GameObject("offset parent");   // From and To are world positions
                parent.transform.position = new Vector3(10, 0, 0);
                // The parent sits at x 10 and the world position is kept, so a tween that wrote
                // local values would be 10 off and fail the checks.
                t.SetParent(parent.transform, true);
                TweenPosition p = go.AddComponent<TweenPosition>();
                (p.From, p.To, p.Duration, p.StartDelay, p.AnimationCurve, p.playStyle) = (new Vector3(2, 5, 0), new Vector3(3, 5, 0), 1, delay, ease, style);
                // World x from 2 to 3 maps to 0 to 1.
                return () => t.position.x - 2;
            case "scale":
                TweenScale s = go.AddComponent<TweenScale>();
                (s.From, s.To, s.Duration, s.StartDelay, s.AnimationCurve, s.playStyle) = (new Vector3(0, 1, 1), new Vector3(1, 1, 1), 1, delay, ease, style);
                return () => t.localScale.x;
            case "rotation":
                TweenRotation r = go.AddComponent<TweenRotation>();
                (r.From, r.To, r.Duration, r.StartDelay, r.AnimationCurve, r.playStyle) = (new Vector3(0, 10, 0), new Vector3(0, 90, 0), 1, delay, ease, style);
                // Yaw from 10 to 90 degrees maps to 0 to 1.
                return () => (t.eulerAngles.y - 10) / 80f;
            default:
                Text text = go.AddComponent<Text>();
                text.color = Color.black;
                TweenColor c = go.AddComponent<TweenColor>();
                (c.From, c.To, c.Duration, c.StartDelay, c.AnimationCurve, c.playStyle) = (Color.black, Color.red, 1, delay, ease, style);
                // The red channel goes from 0 for black to 1 for red.
                return () => text.color.r;
        }
    }

    static readonly string[] Kinds = { "position", "scale", "rotation", "color" };

    [Fact]
    public void Tweens_GoFromFromToToAfterTheirDelayWithTheirEase_LoopingRotationSpins()
    {
        TestKit.FreshEngine();
        Func<float>[] values = Kinds.Select(k => Tween(k, PlayStyle.One, 0.5f, Ease.InQuad)).ToArray();
        GameObject spinner = new GameObject("spinner");
        TweenRotation spin = spinner.AddComponent<TweenRotation>();
        (spin.looping, spin.To) = (true, new Vector3(0, 0, 2));
        EngineHost.Frame();   // Start
        // Frames are 1/30 s apart here, so 15 frames use up the 0.5 s delay.
        TestKit.Frames(15);   // the delay
        foreach (Func<float> value in values) AssertNear(0f, value());
        TestKit.Frames(15);
        // Halfway through the 1 s tween, InQuad gives 0.5² = 0.25.
        foreach (Func<float> value in values) AssertNear(0.25f, value());
        TestKit.Frames(30);
        foreach (Func<float> value in values) AssertNear(1f, value());
        // 61 frames in all, at 2 degrees per frame, give 122.
        AssertNear(122f, spinner.transform.eulerAngles.z, 0.01f);
    }

    [Fact]
    public void TweenLoopChoices_OnceRestartYoyoAndIncremental()
    {
        TestKit.FreshEngine();
        PlayStyle[] styles = { PlayStyle.One, PlayStyle.Restart, PlayStyle.Yoyo, PlayStyle.Incremental };
        float[] expected = { 1f, 0.2f, 0.8f, 1.2f };   // 1.2 s into a 1 s tween
        // Sixteen tweens, one for each kind and style, all linear and without delay.
        var values = Kinds.SelectMany(k => styles.Select((s, i) => (k, s, expected[i], value: Tween(k, s, 0, Ease.Linear)))).ToArray();
        // One frame to start, then 36 frames of 1/30 s make 1.2 s: One stops at 1, Restart wraps
        // to 0.2, Yoyo comes back to 0.8, Incremental carries on to 1.2.
        TestKit.Frames(1 + 36);
        foreach (var v in values) Assert.True(Math.Abs(v.Item3 - v.value()) < 1e-3, v.k + " " + v.s + ": " + v.value());
    }

    [Fact]
    public void TextSpacingAndGradient_ReshapeTheTextMeshWhenItIsRebuilt()
    {
        TestKit.FreshEngine();
        Text text = new GameObject("label", typeof(RectTransform)).AddComponent<Text>();
        text.text = "ab";
        text.gameObject.AddComponent<TextSpacing>()._textSpacing = 2f;
        text.gameObject.AddComponent<UnityEngine.UI.Gradient>();
        // Changing the text and running a frame rebuilds the mesh, and both effects must reshape
        // the new one.
        EngineHost.Frame();
        text.text = "abc";
        EngineHost.Frame();
        IList<UIVertex> built = text.builtVertices;
        // Four vertices per character for "abc".
        Assert.Equal(12, built.Count);
        // Glyphs are w wide and centred, so the plain text spans -1.5w to 1.5w, and two spacings
        // of 2 push the right edge out by 4.
        float w = 14 * 0.6f, left = -1.5f * w, right = 1.5f * w + 4;
        for (int i = 0; i < 12; i++)
        {
            float x = left + (i / 4) * (w + 2) + (i % 4 == 1 || i % 4 == 2 ? w : 0);   // character n moves right by n spacings
            AssertNear(x, built[i].position.x);
            // Vertex 9 (c, i / 4 = 2, i % 4 = 1) sits at -1.5w + 2(w + 2) + w = 1.5w + 4, the
            // right edge, so its red must be 1.
            AssertNear((x - left) / (right - left), ((Color)built[i].color).r, 0.01f);   // black at the left edge, white at the right
        }
    }

    // ---- job 5: the remaining library calls ----

    [Fact]
    public void HttpManagePost_SendsTheFormAndReportsTheAnswerOrTheError()
    {
        TestKit.FreshEngine();
        // Binding port 0 picks a free port, which is released again so the HttpListener below can
        // take it.
        System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        using (HttpListener listener = new HttpListener())
        using (Device device = new Device())
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // A one-shot echo server that answers the first request with its method and body.
            Task echo = Task.Run(() =>
            {
                HttpListenerContext ctx = listener.GetContext();
                string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                byte[] answer = System.Text.Encoding.UTF8.GetBytes(ctx.Request.HttpMethod + " " + body);
                ctx.Response.OutputStream.Write(answer, 0, answer.Length);
                ctx.Response.Close();
            });
            List<string> reports = new List<string>();
            // Each report joins key, error, volume and body with "|".
            HttpCallBack report = (error, progress, volume, key, www) => reports.Add(key + "|" + error + "|" + volume + "|" + www.text);
            WWWForm form = new WWWForm();
            form.AddField("name", "panda");
            form.AddField("n", 2);
            HttpManage.Instance.Post("echo", "http://127.0.0.1:" + port + "/form", form, report);
            HttpManage.Instance.Post("refused", device.Server.BaseUrl + "/effect/targetImage", form, report);
            TestKit.Frames(3);
            echo.Wait(5000);
            // No error, and volume 19 is the byte length of "POST name=panda&n=2".
            Assert.Contains("echo||19|POST name=panda&n=2", reports);
            // The resource server answers this POST with 404, and the error text starts with that
            // status.
            Assert.Contains(reports, r => r.StartsWith("refused|404 "));
        }
    }

    [Fact]
    public void GetDeviceInformation_AnswersTimeBatteryAndNetwork()
    {
        TestKit.FreshEngine();
        DateTime now = DateTime.Now;
        string time = GetDeviceInformation.GetTime();
        // A 12-hour clock with a two-digit hour and AM or PM.
        Assert.Matches("^(0[1-9]|1[0-2]):[0-5][0-9] (AM|PM)$", time);
        Assert.EndsWith(now.Hour >= 12 ? "PM" : "AM", time);
        // These are the values the engine host reports: a full battery and Wi-Fi.
        Assert.Equal(100f, GetDeviceInformation.GetBatteryLevel());
        Assert.Equal(EnumNetworkStatus.Wif, GetDeviceInformation.GetNetWoker());
        Assert.True(GetDeviceInformation.CheckNetWokerAndTips());
        EngineHost.NetworkOn = false;
        Assert.Equal(EnumNetworkStatus.No, GetDeviceInformation.GetNetWoker());
        // With the network off the check fails, and after one frame a UiTips_SystemTwo tip
        // appears.
        Assert.False(GetDeviceInformation.CheckNetWokerAndTips());
        EngineHost.Frame();
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<UiTips_SystemTwo>());
        // Set back so later tests have network.
        EngineHost.NetworkOn = true;
    }

    [Fact]
    public void ARCamera_AttachCameraSetsTheProjection_ApplyTrackingPlacesTheCamera()
    {
        TestKit.FreshEngine();
        Assert.Null(ARCamera.AttachCamera(null));
        Camera camera = new GameObject("cam").AddComponent<Camera>();
        (camera.nearClipPlane, camera.farClipPlane) = (0.5f, 100f);
        ARCamera ar = ARCamera.AttachCamera(camera);
        Matrix4x4 p = camera.projectionMatrix;
        // Pixel intrinsics become GL terms: m00 = 2fx / 640 and m11 = 2fy / 480; with near 0.5 and
        // far 100, m22 = -(far + near) / (far - near) = -100.5 / 99.5 and m23 = -2 far near / (far
        // - near) = -100 / 99.5.
        AssertNear(2 * 470.1128f / 640, p.m00);
        AssertNear(2 * 470.1545f / 480, p.m11);
        AssertNear(-100.5f / 99.5f, p.m22);
        AssertNear(-100f / 99.5f, p.m23);

        // the tracker's GL pose of a camera 500 px in front of the picture, for a 500 px picture and model size 2
        Matrix4x4 pose = Matrix4x4.identity;
        (pose.m11, pose.m22, pose.m23) = (-1, -1, -500);
        // A pose 500 px from a 500 px picture, at model size 2, must put the camera 2 units from
        // the origin, with the origin straight ahead.
        ar.ApplyTracking(pose, 500, 2);
        AssertNear(2f, camera.transform.position.magnitude);
        AssertNear(2f, camera.WorldToScreenPoint(Vector3.zero).z);
    }

    [Fact]
    public void SlamConfigTools_ListStampAndResetTheModel()
    {
        SlamDemo();
        // The demo config lists only the shipped picture.
        Assert.Equal(new[] { "demo.jpg" }, (string[])ZalravikSlamDataXmlConfig.GetStreamingFolderFilesNameFromConfig().message);
        ZalravikSlamDataXmlConfig.SetMoldelPosition(new Vector3(3, 2, 1));
        Assert.Equal(FILE_STATUS.OK, ZalravikSlamDataXmlConfig.ResetMoldel().status);
        Assert.Equal(Vector3.zero, (Vector3)ZalravikSlamDataXmlConfig.GetMoldelPosition().message);

        ZalravikSlamDataXmlConfig.SetMoldelPosition(new Vector3(3, 2, 1));
        GameObject.Find("ZalraVikSlamCamera").GetComponent<ZalraVikDataFile>().CheckSlamDataFile();
        Assert.Equal(new Vector3(3, 2, 1), (Vector3)ZalravikSlamDataXmlConfig.GetMoldelPosition().message);   // same stamp: kept
        // SetTimeStamp writes a new stamp into the device config, so it no longer matches the
        // build's and the next check copies the data again.
        Assert.Equal(FILE_STATUS.OK, ZalravikSlamDataXmlConfig.SetTimeStamp().status);
        GameObject.Find("ZalraVikSlamCamera").GetComponent<ZalraVikDataFile>().CheckSlamDataFile();
        Assert.Equal(Vector3.zero, (Vector3)ZalravikSlamDataXmlConfig.GetMoldelPosition().message);   // new stamp: copied again
    }

    [Fact]
    public void GetOrAddComponent_ReusesTheComponentThatIsThere()
    {
        TestKit.FreshEngine();
        GameObject go = new GameObject("holder");
        // The first call adds the Image; the second finds it and adds none.
        Image image = go.GetOrAddComponent<Image>();
        Assert.Same(image, go.GetOrAddComponent<Image>());
        Assert.Single(go.GetComponents<Image>());
    }
}
