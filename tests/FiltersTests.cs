/*
 * Tests for the Filters class. Draw, Grid and Plain build small bitmaps, each test runs Filters
 * methods on them, and Row reads back the red bytes to compare with worked values. Several tests
 * change thresh_point or contrast_value partway through and then check blobCount. Assertions made
 * before such a change rely on the defaults. Each test builds its own FiltersTests, so these
 * changes do not reach other tests.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using Xunit;

namespace CustomAForge.Tests
{
    public class FiltersTests
    {
        /// <summary>
        /// xUnit creates a new FiltersTests for every test, so every test starts from a fresh
        /// Filters with the default thresh_point, contrast_value and blobCount.
        /// </summary>
        private readonly Filters filters = new Filters();

        /// <summary>
        /// A 24bpp bitmap of the ground colour with the given rectangles in the mark colour.
        /// </summary>
        private static Bitmap Draw(int width, int height, Color ground, Color mark, params Rectangle[] marks)
        {
            Bitmap bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(ground);
                foreach (Rectangle r in marks)
                {
                    g.FillRectangle(new SolidBrush(mark), r);
                }
            }
            return bmp;
        }

        /// <summary>
        /// n by n squares of 5x5 at a pitch of 8, more blobs than the 100 and 200 slots that the results start with.
        /// </summary>
        private static Bitmap Grid(int n, Color ground, Color mark)
        {
            // Square k sits in column k % n and row k / n, with its corner at 8 times each plus 1.
            // This leaves 3-pixel gaps, so no two squares touch, even diagonally. For n = 12 and k
            // = 143, the square is at (89, 89).
            return Draw(8 * n, 8 * n, ground, mark, Enumerable.Range(0, n * n).Select(k => new Rectangle(k % n * 8 + 1, k / n * 8 + 1, 5, 5)).ToArray());
        }

        private static Bitmap Plain(int r, int g, int b)
        {
            // No rectangles are passed, so all four pixels take the given colour and the black
            // mark colour is never drawn.
            return Draw(4, 1, Color.FromArgb(r, g, b), Color.Black);
        }

        private static int[] Row(Bitmap bmp, int y)
        {
            // Only red is read. Gray results have equal channels, and 8bpp results read back
            // through their palette.
            return Enumerable.Range(0, bmp.Width).Select(x => (int)bmp.GetPixel(x, y).R).ToArray();
        }

        [Fact]
        public void PixelArraysHoldEachPixelAtItsColumnAndRow()
        {
            // Pixel (x, y) gets red 10y + x, green 100 + x and blue 200 + y. Every value therefore
            // depends on position, so a swapped axis or channel order would change it.
            Bitmap bmp = new Bitmap(8, 4, PixelFormat.Format24bppRgb);
            for (int i = 0; i < 32; i++)
            {
                bmp.SetPixel(i % 8, i / 8, Color.FromArgb(10 * (i / 8) + i % 8, 100 + i % 8, 200 + i / 8));
            }
            byte[,,] array = filters.bitmap_to_array(bmp);
            byte[,,] wide = filters.bitmap_to_array(bmp, 4);
            byte[,,] ccl = filters.bitmap_to_CCL_array(bmp);
            Bitmap back = filters.array_to_bitmap(array);
            for (int y = 0; y < 4; y++)
            {
                for (int x = 0; x < 8; x++)
                {
                    // The arrays are indexed [x, y, plane] with plane 0 blue. For example, (3, 2)
                    // should read 202, 103, 23.
                    byte[] expected = { (byte)(200 + y), (byte)(100 + x), (byte)(10 * y + x) };
                    for (int p = 0; p < 3; p++)
                    {
                        Assert.Equal(expected[p], array[x, y, p]);
                        Assert.Equal(expected[p], wide[x, y, p]);
                    }
                    // For bitmap_to_CCL_array, only plane 0 is checked.
                    Assert.Equal(expected[0], ccl[x, y, 0]);
                    // Turning the array back into a bitmap must reproduce every pixel exactly.
                    Assert.Equal(bmp.GetPixel(x, y).ToArgb(), back.GetPixel(x, y).ToArgb());
                }
            }
        }

        [Fact]
        public void PlotLineLightsOnePixelPerStepAlongTheLongerSide()
        {
            Bitmap line = filters.plot_line(Draw(12, 8, Color.Black, Color.Black), new Point(0, 0), new Point(10, 5));
            for (int y = 0; y < 8; y++)
            {
                // Each column x up to 10 lights one row. (int) cuts toward zero, so x = 3 gives
                // (int)(-3.5) = -3 and row 2. Column 11 stays dark.
                Assert.Equal(Enumerable.Range(0, 12).Select(x => x <= 10 && y == (int)(0.5 * (x - 10)) + 5 ? 255 : 0), Row(line, y));
            }
            // Steep, and given bottom first: one pixel a row, from end to end.
            Bitmap steep = filters.plot_line(Draw(12, 8, Color.Black, Color.Black), new Point(3, 7), new Point(1, 0));
            // Each of the 8 rows holds exactly one lit pixel.
            Assert.All(Enumerable.Range(0, 8), y => Assert.Single(Row(steep, y), 255));
            Assert.Equal(255, steep.GetPixel(1, 0).R);
            Assert.Equal(255, steep.GetPixel(3, 7).R);
        }

        [Fact]
        public void ContrastStretchesAroundTheMiddleAndClamps()
        {
            Bitmap bmp = Plain(100, 200, 10);
            Bitmap copy = filters.Contrast(bmp, 2);
            Assert.Equal(Color.FromArgb(100, 200, 10).ToArgb(), bmp.GetPixel(0, 0).ToArgb());
            // A stretch of 2 about 127.5 takes red 100 to 72.5, expected here as 72. Green 200
            // gives 272.5, clamped to 255, and blue 10 gives -107.5, clamped to 0.
            Assert.Equal(Color.FromArgb(72, 255, 0).ToArgb(), copy.GetPixel(0, 0).ToArgb());
            // Contrast must leave its source unchanged and return a copy. The lowercase contrast
            // changes and returns the bitmap it is given. The copy is checked first, before bmp is
            // altered.
            Assert.Same(bmp, filters.contrast(bmp, 2));
            Assert.Equal(Color.FromArgb(72, 255, 0).ToArgb(), bmp.GetPixel(0, 0).ToArgb());
        }

        [Fact]
        public void ThresholdIsAtOrAboveTheLuma()
        {
            // Red 200, green 100, blue 50 has a luma of 124.
            Assert.Equal(255, filters.thresh_hold(Plain(200, 100, 50), 124).GetPixel(0, 0).R);
            Assert.Equal(0, filters.thresh_hold(Plain(200, 100, 50), 125).GetPixel(0, 0).R);
            // The default threshold must lie above 124 and at or below the luma of (200, 150, 50),
            // because that colour passes.
            Assert.Equal(0, filters.thresh_hold(Plain(200, 100, 50)).GetPixel(0, 0).R);
            Assert.Equal(255, filters.thresh_hold(Plain(200, 150, 50)).GetPixel(0, 0).R);
            // The inversed form lights only when the luma falls below the threshold.
            Assert.Equal(0, filters.thresh_hold_Inversed(Plain(200, 100, 50), 124).GetPixel(0, 0).R);
            Assert.Equal(255, filters.thresh_hold_Inversed(Plain(200, 100, 50), 125).GetPixel(0, 0).R);
        }

        [Theory]
        [InlineData(0, 80, 255)]
        [InlineData(1, 80, 0)]
        [InlineData(2, 150, 0)]
        [InlineData(3, 150, 255)]
        public void InversedThresholdTestsTheChosenChannel(int clr, byte thresh, int expected)
        {
            // With blue 50, green 100 and red 200, these rows fit clr 0 reading blue (50 < 80
            // lights) and clr 2 reading red (200 ≥ 150 stays dark). clr 3 reads a value below 150.
            Assert.Equal(expected, filters.thresh_hold_Inversed(Plain(200, 100, 50), thresh, clr).GetPixel(0, 0).R);
        }

        [Fact]
        public void ColourConversionsKeepTheLumaOrOneChannel()
        {
            // Gray scale repeats the luma in all three channels. Each single-colour conversion
            // keeps its channel and zeroes the other two.
            Assert.Equal(Color.FromArgb(124, 124, 124).ToArgb(), filters.Convert2GrayScaleFast(Plain(200, 100, 50)).GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.FromArgb(200, 0, 0).ToArgb(), filters.Convert2RedScaleFast(Plain(200, 100, 50)).GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.FromArgb(0, 100, 0).ToArgb(), filters.Convert2GreenScaleFast(Plain(200, 100, 50)).GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.FromArgb(0, 0, 50).ToArgb(), filters.Convert2BlueScaleFast(Plain(200, 100, 50)).GetPixel(0, 0).ToArgb());
        }

        [Fact]
        public void RemoveDotsClearsALoneDot()
        {
            Rectangle dot = new Rectangle(4, 4, 1, 1);
            Bitmap once = filters.remove_dots(Draw(8, 8, Color.White, Color.Black, dot));
            Bitmap twice = filters.remove_dots(Draw(8, 8, Color.White, Color.Black, dot), 2);
            // The whole image must be white, both after one pass and after the call given 2.
            Assert.All(Enumerable.Range(0, 8), y => Assert.All(Row(once, y).Concat(Row(twice, y)), v => Assert.Equal(255, v)));
        }

        [Fact]
        public void SmudgeStretchesBlackRightAndStopsAtTheEnd()
        {
            Bitmap last = filters.smudge(Draw(8, 2, Color.White, Color.Black, new Rectangle(7, 1, 1, 1)));
            // A black pixel in the last column stays black, so the smear stops at the image edge.
            Assert.Equal(0, last.GetPixel(7, 1).R);
            Bitmap smear = filters.smudge(Draw(8, 2, Color.White, Color.Black, new Rectangle(2, 0, 1, 1)));
            // A black pixel at x = 2 darkens itself and the three pixels to its right.
            Assert.Equal(new[] { 255, 255, 0, 0, 0, 0, 255, 255 }, Row(smear, 0));
        }

        [Fact]
        public void FlattenMarksWhatIsBelowThreshPointAfterContrast()
        {
            Bitmap bmp = Draw(4, 1, Color.FromArgb(122, 122, 122), Color.FromArgb(100, 100, 100), new Rectangle(0, 0, 1, 1));
            Bitmap flat = filters.flatten(bmp);
            Assert.Equal(PixelFormat.Format8bppIndexed, flat.PixelFormat);
            // With the defaults, the gray-100 pixel is marked 255 and the gray-122 ground is not.
            Assert.Equal(new[] { 255, 0, 0, 0 }, Row(flat, 0));
            filters.thresh_point = 90;
            // A threshold of 90 is below both grays, so nothing is marked.
            Assert.Equal(new[] { 0, 0, 0, 0 }, Row(filters.flatten(bmp), 0));
            filters.thresh_point = 120;
            filters.contrast_value = 2;
            // A contrast of 2 takes 122 to 116.5 and 100 to 72.5. Both fall below 120, so all four
            // pixels are marked.
            Assert.Equal(new[] { 255, 255, 255, 255 }, Row(filters.flatten(bmp), 0));
        }

        [Fact]
        public void BlobReactsKeepsThresholdedBlobsOfFiveToThreeHundred()
        {
            Rectangle small = new Rectangle(2, 2, 10, 10), large = new Rectangle(20, 4, 20, 20);
            Bitmap bmp = Draw(48, 32, Color.FromArgb(60, 60, 60), Color.FromArgb(200, 200, 200), small, large, new Rectangle(2, 28, 2, 2));
            // The 2x2 mark is dropped, and the 10x10 and 20x20 marks are kept in scan order. The
            // array has 100 slots, padded with Rectangle.Empty.
            Rectangle[] rects = filters.blobReacts(bmp);
            Assert.Equal(100, rects.Length);
            Assert.Equal(new[] { small, large }, rects.Take(2));
            Assert.All(rects.Skip(2), r => Assert.Equal(Rectangle.Empty, r));
            Assert.Equal(2, filters.blobCount);
            filters.thresh_point = 210;
            // A threshold of 210 is above the mark's 200, so no blob survives and blobCount drops
            // to 0.
            Assert.All(filters.blobReacts(bmp), r => Assert.Equal(Rectangle.Empty, r));
            Assert.Equal(0, filters.blobCount);
            filters.thresh_point = 120;
            // The 12 x 12 grid gives 144 blobs. The last one, at index 143, shows that the result
            // grows past 100.
            Assert.Equal(new Rectangle(89, 89, 5, 5), filters.blobReacts(Grid(12, Color.Black, Color.White))[143]);
            Assert.Equal(144, filters.blobCount);
        }

        [Fact]
        public void BlobExtractorCutsOneImagePerBlob()
        {
            Bitmap[] blobs = filters.blobExtractor(Draw(32, 16, Color.White, Color.Black, new Rectangle(2, 2, 6, 4), new Rectangle(20, 8, 3, 3)));
            Assert.Equal(new[] { new Size(6, 4), new Size(3, 3) }, blobs.Select(b => b.Size));
            // The mark is drawn black, yet the corner of the first cut reads 255, so the cut image
            // holds the mark as light.
            Assert.Equal(255, blobs[0].GetPixel(0, 0).R);
            Assert.Equal(2, filters.blobCount);
            Assert.Equal(144, filters.blobExtractor(Grid(12, Color.White, Color.Black)).Length);
        }

        [Fact]
        public void CCLPaintsEachBlobInAColourOfItsOwnOnBlack()
        {
            Rectangle[] marks = { new Rectangle(2, 2, 6, 4), new Rectangle(20, 2, 3, 3), new Rectangle(4, 10, 20, 4) };
            Bitmap bmp = Draw(32, 16, Color.White, Color.Black, marks);
            Bitmap labelled = filters.CCL(bmp);
            Assert.Equal(3, filters.blobCount);
            int[] colours = marks.Select(r => labelled.GetPixel(r.X, r.Y).ToArgb()).ToArray();
            // A mark's top-left and bottom-right pixels must share one colour, so each mark is
            // labelled as a single object.
            Assert.Equal(colours, marks.Select(r => labelled.GetPixel(r.Right - 1, r.Bottom - 1).ToArgb()));
            Assert.Equal(3, colours.Distinct().Count());
            Assert.DoesNotContain(Color.Black.ToArgb(), colours);
            // The white ground becomes black, so the dark marks are the objects.
            Assert.Equal(Color.Black.ToArgb(), labelled.GetPixel(0, 0).ToArgb());
            // vectorize must give the same colours at the marks' corners as CCL.
            Assert.Equal(colours, marks.Select(r => filters.vectorize(bmp).GetPixel(r.X, r.Y).ToArgb()));
        }

        [Fact]
        public void BigReactsGivesTheTwoLargestBlobsLargerFirst()
        {
            Rectangle small = new Rectangle(2, 2, 6, 6), large = new Rectangle(12, 2, 14, 14), middle = new Rectangle(30, 4, 10, 10);
            Assert.Equal(new[] { large, middle }, filters.big_reacts(Draw(44, 20, Color.White, Color.Black, small, large, middle)));
            // With a single blob, the second entry is Rectangle.Empty, so two entries come back.
            Assert.Equal(new[] { small, Rectangle.Empty }, filters.big_reacts(Draw(44, 20, Color.White, Color.Black, small)));
            // Among 256 equal squares, more than 200, the first in scan order comes first.
            Assert.Equal(new Rectangle(1, 1, 5, 5), filters.big_reacts(Grid(16, Color.White, Color.Black))[0]);
        }

        [Fact]
        public void SmoothingAndEdgeFiltersOnAStep()
        {
            Bitmap step = Draw(8, 8, Color.Black, Color.White, new Rectangle(4, 0, 4, 8));
            // At x = 3, the 3-pixel window spans one white column, giving 255 / 3 = 85. At x = 4
            // it spans two, giving 170.
            Assert.Equal(new[] { 0, 0, 0, 85, 170, 255, 255, 255 }, Row(filters.mean(step), 4));
            Assert.Equal(new[] { 0, 0, 0, 0, 255, 255, 255, 255 }, Row(filters.AdaptiveSmooth(step, 3), 4));
            // At x = 3 the right column is white, so the horizontal term is 255 + 510 + 255 =
            // 1020, clamped to 255. Columns away from the step give 0.
            Assert.Equal(new[] { 0, 0, 0, 255, 255, 0, 0, 0 }, Row(filters.SobelEdgeDetector(step), 4));
            Assert.Equal(new[] { 0, 0, 0, 255, 255, 0, 0, 0 }, Row(filters.HomogenityEdgeDetector(step), 4));
        }

        [Fact]
        public void DotFiltersClearSpreadOrKeepALoneDot()
        {
            Bitmap dot = Draw(8, 8, Color.Black, Color.White, new Rectangle(1, 1, 1, 1));
            Assert.Equal(0, filters.median(dot, 3).GetPixel(1, 1).R);
            Assert.Equal(0, filters.oil_paint(dot, 3).GetPixel(1, 1).R);
            Bitmap cells = filters.pixelate(dot, 4);
            // The top-left 4x4 cell holds one 255 among 16 pixels. That gives 15.94, which rounds
            // to 16 across that cell's columns.
            Assert.Equal(new[] { 16, 16, 16, 16, 0, 0, 0, 0 }, Row(cells, 3));
            Assert.Equal(225, filters.invert(Plain(30, 30, 30)).GetPixel(0, 0).R);
            // No marks are passed, so the image is a flat gray of 128.
            Bitmap dithered = filters.StevensonArceDithering(Draw(16, 16, Color.FromArgb(128, 128, 128), Color.Black));
            int[] values = Enumerable.Range(0, 16).SelectMany(y => Row(dithered, y)).ToArray();
            Assert.All(values, v => Assert.Contains(v, new[] { 0, 255 }));
            // Output must be pure black and white, with between a quarter and three quarters of
            // the 256 pixels white.
            Assert.InRange(values.Count(v => v == 255), 64, 192);
        }
    }
}
