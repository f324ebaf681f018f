/*
 * Checks AutoDelect's geometric and image helpers on exact data: line, circle and arc fits,
 * projection onto a fitted line, rotation, outlier removal, grey bitmap round trips, cutting and
 * writing blocks, zoomed display sampling and clipped pasting. Each expected value can be worked
 * out by hand from the generated points.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using Xunit;

namespace GarnoTia.AutoDelect.Tests
{
    public class FittingTests
    {
        readonly AutoDelect delect = new AutoDelect();

        /// <summary>
        /// Eleven points on y = 0.5x + 10 for x from 0 to 100, running from (0, 10) to (100, 60).
        /// </summary>
        static PointF[] OnLine() { return Enumerable.Range(0, 11).Select(i => new PointF(10 * i, 0.5f * 10 * i + 10)).ToArray(); }

        /// <summary>
        /// Points on the circle with centre (50, 40) and radius 20, one every step degrees from
        /// from to to inclusive; with y pointing down, growing angles turn clockwise on screen.
        /// </summary>
        static PointF[] OnCircle(int from, int to, int step)
        {
            var pts = new List<PointF>();
            for (int a = from; a <= to; a += step)
                pts.Add(new PointF((float)(50 + 20 * Math.Cos(a * Math.PI / 180)), (float)(40 + 20 * Math.Sin(a * Math.PI / 180))));
            return pts.ToArray();
        }

        static void Near(PointF expected, PointF actual, double tolerance = 0.05)
        {
            Assert.True(Host.Distance(expected, actual) < tolerance, $"expected {expected}, got {actual}");
        }

        [Fact]
        public void Fits()
        {
            PointF[] line = delect.MorePointToLine(OnLine());
            Near(new PointF(0, 10), line.OrderBy(p => p.X).First());
            Near(new PointF(100, 60), line.OrderBy(p => p.X).Last());
            // Steep lines are fitted with the axes swapped.
            PointF[] steep = delect.MorePointToLine(OnLine().Select(p => new PointF(p.Y, p.X)).ToArray());
            Near(new PointF(60, 100), steep.OrderBy(p => p.Y).Last());
            // Given points are projected onto the fitted line.
            PointF[] feet = delect.MorePointToLine(new[] { new PointF(0, 0), new PointF(50, 60) }, OnLine());
            Near(new PointF(-4, 8), feet[0]);
            Near(new PointF(60, 40), feet[1]);
            feet = delect.MorePointToLine(new[] { new PointF(0, 0), new PointF(60, 50) }, OnLine().Select(p => new PointF(p.Y, p.X)).ToArray());
            Near(new PointF(8, -4), feet[0]);
            Near(new PointF(40, 60), feet[1]);

            PointF centre;
            float r;
            Assert.True(delect.MorePointToSpoint(OnCircle(0, 350, 10), out centre, out r));
            Near(new PointF(50, 40), centre);
            Assert.Equal(20, r, 2);
            Assert.False(delect.MorePointToSpoint(OnLine(), out centre, out r));

            float start, sweep;
            delect.MorePointToArc(OnCircle(10, 100, 10), new PointF(50, 40), 20, out start, out sweep);
            Assert.Equal(10, start, 2);
            Assert.Equal(90, sweep, 2);
            // An arc through 0 degrees wraps.
            delect.MorePointToArc(OnCircle(-30, 30, 10), new PointF(50, 40), 20, out start, out sweep);
            // The start is -30 + 360 = 330, and the sweep from -30 to 30 is 60.
            Assert.Equal(330, start, 2);
            Assert.Equal(60, sweep, 2);

            // Radians, turned clockwise on screen for negative angles.
            Near(new PointF(0, -10), delect.VectorRotate(new PointF(0, 0), new PointF(10, 0), (float)(Math.PI / 2)), 1e-4);
            // The check above shows that positive angles turn anticlockwise on screen: (10, 0)
            // about the origin goes to (0, -10). Here the offset (10, 0) from (5, 2), turned by
            // -π/2, becomes (0, 10), which gives (5, 12).
            Near(new PointF(5, 12), delect.VectorRotate(new PointF(5, 2), new PointF(15, 2), -(float)(Math.PI / 2)), 1e-4);
            Near(new PointF(0, 10), delect.VectorRotate(new PointF(10, 0), -(float)(Math.PI / 2)), 1e-4);
        }

        [Fact]
        public void DeleteDifferentPointDropsAnOutlier()
        {
            PointF outlier = new PointF(50, 55);
            List<PointF> kept;
            PointF[] pts = OnLine().Concat(new[] { outlier }).ToArray();
            // At x 50 the line gives y 35, so the outlier sits 20 pixels off it; at least 6 of the
            // 11 true points must survive, and nothing else may.
            delect.DeleteDifferentPoint(delect.MorePointToLine(pts), pts, 0.8f, 0.5f, out kept);
            Assert.DoesNotContain(outlier, kept);
            Assert.True(kept.Count >= 6);
            Assert.All(kept, p => Assert.Contains(p, OnLine()));

            outlier = new PointF(50, 50);
            pts = OnCircle(0, 350, 30).Concat(new[] { outlier }).ToArray();
            PointF centre;
            float r;
            delect.MorePointToSpoint(pts, out centre, out r);
            delect.DeleteDifferentPoint(centre, r, pts, 0.8f, 0.5f, out kept);
            Assert.DoesNotContain(outlier, kept);
            Assert.True(kept.Count >= 6);
        }

        [Fact]
        public void ImageHelpers()
        {
            byte[,] datas = new byte[5, 7];
            // Each value encodes its place as 10 × row + column, so 15 is row 1, column 5.
            for (int y = 0; y < 5; y++)
                for (int x = 0; x < 7; x++) datas[y, x] = (byte)(10 * y + x);
            using (Bitmap grey = delect.DatasToShowImage(datas))
            {
                Assert.Equal(PixelFormat.Format8bppIndexed, grey.PixelFormat);
                Assert.Equal(datas, delect.ShowImageToDatas(grey));
            }
            Assert.Null(delect.ShowImageToDatas(null));

            // Cut and write back a block that runs past the right edge.
            byte[,] block = delect.GetDatasByRectangle(datas, new Rectangle(5, 1, 3, 2));
            // Rectangle (5, 1, 3, 2) covers columns 5 to 7 of rows 1 and 2; column 7 lies past the
            // width of 7 and comes back as 0.
            Assert.Equal(new byte[,] { { 15, 16, 0 }, { 25, 26, 0 } }, block);
            byte[,] target = new byte[5, 7];
            delect.SetDatasByRectangle(ref target, block, new Rectangle(5, 3, 3, 2));
            Assert.Equal(26, target[4, 6]);
            Assert.Equal(0, target[2, 5]);

            // Every second cell at zoom 0.4, starting at the panned-in column.
            byte[,] big = new byte[20, 20];
            for (int y = 0; y < 20; y++)
                for (int x = 0; x < 20; x++) big[y, x] = (byte)(y * 20 + x);
            byte[,] shown;
            int dx1, dy1;
            float ds1;
            delect.GetShowDatas(big, -2, 0, 0.4f, 100, 100, out shown, out dx1, out dy1, out ds1);
            Assert.Equal(0.5f, ds1);
            Assert.Equal(5, dx1);
            Assert.Equal(new[] { 10, 7 }, new[] { shown.GetLength(0), shown.GetLength(1) });
            // The expected values trace as shown[r, c] = big[2r, 5 + 2c], a step of 1 / ds1 = 2
            // starting at dx1.
            Assert.Equal(big[2, 7], shown[1, 1]);
            delect.GetShowDatas(big, 500, 0, 1, 100, 100, out shown, out dx1, out dy1, out ds1);
            Assert.Null(shown);

            using (Bitmap piece = TestImages.Bitmap(4, 4, g => g.FillRectangle(TestImages.BrightBrush, 0, 0, 2, 4)))
            using (Bitmap image = TestImages.Bitmap(10, 10, g => { }))
            {
                Bitmap write = image;
                Rectangle range;
                delect.PasteBitmapOnImage(ref write, piece, -1, 8, out range);
                // At x -1 the 4-pixel piece loses its first column, and at y 8 only two rows fit;
                // pixel (0, 9) takes piece column 1, which is bright, and (1, 9) takes piece
                // column 2, which is dark.
                Assert.Equal(new Rectangle(0, 8, 3, 2), range);
                Assert.Equal(TestImages.Bright, write.GetPixel(0, 9).B);
                Assert.Equal(TestImages.Dark, write.GetPixel(1, 9).B);
                Assert.Equal(TestImages.Dark, write.GetPixel(0, 7).B);

                byte[,] canvas = new byte[10, 10];
                delect.PasteBitmapOnImage(ref canvas, piece, 8, -2, out range);
                Assert.Equal(new Rectangle(8, 0, 2, 2), range);
                // At (8, -2) only piece rows 2 and 3 and columns 0 and 1 fit, all bright, and they
                // land on rows 0 and 1, columns 8 and 9; row 2 stays 0.
                Assert.Equal(new byte[] { TestImages.Bright, TestImages.Bright, 0 }, new[] { canvas[0, 8], canvas[1, 9], canvas[2, 8] });
            }
        }
    }
}
