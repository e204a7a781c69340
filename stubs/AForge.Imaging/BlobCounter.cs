// Stand-in for AForge.NET's imaging library (assembly AForge.Imaging), which no package registry
// here serves: only the members that CustomAForge's Filters.cs calls, written from those callers.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using AForge.Imaging.Filters;

namespace AForge.Imaging
{
    /// <summary>
    /// Finds the objects of an image: 8-connected groups of pixels that are not black, numbered
    /// in the order a scan meets them, rows top to bottom.
    /// </summary>
    public class BlobCounter
    {
        private List<Rectangle> rectangles = new List<Rectangle>();
        /// <summary>
        /// Object number of each pixel, row by row, from 1; 0 on the black ground.
        /// </summary>
        internal int[] labels;

        public BlobCounter(Bitmap image) : this(BaseFilter.ToPlanes(image), image.Width)
        {
        }

        internal BlobCounter(byte[][] planes, int width)
        {
            labels = new int[planes[0].Length];
            Stack<int> stack = new Stack<int>();
            for (int start = 0; start < labels.Length; start++)
            {
                if (labels[start] != 0 || planes.All(p => p[start] == 0))
                {
                    continue;
                }
                ObjectsCount++;
                labels[start] = ObjectsCount;
                stack.Push(start);
                Rectangle box = new Rectangle(start % width, start / width, 1, 1);
                while (stack.Count > 0)
                {
                    int i = stack.Pop();
                    int x = i % width, y = i / width;
                    box = Rectangle.Union(box, new Rectangle(x, y, 1, 1));
                    for (int n = 0; n < 9; n++)
                    {
                        int nx = x + n % 3 - 1, ny = y + n / 3 - 1, j = ny * width + nx;
                        if (nx >= 0 && nx < width && ny >= 0 && j < labels.Length && labels[j] == 0 && planes.Any(p => p[j] != 0))
                        {
                            labels[j] = ObjectsCount;
                            stack.Push(j);
                        }
                    }
                }
                rectangles.Add(box);
            }
        }

        public int ObjectsCount { get; private set; }

        public Rectangle[] GetObjectRectangles()
        {
            return rectangles.ToArray();
        }

        /// <summary>
        /// One blob per object, whose image is the given image cut to the object's rectangle.
        /// </summary>
        public Blob[] GetObjects(Bitmap image)
        {
            byte[][] planes = BaseFilter.ToPlanes(image);
            Blob[] blobs = new Blob[ObjectsCount];
            for (int k = 0; k < blobs.Length; k++)
            {
                Rectangle r = rectangles[k];
                byte[][] cut = planes.Select(p => Enumerable.Range(0, r.Width * r.Height).Select(i => p[(r.Y + i / r.Width) * image.Width + r.X + i % r.Width]).ToArray()).ToArray();
                blobs[k] = new Blob(BaseFilter.ToBitmap(cut, r.Width, r.Height));
            }
            return blobs;
        }
    }

    public class Blob
    {
        public Blob(Bitmap image)
        {
            Image = image;
        }

        public Bitmap Image { get; private set; }
    }
}
