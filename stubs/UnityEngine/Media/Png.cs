// Stand-in for the Unity engine: the image reader behind Texture2D.LoadImage and the camera, handed on to StbImageSharp.
using System;
using StbImageSharp;

namespace UnityEngine
{
    internal static class Png
    {
        /// <summary>Decodes an image into pixels with the bottom row first (Unity's order); null if it cannot read it.</summary>
        internal static Color32[] Decode(byte[] data, out int width, out int height)
        {
            width = height = 0;
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return null;
            }
            (width, height) = (image.Width, image.Height);
            var pixels = new Color32[width * height];
            var d = image.Data;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int at = (y * width + x) * 4;
                    pixels[(height - 1 - y) * width + x] = new Color32(d[at], d[at + 1], d[at + 2], d[at + 3]);
                }
            }
            return pixels;
        }
    }
}
