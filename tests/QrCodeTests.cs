/*
 * Checks QR reading both end to end and in isolation. Device scripts drive the player through live
 * scans, the host's return and gallery picks, and the test reads back the printed log and screen
 * dumps. Reflection calls the reader component's private scaling and decoding methods on synthetic
 * textures. Every code comes from QrTexture, and QrPicture saves one as a PNG under the device
 * root so a script can point the camera or the picker at it. Screens are found by splitting the
 * output on the "=== screen" marker, so the number and order of show commands decide which index
 * holds what.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using ZXing;
using ZXing.QrCode;

/// <summary>QR codes: live camera scanning (and the host's return to it), gallery pictures, and the decode rules they rest on.</summary>
public class QrCodeTests
{
    const string Start = "native scene 1\nwait 5\n";
    const string Failed = "text=\"图片解码失败！\"";
    const string Json = "{\"ticket\":42}";

    /// <summary>A texture of w x h pixels in the background colour with a size x size QR code of text at (x, y) from the top left.</summary>
    static Texture2D QrTexture(string text, int w, int h, int x, int y, int size, Color32 ink, Color32 paper, int noise = 0)
    {
        // The writer renders the code, quiet zone included, into a BitMatrix indexed [x, y]; only
        // its size x size corner is read below, so a size of 0 draws no code at all.
        var matrix = new QRCodeWriter().encode(text, BarcodeFormat.QR_CODE, size, size);
        // Fixed seed: the noisy pictures, and so the size of their PNG files, come out the same on
        // every run.
        var random = new System.Random(1);
        Color32[] pixels = new Color32[w * h];
        for (int row = 0; row < h; row++)
            for (int col = 0; col < w; col++)
            {
                bool dark = col >= x && col < x + size && row >= y && row < y + size && matrix[col - x, row - y];
                Color32 c = dark ? ink : paper;
                // Next(-noise, noise) gives -noise up to noise - 1, and the same offset goes to
                // all three channels, so noise shifts brightness without adding hue.
                int n = noise == 0 ? 0 : random.Next(-noise, noise);
                // Unity stores rows bottom first, so top row 0 lands at (h - 1) * w + col; for h =
                // 300 that is array row 299. Clamp keeps noisy channels within 0..255.
                pixels[(h - 1 - row) * w + col] = new Color32((byte)Math.Clamp(c.r + n, 0, 255), (byte)Math.Clamp(c.g + n, 0, 255), (byte)Math.Clamp(c.b + n, 0, 255), 255);
            }
        Texture2D texture = new Texture2D(w, h);
        texture.SetPixels32(pixels);
        return texture;
    }

    static readonly Color32 Black = new Color32(0, 0, 0, 255), White = new Color32(255, 255, 255, 255);

    static string QrPicture(Device device, string text, int size = 300, int noise = 0)
    {
        string file = Path.Combine(device.Root, text + ".png");
        File.WriteAllBytes(file, QrTexture(text, size, size, 0, 0, size, Black, White, noise).EncodeToPNG());
        return file;
    }

    /// <summary>
    /// Ordinal index of the first match, or -1 when absent; tests compare these to check the order
    /// of log lines.
    /// </summary>
    static int At(string output, string text) { return output.IndexOf(text, StringComparison.Ordinal); }

    [Fact]
    public void LiveScan_ReadsOnceUntilTheHostReturns()
    {
        using (Device device = new Device())
        {
            string output = device.Run(Start + "camera " + QrPicture(device, Json) + "\n"
                + string.Concat(System.Linq.Enumerable.Repeat("frames 6\nshow\n", 15)) + "wait 3\nshow\nnative return\nframes 1\nshow\nwait 3");
            int back = At(output, "DataInteraction returnToAR");
            Assert.True(back > 0, output);
            Assert.Contains("Audio/Scanning [AudioPlay AudioSource]", output);
            // Fifteen rounds of six frames with the code in view still log only one read before
            // the return.
            Assert.Equal(1, TestKit.Count(output.Substring(0, back), "VeldaRex OnQrCode " + Json + "\n"));
            Assert.DoesNotContain("UiScene_Main [", TestKit.LastScreen(output.Substring(0, back)));
            // Adding 7, the length of "=== end", keeps the first dump finished after the return,
            // so LastScreen gives the show right after it.
            Assert.Contains("UiScene_Main [", TestKit.LastScreen(output.Substring(0, output.IndexOf("=== end", back) + 7)));
            Assert.Equal(1, TestKit.Count(output.Substring(back), "VeldaRex OnQrCode " + Json + "\n"));
        }
    }

    [Fact]
    public void LiveScan_OffInArModeOnAgainWithBtnQrCode()
    {
        using (Device device = new Device())
        {
            string qr = QrPicture(device, "AR-2");
            string output = device.Run("native scene 2\nwait 5\ncamera " + qr + "\nwait 4\nshow\ntap BtnQrCode\nwait 3\n"
                + "camera none\nnative return\ntap BtnAR\ncamera " + qr + "\nwait 4\nshow");
            Assert.Equal(1, TestKit.Count(output, "VeldaRex OnQrCode AR-2\n"));
            // The read comes after the first screen, so nothing was read during the first wait in
            // AR mode.
            Assert.True(At(output, "VeldaRex OnQrCode") > At(output, "=== screen"), output);
            Assert.Contains("PanelAR", TestKit.LastScreen(output));
        }
    }

    [Fact]
    public void GalleryPicture_OverHalfAMegabyte_OpensResultsAndCloseResumesScanning()
    {
        using (Device device = new Device())
        {
            string big = QrPicture(device, Json, 1000, 40);
            // Noise at 1000 x 1000 px keeps PNG compression from shrinking the file, so it really
            // passes 512 KB.
            Assert.True(new FileInfo(big).Length > 512 * 1024);
            string output = device.Run(Start + "pick " + big + "\ntap BtnSelectPhoto\ncamera " + QrPicture(device, "LIVE-3")
                + "\nwait 3\nshow\ntap BtnClose\nshow\nwait 3");
            // Element 0 holds the text before the first marker, so two shows give three elements.
            string[] screens = output.Split("=== screen");
            Assert.Equal(3, screens.Length);
            Assert.Contains("Info [Text] text=\"" + Json + "\"", screens[1]);
            Assert.DoesNotContain("UiScene_Main [", screens[1]);
            Assert.DoesNotContain("PanelMask", screens[1]);
            Assert.Equal(1, TestKit.Count(output, "VeldaRex OnQrCode " + Json + "\n"));
            Assert.DoesNotContain("VeldaRex OnQrCode LIVE-3", screens[1]);
            Assert.Contains("UiScene_Main [", screens[2]);
            Assert.DoesNotContain("UiPanel_QrCodeResults", screens[2]);
            Assert.Contains("VeldaRex OnQrCode LIVE-3\n", screens[2]);
        }
    }

    [Fact]
    public void GalleryPicture_CancelledOrWithoutCode_ToastsAndResumes()
    {
        using (Device device = new Device())
        {
            string output = device.Run(Start + "pick none\ntap BtnSelectPhoto\nframes 1\nshow\ncamera " + QrPicture(device, "LIVE-4")
                + "\nwait 3\ncamera none\nnative return\npick " + device.Target("10001") + "\ntap BtnSelectPhoto\nframes 1\nshow\n"
                + "pick " + QrPicture(device, "GALLERY-4") + "\ntap BtnSelectPhoto\nwait 1\nshow");
            // Each piece runs up to the next show, so screens[1] also holds the live scan that
            // follows the cancelled pick, and a device file without a code must give the same
            // toast.
            string[] screens = output.Split("=== screen");
            Assert.Equal(4, screens.Length);
            Assert.Contains(Failed, screens[1]);
            Assert.DoesNotContain("PanelMask", screens[1]);
            Assert.Contains("VeldaRex OnQrCode LIVE-4\n", screens[1]);
            Assert.Contains(Failed, screens[2]);
            Assert.DoesNotContain("UiTips_SystemOneVertical", screens[3]);
            Assert.Contains("Info [Text] text=\"GALLERY-4\"", screens[3]);
        }
    }

    static object Call(string method, params object[] args)
    {
        // A new component on a new GameObject for each call, so no state passes between calls; the
        // method is private and found by reflection.
        ImageQRcode reader = new GameObject("reader").AddComponent<ImageQRcode>();
        return typeof(ImageQRcode).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(reader, args);
    }

    [Fact]
    public void ScaleTexture_SamplesUprightAndKeepsTheCodeReadable()
    {
        TestKit.FreshEngine();
        // A wide picture: the code fills its left 800 x 800, a black bar lies along the bottom right.
        Texture2D source = QrTexture("SCALED-5", 1100, 800, 0, 0, 800, Black, White);
        for (int x = 900; x < 1100; x++) for (int y = 0; y < 100; y++) source.SetPixel(x, y, Black);

        Texture2D scaled = (Texture2D)Call("ScaleTexture", source, 512, 512);
        Assert.Equal(512, scaled.width);
        Assert.Equal(512, scaled.height);
        Color32[] pixels = scaled.GetPixels32();
        // GetPixels32 is bottom row first: index 512 + 500 is row 1, column 500, about 98% across
        // and past source x 900, so it lies in the bar and must be black; a sample taken upside
        // down would land on white paper.
        Assert.Equal(0, pixels[512 + 500].r);
        Assert.Equal(255, pixels[511 * 512 + 500].r);
        Assert.Equal("SCALED-5", Call("DecodeFromImage", scaled));
    }

    [Fact]
    public void DecodeFromImage_WeighsColoursToLuminanceAndGivesNullWithoutCode()
    {
        TestKit.FreshEngine();
        // Red ink is darker than the green paper only by weighted luminance (by red alone it is lighter).
        Texture2D coloured = QrTexture("COLOUR-6", 360, 240, 100, 20, 200, new Color32(200, 0, 0, 255), new Color32(120, 230, 120, 255));
        Assert.Equal("COLOUR-6", Call("DecodeFromImage", coloured));
        // Size 0 draws no code, so the noisy blank picture must give null.
        Assert.Null(Call("DecodeFromImage", QrTexture("x", 360, 240, 0, 0, 0, Black, White, 60)));
    }
}
