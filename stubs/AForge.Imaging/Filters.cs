// Stand-in for AForge.NET's imaging library (assembly AForge.Imaging), which no package registry
// here serves: only the members that CustomAForge's Filters.cs calls, written from those callers.
using System;
using System.Linq;

namespace AForge.Imaging.Filters
{
    /// <summary>
    /// An 8bpp image of one byte of each pixel: 0 blue, 1 green, 2 red.
    /// </summary>
    public class ExtractChannel : BaseFilter
    {
        private short channel;

        public ExtractChannel(short channel)
        {
            this.channel = channel;
        }

        protected override byte[][] Process(byte[][] planes, int width, int height)
        {
            return new byte[][] { planes[channel] };
        }
    }

    /// <summary>
    /// A value at or above the threshold becomes 255, below it 0.
    /// </summary>
    public class Threshold : BaseFilter
    {
        private int threshold;

        public Threshold(int threshold)
        {
            this.threshold = threshold;
        }

        protected override byte Pixel(byte[] plane, int width, int height, int x, int y)
        {
            return (byte)(plane[y * width + x] >= threshold ? 255 : 0);
        }
    }

    public class Invert : BaseFilter
    {
        protected override byte Pixel(byte[] plane, int width, int height, int x, int y)
        {
            return (byte)(255 - plane[y * width + x]);
        }
    }

    /// <summary>
    /// Stretches each value around the middle of the range by factor; 1 leaves it as it is.
    /// </summary>
    public class ContrastCorrection : BaseFilter
    {
        private double factor;

        public ContrastCorrection(double factor)
        {
            this.factor = factor;
        }

        protected override byte Pixel(byte[] plane, int width, int height, int x, int y)
        {
            return Clamp((plane[y * width + x] - 127.5) * factor + 127.5);
        }
    }

    /// <summary>
    /// A 24bpp image, black ground, each object that BlobCounter finds in a colour of its own.
    /// </summary>
    public class ConnectedComponentsLabeling : BaseFilter
    {
        protected override byte[][] Process(byte[][] planes, int width, int height)
        {
            int[] labels = new BlobCounter(planes, width).labels;
            byte[][] result = { new byte[labels.Length], new byte[labels.Length], new byte[labels.Length] };
            for (int i = 0; i < labels.Length; i++)
            {
                // An odd multiplier keeps the low 24 bits apart and non-zero for every object.
                uint colour = unchecked((uint)labels[i] * 2654435761u);
                for (int c = 0; c < 3; c++)
                {
                    result[c][i] = (byte)(colour >> (8 * c));
                }
            }
            return result;
        }
    }

    /// <summary>
    /// The median of the size x size window around each pixel.
    /// </summary>
    public class Median : BaseFilter
    {
        private int size;

        public Median(int size)
        {
            this.size = size;
        }

        protected override byte Pixel(byte[] plane, int width, int height, int x, int y)
        {
            int[] values = Window(plane, width, height, x, y, size);
            Array.Sort(values);
            return (byte)values[values.Length / 2];
        }
    }

    public class Mean : BaseFilter
    {
        protected override byte Pixel(byte[] plane, int width, int height, int x, int y)
        {
            return Clamp(Window(plane, width, height, x, y, 3).Average());
        }
    }

    /// <summary>
    /// A weighted 3 x 3 mean whose weights fall with the local gradient, so edges stay.
    /// </summary>
    public class AdaptiveSmooth : BaseFilter
    {
        private double factor;

        public AdaptiveSmooth(double factor)
        {
            this.factor = factor;
        }

        protected override byte Pixel(byte[] plane, int width, int height, int x, int y)
        {
            double sum = 0, weights = 0;
            for (int n = 0; n < 9; n++)
            {
                int[] around = Window(plane, width, height, x + n % 3 - 1, y + n / 3 - 1, 3);
                double gx = around[5] - around[3], gy = around[7] - around[1];
                double w = Math.Exp(-(gx * gx + gy * gy) / (2 * factor * factor));
                sum += w * around[4];
                weights += w;
            }
            return Clamp(sum / weights);
        }
    }

    /// <summary>
    /// Each pixel takes the mean of the pixels in its window that share the window's most
    /// frequent intensity.
    /// </summary>
    public class OilPainting : BaseFilter
    {
        private int brushSize;

        public OilPainting(int brushSize)
        {
            this.brushSize = brushSize;
        }

        protected override byte[][] Process(byte[][] planes, int width, int height)
        {
            byte[] intensity = Enumerable.Range(0, planes[0].Length).Select(i => (byte)planes.Average(p => p[i])).ToArray();
            byte[][] result = planes.Select(p => new byte[p.Length]).ToArray();
            for (int i = 0; i < intensity.Length; i++)
            {
                int[] levels = Window(intensity, width, height, i % width, i / width, brushSize);
                int mode = levels.GroupBy(v => v).OrderByDescending(g => g.Count()).First().Key;
                for (int c = 0; c < planes.Length; c++)
                {
                    int[] values = Window(planes[c], width, height, i % width, i / width, brushSize);
                    result[c][i] = Clamp(Enumerable.Range(0, values.Length).Where(k => levels[k] == mode).Average(k => values[k]));
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Each pixelSize x pixelSize cell is filled with its mean.
    /// </summary>
    public class Pixellate : BaseFilter
    {
        private int pixelSize;

        public Pixellate(int pixelSize)
        {
            this.pixelSize = pixelSize;
        }

        protected override byte Pixel(byte[] plane, int width, int height, int x, int y)
        {
            int sum = 0, count = 0;
            for (int j = y - y % pixelSize; j < Math.Min(y - y % pixelSize + pixelSize, height); j++)
            {
                for (int i = x - x % pixelSize; i < Math.Min(x - x % pixelSize + pixelSize, width); i++)
                {
                    sum += plane[j * width + i];
                    count++;
                }
            }
            return Clamp((double)sum / count);
        }
    }

    /// <summary>
    /// The Sobel gradient magnitude, clamped to 255.
    /// </summary>
    public class SobelEdgeDetector : BaseFilter
    {
        protected override byte Pixel(byte[] plane, int width, int height, int x, int y)
        {
            int[] w = Window(plane, width, height, x, y, 3);
            int gx = w[2] + 2 * w[5] + w[8] - w[0] - 2 * w[3] - w[6];
            int gy = w[6] + 2 * w[7] + w[8] - w[0] - 2 * w[1] - w[2];
            return Clamp(Math.Sqrt(gx * gx + gy * gy));
        }
    }

    /// <summary>
    /// The largest absolute difference between a pixel and its eight neighbours.
    /// </summary>
    public class HomogenityEdgeDetector : BaseFilter
    {
        protected override byte Pixel(byte[] plane, int width, int height, int x, int y)
        {
            return (byte)Window(plane, width, height, x, y, 3).Max(v => Math.Abs(v - plane[y * width + x]));
        }
    }

    /// <summary>
    /// Error diffusion to 0 and 255 with the Stevenson-Arce weights (out of 200).
    /// </summary>
    public class StevensonArceDithering : BaseFilter
    {
        // Triples of column offset, row offset and weight.
        private static readonly int[] weights = { 2, 0, 32, -3, 1, 12, -1, 1, 26, 1, 1, 30, 3, 1, 16, -2, 2, 12, 0, 2, 26, 2, 2, 12, -3, 3, 5, -1, 3, 12, 1, 3, 12, 3, 3, 5 };

        protected override byte[] ProcessPlane(byte[] plane, int width, int height)
        {
            double[] values = plane.Select(v => (double)v).ToArray();
            byte[] result = new byte[plane.Length];
            for (int i = 0; i < plane.Length; i++)
            {
                result[i] = (byte)(values[i] >= 128 ? 255 : 0);
                double error = values[i] - result[i];
                for (int k = 0; k < weights.Length; k += 3)
                {
                    int x = i % width + weights[k], y = i / width + weights[k + 1];
                    if (x >= 0 && x < width && y < height)
                    {
                        values[y * width + x] += error * weights[k + 2] / 200;
                    }
                }
            }
            return result;
        }
    }
}
