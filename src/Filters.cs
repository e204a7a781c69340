using System;
using System.Drawing;
using System.Drawing.Imaging;
using AForge.Imaging.Filters;
using AForge.Imaging;

namespace CustomAForge
{
    /// <summary>
    /// Holds the binarization threshold and contrast factor used by flatten and everything built on
    /// it, and records the blob count from the last labeling call. Most methods lock the bitmap
    /// they are given as 24bpp, where each pixel is stored as blue, green, red, in that order.
    /// </summary>
    public class Filters
    {
        /// <summary>
        /// Default threshold read through thresh_point by flatten and blobReacts; the thresh_hold
        /// overloads take their own value instead.
        /// </summary>
        private byte tp = 120;
        private int[,] color_table = new int[200, 5];
        private byte[,,] ccl_pixels = new byte[480, 320, 3];
        private int blob = 0;
        private int blobc;
        /// <summary>
        /// Factor passed to ContrastCorrection through contrast_value in flatten and blobReacts.
        /// </summary>
        private double con_val = 1;



        /// <summary>
        /// Unsafe function to convert bitmap image to array of pixels in the same sequence
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>

        public unsafe byte[,,] bitmap_to_array(Bitmap bmp)
        {
            // The result is indexed [column, row, plane], with plane 0 blue, 1 green and 2 red,
            // following the 24bpp byte order.
            byte[,,] Arr = new byte[bmp.Width, bmp.Height, 3];
            BitmapData bmd = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            byte* ptr = (byte*)bmd.Scan0.ToPointer();
            // The walk ends after Stride times Height bytes, moving three bytes per pixel.
            int Stop = (int)ptr + (bmd.Stride * bmd.Height);

            int col = 0; int row = 0;
            while ((int)ptr != Stop)
            {
                // When col reaches Width the walk wraps to column 0 of the next row. That pixel is
                // written in the same step, and col then moves on to 1.
                if (col < bmp.Width)
                {
                    Arr[col, row, 0] = *ptr;
                    Arr[col, row, 1] = *(ptr + 1);
                    Arr[col, row, 2] = *(ptr + 2);
                    col++;
                }
                else
                {
                    col = 0;
                    row++;
                    Arr[col, row, 0] = *ptr;
                    Arr[col, row, 1] = *(ptr + 1);
                    Arr[col, row, 2] = *(ptr + 2);
                    col++;
                }
                ptr = ptr + 3;
            }

            bmp.UnlockBits(bmd);
            return Arr;

        }

        /// <summary>
        /// Unsafe function to convert bitmap image to array of pixels in the same sequence (Array Length Explicitly specified
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>

        public unsafe byte[,,] bitmap_to_array(Bitmap bmp, int array_dimensions)
        {
            // Only the third dimension's size changes. The loop always writes planes 0 to 2, so
            // array_dimensions must be at least 3.
            byte[,,] Arr = new byte[bmp.Width, bmp.Height, array_dimensions];
            BitmapData bmd = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            byte* ptr = (byte*)bmd.Scan0.ToPointer();
            int Stop = (int)ptr + (bmd.Stride * bmd.Height);

            int col = 0; int row = 0;
            while ((int)ptr != Stop)
            {
                if (col < bmp.Width)
                {
                    Arr[col, row, 0] = *ptr;
                    Arr[col, row, 1] = *(ptr + 1);
                    Arr[col, row, 2] = *(ptr + 2);
                    col++;
                }
                else
                {
                    col = 0;
                    row++;
                    Arr[col, row, 0] = *ptr;
                    Arr[col, row, 1] = *(ptr + 1);
                    Arr[col, row, 2] = *(ptr + 2);
                    col++;
                }
                ptr = ptr + 3;
            }
            bmp.UnlockBits(bmd);
            return Arr;

        }

        /// <summary>
        /// Unsafe function to convert bitmap image to array of pixels in the same sequence, Only one plane being extracted for processing speed
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>

        public unsafe byte[,,] bitmap_to_CCL_array(Bitmap bmp)
        {
            // Planes 1 and 2 are allocated but never filled, so they stay zero. Only plane 0, the
            // blue byte, is copied.
            byte[,,] Arr = new byte[bmp.Width, bmp.Height, 3];
            BitmapData bmd = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            byte* ptr = (byte*)bmd.Scan0.ToPointer();
            int Stop = (int)ptr + (bmd.Stride * bmd.Height);

            int col = 0; int row = 0;
            while ((int)ptr != Stop)
            {
                if (col < bmp.Width)
                {
                    Arr[col, row, 0] = *ptr;

                    col++;
                }
                else
                {
                    col = 0;
                    row++;

                    Arr[col, row, 0] = *ptr;
                    col++;
                }
                ptr = ptr + 3;
            }

            bmp.UnlockBits(bmd);
            return Arr;

        }

        /// <summary>
        /// Unsafe function to convert array of pixels to Bitmap 
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>

        public unsafe Bitmap array_to_bitmap(byte[,,] array)
        {
            // Width and height come from the array's first two dimensions, and planes 0 to 2 are
            // read for every pixel. An array with fewer than three planes makes the loop throw.
            Bitmap bmp2 = new Bitmap(array.GetLength(0), array.GetLength(1));

            // The new bitmap is locked as 24bpp so the blue, green, red byte order matches the
            // planes filled by bitmap_to_array.
            BitmapData bmd = bmp2.LockBits(new Rectangle(0, 0, bmp2.Width, bmp2.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            byte* ptr = (byte*)bmd.Scan0.ToPointer();
            int Stop = (int)ptr + (bmd.Stride * bmd.Height);

            int col = 0; int row = 0;
            while ((int)ptr != Stop)
            {
                if (col < bmp2.Width)
                {
                    *ptr = array[col, row, 0];
                    *(ptr + 1) = array[col, row, 1];
                    *(ptr + 2) = array[col, row, 2];
                    col++;
                }
                else
                {
                    col = 0;
                    row++;
                    *ptr = array[col, row, 0];
                    *(ptr + 1) = array[col, row, 1];
                    *(ptr + 2) = array[col, row, 2];
                    col++;
                }
                ptr = ptr + 3;
            }

            bmp2.UnlockBits(bmd);

            return bmp2;

        }

        /// <summary>
        /// Function to return the inversion of a color byte
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>

        private byte invertedByte(byte Byt)
        {
            // Mirrors a channel value around the middle of the range, e.g. 30 becomes 225. On a
            // thresholded pixel this swaps black and white.
            return (byte)(255 - Byt);
        }

        /// <summary>
        /// Returns the number of blobs in the image
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>

        public int blobCount
        {
            // Updated as a side effect by blobReacts, blobExtractor and CCL; it keeps the last
            // value written.
            get
            {
                return blobc;
            }
        }

        /// <summary>
        /// Function to return the rectangles of all blobs in the image
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>

        public Rectangle[] blobReacts(Bitmap bmp)
        {
            // Only the contrast, channel and threshold filters feed the blob counter.
            var CV = new AForge.Imaging.Filters.ContrastCorrection(contrast_value);
            var cc = new ExtractChannel(0);
            var tpv = new Threshold(thresh_point);

            var gray1 = cc.Apply(CV.Apply(bmp));
            // The blob counter runs on the thresholded single-channel image.
            BlobCounter blob_counter = new BlobCounter(tpv.Apply(gray1));
            Rectangle[] rects = blob_counter.GetObjectRectangles();
            // The result has 100 slots, or one per blob when there are more. Unmatched slots stay
            // Rectangle.Empty.
            Rectangle[] right_reacts = new Rectangle[Math.Max(100, rects.Length)];
            int ri = 0;

            for (int i = 0; i < rects.Length; i++)
            {
                // Keeps rectangles whose width and height are both from 5 to 300 inclusive;
                // anything smaller or larger is dropped.
                if (rects[i].Width >= 5 && rects[i].Width <= 300 && rects[i].Height >= 5 && rects[i].Height <= 300)
                {

                    right_reacts[ri] = rects[i];
                    ri++;
                }

            }
            // The number of rectangles kept.
            blobc = ri;
            return right_reacts;

        }

        /// <summary>
        /// Function to extract the background noise filter for image operations 
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        ///     

        public Bitmap flatten(Bitmap bmp)
        {
            // The order matters. Threshold needs an 8bpp image, so a channel is extracted first.
            // Invert runs last so dark marks become non-black pixels, which the blob counter
            // treats as objects.
            var CV = new AForge.Imaging.Filters.ContrastCorrection(contrast_value);
            var iv = new AForge.Imaging.Filters.Invert();
            // Channel index 0 of the contrast-corrected image is used.
            var cc = new ExtractChannel(0);
            var tpv = new Threshold(thresh_point);
            return iv.Apply(tpv.Apply(cc.Apply(CV.Apply(bmp))));
        }

        /// <summary>
        /// Returns one image per blob found in the flattened picture, with no size filtering.
        /// </summary>
        public Bitmap[] blobExtractor(Bitmap bmp)
        {
            Bitmap gray1 = flatten(bmp);
            BlobCounter blob_counter = new BlobCounter(gray1);
            Blob[] blobs = blob_counter.GetObjects(gray1);
            // Sized to the exact blob count.
            Bitmap[] blob_extract = new Bitmap[blob_counter.ObjectsCount];
            for (int i = 0; i < blob_counter.ObjectsCount; i++)
            {
                blob_extract[i] = blobs[i].Image;

            }
            // Counts all blobs, unlike blobReacts, which counts those that pass its size filter.
            blobc = blob_counter.ObjectsCount;
            return blob_extract;

        }


        private int color_table_contains(byte B, byte G, byte R)
        {
            // The row that holds the colour, or blob, the next free row, when none does.
            int pos = 0;
            while (pos < blob && !(color_table[pos, 0] == B && color_table[pos, 1] == G && color_table[pos, 2] == R))
            {
                pos++;
            }
            return pos;

        }

        /// <summary>
        /// Function to take a binarized image and find all the blobs in it
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        /// 

        public Rectangle[] big_reacts(Bitmap bmp)
        {
            Bitmap bmp4 = CCL(bmp);
            // CCL leaves the blob count in blobc, so both tables get a row for every blob.
            Rectangle[] blobs = new Rectangle[Math.Max(200, blobc)];
            color_table = new int[blobs.Length, 5];
            // Overwrites the 480x320 buffer set up in the field initializer with an array sized to
            // the labeled bitmap.
            ccl_pixels = bitmap_to_array(bmp4);
            blob = 0;
            for (int j = 1; j <= bmp4.Height; j++)
            {
                for (int i = 1; i <= bmp4.Width; i++)
                {
                    // Each labelled colour gets a row of color_table and grows its rectangle in
                    // blobs to take in every pixel of that colour.
                    byte B = ccl_pixels[i - 1, j - 1, 0], G = ccl_pixels[i - 1, j - 1, 1], R = ccl_pixels[i - 1, j - 1, 2];
                    if (B != 0 || G != 0 || R != 0)
                    {
                        int pos = color_table_contains(B, G, R);
                        Rectangle pixel = new Rectangle(i - 1, j - 1, 1, 1);
                        if (pos == blob)
                        {
                            color_table[pos, 0] = B;
                            color_table[pos, 1] = G;
                            color_table[pos, 2] = R;
                            blobs[pos] = pixel;
                            blob++;
                        }
                        blobs[pos] = Rectangle.Union(blobs[pos], pixel);
                    }
                }

            }
            // The two blobs with the largest area, the larger first.
            Rectangle[] bigBlobs = new Rectangle[2];
            for (int k = 0; k < blob; k++)
            {
                int area = blobs[k].Width * blobs[k].Height;
                if (area > bigBlobs[0].Width * bigBlobs[0].Height)
                {
                    bigBlobs[1] = bigBlobs[0];
                    bigBlobs[0] = blobs[k];
                }
                else if (area > bigBlobs[1].Width * bigBlobs[1].Height)
                {
                    bigBlobs[1] = blobs[k];
                }
            }
            return bigBlobs;

        }

        public Bitmap vectorize(Bitmap bmp)
        {
            
                // Returns the color-labeled image produced by CCL; blobCount is updated as a side
                // effect.
                return CCL(bmp);
            
        }

        /// <summary>
        /// Sets/Gets the threshold value of binarization
        /// </summary>

        public byte thresh_point
        {
            get
            {
                return tp;
            }
            set
            {
                tp = value;
            }
        }

        /// <summary>
        /// Sets/Gets the contrast value of the image to compute
        /// </summary>

        public double contrast_value
        {
            get
            {
                return con_val;
            }
            set
            {
                con_val = value;
            }
        }

        /// <summary>
        /// Function to perform Color Coded Labeling 
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        /// 

        public Bitmap CCL(Bitmap bmp)
        {

            var ccl = new ConnectedComponentsLabeling();
            // Labeling runs on the flattened, inverted binary image, so each blob gets its own
            // color in the returned bitmap.
            Bitmap bmp2 = flatten(bmp);
            Bitmap bmp4 = ccl.Apply(bmp2);
            BlobCounter blob_counter = new BlobCounter(bmp2);
            // Only blobc leaves this method besides the labeled bitmap.
            blobc = blob_counter.ObjectsCount;


            return bmp4;




        }

        /// <summary>
        /// Function to perform adaptive smoothing 
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>

        public Bitmap AdaptiveSmooth(Bitmap bmp, double fac)
        {
            // fac is passed straight to AForge's AdaptiveSmooth.
            var AS = new AForge.Imaging.Filters.AdaptiveSmooth(fac);
            return AS.Apply(bmp);
        }

        /// <summary>
        /// Function to perform the inversion of pixels of an image
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>

        public Bitmap invert(Bitmap bmp)
        {
            var iv = new AForge.Imaging.Filters.Invert();
            return iv.Apply(bmp);
        }

        /// <summary>
        /// Function to perform Stevenson Dithering
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>

        public Bitmap StevensonArceDithering(Bitmap bmp)
        {
            var SAD = new AForge.Imaging.Filters.StevensonArceDithering();
            return SAD.Apply(bmp);
        }

        /// <summary>
        /// Sobel Edge Detector 
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        /// 

        public Bitmap SobelEdgeDetector(Bitmap bmp)
        {
            var SED = new AForge.Imaging.Filters.SobelEdgeDetector();
            return SED.Apply(bmp);
        }

        /// <summary>
        /// Simulate oil painting technique
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        public Bitmap oil_paint(Bitmap bmp,int size)
        {
            // size is passed straight to OilPainting; the valid range is whatever that filter
            // accepts.
            var OP = new AForge.Imaging.Filters.OilPainting(size);
            return OP.Apply(bmp);
        }

       

        /// <summary>
        /// Converts pixel data to squares of color and smears the image
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        /// 

        public Bitmap pixelate(Bitmap bmp,int size)
        {
            // size is the square cell edge in pixels used by Pixellate.
            var pix = new AForge.Imaging.Filters.Pixellate(size);
            return pix.Apply(bmp);
        }

        /// <summary>
        /// Applys Median filter to the image
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        /// 

        public Bitmap median(Bitmap bmp,int size)
        {
            // size is the median window passed to AForge's Median.
            var med = new AForge.Imaging.Filters.Median(size);
            return med.Apply(bmp);
        }
        
        /// <summary>
        /// Applys Mean filter to the image
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        public Bitmap mean(Bitmap bmp)
        {
            var mn = new AForge.Imaging.Filters.Mean();
            return mn.Apply(bmp);
        }

        /// <summary>
        /// Homogenity edge detector visualization
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        public Bitmap HomogenityEdgeDetector(Bitmap bmp)
        {
            var HED = new AForge.Imaging.Filters.HomogenityEdgeDetector();
            return HED.Apply(bmp);
        }

        /// <summary>
        /// Contrast 
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        /// 

        public Bitmap Contrast(Bitmap bmp2,double val)
        {
            // Leaves the input untouched and returns a new bitmap. The lowercase contrast method
            // instead changes the bitmap in place.
            var CV = new AForge.Imaging.Filters.ContrastCorrection(val);
            return CV.Apply(bmp2);
        }

        /// <summary>
        /// Function for single pass online image anti aliasing
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        /// 

        public Bitmap remove_dots(Bitmap bmp2)
        {
            // thresh_hold binarizes the caller's bitmap in place, so bmp2 is black and white after
            // this call. All three planes are then equal, so testing plane 0 stands for the whole
            // pixel.
            Bitmap bmp3 = thresh_hold(bmp2, 128);
            byte[,,] array = bitmap_to_array(bmp3);

            // The outer one-pixel border is skipped so every neighbour index stays in range.
            // Border pixels keep their thresholded value.
            for (int j = 1; j < bmp3.Height - 1; j++)
            {
                for (int i = 1; i < bmp3.Width - 1; i++)
                {
                    // The pixel is updated in place, so the left and top neighbours already hold
                    // this pass's values. Scan order therefore affects the result. The pixel takes
                    // the left neighbour's value when it agrees with any two of top, right and
                    // bottom.
                    if ((array[i - 1, j, 0] == array[i, j - 1, 0] && array[i - 1, j, 0] == array[i + 1, j, 0]) || (array[i - 1, j, 0] == array[i, j - 1, 0] && array[i - 1, j, 0] == array[i, j + 1, 0]) || (array[i - 1, j, 0] == array[i, j + 1, 0] && array[i - 1, j, 0] == array[i + 1, j, 0]))
                    {
                        array[i, j, 0] = array[i - 1, j, 0];
                        array[i, j, 1] = array[i - 1, j, 1];
                        array[i, j, 2] = array[i - 1, j, 2];
                    }
                    else if ((array[i + 1, j, 0] == array[i, j - 1, 0] && array[i + 1, j, 0] == array[i, j + 1, 0]))
                    {
                        array[i, j, 0] = array[i + 1, j, 0];
                        array[i, j, 1] = array[i + 1, j, 1];
                        array[i, j, 2] = array[i + 1, j, 2];
                    }
                    else
                    {
                        // If no three neighbours agree, the pixel's color is flipped.
                        array[i, j, 0] = invertedByte(array[i, j, 0]);
                        array[i, j, 1] = invertedByte(array[i, j, 1]);
                        array[i, j, 2] = invertedByte(array[i, j, 2]);
                    }
                }
            }
            return array_to_bitmap(array);
        }

        /// <summary>
        /// Function for Multi-Pass online image anti aliasing
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        /// 

        public Bitmap remove_dots(Bitmap bmp2, int level)
        {
            // Thresholding is done once, before the passes; each later pass reads the bitmap
            // rebuilt from the previous pass.
            Bitmap bmp3 = thresh_hold(bmp2, 128);
            byte[,,] array = bitmap_to_array(bmp3);
            while (level > 0)
            {
                array = bitmap_to_array(bmp3);

                for (int j = 1; j < bmp3.Height - 1; j++)
                {
                    for (int i = 1; i < bmp3.Width - 1; i++)
                    {
                        // The rules are checked in a fixed order, and the first match wins. Rules
                        // 1 to 3 compare against the left neighbour; rule 4 uses the right one.
                        if ((array[i - 1, j, 0] == array[i, j - 1, 0] && array[i - 1, j, 0] == array[i + 1, j, 0]))
                        {
                            array[i, j, 0] = array[i, j - 1, 0];
                            array[i, j, 1] = array[i, j - 1, 1];
                            array[i, j, 2] = array[i, j - 1, 2];
                        }
                        else if ((array[i - 1, j, 0] == array[i, j - 1, 0] && array[i - 1, j, 0] == array[i, j + 1, 0]))
                        {
                            array[i, j, 0] = array[i - 1, j, 0];
                            array[i, j, 1] = array[i - 1, j, 1];
                            array[i, j, 2] = array[i - 1, j, 2];
                        }
                        else if ((array[i - 1, j, 0] == array[i, j + 1, 0] && array[i - 1, j, 0] == array[i + 1, j, 0]))
                        {
                            array[i, j, 0] = array[i, j + 1, 0];
                            array[i, j, 1] = array[i, j + 1, 1];
                            array[i, j, 2] = array[i, j + 1, 2];
                        }
                        else if ((array[i + 1, j, 0] == array[i, j - 1, 0] && array[i + 1, j, 0] == array[i, j + 1, 0]))
                        {
                            array[i, j, 0] = array[i + 1, j, 0];
                            array[i, j, 1] = array[i + 1, j, 1];
                            array[i, j, 2] = array[i + 1, j, 2];
                        }
                        else
                        {
                            array[i, j, 0] = invertedByte(array[i, j, 0]);
                            array[i, j, 1] = invertedByte(array[i, j, 1]);
                            array[i, j, 2] = invertedByte(array[i, j, 2]);
                        }
                    }
                }
                // Moves every interior row one pixel to the right. The loop runs from right to
                // left so each pixel is read before it is overwritten.
                for (int j = 1; j < bmp3.Height - 1; j++)
                {
                    for (int i = bmp3.Width - 2; i > 0; i--)
                    {
                        array[i + 1, j, 0] = array[i, j, 0];
                        array[i + 1, j, 1] = array[i, j, 1];
                        array[i + 1, j, 2] = array[i, j, 2];
                    }
                }
                // Rebuilds a bitmap so the next pass starts from this pass's output.
                bmp3 = array_to_bitmap(array);
                level--;
            }
            // At level zero or below the loop body never runs, and the thresholded image comes back.
            return array_to_bitmap(array);
        }

        /// <summary>
        /// Function for online smudge removal
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        /// 

        public unsafe Bitmap smudge(Bitmap bmp)
        {

            // The input is binarized in place first, so a blue byte of 0 means the pixel is black.
            Bitmap bmp2 = thresh_hold(bmp, 128);
            BitmapData bmd = bmp2.LockBits(new Rectangle(0, 0, bmp2.Width, bmp2.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            byte* ptr = (byte*)bmd.Scan0.ToPointer();
            int Stop = (int)ptr + (bmd.Stride * bmd.Height);

            while ((int)ptr != Stop)
            {
                // A black pixel is copied over the next three pixels and the scan jumps past them.
                // This stretches each dark run up to three pixels to the right. A black pixel with
                // fewer than three pixels after it in the bitmap is left as it is.
                if (*ptr == 0 && Stop - (int)ptr >= 12)
                {
                    *(ptr + 3) = *ptr;
                    *(ptr + 4) = *(ptr + 1);
                    *(ptr + 5) = *(ptr + 2);

                    *(ptr + 6) = *ptr;
                    *(ptr + 7) = *(ptr + 1);
                    *(ptr + 8) = *(ptr + 2);

                    *(ptr + 9) = *ptr;
                    *(ptr + 10) = *(ptr + 1);
                    *(ptr + 11) = *(ptr + 2);

                    ptr = ptr + 12;
                }
                else
                {
                    ptr = ptr + 3;
                }

            }
            bmp.UnlockBits(bmd);
            return bmp;

        }

        /// <summary>
        /// Function for plotting line using function values (Y=mX+c)
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        
        public Bitmap plot_line(Bitmap bmp,Point p1,Point p2)
        {
            byte[,,] array = bitmap_to_array(bmp);
            int x, y;
            Point a;
            if (Math.Abs(p1.X - p2.X) > Math.Abs(p1.Y - p2.Y))
            {
                // The endpoints are swapped so the loop always counts upward from the smaller x.
                if (p1.X > p2.X)
                {
                    a = p1;
                    p1 = p2;
                    p2 = a;
                }
                x = p1.X;
                // Walks along x because the line spans more columns than rows, so each step moves
                // y by at most one pixel. The cast truncates toward zero. From (0,0) to (10,5) at
                // x=3, y = (int)(0.5 x -7) + 5 = -3 + 5 = 2.
                for (int i = x; i <= p2.X;i++)
                {
                    y = (int)((double)(p1.Y - p2.Y) / (p1.X - p2.X) * (i - p2.X)) + p2.Y;
                    // Plotted pixels are set to white in all three planes. Endpoints must lie
                    // inside the image, or the array index throws.
                    array[i, y, 0] = 255;
                    array[i, y, 1] = 255;
                    array[i, y, 2] = 255;
                }
            }
            else
            {
                // Steep case: steps along y instead, with the same swap so the loop counts upward.
                if (p1.Y > p2.Y)
                {
                    a = p1;
                    p1 = p2;
                    p2 = a;
                }
                y = p1.Y;
                for (int i = y; i <= p2.Y; i++)
                {
                    // Equal endpoints plot the one pixel.
                    x = p1.Y == p2.Y ? p2.X : (int)((double)(p1.X - p2.X) / (p1.Y - p2.Y) * (i - p2.Y)) + p2.X;
                    array[x, i, 0] = 255;
                    array[x, i, 1] = 255;
                    array[x, i, 2] = 255;
                }
            }
            return array_to_bitmap(array);


        }

        /// <summary>
        /// Unsafe Fast function to perform pixel constrast manipulation
        /// </summary>
        /// <param name="bmp"></param>
        /// <param name="cont"></param>
        /// <returns></returns>

        public unsafe Bitmap contrast(Bitmap bmp, double cont)
        {
            BitmapData bmd = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            byte* ptr = (byte*)bmd.Scan0.ToPointer();
            int Stop = (int)ptr + (bmd.Stride * bmd.Height);

            while ((int)ptr != Stop)
            {

                double A = *ptr;
                // Stretches each channel around the midpoint 0.5. With cont = 2, 100 becomes 72.5
                // and 200 becomes about 272, which is clamped to 255.
                A = (((A / 255) - 0.5) * (cont) + 0.5) * 255;
                // The clamp is needed because Convert.ToByte throws OverflowException outside 0 to
                // 255. It also rounds halves to even, so 72.5 is stored as 72.
                if (A > 255) A = 255;
                else
                    if (A < 0) A = 0;
                *ptr = Convert.ToByte(A);

                A = *(ptr + 1);
                A = (((A / 255) - 0.5) * (cont) + 0.5) * 255;
                if (A > 255) A = 255;
                else
                    if (A < 0) A = 0;
                *(ptr + 1) = Convert.ToByte(A);

                A = *(ptr + 2);
                A = (((A / 255) - 0.5) * (cont) + 0.5) * 255;
                if (A > 255) A = 255;
                else
                    if (A < 0) A = 0;
                *(ptr + 2) = Convert.ToByte(A);

                ptr = ptr + 3;
            }

            bmp.UnlockBits(bmd);
            // The caller's bitmap is changed in place and returned.
            return bmp;

        }

        /// <summary>
        /// Unsafe Fast function to perform thresholding by thresh value
        /// Inversed threshold operation will convert any pixel at or above threshold to black
        /// and any pixel below it to white
        /// 
        /// Arguments
        /// 
        /// 1. Bitmap Object
        /// 2.Threshold byte
        /// 
        /// </summary>
        /// <param name="bmp"></param>
        /// <param name="cont"></param>
        /// <returns></returns>
        /// 

        public unsafe Bitmap thresh_hold_Inversed(Bitmap bmp, byte thresh)
        {
            BitmapData bmd = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            byte* ptr = (byte*)bmd.Scan0.ToPointer();
            int Stop = (int)ptr + (bmd.Stride * bmd.Height);

            while ((int)ptr != Stop)
            {
                *ptr = (byte)(0.299 * *(ptr + 2) + 0.587 * *(ptr + 1) + 0.114 * *ptr);
                // Blue is overwritten with luma (0.299 red + 0.587 green + 0.114 blue) before the
                // test. E.g. R=200, G=100, B=50 gives 124.
                if (*ptr >= thresh)
                {
                    *ptr = 0;
                    *(ptr + 1) = 0;
                    *(ptr + 2) = 0;
                }
                else
                {
                    
                    *ptr = 255;
                    *(ptr + 1) = 255;
                    *(ptr + 2) = 255;
                }
                ptr = ptr + 3;
            }

            bmp.UnlockBits(bmd);
            return bmp;

        }

        /// <summary>
        /// Unsafe Fast function to perform thresholding by thresh value and channel by channel
        ///  Inversed threshold operation will convert any pixel at or above threshold to black
        ///  and any pixel below it to white
        ///  
        /// Arguments
        /// 
        /// 1. Bitmap Object
        /// 2.Threshold byte
        /// </summary>
        /// <param name="bmp"></param>
        /// <param name="cont"></param>
        /// <returns></returns>
        /// 

        public unsafe Bitmap thresh_hold_Inversed(Bitmap bmp,byte thresh,int CLR)
        {
            BitmapData bmd = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            byte* ptr = (byte*)bmd.Scan0.ToPointer();
            int Stop = (int)ptr + (bmd.Stride * bmd.Height);

            while ((int)ptr != Stop)
            {
                // CLR selects the byte that is tested: 1 uses green, 2 red, 0 the blue byte as is,
                // and any other value luma. The chosen value is copied into the blue byte first.
                switch(CLR)
                {
                    case 1:
                        *ptr = *(ptr + 1);
                        break;
                    case 2:
                        *ptr = *(ptr + 2);
                        break;
                    case 0:
                        break;
                    default:
                        *ptr = (byte)(0.299 * *(ptr + 2) + 0.587 * *(ptr + 1) + 0.114 * *ptr);
                        break;
                }
                 // Every pixel comes out pure black or pure white, regardless of which channel was
                 // tested.
                 if (*ptr >= thresh)
                {
                    *ptr = 0;
                    *(ptr + 1) = 0;
                    *(ptr + 2) = 0;
                }
                else
                {

                    *ptr = 255;
                    *(ptr + 1) = 255;
                    *(ptr + 2) = 255;
                }
                ptr = ptr + 3;
            }

            bmp.UnlockBits(bmd);
            return bmp;

        }


        /// <summary>
        /// Opposite of the inversed threshold: pixels at or above threshold become white, 
        /// and those below become black
        /// </summary>
        /// <param name="bmp"></param>
        /// <param name="thresh"></param>
        /// <returns></returns>

        public unsafe Bitmap thresh_hold(Bitmap bmp, byte thresh)
        {
            BitmapData bmd = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            byte* ptr = (byte*)bmd.Scan0.ToPointer();
            int Stop = (int)ptr + (bmd.Stride * bmd.Height);

            while ((int)ptr != Stop)
            {
                *ptr = (byte)(0.299 * *(ptr + 2) + 0.587 * *(ptr + 1) + 0.114 * *ptr);
                // With threshold 128, a luma of 124 becomes black and 128 becomes white, because
                // the test is at-or-above.
                if (*ptr >= thresh)
                {
                    *ptr = 255;
                    *(ptr + 1) = 255;
                    *(ptr + 2) = 255;
                }
                else
                {

                    *ptr = 0;
                    *(ptr + 1) = 0;
                    *(ptr + 2) = 0;
                }
                ptr = ptr + 3;
            }

            bmp.UnlockBits(bmd);
            return bmp;

        }

        /// <summary>
        /// Binarize the image with auto-threshold 128
        /// </summary>
        /// <param name="bmp"></param>
        /// <param name="?"></param>
        /// <returns></returns>

        public unsafe Bitmap thresh_hold(Bitmap bmp)
        {
            // Same as thresh_hold(bmp, 128).
            byte thresh = 128;
            BitmapData bmd = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            byte* ptr = (byte*)bmd.Scan0.ToPointer();
            int Stop = (int)ptr + (bmd.Stride * bmd.Height);

            while ((int)ptr != Stop)
            {
                *ptr = (byte)(0.299 * *(ptr + 2) + 0.587 * *(ptr + 1) + 0.114 * *ptr);
                if (*ptr >= thresh)
                {
                    *ptr = 255;
                    *(ptr + 1) = 255;
                    *(ptr + 2) = 255;
                }
                else
                {

                    *ptr = 0;
                    *(ptr + 1) = 0;
                    *(ptr + 2) = 0;
                }
                ptr = ptr + 3;
            }

            bmp.UnlockBits(bmd);
            return bmp;

        }

        /// <summary>
        /// Fast unsafe way to perform Arithmetic transformation into grayscale color space
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        /// 

        public unsafe Bitmap Convert2GrayScaleFast(Bitmap bmp)
        {

            BitmapData bmd = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            byte* ptr = (byte*)bmd.Scan0.ToPointer();
            int Stop = (int)ptr + (bmd.Stride * bmd.Height);

            while ((int)ptr != Stop)
            {
                *ptr = (byte)(0.299 * *(ptr + 2) + 0.587 * *(ptr + 1) + 0.114 * *ptr);
                *(ptr + 1) = *ptr;
                *(ptr + 2) = *ptr;
                ptr = ptr + 3;
            }

            bmp.UnlockBits(bmd);
            return bmp;
        }

        /// <summary>
        /// Fast unsafe way to perform Arithmetic transformation into RED color space, thus removing all good stuff
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        public unsafe Bitmap Convert2RedScaleFast(Bitmap bmp)
        {

            BitmapData bmd = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            byte* ptr = (byte*)bmd.Scan0.ToPointer();
            int Stop = (int)ptr + (bmd.Stride * bmd.Height);

            while ((int)ptr != Stop)
            {
                *ptr = 0;
                *(ptr + 1) = 0;
                ptr = ptr + 3;
            }

            bmp.UnlockBits(bmd);
            return bmp;
        }

        /// <summary>
        /// Fast unsafe way to perform Arithmetic transformation into GREEN color space, thus removing all good stuff
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        /// 
        public unsafe Bitmap Convert2GreenScaleFast(Bitmap bmp)
        {

            BitmapData bmd = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            byte* ptr = (byte*)bmd.Scan0.ToPointer();
            int Stop = (int)ptr + (bmd.Stride * bmd.Height);

            while ((int)ptr != Stop)
            {
                *ptr = 0;

                *(ptr + 2) = 0;
                ptr = ptr + 3;
            }

            bmp.UnlockBits(bmd);
            return bmp;
        }


        /// <summary>
        /// Fast unsafe way to perform Arithmetic transformation into BLUE color space, thus removing all good stuff
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        /// 
        public unsafe Bitmap Convert2BlueScaleFast(Bitmap bmp)
        {

            BitmapData bmd = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            byte* ptr = (byte*)bmd.Scan0.ToPointer();
            int Stop = (int)ptr + (bmd.Stride * bmd.Height);

            while ((int)ptr != Stop)
            {

                *(ptr + 2) = 0;
                *(ptr + 1) = 0;
                ptr = ptr + 3;
            }

            bmp.UnlockBits(bmd);
            return bmp;
        }
    }
}
