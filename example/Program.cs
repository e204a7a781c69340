using System;
using System.Drawing;

namespace CustomAForge.Example
{
    /// <summary>
    /// Labels the blobs of the image named by the first argument, saves the labelled image to the
    /// second and prints the blob count.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var filters = new Filters();
            using (var bmp = new Bitmap(args[0]))
            {
                filters.CCL(bmp).Save(args[1]);
            }
            Console.WriteLine("blobCount: " + filters.blobCount);
        }
    }
}
