// Stand-in for AForge.NET's imaging library (assembly AForge.Imaging), which no package registry
// here serves: only the members that CustomAForge's Filters.cs calls, written from those callers.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace AForge.Imaging.Filters
{
    /// <summary>
    /// Shared part of every filter. Apply reads the source into planes (one for an 8bpp gray
    /// image, else blue, green and red), lets the filter work on them and writes a new bitmap:
    /// 8bpp with a gray palette for one plane, 24bpp for three. The source is left unchanged.
    /// </summary>
    public abstract class BaseFilter
    {
        public Bitmap Apply(Bitmap image)
        {
            return ToBitmap(Process(ToPlanes(image), image.Width, image.Height), image.Width, image.Height);
        }

        /// <summary>
        /// Works each plane on its own, pixel by pixel; filters that mix the planes override it.
        /// </summary>
        protected virtual byte[][] Process(byte[][] planes, int width, int height)
        {
            byte[][] result = new byte[planes.Length][];
            for (int c = 0; c < planes.Length; c++)
            {
                result[c] = ProcessPlane(planes[c], width, height);
            }
            return result;
        }

        protected virtual byte[] ProcessPlane(byte[] plane, int width, int height)
        {
            byte[] result = new byte[plane.Length];
            for (int i = 0; i < plane.Length; i++)
            {
                result[i] = Pixel(plane, width, height, i % width, i / width);
            }
            return result;
        }

        /// <summary>
        /// The new value of the pixel at (x, y) of one plane.
        /// </summary>
        protected virtual byte Pixel(byte[] plane, int width, int height, int x, int y)
        {
            return plane[y * width + x];
        }

        /// <summary>
        /// The size x size window around (x, y), row by row; outside the image the nearest edge
        /// pixel stands in.
        /// </summary>
        protected static int[] Window(byte[] plane, int width, int height, int x, int y, int size)
        {
            int[] values = new int[size * size];
            for (int i = 0; i < values.Length; i++)
            {
                int wx = Math.Min(Math.Max(x + i % size - size / 2, 0), width - 1);
                int wy = Math.Min(Math.Max(y + i / size - size / 2, 0), height - 1);
                values[i] = plane[wy * width + wx];
            }
            return values;
        }

        protected static byte Clamp(double value)
        {
            return (byte)Math.Max(0, Math.Min(255, Math.Round(value)));
        }

        internal static byte[][] ToPlanes(Bitmap image)
        {
            int n = image.PixelFormat == PixelFormat.Format8bppIndexed ? 1 : 3;
            int width = image.Width;
            BitmapData data = image.LockBits(new Rectangle(0, 0, width, image.Height), ImageLockMode.ReadOnly, n == 1 ? PixelFormat.Format8bppIndexed : PixelFormat.Format24bppRgb);
            byte[] row = new byte[width * n];
            byte[][] planes = new byte[n][];
            for (int c = 0; c < n; c++)
            {
                planes[c] = new byte[width * image.Height];
            }
            for (int y = 0; y < image.Height; y++)
            {
                Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                for (int i = 0; i < row.Length; i++)
                {
                    planes[i % n][y * width + i / n] = row[i];
                }
            }
            image.UnlockBits(data);
            return planes;
        }

        internal static Bitmap ToBitmap(byte[][] planes, int width, int height)
        {
            int n = planes.Length;
            Bitmap image = new Bitmap(width, height, n == 1 ? PixelFormat.Format8bppIndexed : PixelFormat.Format24bppRgb);
            if (n == 1)
            {
                ColorPalette palette = image.Palette;
                for (int i = 0; i < 256; i++)
                {
                    palette.Entries[i] = Color.FromArgb(i, i, i);
                }
                image.Palette = palette;
            }
            BitmapData data = image.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, image.PixelFormat);
            byte[] row = new byte[width * n];
            for (int y = 0; y < height; y++)
            {
                for (int i = 0; i < row.Length; i++)
                {
                    row[i] = planes[i % n][y * width + i / n];
                }
                Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, row.Length);
            }
            image.UnlockBits(data);
            return image;
        }
    }
}
