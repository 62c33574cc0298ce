// Stand-in for the Unity flavour of ZXing.Net: Color32LuminanceSource and BarcodeReader taking
// UnityEngine.Color32[] pixels (bottom row first, as Unity keeps them); decoding is ZXing.Net's.
using UnityEngine;

namespace ZXing
{
    /// <summary>Luminance of Color32 pixels, rows flipped to top-first as ZXing expects (alpha ignored).</summary>
    public class Color32LuminanceSource : BaseLuminanceSource
    {
        public Color32LuminanceSource(Color32[] color32s, int width, int height) : base(width, height)
        {
            for (int y = 0; y < height; y++)
            {
                int src = (height - 1 - y) * width, dst = y * width;
                for (int x = 0; x < width; x++)
                {
                    Color32 c = color32s[src + x];
                    luminances[dst + x] = (byte)((RChannelWeight * c.r + GChannelWeight * c.g + BChannelWeight * c.b) >> ChannelWeight);
                }
            }
        }

        protected Color32LuminanceSource(byte[] luminanceArray, int width, int height) : base(luminanceArray, width, height) { }

        protected override LuminanceSource CreateLuminanceSource(byte[] newLuminances, int width, int height)
        {
            return new Color32LuminanceSource(newLuminances, width, height);
        }
    }

    /// <summary>Decodes Color32 pixels with ZXing.Net (all formats, HybridBinarizer, TryHarder).</summary>
    public class BarcodeReader : BarcodeReaderGeneric
    {
        public BarcodeReader() { Options.TryHarder = true; }

        /// <summary>The decoded result, or null when no barcode is found.</summary>
        public Result Decode(Color32[] rawColor32, int width, int height)
        {
            return Decode(new Color32LuminanceSource(rawColor32, width, height));
        }
    }
}
