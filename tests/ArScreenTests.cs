/*
 * Drives the AR screen from the host side. The device tests build a text script of commands
 * (scene, wait, camera, tap, key, swipe, network, frames, show), run it on a fresh Device, and
 * read the output: Screens cuts it into one hierarchy dump per show, and Block narrows a dump to
 * one object and everything indented under it. Shown brings a target into view long enough for its
 * model to appear. The tests after the rules marker instead reset an in-process engine with
 * TestKit.FreshEngine, step frames by hand, and check audio, panel animation, paging and item
 * growth directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DG.Tweening;
using FenraTo.Audio;
using FenraTo.Data;
using FenraTo.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The AR screen's buttons (photo, save, share, animal list, story, help, rules, camera, close) and the sounds.</summary>
public class ArScreenTests
{
    /// <summary>The host opens AR mode and the camera sees the target until its model is shown.</summary>
    static string Shown(Device device, string id, int seconds = 3)
    {
        // The two-second wait lets AR mode come up before the target is in view, and camera none
        // takes it away again, so later steps run with the model shown and nothing in view. For id
        // 10001 with the default of 3, the script is: native scene 2, wait 2, camera <target of
        // 10001>, wait 3, camera none.
        return "native scene 2\nwait 2\ncamera " + device.Target(id) + "\nwait " + seconds + "\ncamera none\n";
    }

    static string[] Screens(string output)
    {
        // Text before the first marker is dropped, and each piece is cut at its end marker, so a
        // dump begins right after "=== screen" (hence the leading space expected before the screen
        // size). A piece with no end marker makes Substring throw, which fails the test.
        return output.Split("=== screen").Skip(1).Select(s => s.Substring(0, s.IndexOf("=== end", StringComparison.Ordinal))).ToArray();
    }

    /// <summary>The line starting with head (after its indent) and every line below it in the hierarchy.</summary>
    static string Block(string screen, string head)
    {
        string[] lines = screen.Split('\n');
        // Only the first line whose unindented text starts with head counts, so a head shared by
        // two objects picks the upper one.
        int i = Array.FindIndex(lines, l => l.TrimStart().StartsWith(head, StringComparison.Ordinal));
        // An empty result makes Contains assertions on it fail and DoesNotContain assertions pass.
        if (i < 0) return "";
        int indent = lines[i].Length - lines[i].TrimStart().Length;
        // The head line is always kept, and lines follow while they are indented deeper than it.
        // With the head at 4 spaces, lines at 6 or more are kept and the next line at 4 spaces, or
        // an empty line, ends the block.
        return string.Join("\n", lines.Skip(i).TakeWhile((l, k) => k == 0 || l.Length - l.TrimStart().Length > indent));
    }

    [Fact]
    public void Photo_SoundShotSaveCloseAndBack()
    {
        using Device device = new Device();
        // The first BtnClose is spent on the guide that follows a first recognition (the
        // camera-switch test needs a second one to leave AR). The shows give s[0] right after the
        // shot, s[1] a second later, s[2] after saving, s[3] one frame after closing a second
        // shot, s[4] a second after that, and s[5] after Escape closes a third shot.
        string output = device.Run(Shown(device, "10001") + "tap BtnClose\nwait 1\n"
            + "tap BtnPictures\nshow\nwait 1\nshow\n"
            + "tap BtnSava\nwait 1\nshow\n"
            + "tap BtnPictures\nwait 1\ntap BtnClose\nframes 1\nshow\nwait 1\nshow\n"
            + "tap BtnPictures\nwait 1\nkey Escape\nwait 1\nshow\n");
        string[] s = Screens(output);
        // The shutter sound exists at the instant of the shot and is gone a second later, once the
        // effect has played out.
        Assert.Contains("Audio/Camera [AudioPlay AudioSource]", s[0]);
        Assert.DoesNotContain("Audio/Camera", s[1]);
        Assert.Contains("UiPanel_Photo [UiPanel_Photo]", s[1]);
        Assert.Contains("UiPanel_SavePhoto [UiPanel_SavePhoto]", s[1]);

        // Exactly one file may land in the gallery folder: the save tap writes the photo once.
        string photo = Assert.Single(Directory.GetFiles(Path.Combine(device.Storage, "DCIM", "Camera")));
        // A fixed prefix, then fourteen digits.
        Assert.Matches(@"^Veldarex_\d{14}\.png$", Path.GetFileName(photo));
        // The first four bytes of the PNG signature: the photo is stored as PNG, while the shared
        // copy in the next test is JPEG.
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(photo).Take(4));
        Assert.Contains("text=\"保存照片成功\"", s[2]);
        Assert.DoesNotContain("UiPanel_Photo [", s[2]);

        // One frame after BtnClose the save panel is gone but the photo panel is still there. It
        // disappears only by s[4], so closing the photo panel takes time.
        Assert.DoesNotContain("UiPanel_SavePhoto [", s[3]);
        Assert.Contains("UiPanel_Photo [UiPanel_Photo]", s[3]);
        Assert.DoesNotContain("UiPanel_Photo [", s[4]);
        Assert.DoesNotContain("UiPanel_Photo [", s[5]);
        Assert.DoesNotContain("UiPanel_SavePhoto [", s[5]);
        // Escape shuts both photo panels and leaves the AR screen itself open.
        Assert.Contains("UiScene_AR [UiScene_AR]", s[5]);
    }

    [Fact]
    public void Photo_AfterTheScreenTurnsIsSavedAtTheNewSize()
    {
        using Device device = new Device();
        // Target 20001 opens the portrait red-envelope scene. After a shot, the photo and the AR
        // screen are closed, then 10001 brings up the landscape scene, whose saved shot must match
        // the new orientation, not the earlier portrait one.
        device.Run(Shown(device, "20001", 4) + "tap BtnPictures\nwait 1\ntap BtnClose\nwait 1\ntap BtnClose\nwait 1\n"
            + "camera " + device.Target("10001") + "\nwait 3\ncamera none\ntap BtnClose\nwait 1\ntap BtnPictures\nwait 1\ntap BtnSava\nwait 1\n");
        // The 2x2 size is a placeholder: LoadImage resizes the texture to the file's own
        // dimensions.
        Texture2D photo = new Texture2D(2, 2);
        photo.LoadImage(File.ReadAllBytes(Assert.Single(Directory.GetFiles(Path.Combine(device.Storage, "DCIM", "Camera")))));
        Assert.Equal((1920, 1080), (photo.width, photo.height));   // landscape, though the first shot was portrait
    }

    [Fact]
    public void Share_VerticalShotSharesOnEachPlatformAndBackCancels_FailedSaveSaysSo()
    {
        using Device device = new Device();
        Directory.CreateDirectory(device.Storage);
        // A plain file named DCIM sits where the gallery folder must be created, so the later save
        // fails and the failure text is expected.
        File.WriteAllText(Path.Combine(device.Storage, "DCIM"), "");   // photos cannot be saved
        // s[0] shows the share panel, s[1] follows Escape, and s[2] follows the first platform
        // button. The second platform button gets no show, and s[3] follows the failed save.
        string output = device.Run(Shown(device, "20001", 4)
            + "tap BtnPictures\nwait 1\ntap BtnShare\nwait 1\nshow\n"
            + "key Escape\nwait 1\nshow\n"
            + "tap BtnShare\nwait 1\ntap BtnWechat\nwait 1\nshow\n"
            + "tap BtnShare\nwait 1\ntap BtnSinaweibo\nwait 1\n"
            + "tap BtnSava\nwait 1\nshow\n");
        string[] s = Screens(output);
        // The dump prints each object as name [components]; the vertical panels carry the same
        // components as their landscape counterparts.
        Assert.Contains("UiPanel_PhotoVertical [UiPanel_Photo]", s[0]);
        Assert.Contains("UiPanel_ShareVertical [UiPanel_Share]", s[0]);
        // Escape closes only the share panel; the photo panel and the vertical AR screen stay.
        Assert.DoesNotContain("UiPanel_Share", s[1]);
        Assert.Contains("UiPanel_PhotoVertical [UiPanel_Photo]", s[1]);
        Assert.Contains("UIScene_ARVertical [UiScene_AR]", s[1]);
        Assert.DoesNotContain("UiPanel_Share", s[2]);

        string shared = Path.Combine(device.Files, "ShareImage.png");
        // One host share call per platform button, with codes 3 and 5, each passing the same image
        // path under the device's files folder.
        Assert.Equal(2, TestKit.Count(output, "VeldaRex OnShare "));
        Assert.Contains("VeldaRex OnShare 3 " + shared + "\n", output);
        Assert.Contains("VeldaRex OnShare 5 " + shared + "\n", output);
        // The shared image starts with the JPEG marker bytes and is written even though the
        // gallery folder cannot be created.
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(shared).Take(2));
        Assert.Contains("text=\"保存照片失败\"", s[3]);
    }

    [Fact]
    public void AnimalList_PagesSwipeSwitchSameCloseBackAndNoNetwork()
    {
        using Device device = new Device();
        // Current page and highlight follow the shown animal, 10002, on page 2. The 320 px swipe
        // moves one page back. Picking 10001 switches the model, and picking it again is the
        // same-animal case. The list is then shut once by BtnClose and once by Escape, and finally
        // opened with the network off.
        string output = device.Run(Shown(device, "10002") + "tap BtnClose\nwait 1\n"
            + "tap BtnAnimalList\nwait 1\nshow\n"
            + "swipe Items 320\nwait 1\nshow\n"
            + "tap 10001\nwait 2\nshow\n"
            + "tap BtnAnimalList\nwait 1\ntap 10001\nwait 1\nshow\n"
            + "tap BtnAnimalList\nwait 1\ntap BtnClose\nframes 1\nshow\n"
            + "tap BtnAnimalList\nwait 1\nkey Escape\nframes 1\nshow\n"
            + "network off\ntap BtnAnimalList\nwait 1\nshow\n");
        string[] s = Screens(output);
        // The backdrop behind the list is dimmed to 0.6 alpha.
        Assert.Contains("Mask [Image] alpha=0.6", s[0]);
        Assert.Contains("text=\"2/2\"", s[0]);
        Assert.Contains("Highlight", Block(s[0], "10002 [Image"));
        Assert.DoesNotContain("Highlight", Block(s[0], "10001 [Image"));
        Assert.Contains("text=\"1/2\"", s[1]);
        Assert.Contains("Highlight", Block(s[1], "10001 [Image"));
        Assert.DoesNotContain("Highlight", Block(s[1], "10002 [Image"));

        Assert.DoesNotContain("UiPanel_AnimalList", s[2]);
        Assert.Contains("10001 [Animator", Block(s[2], "ModelController"));
        Assert.DoesNotContain("10002 [Animator", Block(s[2], "ModelController"));
        Assert.DoesNotContain("UiPanel_AnimalList", s[3]);
        Assert.Contains("10001 [Animator", Block(s[3], "ModelController"));
        // A single tracking log for both picks of 10001: choosing the animal already shown does
        // not load it again.
        Assert.Equal(1, TestKit.Count(output, "ARManager/OnTrackingFound/Name:10001"));
        for (int i = 4; i <= 5; i++)
        {
            Assert.DoesNotContain("UiPanel_AnimalList", s[i]);
            Assert.Contains("UiScene_AR [UiScene_AR]", s[i]);
        }
        Assert.DoesNotContain("UiPanel_AnimalList", s[6]);
        // With the network off, the list does not open and a no-network notice is shown instead.
        Assert.Contains("text=\"网络连接不可用\"", s[6]);
    }

    [Fact]
    public void StoryRulesAndHelp_ReachTheHostAndGuideClosesAfterItsAnimation()
    {
        using Device device = new Device();
        // The story and rules taps come before the guide is closed. The host should log the story
        // call with the animal's Chinese name and the rules page call with 1. BtnHelp then reopens
        // the guide: s[1], two frames after BtnClose, still shows it, and s[2], a second later,
        // does not.
        string output = device.Run(Shown(device, "10001")
            + "tap BtnListenStory\ntap BtnActivityRules\n"
            + "tap BtnClose\nwait 1\ntap BtnHelp\nwait 1\nshow\n"
            + "tap BtnClose\nframes 2\nshow\nwait 1\nshow\n"
            + "network off\ntap BtnActivityRules\nwait 1\nshow\n");
        string[] s = Screens(output);
        Assert.Equal(1, TestKit.Count(output, "VeldaRex OnCLickListenStory 大熊猫\n"));
        Assert.Equal(1, TestKit.Count(output, "VeldaRex OnOpenWebview 1\n"));
        Assert.Contains("UiNotice_Guide [UiNotice_Guide]", s[0]);
        Assert.Contains("UiNotice_Guide [UiNotice_Guide]", s[1]);
        Assert.DoesNotContain("UiNotice_Guide", s[2]);
        Assert.Contains("text=\"网络连接不可用\"", s[3]);
    }

    [Fact]
    public void SwitchCamera_TogglesTheBackgroundAndClosingReturnsToTheBackCamera()
    {
        using Device device = new Device();
        string output = device.Run(Shown(device, "10001")
            + "tap BtnSwitchCamera\nshow\ntap BtnSwitchCamera\nshow\ntap BtnSwitchCamera\nshow\n"
            + "tap BtnClose\nwait 1\ntap BtnClose\nwait 1\nshow\n");
        string[] s = Screens(output);
        // Takes the background attribute of the AR camera's block in each dump; a dump without it
        // yields an empty string and breaks the sequence check.
        string[] seen = s.Select(x => Regex.Match(Block(x, "ARCamera"), "background=\"([^\"]*)\"").Groups[1].Value).ToArray();
        // Three switches alternate front, back, front. Leaving AR (guide, then AR screen) restores
        // the back camera for the fourth dump.
        Assert.Equal(new[] { "Front Camera", "Back Camera", "Front Camera", "Back Camera" }, seen);
        Assert.Contains("UiScene_Main [", s[3]);
    }

    [Fact]
    public void CloseAr_BackToPortraitMainWithoutModelAndRecognitionResumes_BackWaitsForTheGuide()
    {
        using Device device = new Device();
        // With the guide up, Escape only closes the guide (s[0]). BtnClose then leaves AR (s[1]),
        // a new target re-enters it (s[2]), and Escape, with no guide this time, leaves again
        // (s[3]).
        string output = device.Run(Shown(device, "10001")
            + "key Escape\nwait 1\nshow\n"
            + "tap BtnClose\nwait 1\nshow\n"
            + "camera " + device.Target("10002") + "\nwait 3\ncamera none\nshow\n"
            + "key Escape\nwait 1\nshow\n");
        string[] s = Screens(output);
        Assert.Contains("UiScene_AR [UiScene_AR]", s[0]);
        Assert.DoesNotContain("UiNotice_Guide", s[0]);
        foreach (int i in new[] { 1, 3 })
        {
            // Each dump opens with the screen size and orientation; leaving AR must restore the
            // 1080x1920 portrait main screen.
            Assert.StartsWith(" 1080x1920 Portrait", s[i]);
            Assert.Contains("UiScene_Main [", s[i]);
            Assert.DoesNotContain("UiScene_AR", s[i]);
            Assert.DoesNotContain("[Animator", Block(s[i], "ModelController"));
        }
        Assert.Contains("UiScene_AR [UiScene_AR]", s[2]);
        Assert.Contains("10002 [Animator", Block(s[2], "ModelController"));
    }

    [Fact]
    public void Sounds_EachEffectIsCreatedPlaysAndGoes()
    {
        using Device device = new Device();
        // Scene 1 starts outside AR, so the light and AR buttons play their own sounds. Ten shows,
        // three frames apart, sample the scan sound while a target is in view, and two seconds
        // after it leaves nothing remains.
        string output = device.Run("native scene 1\nwait 3\ntap BtnLight\nshow\ntap BtnAR\nshow\nwait 1\nshow\n"
            + "camera " + device.Target("10001") + "\n" + string.Concat(Enumerable.Repeat("frames 3\nshow\n", 10)) + "camera none\nwait 2\nshow\n");
        string[] s = Screens(output);
        // The leading newline ties the match to an unindented line, so only top-level sound
        // objects count.
        Assert.Contains("\nAudio/light [AudioPlay AudioSource]", s[0]);
        Assert.Contains("\nAudio/ClickButton [AudioPlay AudioSource]", s[1]);
        Assert.DoesNotContain("\nAudio/", s[2]);
        Assert.Contains(s.Skip(3), x => x.Contains("\nAudio/Scanning [AudioPlay AudioSource]"));
        Assert.DoesNotContain("\nAudio/", s.Last());
    }

    // ---- rules (in-process engine) ----

    [Fact]
    public void AudioManager_DuplicateIdsRefusedIdsAndCloseAll()
    {
        TestKit.FreshEngine();
        AudioManager manager = AudioManager.Instance;
        AudioPlay camera = manager.CreateForResources(EnumAudioType.Effect, AudioPath.CAMERA);
        // Asking again for an id already in use returns the same object rather than a second
        // source.
        Assert.Same(camera, manager.CreateForResources(EnumAudioType.Effect, AudioPath.CAMERA));
        // A source registered directly under LIGHT blocks the manager from creating that id; the
        // All type is refused as a creation type.
        BaseAudio.Instance.Add(EnumAudioType.Effect, AudioPath.LIGHT, new GameObject("x").AddComponent<AudioSource>());
        Assert.Null(manager.CreateForResources(EnumAudioType.Effect, AudioPath.LIGHT));
        Assert.Null(manager.CreateForResources(EnumAudioType.All, "Audio/ClickButton"));

        AudioPlay loop = manager.CreateForResources(EnumAudioType.Background, AudioPath.SCANING, null, true);
        loop.Play();
        camera.Play();
        manager.CloseAll();
        TestKit.Frames(1);
        // After CloseAll and one frame, both references compare equal to null through Unity's
        // overloaded equality for destroyed objects.
        Assert.True(camera == null && loop == null);
        AudioPlay again = manager.CreateForResources(EnumAudioType.Effect, AudioPath.CAMERA);
        Assert.NotNull(again);
        // Closing frees the ids: CAMERA can be created again, and SCANING can be registered anew
        // under the background type.
        Assert.True(BaseAudio.Instance.Add(EnumAudioType.Background, AudioPath.SCANING, again.Audio));
    }

    [Fact]
    public void AudioPlay_EndsAtClipLengthAndChangeTimeAtTheEnd()
    {
        TestKit.FreshEngine();
        List<bool> finished = new List<bool>();
        // The fifth argument is true, and the callback records the end flag of each report.
        AudioPlay play = AudioManager.Instance.CreateForResources(EnumAudioType.Effect, AudioPath.CAMERA, null, false, true, (t, p, end) => finished.Add(end));
        play.Play();
        Assert.True(play.Audio.isPlaying);
        // Frames are counted at 30 per second: for a one-second clip this steps 29 frames, one
        // short of the end, so no end report and the object still exists.
        TestKit.Frames((int)(play.Time * 30) - 1);
        Assert.DoesNotContain(true, finished);
        Assert.True(play != null);
        // Three more frames pass the end: exactly one end report, and the object is destroyed.
        TestKit.Frames(3);
        Assert.True(finished.Last());
        Assert.Single(finished, true);
        Assert.True(play == null);

        AudioPlay loop = AudioManager.Instance.CreateForResources(EnumAudioType.Effect, AudioPath.LIGHT, null, true, true);
        loop.Play();
        // ChangeTime takes a fraction of the clip: 0.5 sets playback to half the clip length.
        loop.ChangeTime(0.5f);
        Assert.Equal(loop.Time / 2, loop.Audio.time, 3);
        // For a looping sound the fraction 1 lands back at 0, and a frame later it is still alive
        // and playing.
        loop.ChangeTime(1);
        Assert.Equal(0, loop.Audio.time);
        TestKit.Frames(1);
        Assert.True(loop != null && loop.Audio.isPlaying);

        finished.Clear();
        // Non-looping with the fifth argument false: jumping past the end reports the end once,
        // stops playback and keeps the object.
        AudioPlay kept = AudioManager.Instance.CreateForResources(EnumAudioType.Effect, AudioPath.SCANING, null, false, false, (t, p, end) => finished.Add(end));
        kept.Play();
        kept.ChangeTime(2);
        TestKit.Frames(1);
        Assert.Equal(new[] { true }, finished);
        Assert.True(kept != null);
        Assert.False(kept.Audio.isPlaying);

        // Replay sounds the kept sound again from its start, to its end once more
        kept.Replay();
        Assert.True(kept.Audio.isPlaying);
        // Frames cover the clip length plus two, so the replay must produce its own second end
        // report.
        TestKit.Frames((int)(kept.Time * 30) + 2);
        Assert.Equal(new[] { true, true }, finished.Where(end => end));
    }

    [Fact]
    public void BaseAudio_OffMutesAndVolumePersistAndReachPlayingSources()
    {
        TestKit.FreshEngine();
        AudioManager.Instance.SetAllVolume(EnumAudioType.Effect, 0.4f);   // no effect plays yet: kept all the same
        Assert.Equal(0.4f, PlayerPrefs.GetFloat(AudioDefines.EFFECTAUDIOVOLUME));
        // Muting stores 1 under the effect on/off key, and a source created afterwards starts
        // muted.
        AudioManager.Instance.CloseAllVolume(EnumAudioType.Effect);
        AudioPlay play = AudioManager.Instance.CreateForResources(EnumAudioType.Effect, AudioPath.CAMERA, null, true);
        play.Play();
        Assert.True(play.Audio.mute);
        Assert.Equal(1, PlayerPrefs.GetInt(AudioDefines.ISOPENEFFECTAUDIO));

        // Setting a volume unmutes the playing effect, applies the level to it and stores it.
        AudioManager.Instance.SetAllVolume(EnumAudioType.Effect, 0.5f);
        Assert.False(play.Audio.mute);
        Assert.Equal(0.5f, play.Audio.volume);
        Assert.Equal(0.5f, PlayerPrefs.GetFloat(AudioDefines.EFFECTAUDIOVOLUME));

        // nothing in the background plays: the settings are kept all the same
        AudioManager.Instance.SetAllVolume(EnumAudioType.Background, 0.3f);
        AudioManager.Instance.CloseAllVolume(EnumAudioType.Background);
        Assert.Equal(0.3f, PlayerPrefs.GetFloat(AudioDefines.BACKGROUNDAUDINVOLUME));
        AudioPlay music = AudioManager.Instance.CreateForResources(EnumAudioType.Background, AudioPath.SCANING);
        music.Play();
        // The background level and mute set earlier, with no background sound playing, reach a
        // source created later.
        Assert.Equal(0.3f, music.Audio.volume);
        Assert.True(music.Audio.mute);
    }

    [Fact]
    public void UIAnimation_OpenAndCloseCallbacks()
    {
        TestKit.FreshEngine();
        List<EnumUIAnimationType> seen = new List<EnumUIAnimationType>();
        GameObject panel = new GameObject("Panel");
        UIAnimation scale = panel.AddComponent<UIAnimation>();
        scale.CloseUIAnimation();   // never opened: nothing
        // The centre-scale style starts from zero scale and runs 0.2 s linearly.
        scale.OpenUIAnimation(PanelShouStyle.CenterScaleBigNomal, 0.2f, Ease.Linear, seen.Add);
        Assert.Equal(Vector3.zero, panel.transform.localScale);
        // Seven frames at 30 per second is about 0.23 s, just past 0.2 s, so the open has
        // completed and reached full scale.
        TestKit.Frames(7);
        Assert.Equal(new[] { EnumUIAnimationType.OpenComplete }, seen);
        Assert.Equal(Vector3.one, panel.transform.localScale);
        scale.CloseUIAnimation();
        // Four frames (about 0.13 s) are not enough to finish closing; three more complete it and
        // report CloseComplete.
        TestKit.Frames(4);
        Assert.Single(seen);
        TestKit.Frames(3);
        Assert.Equal(new[] { EnumUIAnimationType.OpenComplete, EnumUIAnimationType.CloseComplete }, seen);
        Assert.Equal(Vector3.zero, panel.transform.localScale);

        seen.Clear();
        GameObject sheet = new GameObject("Sheet");
        UIAnimation slide = sheet.AddComponent<UIAnimation>();
        // The overload without duration or ease starts the sheet 1000 units below its rest
        // position and brings it home within seven frames.
        slide.OpenUIAnimation(PanelShouStyle.TopToSlide, seen.Add);
        Assert.Equal(-1000, sheet.transform.localPosition.y);
        TestKit.Frames(7);
        Assert.Equal(0, sheet.transform.localPosition.y, 3);
        slide.CloseUIAnimation();
        TestKit.Frames(7);
        Assert.Equal(new[] { EnumUIAnimationType.OpenComplete, EnumUIAnimationType.CloseComplete }, seen);
        Assert.Equal(-1000, sheet.transform.localPosition.y, 3);
    }

    [Fact]
    public void PageView_PageFromContentPositionPublishedOnChangeAndSnaps()
    {
        TestKit.FreshEngine();
        UserModel model = ModelMgr.Instance.GetModel<UserModel>();
        List<int> pages = new List<int>();
        // Only CurrentPage updates are recorded; other keys on the shared user model are ignored.
        EventHandler<ValueUpdateEvenArgs> listen = (o, v) => { if (v.key == "CurrentPage") pages.Add((int)v.newValue); };
        model.valueUpdateEvent += listen;
        try
        {
            GameObject items = new GameObject("Items", typeof(RectTransform));
            RectTransform content = new GameObject("Viewport", typeof(RectTransform)).GetComponent<RectTransform>();
            content.SetParent(items.transform);
            items.AddComponent<ScrollRect>().content = content;
            PageView view = items.AddComponent<PageView>();
            view.content = content;
            // The page is round((offset - 640) / 320) + 1, with offset being minus the content's
            // x.
            content.localPosition = new Vector3(-1200, 0, 0);   // (1200-640)/320 = 1.75 -> page 3
            TestKit.Frames(2);
            // Offset 640 gives 0, so page 1.
            content.localPosition = new Vector3(-640, 0, 0);
            TestKit.Frames(1);
            content.localPosition = new Vector3(-1070, 0, 0);   // 1.34 -> page 2
            TestKit.Frames(1);
            // Each position change is published once, in the frame it is seen.
            Assert.Equal(new[] { 3, 1, 2 }, pages);

            // Null event data is accepted; ending the drag starts the snap.
            view.OnBeginDrag(null);
            view.OnEndDrag(null);
            TestKit.Frames(60 + 150);
            // After the snap, the content rests at -960, that is 640 + 320, the position for page
            // 2 of the last position (-1070).
            Assert.Equal(-960, content.localPosition.x, 0);
        }
        finally { model.valueUpdateEvent -= listen; }
    }

    [Fact]
    public void ScorllRectUISelect_GrowsNearTheCentreAndHighlightsItsPage()
    {
        TestKit.FreshEngine();
        UserModel model = ModelMgr.Instance.GetModel<UserModel>();
        Transform viewport = new GameObject("Viewport", typeof(RectTransform)).transform;
        RectTransform item = new GameObject("Item", typeof(RectTransform)).GetComponent<RectTransform>();
        item.SetParent(viewport);
        item.sizeDelta = new Vector2(300, 532);
        GameObject highlight = new GameObject("Highlight");
        highlight.transform.SetParent(item);
        highlight.SetActive(false);
        // ID 1 is highlighted on page 2, as the CurrentPage checks below show.
        item.gameObject.AddComponent<ScorllRectUISelect>().ID = 1;
        TestKit.Frames(1);

        float[] xs = { -950, -800, -1100, -1250, -500 };       // offsets 0, -150, 150, 300, -450
        // Growth is 100 at the centre, 50 at 150 px either side and 0 from 300 px out, applied
        // equally to width and height.
        float[] growth = { 100, 50, 50, 0, 0 };
        for (int i = 0; i < xs.Length; i++)
        {
            viewport.localPosition = new Vector3(xs[i], 0, 0);
            TestKit.Frames(1);
            Assert.Equal(new Vector2(300 + growth[i], 532 + growth[i]), item.sizeDelta);
        }

        model.UpdateValue("CurrentPage", 2);
        Assert.True(highlight.activeSelf);
        model.UpdateValue("CurrentPage", 3);
        Assert.False(highlight.activeSelf);
        // Unity's Destroy is deferred to the end of the frame, so a frame is stepped for the
        // removal to take effect.
        UnityEngine.Object.Destroy(item.gameObject);
        TestKit.Frames(1);
    }
}
