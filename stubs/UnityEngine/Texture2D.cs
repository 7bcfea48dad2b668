// Stand-in for UnityEngine.Texture2D, with ImageConversion.LoadImage as an instance method (PNG decoded by StbImageSharp).
using StbImageSharp;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        Color[] pixels;

        public int width { get; private set; }
        public int height { get; private set; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        // Unity order: row 0 is the bottom row of the image, index = y * width + x.
        public Color[] GetPixels() => (Color[])pixels.Clone();


        public bool LoadImage(byte[] data)
        {
            ImageResult image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
            width = image.Width;
            height = image.Height;
            pixels = new Color[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = ((height - 1 - y) * width + x) * 4;
                    byte[] d = image.Data;
                    pixels[y * width + x] = new Color(d[i] / 255f, d[i + 1] / 255f, d[i + 2] / 255f, d[i + 3] / 255f);
                }
            return true;
        }
    }
}
