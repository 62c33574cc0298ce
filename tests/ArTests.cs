/*
 * Checks the way from a recognised target to a shown model. Script-driven device runs, where Scan
 * holds a target before the camera in AR mode, cover download and version checks, the red-envelope
 * scene, taps, keys, pinches and the gyro, read from the host log, the downloaded files and the
 * final dump. The in-process tests reset the engine and feed touches, mouse state, camera pictures
 * and user-model updates by hand. They check RotatingZoomObject, ClickModelManager, ARManager
 * loading, the tracker, AssetBundleMgr and the falling envelopes. Bundle names where a downloaded
 * bundle is stored under the device's files folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FenraTo.UI;
using FenraTo.Data;
using Mx.Res;
using UnityEngine;
using Xunit;
using Zalravik.Slam;

/// <summary>Issue 5: recognising a target, downloading and showing its model, red-envelope rain, touching and turning models.</summary>
public class ArTests
{
    /// <summary>
    /// {0} takes the target; camera none clears the view after three seconds, so the model has been
    /// found and loaded by the time the script continues.
    /// </summary>
    const string Recognise = "native scene 2\nwait 2\ncamera {0}\nwait 3\ncamera none\n";

    static string Scan(Device device, string id) { return string.Format(Recognise, device.Target(id)); }

    /// <summary>
    /// The folder is the lower-cased model name: Panda is stored under panda.
    /// </summary>
    static string Bundle(Device device, string name) { return Path.Combine(device.Files, "AssetsBundles/Android", name, "model.data"); }

    // ---- jobs, through the player ----

    [Fact]
    public void Job1_AnimalRecognisedDownloadedShownWithCardAndGuide()
    {
        using (Device device = new Device())
        {
            string output = device.Run(Scan(device, "10001") + "show");
            string screen = TestKit.LastScreen(output);
            Assert.Contains("ARManager/OnTrackingFound/Name:10001", output);
            Assert.True(File.Exists(Bundle(device, "panda")), output);
            // The download records the model's id, name and version in the local config, which the
            // next run compares with the server list.
            Assert.Contains("\"Id\":\"10001\",\"Name\":\"Panda\",\"Version\":\"1\"", File.ReadAllText(Path.Combine(device.Files, "LocalModelsConfig")));
            Assert.Contains("LandscapeLeft", screen);
            // The leading spaces pin the model to its depth in the hierarchy, under the model
            // controller.
            Assert.Contains("          10001 [Animator PlayerStateManager]", screen);
            Assert.Contains("    UiScene_AR [UiScene_AR]", screen);
            Assert.Contains("CnName [Text] text=\"大熊猫\"", screen);
            Assert.Contains("EnName [Text] text=\"Giant Panda\"", screen);
            Assert.Contains("LatinName [Text] text=\"Ailuropoda melanoleuca\"", screen);
            Assert.Contains("UiNotice_Guide", screen);
            Assert.DoesNotContain("UiScene_Main", screen);
            Assert.DoesNotContain("UiPanel_Loading", screen);

            // a later animal: no guide
            screen = TestKit.LastScreen(device.Run(Scan(device, "10002") + "show"));
            Assert.Contains("          10002 [Animator PlayerStateManager]", screen);
            Assert.DoesNotContain("UiNotice_Guide", screen);
        }
    }

    [Fact]
    public void Job2_SameModelNotDownloadedNewVersionIsNoNetworkRestarts()
    {
        using (Device device = new Device())
        {
            Assert.Equal(1, TestKit.Count(device.Run(Scan(device, "10001")), "DownloadModel/下载模型：Panda"));
            string output = device.Run(Scan(device, "10001") + "show");
            Assert.Equal(0, TestKit.Count(output, "DownloadModel"));
            Assert.Contains("10001 [Animator PlayerStateManager]", TestKit.LastScreen(output));

            string models = Path.Combine(device.Data, "models.json");
            // This bumps the server's version for Panda from 1 to 2, which must trigger one new
            // download. The Replace relies on this exact spacing in models.json; if it matches
            // nothing, the download count check fails.
            File.WriteAllText(models, File.ReadAllText(models).Replace("\"Panda\", \"Version\": \"1\"", "\"Panda\", \"Version\": \"2\""));
            Assert.Equal(1, TestKit.Count(device.Run(Scan(device, "10001")), "DownloadModel/下载模型：Panda"));
            Assert.Contains("\"Name\":\"Panda\",\"Version\":\"2\"", File.ReadAllText(Path.Combine(device.Files, "LocalModelsConfig")));

            // With the network off before the target appears, no model is tracked. The no-network
            // notice appears, and the tracker initialising more than once shows recognition was
            // restarted.
            output = device.Run(string.Format("native scene 2\nwait 2\nnetwork off\ncamera {0}\nwait 1\ncamera none\nwait 1\nshow", device.Target("10001")));
            Assert.Contains("Info [Text] text=\"网络连接不可用\"", TestKit.LastScreen(output));
            Assert.DoesNotContain("OnTrackingFound", output);
            Assert.True(TestKit.Count(output, "ZalraVikController ZalraVikInitInside") > 1, output);
        }
    }

    [Fact]
    public void ModelsUpdate_MissingFileDownloadsAgainServerErrorClosesLoading()
    {
        using (Device device = new Device())
        {
            device.Run(Scan(device, "10001"));
            // The config still lists version 1, yet the missing file alone is enough to download
            // again.
            File.Delete(Bundle(device, "panda"));
            Assert.Equal(1, TestKit.Count(device.Run(Scan(device, "10001")), "DownloadModel/下载模型：Panda"));
            Assert.True(File.Exists(Bundle(device, "panda")));

            // An empty server list leaves no entry for the target: the download error is logged,
            // the loading panel closes and neither model nor AR screen appears.
            File.WriteAllText(Path.Combine(device.Data, "models.json"), "[]");
            string output = device.Run(Scan(device, "10001") + "show");
            string screen = TestKit.LastScreen(output);
            Assert.Contains("下载模型出错", output);
            Assert.DoesNotContain("UiPanel_Loading", screen);
            Assert.DoesNotContain("10001 [Animator", screen);
            Assert.DoesNotContain("UiScene_AR", screen);
        }
    }

    [Fact]
    public void Job3_RedEnvelopeRainPortraitAndClickReportsTarget()
    {
        using (Device device = new Device())
        {
            // Clicking a cloned envelope reports the target id to the host.
            string output = device.Run(Scan(device, "20001") + "show\nclick RedPacketPrefab1(Clone)");
            string screen = TestKit.LastScreen(output);
            Assert.Contains("loadCompleteAbName:RedPacket/Model.data", output);
            Assert.Contains("Portrait", screen);
            Assert.Contains("    UIScene_ARVertical [UiScene_AR]", screen);
            Assert.Contains("          RedPacket [EF_RedPacket]", screen);
            // More than ten cloned envelopes with colliders must be falling at the time of the
            // dump.
            Assert.True(TestKit.Count(screen, "(Clone) [BoxCollider Ef_Move]") > 10, screen);
            Assert.Contains("VeldaRex OnClickRedEnvelopes 20001", output);
        }
    }

    [Fact]
    public void Job4_ClickOnColliderAndKeysSetTheAnimation()
    {
        using (Device device = new Device())
        {
            // Clicking the collider named 2 sets the animation integer to 2, and the key 4 then
            // sets it to 4.
            string output = device.Run(Scan(device, "10001") + "tap BtnClose\nclick 2\nshow\nkey 4\nshow");
            Assert.Contains("10001 [Animator PlayerStateManager] Animatior=2", output);
            Assert.Contains("10001 [Animator PlayerStateManager] Animatior=4", TestKit.LastScreen(output));
        }
    }

    [Fact]
    public void Job5_PinchZoomsCardHidesNewTargetResets()
    {
        using (Device device = new Device())
        {
            // Two pinches, a close, then a new target. screens[0] and screens[1] are zoomed, and
            // screens[2] is after the new target.
            string output = device.Run(Scan(device, "10001") + "tap BtnClose\npinch 100\nshow\npinch 400\nshow\ntap BtnClose\nwait 1\n"
                + string.Format("camera {0}\nwait 3\nshow", device.Target("10002")));
            string[] screens = output.Split("=== screen").Skip(1).ToArray();
            // A 100 px pinch gives about 1 + 100/70 x 0.2 = 1.29, using the in-process rule of 0.2
            // per 70 px; the info card is hidden while zoomed.
            Assert.Contains("ModelController [ModelController RotatingZoomObject] scale=(1.29, 1.29, 1.29)", screens[0]);
            Assert.DoesNotContain("ModelInfo", screens[0]);
            Assert.Contains("ModelController [ModelController RotatingZoomObject] scale=(2.50, 2.50, 2.50)", screens[1]);
            // The line ends right after the component list, with no scale printed; with the card
            // back, this shows the new target reset the zoom.
            Assert.Contains("ModelController [ModelController RotatingZoomObject]\n", screens[2]);
            Assert.Contains("ModelInfo", screens[2]);
            Assert.Contains("10002 [Animator PlayerStateManager]", screens[2]);
        }
    }

    // ---- rules, in process ----

    static float Angle(float a) { return a > 180 ? a - 360 : a; }

    /// <summary>
    /// Builds one touch sample for EngineHost.Touches; the finger id keeps the two pinch fingers
    /// apart.
    /// </summary>
    static Touch T(int id, Vector2 pos, Vector2 delta, TouchPhase phase) { return new Touch { fingerId = id, position = pos, deltaPosition = delta, phase = phase }; }

    [Fact]
    public void Job5_RotatingZoomObject_DragTurnsOneAxisZoomStaysWithinLimitsResetRestores()
    {
        TestKit.FreshEngine();
        GameObject modelCamera = new GameObject("ModelCamera");
        GameObject controller = new GameObject("ModelController");
        Transform horizontal = new GameObject("Horizontal").transform, vertical = new GameObject("Vertical").transform;
        horizontal.SetParent(controller.transform, false);
        vertical.SetParent(horizontal, false);
        RotatingZoomObject rzo = controller.AddComponent<RotatingZoomObject>();

        // The larger delta component picks the axis: a mostly horizontal drag turns only the inner
        // Vertical transform about y.
        EngineHost.Touches.Add(T(0, Vector2.zero, new Vector2(60, 10), TouchPhase.Moved));
        EngineHost.Frame();
        Assert.Equal(-10f, Angle(vertical.localEulerAngles.y), 2);
        Assert.Equal(Vector3.zero, horizontal.localEulerAngles);
        // A mostly vertical drag turns only Horizontal about x, and Vertical keeps its earlier
        // -10.
        EngineHost.Touches.Add(T(0, Vector2.zero, new Vector2(10, 60), TouchPhase.Moved));
        EngineHost.Frame();
        Assert.Equal(10f, Angle(horizontal.localEulerAngles.x), 2);
        Assert.Equal(-10f, Angle(vertical.localEulerAngles.y), 2);

        // pinch: the second finger's landing is the baseline; 70 px wider zooms 0.2, 175 px zooms twice
        Action<float> pinch = d =>
        {
            // Both fingers land 200 px apart in one frame; the next frame moves only the second
            // finger by d.
            EngineHost.Touches.Add(T(0, new Vector2(400, 500), Vector2.zero, TouchPhase.Began));
            EngineHost.Touches.Add(T(1, new Vector2(600, 500), Vector2.zero, TouchPhase.Began));
            EngineHost.Frame();
            EngineHost.Touches.Add(T(0, new Vector2(400, 500), Vector2.zero, TouchPhase.Moved));
            EngineHost.Touches.Add(T(1, new Vector2(600 + d, 500), new Vector2(d, 0), TouchPhase.Moved));
            EngineHost.Frame();
        };
        pinch(70);
        Assert.Equal(1.2f, controller.transform.localScale.x, 3);
        pinch(175);
        Assert.Equal(2.2f, controller.transform.localScale.x, 3);
        pinch(175);
        Assert.Equal(2.5f, controller.transform.localScale.x, 3);
        // This step would take the scale to 0.5 or below, so it is dropped rather than clamped.
        pinch(-700);
        Assert.Equal(2.5f, controller.transform.localScale.x, 3);  // a step to 0.5 or below is dropped
        // Shrinking 175 px takes 2.5 back to 1.5.
        pinch(-175);
        Assert.Equal(1.5f, controller.transform.localScale.x, 3);

        // Reset restores position (0, 0, 5), unit scale, zero angles on both turning transforms,
        // and unit scale on the object named ModelCamera, found by name.
        rzo.Reset();
        Assert.Equal(new Vector3(0, 0, 5), controller.transform.localPosition);
        Assert.Equal(Vector3.one, controller.transform.localScale);
        Assert.Equal(Vector3.zero, horizontal.localEulerAngles);
        Assert.Equal(Vector3.zero, vertical.localEulerAngles);
        Assert.Equal(Vector3.one, modelCamera.transform.localScale);
    }

    [Fact]
    public void Job4_LongPressDoesNothingShortTapSetsNumberOnlyOneToFourAccepted()
    {
        TestKit.FreshEngine();
        GameObject cam = new GameObject("ModelCamera");
        cam.AddComponent<Camera>();
        cam.AddComponent<ClickModelManager>();
        GameObject model = new GameObject("10001");
        Animator animator = model.AddComponent<Animator>();
        model.AddComponent<PlayerStateManager>();
        // The collider's name is the number written to the animation parameter, and its tag marks
        // it as clickable.
        GameObject collider = new GameObject("3") { tag = "AnimalBoxCollider" };
        collider.AddComponent<BoxCollider>();
        collider.transform.SetParent(model.transform, false);
        // The camera at the origin looks along +z by default, so a ray through the screen centre
        // hits the box at z = 5.
        model.transform.position = new Vector3(0, 0, 5);
        EngineHost.Frame();

        // Mouse down in one frame, held for the given number of frames, released in the last.
        Action<int> press = frames =>
        {
            EngineHost.MousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f);
            EngineHost.MouseDown = EngineHost.MouseHeld = true;
            EngineHost.Frame();
            for (int i = 0; i < frames; i++) { EngineHost.MouseHeld = true; EngineHost.Frame(); }
            EngineHost.MouseHeld = false;
            EngineHost.MouseUp = true;
            EngineHost.Frame();
        };
        // A press held for ten frames counts as long and changes nothing; one frame is a tap and
        // sets 3 from the collider name.
        press(10);
        Assert.Equal(0, animator.GetInteger("Animatior"));
        press(1);
        Assert.Equal(3, animator.GetInteger("Animatior"));

        UserModel user = ModelMgr.Instance.GetModel<UserModel>();
        // Only 1 to 4 are taken from ClickAnimalModel; 0 and 5 leave the last value in place.
        foreach (string refused in new[] { "0", "5" })
        {
            user.UpdateValue("ClickAnimalModel", refused);
            Assert.Equal(3, animator.GetInteger("Animatior"));
        }
        user.UpdateValue("ClickAnimalModel", "1");
        Assert.Equal(1, animator.GetInteger("Animatior"));
        user.UpdateValue("ClickAnimalModel", "4");
        Assert.Equal(4, animator.GetInteger("Animatior"));
    }

    [Fact]
    public void Job6_RedEnvelopeCameraFollowsTheGyroUntilClosed_AnimalKeepsItOff()
    {
        using (Device device = new Device())
        {
            // The first gyro value is a 90 degree turn about y. After closing the red envelopes,
            // an animal is shown and a different gyro value is sent.
            string output = device.Run(Scan(device, "20001") + "gyro 0 0.7071068 0 0.7071068\nframes 2\nshow\n"
                + "tap BtnClose\nwait 1\nshow\ncamera " + device.Target("10001") + "\nwait 3\ngyro 0.1 0.2 0.3 0.927\nframes 2\nshow");
            string[] screens = output.Split("=== screen").Skip(1).ToArray();
            // The camera follows the gyro in the red-envelope scene; the 90 degree turn shows as
            // 270 about y.
            Assert.Contains("ModelCamera [Camera GyroController ClickModelManager] rotation=(0.0, 270.0, 0.0)\n", screens[0]);
            Assert.Contains("ModelCamera [Camera GyroController(off) ClickModelManager]\n", screens[1]);
            Assert.Contains("10001 [Animator PlayerStateManager]", screens[2]);
            // After closing, and with an animal shown, the gyro controller stays off and the
            // camera does not turn.
            Assert.Contains("ModelCamera [Camera GyroController(off) ClickModelManager]\n", screens[2]);
        }
    }

    /// <summary>In-process: the host starts the app in AR mode, against the test process's server; its screens and ARManager are up.</summary>
    static UserModel ArMode()
    {
        TestKit.Scene("Main");
        DataInteraction.SetSceneID("2");
        // Waits for both ARManager and the main screen, so value updates sent afterwards have a
        // listener.
        TestKit.FramesUntil(() => UnityEngine.Object.FindObjectOfType<ARManager>() != null && UIManager.Instance.GetIsOpenUI(EnumUIType.UiScene_Main));
        TestKit.Frames(2);
        return ModelMgr.Instance.GetModel<UserModel>();
    }

    /// <summary>
    /// Names of the objects loaded under the model holder.
    /// </summary>
    static string[] Models() { return GameObject.Find("ModelController/Horizontal/Vertical/Model").transform.Cast<Transform>().Select(t => t.name).ToArray(); }

    [Fact]
    public void ARManager_EachLoadShowsItsOwnModel_DeleteThenLoadInOneFrameLoadsAgain()
    {
        UserModel user = ArMode();
        // the animal's bundle is downloaded; before it is loaded, the red envelope is asked for
        user.UpdateValue("OnLoadTarget", user.TargetId = "10001");
        // The loading panel closes once the animal's bundle has loaded, so the red envelope is
        // requested only after that.
        TestKit.FramesUntil(() => !UIManager.Instance.GetIsOpenUI(EnumUIType.UiPanel_Loading));
        user.UpdateValue("OnLoadTarget", user.TargetId = "20001");
        TestKit.Frames(3);
        Assert.Contains("10001", Models());
        Assert.Contains("RedPacket", Models());

        GameObject shown = GameObject.Find("ModelController/Horizontal/Vertical/Model/RedPacket");
        // Deleting and loading in the same frame must not keep the old instance: the earlier
        // RedPacket is destroyed and a new one is loaded.
        user.UpdateValue("OnDeleteTarget", "AnimalList");
        user.UpdateValue("OnLoadTarget", user.TargetId = "20001");
        TestKit.Frames(3);
        // A destroyed Unity object compares equal to null.
        Assert.True(shown == null);
        Assert.Contains("RedPacket", Models());
    }

    [Fact]
    public void Tracker_ReportsMatchOnceAndLossOnce()
    {
        TestKit.FreshEngine();
        // The recognition index is the position in this list: 10002 is index 1 and 20001 is index
        // 2.
        string[] images = new[] { "10001", "10002", "20001" }.Select(id => Path.Combine(TestKit.SampleData, "targets", id + ".jpg")).ToArray();
        List<string> events = new List<string>();
        WebCamTexture camera = new WebCamTexture(640, 480);
        camera.Play();
        using (SlamPtrHandler tracker = new SlamPtrHandler(ZALRAVIK_SLAM_INIT_TYPE.MULTIIMAGES, ZALRAVIK_SLAM_WORK_MODE.PERFORMANCE, images))
        {
            tracker.RecognizedEvent += (rec, index, pose) => events.Add(rec + " " + index);
            Action<string> frame = file =>
            {
                Texture2D picture = null;
                if (file != null) { picture = new Texture2D(2, 2); picture.LoadImage(File.ReadAllBytes(file)); }
                EngineHost.CameraPicture = picture;
                // The picture set on EngineHost is what the camera's pixels return; null means
                // nothing recognisable in view.
                tracker.m_UpdateSlamPorcess(camera.GetPixels32());
            };
            frame(null);
            Assert.Empty(events);
            frame(images[1]);
            frame(images[1]);
            // Two frames with the same target give a single match event.
            Assert.Equal(new[] { "True 1" }, events);
            frame(null);
            frame(null);
            // Two empty frames give a single loss, reported with index -1.
            Assert.Equal(new[] { "True 1", "False -1" }, events);
            frame(images[2]);
            Assert.Equal("True 2", events.Last());
        }
        // Clears the shared camera picture once the tracker is disposed.
        EngineHost.CameraPicture = null;
    }

    [Fact]
    public void AssetBundleMgr_LoadsLowerCasedBundleOnceUnlessCachedReportsMissing()
    {
        TestKit.FreshEngine();
        // The bundle is placed under the lower-cased folder, while the loads below name it with
        // capitals.
        string folder = ModelMgr.Instance.GetModel<UserModel>().LocalModelsPath() + "/panda";
        Directory.CreateDirectory(folder);
        File.Copy(Path.Combine(TestKit.SampleData, "models/Panda/model.data"), folder + "/model.data");
        AssetBundleMgr mgr = new GameObject("ARManager").AddComponent<AssetBundleMgr>();
        Func<string, string> load = abName =>
        {
            string result = "none";
            // The routine runs to its end synchronously by MoveNext; the callback leaves the error
            // if there is one, else the name.
            IEnumerator routine = mgr.LoadAssetBundlePack("10001", abName, (error, name) => result = error ?? name);
            while (routine.MoveNext()) { }
            return result;
        };

        Assert.Equal("Panda/Model.data", load("Panda/Model.data"));
        // The bundle is loaded first with the last argument true. A lookup differing only in
        // letter case then still finds the asset with false. A further false lookup returns null.
        Assert.NotNull(mgr.LoadAsset("10001", "Panda/Model.data", "Panda.prefab", true));
        Assert.NotNull(mgr.LoadAsset("10001", "PANDA/model.DATA", "Panda.prefab", false));
        Assert.Null(mgr.LoadAsset("10001", "Panda/Model.data", "Panda.prefab", false));
        // A bundle with no file reports the load-failure text instead of a name.
        Assert.Contains("加载失败", load("Giraffe/Model.data"));
    }

    [Fact]
    public void Job3_RedEnvelopesFallFromNestsAndReturnToThePoolBelowTheEdge()
    {
        TestKit.FreshEngine();
        // The prefab comes from the red-envelope bundle copied next to the test binaries.
        string bundlePath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets/AssetsBundles/Android/redpacket/model.data");
        GameObject rain = UnityEngine.Object.Instantiate(AssetBundle.LoadFromFile(bundlePath).LoadAsset("redpacket.prefab")) as GameObject;
        EngineHost.Frame();
        Transform first = rain.transform.Find("Items").Cast<Transform>().First(t => t.gameObject.activeSelf);
        // A newly active envelope starts at height 2.5, within 1.5 of the centre sideways.
        Assert.Equal(2.5f, first.localPosition.y, 1);
        Assert.InRange(first.localPosition.x, -1.5f, 1.5f);
        float lowest = 10;
        bool returned = false;
        // Up to 900 frames are stepped; the envelope counts as returned once it deactivates or
        // jumps more than 1 above its lowest point, that is reused from the top.
        for (int i = 0; i < 900 && !returned; i++)
        {
            EngineHost.Frame();
            if (!first.gameObject.activeSelf || first.localPosition.y > lowest + 1) returned = true;
            else lowest = first.localPosition.y;
        }
        Assert.True(returned);
        // Its lowest point lies near -5, where envelopes leave the scene.
        Assert.InRange(lowest, -5.1f, -4.9f);
    }
}
