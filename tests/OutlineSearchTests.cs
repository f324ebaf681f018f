/*
 * Exercises OutlineSearch's image routines directly on small byte arrays indexed as [row, column].
 * These cover edge filters, thresholds, halving, cropping, point lists and correlation scores.
 * They also cover the edge-template pipeline: Teach crops a box and learns LevelEdge data from it,
 * and TemplateSearchLeveEdge must then find shifted, turned or repeated copies of the part. The
 * other tests cover ring sampling around a centre, rotating edge points into a new box, and
 * whether the addresses from GetIntPtrOnBytes still reach the arrays after a collection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GarnoTia.IElement;
using Xunit;

namespace GarnoTia.AutoDelect.Tests
{
    public class OutlineSearchTests
    {
        readonly OutlineSearch search = new OutlineSearch();

        [Fact]
        public void ImageFilters()
        {
            // Columns 3 to 5 are 200 and columns 0 to 2 are 0, so every row crosses a step between
            // columns 2 and 3.
            byte[,] step = new byte[6, 6];
            for (int r = 0; r < 6; r++)
                for (int c = 3; c < 6; c++) step[r, c] = 200;
            // Laplace: the dark side of the step lights up, the bright side clamps to 0.
            byte[,] lap = search.DatasLaplace(step);
            // The source array must be left untouched, which the check on step[2, 3] confirms.
            Assert.Equal(200, lap[2, 2]);
            Assert.Equal(0, lap[2, 3]);
            Assert.Equal(200, step[2, 3]);
            // Sobel: the step gives |gx| = (200 + 400 + 200) / 4 next to it, 0 on flat ground.
            byte[,] sob = search.DatasSolbleXY(step);
            Assert.Equal(200, sob[2, 2]);
            Assert.Equal(0, sob[2, 1]);
            // A diagonal step is strong on both axes: its magnitude stops at 255.
            byte[,] diagonal = new byte[6, 6];
            for (int r = 0; r < 6; r++)
                for (int c = r + 1; c < 6; c++) diagonal[r, c] = 255;
            Assert.Equal(255, search.DatasSolbleXY(diagonal)[2, 2]);

            byte[,] grey = { { 10, 100, 150, 250 } };
            // With bounds 200 and 100, values from 100 to 200 become 255 and the rest 0: 10 gives
            // 0, 100 gives 255, 150 gives 255 and 250 gives 0.
            Assert.Equal(new byte[,] { { 0, 255, 255, 0 } }, search.DatasBinarizationW((byte[,])grey.Clone(), 200, 100));
            // With a single threshold, values of 150 and above become white.
            Assert.Equal(new byte[,] { { 0, 0, 255, 255 } }, search.DatasBinarizationW((byte[,])grey.Clone(), 150));
            // The B variant inverts this: values below 150 become white. Each call gets a clone
            // because the result may share storage with its input.
            Assert.Equal(new byte[,] { { 255, 255, 0, 0 } }, search.DatasBinarizationB((byte[,])grey.Clone(), 150));

            byte[,] odd = { { 10, 11, 50 }, { 12, 13, 50 }, { 90, 90, 90 } };
            byte[,] half;
            // A 3 by 3 input halves to 1 by 1, so the odd last row and column are dropped. The
            // kept cell averages the top-left 2 by 2 block and rounds down: (10 + 11 + 12 + 13) /
            // 4 = 11.5, giving 11.
            search.PyramidCompress(odd, out half);
            Assert.Equal(new byte[,] { { 11 } }, half);

            // The arguments are x 2, y 1, width 3 and height 2, so rows 1 to 2 and columns 2 to 4
            // are copied, taking the step between columns 2 and 3.
            byte[,] cut = search.CutImageBit(step, 2, 1, 3, 2);
            Assert.Equal(new byte[,] { { 0, 200, 200 }, { 0, 200, 200 } }, cut);

            // Points are (x, y) on a 3-wide, 2-high array: (2, 0) marks [0, 2] and (0, 1) marks
            // [1, 0].
            byte[,] marks = search.ListTrunArray(new List<Point> { new Point(2, 0), new Point(0, 1) }, 3, 2);
            Assert.Equal(new byte[,] { { 0, 0, 255 }, { 255, 0, 0 } }, marks);
        }

        [Fact]
        public void BitmapAndDatas()
        {
            // The returned array is [height, width]. The rectangle fills x 3 to 4 and y 1 to 3, so
            // [2, 4] is inside and [2, 5] just outside.
            byte[,] datas = TestImages.Datas(7, 5, g => g.FillRectangle(TestImages.BrightBrush, 3, 1, 2, 3));
            Assert.Equal(5, datas.GetLength(0));
            Assert.Equal(7, datas.GetLength(1));
            Assert.Equal(TestImages.Bright, datas[2, 4]);
            Assert.Equal(TestImages.Dark, datas[2, 5]);

            datas[0, 0] = 77;
            using (Bitmap bmp = new Bitmap(7, 5, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
            {
                // Each byte is written to all three colour channels. Pixel (4, 3), at column 4 and
                // row 3, lies in the filled rectangle.
                search.SetBitmapDatas(bmp, datas);
                Assert.Equal(Color.FromArgb(77, 77, 77), bmp.GetPixel(0, 0));
                Assert.Equal(Color.FromArgb(220, 220, 220), bmp.GetPixel(4, 3));
            }

            // The mark image is only as large as the rectangle; a listed point is drawn pure blue
            // and every other pixel black.
            using (Bitmap mark = search.ShowMarkImage(new Rectangle(0, 0, 4, 3), new List<Point> { new Point(1, 2) }))
            {
                Assert.Equal(Color.FromArgb(0, 0, 255), mark.GetPixel(1, 2));
                Assert.Equal(Color.FromArgb(0, 0, 0), mark.GetPixel(2, 2));
            }
        }

        [Fact]
        public void CorrelationSearch()
        {
            // A circular profile compared with its own shifted copy scores 1 at the shift.
            byte[] ring = { 10, 20, 200, 30, 40, 50 };
            byte[] shifted = { 200, 30, 40, 50, 10, 20 };
            double same, other;
            // shifted[i] equals ring[(i + 2) % 6], so comparing from offset 2 lines the profiles
            // up exactly and scores 1. Offset 0 does not and must score below 0.9.
            search.Get_NNPROD_Value(ring, 2, shifted, out same);
            search.Get_NNPROD_Value(ring, 0, shifted, out other);
            Assert.Equal(1.0, same, 6);
            Assert.True(other < 0.9);

            byte[,] source = new byte[12, 12];
            byte[,] aims = { { 255, 0 }, { 255, 255 } };
            source[4, 6] = source[5, 6] = source[5, 7] = 255;
            double[,] score;
            // The three bright pixels form the aims pattern with its top-left at row 4, column 6.
            // The score array is indexed by that offset, and the offset one column to the left
            // scores 0.
            search.SearchAims2(source, aims, 0, out score);
            Assert.Equal(1.0, score[4, 6]);
            Assert.Equal(0.0, score[4, 5]);

            // TrunToList keeps the edges inside the rects; SearchAims3 scores each offset by the share of them hit.
            byte[,] grad = new byte[10, 10];
            grad[2, 2] = grad[2, 3] = grad[3, 2] = 90;
            grad[6, 6] = 90;
            List<Point> mark;
            // Only gradient values above 50 inside the 5 by 5 rect are kept, so the lone 90 at [6,
            // 6] is dropped. The points come out row by row, as (x, y).
            search.TrunToList(grad, 50, new[] { new Rectangle(0, 0, 5, 5) }, out mark);
            Assert.Equal(new[] { new Point(2, 2), new Point(3, 2), new Point(2, 3) }, mark);
            byte[,] target = new byte[20, 20];
            target[7, 6] = target[7, 7] = target[8, 6] = 200;
            // Adding the offset x 4, y 5 to the three points (2, 2), (3, 2) and (2, 3) gives (6,
            // 7), (7, 7) and (6, 8). These are target[7, 6], target[7, 7] and target[8, 6], all
            // 200, so score[5, 4], indexed [y, x], is 1.
            search.SearchAims3(target, 5, 5, mark, 50, 0.5f, out score);
            Assert.Equal(1.0, score[5, 4]);
            // At offset x 5, y 5 only (3, 2) becomes (8, 7)... no: (2, 2) becomes (7, 7), which
            // hits target[7, 7], while (8, 7) and (7, 8) miss, so one of three gives 1/3.
            Assert.Equal(1.0 / 3, score[5, 5], 6);
        }

        LevelEdge[] Teach(byte[,] image, Rectangle box, int levels, int limit, bool angle)
        {
            LevelEdge[] edges;
            // The template is the box cut out of the image, and the single teaching rect covers
            // all of it.
            byte[,] template = search.CutImageBit(image, box.X, box.Y, box.Width, box.Height);
            search.InitializationLevelEdge(template, levels, limit, angle, -30, 30, 1, 40, false, false,
                new[] { new Rectangle(0, 0, box.Width, box.Height) }, out edges);
            return edges;
        }

        [Fact]
        public void EdgeTemplateMatching()
        {
            byte[,] taught = TestImages.Datas(240, 200, g => TestImages.Part(g, 60, 50));
            Rectangle box = new Rectangle(50, 40, 80, 70);
            // The taught box (50, 40, 80, 70) has its centre at (90, 75), which is the point the
            // found positions refer to.
            LevelEdge[] edges = Teach(taught, box, 3, 1, false);

            // Drawing the part at (97, 71) instead of (60, 50) shifts it by (37, 21). The expected
            // centre is therefore (90 + 37, 75 + 21) = (127, 96).
            byte[,] moved = TestImages.Datas(240, 200, g => TestImages.Part(g, 97, 71));
            SeatchValue[] found;
            search.TemplateSearchLeveEdge(moved, 3, 1, 1, 0.7f, 10, false, false, 40, edges, false, false, out found);
            Assert.Single(found);
            Assert.InRange(found[0].AbsoluteX, 127 - 1.5, 127 + 1.5);
            Assert.InRange(found[0].AbsoluteY, 96 - 1.5, 96 + 1.5);
            Assert.True(found[0].MatchValue > 0.9);

            // Angle search: the part turned 12 degrees about the template centre.
            LevelEdge[] turning = Teach(taught, box, 3, 1, true);
            // The part stays at (60, 50) but is turned by 12 degrees about the box centre (90,
            // 75), so the position should stay put while RelativeA comes back near 12.
            byte[,] turned = TestImages.Datas(240, 200, g => TestImages.Part(g, 60, 50, 12, 90, 75));
            search.TemplateSearchLeveEdge(turned, 3, 1, 1, 0.7f, 10, false, false, 40, turning, true, false, out found);
            Assert.InRange(found[0].RelativeA, 12 - 2, 12 + 2);
            Assert.InRange(found[0].AbsoluteX, 90 - 2, 90 + 2);
            Assert.InRange(found[0].AbsoluteY, 75 - 2, 75 + 2);
            // Unturned, the angle comes back near 0.
            search.TemplateSearchLeveEdge(taught, 3, 1, 1, 0.7f, 10, false, false, 40, turning, true, false, out found);
            Assert.InRange(found[0].RelativeA, -2, 2);
        }

        [Fact]
        public void EdgeTemplateMatchingKeepsTheBestCandidates()
        {
            byte[,] taught = TestImages.Datas(240, 200, g => TestImages.Part(g, 60, 50));
            Rectangle box = new Rectangle(50, 40, 80, 70);
            LevelEdge[] edges = Teach(taught, box, 3, 1, true);
            // Three copies, one of them half hidden: with maxCount 2 the two whole ones come back.
            byte[,] three = TestImages.Datas(400, 240, g =>
            {
                TestImages.Part(g, 40, 30);
                TestImages.Part(g, 240, 150);
                TestImages.Part(g, 250, 30);
                g.FillRectangle(new SolidBrush(Color.FromArgb(30, 30, 30)), 250, 30, 30, 50);
            });
            SeatchValue[] found;
            // The copies at (40, 30) and (240, 150) are shifted by (-20, -20) and (180, 100),
            // which puts their centres at (70, 55) and (270, 175). The dark rectangle covers part
            // of the copy at (250, 30). Here the third argument is 2 and the score threshold 0.5.
            search.TemplateSearchLeveEdge(three, 3, 1, 2, 0.5f, 10, false, false, 40, edges, true, false, out found);
            Assert.Equal(2, found.Length);
            var places = found.OrderBy(f => f.AbsoluteX).ToArray();
            Assert.InRange(places[0].AbsoluteX, 70 - 2, 70 + 2);
            Assert.InRange(places[0].AbsoluteY, 55 - 2, 55 + 2);
            Assert.InRange(places[1].AbsoluteX, 270 - 2, 270 + 2);
            Assert.InRange(places[1].AbsoluteY, 175 - 2, 175 + 2);
            Assert.All(found, f => Assert.True(f.MatchValue > 0.8 && Math.Abs(f.RelativeA) < 2));
        }

        [Fact]
        public void RingSampling()
        {
            // A bright sector from 0 to 90 degrees clockwise on screen (y down).
            byte[,] image = TestImages.Datas(120, 120, g => g.FillPie(TestImages.BrightBrush, 10, 10, 100, 100, 0, 90));
            List<byte> ring;
            search.DelectCircleSreach(new PointF(60, 60), 20, 40, 4, image, out ring);
            // The sample count is the circumference at the mean radius divided by the step: 2π ×
            // 30 / 4 ≈ 47.1, which truncates to 47.
            int n = (int)((20 + 40) * Math.PI / 4);
            Assert.Equal(n, ring.Count);
            // Index 5, an eighth of the way round, is expected inside the bright quarter, and
            // index 23, halfway round, outside it.
            Assert.Equal(TestImages.Bright, ring[n / 8]);
            Assert.Equal(TestImages.Dark, ring[n / 2]);
        }

        [Fact]
        public void RotateEdgeDatas()
        {
            Rectangle box;
            List<Point> turned;
            // The 40 by 20 box turned 90 degrees becomes 20 by 40. About the centre (20, 10), (30,
            // 10) is 10 to the right, turns to 10 up, and lands at (10, 10) around the new centre
            // (10, 20). (10, 10) likewise lands at (10, 30).
            search.RotateEdgeDatas(new List<Point> { new Point(30, 10), new Point(10, 10) }, new Rectangle(0, 0, 40, 20), 90, out box, out turned);
            Assert.Equal(new Size(20, 40), box.Size);
            // Turned counter-clockwise on screen about the box centre (20, 10), then placed in the new box.
            Assert.Equal(new[] { new Point(10, 10), new Point(10, 30) }, turned);
        }

        /// <summary>Arrays reached only through the heap, which a collection may move, and the addresses handed out for them.</summary>
        class Pinned { public byte[,] Datas = new byte[4, 4], Image = new byte[4, 4]; public byte[] Line = new byte[16]; public IntPtr[] At; }

        /// <summary>
        /// NoInlining keeps the arrays created in HandOut inside their own frame, so after the
        /// return they are reachable only through the returned object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        Pinned HandOut(AutoDelect delect)
        {
            Pinned p = new Pinned();
            // Two addresses come from OutlineSearch and one from AutoDelect. Each points at the
            // first element of its array.
            p.At = new[] { search.GetIntPtrOnBytes(p.Datas), search.GetIntPtrOnBytes(p.Line), delect.GetIntPtrOnBytes(p.Image) };
            return p;
        }

        [Fact]
        public void HandedOutAddressesOutliveACollection()
        {
            AutoDelect delect = new AutoDelect();
            Pinned p = HandOut(delect);
            // A collection may move heap arrays; the check below shows whether the handed-out
            // addresses still point into the arrays afterwards.
            GC.Collect();
            p.Datas[0, 0] = p.Line[0] = p.Image[0, 0] = 7;
            // Writing 7 through the arrays and reading it back through the raw addresses proves
            // each address still reaches its array's first byte.
            Assert.All(p.At, at => Assert.Equal(7, System.Runtime.InteropServices.Marshal.ReadByte(at)));
            // This keeps the AutoDelect that handed out the third address reachable until the
            // reads above have finished.
            GC.KeepAlive(delect);
        }
    }
}
