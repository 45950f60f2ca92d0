// Stand-in for the Unity build of ZXing: its non-generic BarcodeReader with Decode(Color32[], width, height).
// It hands on to the ZXing.Net package's BarcodeReaderGeneric (which has no such class of its own).
using UnityEngine;

namespace ZXing
{
    public class BarcodeReader : BarcodeReaderGeneric
    {
        // Unity's pixels run bottom-up (GetPixels32); the rows are turned top-down, as the camera saw them.
        public Result Decode(Color32[] pixels, int width, int height)
        {
            if (pixels == null || pixels.Length < width * height) return null;
            var bytes = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            {
                var row = (height - 1 - y) * width;
                for (int x = 0; x < width; x++)
                {
                    var c = pixels[row + x];
                    var i = (y * width + x) * 4;
                    bytes[i] = c.r;
                    bytes[i + 1] = c.g;
                    bytes[i + 2] = c.b;
                    bytes[i + 3] = c.a;
                }
            }
            return Decode(bytes, width, height, RGBLuminanceSource.BitmapFormat.RGBA32);
        }
    }
}
