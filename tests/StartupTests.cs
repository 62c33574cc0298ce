/*
 * Drives the app end to end through a scripted Device and checks the printed screens, log lines
 * and files it leaves behind: start-up in QR and AR modes, main-screen buttons, missing network or
 * camera permission, incremental target downloads, version-based data reset and an unreachable
 * server. Each Device is disposed by its using block, and several tests call Run more than once on
 * the same Device so that later runs see the files earlier runs wrote. The last four tests instead
 * reset the engine with TestKit.FreshEngine and reach into single components, partly through
 * reflection on private members.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using FenraTo.Data;
using FenraTo.UI;
using UnityEngine;
using Xunit;

/// <summary>Issue "The app starts": start-up to the main screen, network and permission branches, updates of the target pictures.</summary>
public class StartupTests
{
    [Fact]
    public void QrModeStart_DownloadsTargetsAndOpensTheMainScreen()
    {
        using (Device device = new Device())
        {
            string output = device.Run("native scene 1\nframes 1\nshow\nwait 5\nshow");
            // Loading must appear somewhere before the "=== end" marker, while the next check
            // requires it gone from the last screen, so the panel has to be shown and then
            // replaced.
            Assert.Contains("UiPanel_Loading", output.Substring(0, output.IndexOf("=== end")));
            string screen = TestKit.LastScreen(output);
            Assert.DoesNotContain("UiPanel_Loading", screen);
            Assert.Contains("PanelQrCode", screen);
            Assert.DoesNotContain("PanelAR", screen);
            Assert.Contains("BtnQrCode [Image Button]\n          Activate", screen);
            // Each of the three target ids must leave a picture under the recognition data folder.
            foreach (string id in new[] { "10001", "10002", "20001" })
                Assert.True(File.Exists(Path.Combine(device.Files, "ZalravikSlamData/Data/TargetImages", id + ".jpg")));
            // Only 10001 is expected to get a preview picture; 20001 has a target picture but no
            // preview.
            Assert.True(File.Exists(Path.Combine(device.Files, "PreviewImages/10001.jpg")));
            Assert.False(File.Exists(Path.Combine(device.Files, "PreviewImages/20001.jpg")));
            // The config holds one JSON object per line; blank lines are skipped and the ids must
            // keep this order.
            Assert.Equal(new[] { "10001", "10002", "20001" }, File.ReadAllLines(Path.Combine(device.Files, "TargetImageConfig"))
                .Where(l => l.Length > 0).Select(l => JsonUtility.FromJson<TargetImageJson>(l).Id));
        }
    }

    [Fact]
    public void ArModeStart_ShowsThePanelAndCreatesTheTracker()
    {
        using (Device device = new Device())
        {
            string output = device.Run("native scene 2\nwait 3\nshow");
            Assert.Contains("HiARSLAM create 3 images", output);
            Assert.Contains("PanelAR", TestKit.LastScreen(output));
            Assert.DoesNotContain("PanelQrCode", TestKit.LastScreen(output));
        }
    }

    [Fact]
    public void MainScreen_ButtonsSwapModesAndReturnHome()
    {
        using (Device device = new Device())
        {
            string output = device.Run("native scene 1\nwait 3\ntap BtnAR\nshow\nwait 1\ntap BtnAR\ntap BtnQrCode\nshow\ntap BtnHome\nkey Escape");
            // The part before the first "=== screen" marker is dropped, so screens[0] is the text
            // after the first marker.
            string[] screens = output.Split("=== screen").Skip(1).ToArray();
            Assert.Contains("BtnAR [Image Button]\n          Activate", screens[0]);
            Assert.Contains("PanelAR", screens[0]);
            Assert.Contains("BtnQrCode [Image Button]\n          Activate", screens[1]);
            Assert.Contains("PanelQrCode", screens[1]);
            // The second BtnAR tap and the later mode swap must not create the tracker again; only
            // one create line is allowed in the whole output.
            Assert.Equal(1, TestKit.Count(output, "HiARSLAM create"));
            // Two home requests are expected here, one from the BtnHome tap and one from the
            // Escape key.
            Assert.Equal(2, TestKit.Count(output, "VeldaRex OnClickReturnHomeButton"));
        }
    }

    [Fact]
    public void MainScreen_LightSwitchesTheBackCameraTorchOnThenOff()
    {
        using (Device device = new Device())
        {
            string[] screens = device.Run("native scene 1\nwait 3\nshow\ntap BtnLight\nshow\ntap BtnLight\nshow").Split("=== screen").Skip(1).ToArray();
            // The first line of each screen section carries ", torch <state>", and the text after
            // that marker is compared, giving off, on, off across the three shows.
            Assert.Equal(new[] { "off", "on", "off" }, screens.Select(s => s.Split('\n')[0].Split(", torch ")[1]));
        }
    }

    [Fact]
    public void NoNetwork_ShowsTheTipThenRetryOrClose()
    {
        using (Device device = new Device())
        {
            // The first screen is taken while the network is still off, the second right after the
            // retry tap, and the third after a two-second wait once loading has gone through.
            string output = device.Run("network off\nnative scene 1\nframes 2\nshow\nnetwork on\ntap BtnRetry\nframes 3\nshow\nwait 2\nshow");
            string[] screens = output.Split("=== screen").Skip(1).ToArray();
            Assert.Contains("UiTips_InternetUnavailable", screens[0]);
            Assert.DoesNotContain("UiPanel_Loading", screens[0]);
            Assert.Contains("UiTips_InternetUnavailable", screens[1]);
            Assert.DoesNotContain("UiTips_InternetUnavailable", screens[2]);
            Assert.Contains("UiScene_Main", screens[2]);

            // A second run on the same Device checks the other way out: closing the tip instead of
            // retrying must send a home request.
            output = device.Run("network off\nnative scene 1\nframes 2\ntap BtnClose\nshow");
            Assert.DoesNotContain("UiTips_InternetUnavailable", TestKit.LastScreen(output));
            Assert.Contains("VeldaRex OnClickReturnHomeButton", output);
        }
    }

    [Fact]
    public void SecondStart_DownloadsOnlyWhatChangedAndCleansUpRemovedTargets()
    {
        using (Device device = new Device())
        {
            // The first run fills the cache, so the next run has nothing new to fetch.
            device.Run("native scene 1\nwait 3");
            string preview = Path.Combine(device.Files, "PreviewImages/10002.jpg");
            // The cached preview is overwritten by hand; with no version change it must survive
            // the second run.
            File.WriteAllText(preview, "stale");
            Assert.Contains("需要更新资源数量：0 Size:0B", device.Run("native scene 1\nwait 3"));
            Assert.Equal("stale", File.ReadAllText(preview));

            string list = Path.Combine(device.Data, "targets.json");
            // Both spacing forms of the version field are replaced so the bump works whichever way
            // targets.json was written.
            File.WriteAllText(list, File.ReadAllText(list).Replace("\"PreviewImageVersion\": \"1\"", "\"PreviewImageVersion\": \"2\"")
                .Replace("\"PreviewImageVersion\":\"1\"", "\"PreviewImageVersion\":\"2\""));
            var targets = LitJson.JsonMapper.ToObject(File.ReadAllText(list));
            var kept = new LitJson.JsonData();
            kept.SetJsonType(LitJson.JsonType.Array);
            // Every entry except 20001 is copied into a new array, which removes that target from
            // the server list.
            for (int i = 0; i < targets.Count; i++) if ((string)targets[i]["Id"] != "20001") kept.Add(targets[i]);
            File.WriteAllText(list, kept.ToJson());

            string output = device.Run("native scene 1\nwait 3");
            // The expected download size is the combined length of the two server-side previews,
            // formatted the same way the app logs it.
            long previews = new FileInfo(Path.Combine(device.Data, "previews/10001.jpg")).Length + new FileInfo(Path.Combine(device.Data, "previews/10002.jpg")).Length;
            Assert.Contains("需要更新资源数量：2 Size:" + Brinofen.Util.StringUtil.ByteConversion(previews), output);
            // 20001 is no longer listed, so its picture and its config line must both be removed.
            Assert.Contains("清理冗余：20001", output);
            Assert.NotEqual("stale", File.ReadAllText(preview));
            Assert.False(File.Exists(Path.Combine(device.Files, "ZalravikSlamData/Data/TargetImages/20001.jpg")));
            Assert.DoesNotContain("20001", File.ReadAllText(Path.Combine(device.Files, "TargetImageConfig")));
        }
    }

    [Fact]
    public void PermissionOff_AfterTheFirstStart_ShowsTheNoticeInsteadOfTheScanner()
    {
        using (Device device = new Device())
        {
            // A first normal start is needed because the notice is only expected after the first
            // start.
            device.Run("native scene 1\nwait 2");
            string output = device.Run("permission off\nnative scene 1\nframes 2\nshow\ntap BtnClose\nshow");
            string[] screens = output.Split("=== screen").Skip(1).ToArray();
            Assert.Contains("UiNotice_CameraJurisdictionVertical", screens[0]);
            Assert.Contains("PanelAndroid", screens[0]);
            Assert.DoesNotContain("PanelIos", screens[0]);
            // With the notice shown, no ARManager may be created.
            Assert.DoesNotContain("ARManager", screens[0]);
            Assert.DoesNotContain("UiNotice_CameraJurisdictionVertical", screens[1]);
        }
    }

    [Fact]
    public void StartNull_KeepsOrClearsTheRecognitionDataByVersion()
    {
        using (Device device = new Device())
        {
            // An empty script still runs the app's own start, which writes Version.txt and loads
            // the Main scene.
            string first = device.Run("show");
            string version = Path.Combine(device.Files, "Version.txt");
            Assert.Contains("第一次安装App", first);
            Assert.Contains("scene Main", first);
            Assert.Equal("1.0.1", File.ReadAllText(version).Trim());

            string data = Path.Combine(device.Files, "ZalravikSlamData/Data");
            // A recognition data folder is created by hand so its fate can be checked under an
            // equal and a changed version.
            Directory.CreateDirectory(data);
            string same = device.Run("show");
            Assert.Contains("当前版本号一样", same);
            Assert.True(Directory.Exists(data));

            // An older stored version makes the next run delete the recognition data and write the
            // current version again.
            File.WriteAllText(version, "1.0.0\n");
            string upgraded = device.Run("show");
            Assert.Contains("删除了创建出来的识别图", upgraded);
            Assert.Contains("scene Main", upgraded);
            Assert.False(Directory.Exists(data));
            Assert.Equal("1.0.1", File.ReadAllText(version).Trim());
        }
    }

    [Fact]
    public void UnreachableServer_LogsTheErrorAndStaysOnTheLoadingPanel()
    {
        using (Device device = new Device())
        {
            // Port 0 lets the system pick a free port; stopping the listener right away leaves
            // nothing listening there, so the server address refuses connections.
            System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string output = device.Run("native scene 1\nwait 3\nshow", server: "http://127.0.0.1:" + port);
            Assert.Contains("检测识别图更新失败", output);
            Assert.Contains("UiPanel_Loading", TestKit.LastScreen(output));
            // After the failure the app must stay on the loading panel and never reach the main
            // scene.
            Assert.DoesNotContain("UiScene_Main", TestKit.LastScreen(output));
        }
    }

    [Fact]
    public void TargetImageUpdate_CountsOnlyChangedPicturesAndAnimalPreviews()
    {
        TestKit.FreshEngine();
        TargetImageUpdate update = new GameObject("update").AddComponent<TargetImageUpdate>();
        BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
        // T builds a target with picture size 100 and preview size 10, so every expected total
        // below is a sum of those two numbers.
        TargetImageJson T(string id, string type, string tv, string pv) =>
            new TargetImageJson { Id = id, Type = type, TargetImageSize = "100", TargetImageVersion = tv, PreviewImageSize = "10", PreviewImageVersion = pv };
        // The private dictionary and list are fetched by reflection and filled in place, so
        // CalculationSize sees them without any download.
        var local = (Dictionary<string, TargetImageJson>)typeof(TargetImageUpdate).GetField("dicLocalData", flags).GetValue(update);
        var updates = (List<TargetImageJson>)typeof(TargetImageUpdate).GetField("updateList", flags).GetValue(update);
        local["a"] = T("a", "1", "1", "1");
        local["b"] = T("b", "1", "1", "1");
        // Expected sizes: a changed only its target version, 100; b changed only its preview
        // version, 10; c is new with type 1, picture plus preview, 110; d is new with type 2,
        // picture only, 100.
        updates.AddRange(new[] { T("a", "1", "2", "1"), T("b", "1", "1", "2"), T("c", "1", "1", "1"), T("d", "2", "1", "1") });
        typeof(TargetImageUpdate).GetMethod("CalculationSize", flags).Invoke(update, null);
        // 100 + 10 + 110 + 100 gives 320.
        Assert.Equal(100 + 10 + 110 + 100, (double)typeof(TargetImageUpdate).GetField("volume", flags).GetValue(update));
    }

    [Fact]
    public void DataInteraction_OnceGoneNoLongerAnswersTheModel()
    {
        TestKit.FreshEngine();
        GameObject bridge = new GameObject("DataInteraction");
        bridge.AddComponent<DataInteraction>();
        // Destroy runs at the end of a frame, so EngineHost.Frame is needed before the component
        // is really gone.
        UnityEngine.Object.Destroy(bridge);
        EngineHost.Frame();
        // Console output is redirected to catch any handler log, and put back in finally so a
        // thrown call does not leave the console redirected for later tests.
        TextWriter console = System.Console.Out;
        StringWriter log = new StringWriter();
        System.Console.SetOut(log);
        try { ModelMgr.Instance.GetModel<UserModel>().UpdateValue(Define.CLICKRETUREHOMEBUTTON, "BtnHome"); }
        finally { System.Console.SetOut(console); }
        Assert.DoesNotContain("OnClickReturnHomeButton", log.ToString());
    }

    [Fact]
    public void UIManager_OpensOnceReopensClosesShowsAndHides()
    {
        TestKit.FreshEngine();
        UIManager ui = UIManager.Instance;
        ui.CloseUIAll();
        ui.OpenUI(EnumUIType.UiPanel_QrCodeResults, "first");
        ui.OpenUI(EnumUIType.UiPanel_QrCodeResults, "second");
        TestKit.Frames(1);
        // Single throws unless exactly one Info text exists, so the second OpenUI must not have
        // made a second panel.
        UnityEngine.UI.Text Info() => Object.FindObjectsOfType<UnityEngine.UI.Text>().Single(t => t.name == "Info");
        // The text is still "first", so the repeated OpenUI kept the open panel instead of passing
        // "second" to it.
        Assert.Equal("first", Info().text);
        Assert.Equal("panel", Object.FindObjectOfType<UiPanel_QrCodeResults>().transform.parent.name);

        // OpenUIAnew, unlike OpenUI, rebuilds the panel with the new data.
        ui.OpenUIAnew(EnumUIType.UiPanel_QrCodeResults, "third");
        TestKit.Frames(1);
        Assert.Equal("third", Info().text);

        ui.HideUI(EnumUIType.UiPanel_QrCodeResults);
        // A hidden panel still counts as open, but FindObjectOfType skips inactive objects, so it
        // is not found.
        Assert.True(ui.GetIsOpenUI(EnumUIType.UiPanel_QrCodeResults));
        Assert.Null(Object.FindObjectOfType<UiPanel_QrCodeResults>());
        ui.ShowUI(EnumUIType.UiPanel_QrCodeResults);
        Assert.NotNull(Object.FindObjectOfType<UiPanel_QrCodeResults>());

        // The custom path loads a variant prefab, and the object is expected to carry that
        // prefab's name.
        ui.OpenUiCustomPath(EnumUIType.UiTips_SystemOne, "Ui/Tips/UiTips_SystemOneVertical", "toast");
        Assert.Equal("UiTips_SystemOneVertical", Object.FindObjectOfType<UiTips_SystemOne>().name);
        ui.CloseUI(EnumUIType.UiPanel_QrCodeResults);
        Assert.False(ui.GetIsOpenUI(EnumUIType.UiPanel_QrCodeResults));
        ui.CloseUIAll();
        // One frame is let pass so the destroyed objects are gone before no BaseUI may remain.
        TestKit.Frames(1);
        Assert.False(ui.GetIsOpenUI(EnumUIType.UiTips_SystemOne));
        Assert.Null(Object.FindObjectOfType<BaseUI>());
    }
}

