using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GarnoTia.IElement;
using Xunit;

namespace GarnoTia.AutoDelect.Tests
{
    public class CorrectionTests
    {
        /// <summary>
        /// A grid measured every 20 pixels for 10 true units, origin at the image corner. Vertical line c
        /// in row r stands at columns[c] + slant * r; horizontal line r in column c at 20 * r + rise * c.
        /// </summary>
        static Calibration Grid(float[] columns, int rows, float slant, float rise = 0)
        {
            var x = Enumerable.Range(0, rows).Select(r => columns.Select(c => c + slant * r).ToArray()).ToList();
            var y = Enumerable.Range(0, columns.Length).Select(c => Enumerable.Range(0, rows).Select(r => 20f * r + rise * c).ToArray()).ToList();
            return new Calibration
            {
                MidPoint = new PointF(0, 0), spaceValue = 10, startValue = 0, UntilValue = 1,
                areaValueX1 = x, areaValueX2 = x, areaValueX3 = x, areaValueX4 = x,
                areaValueY1 = y, areaValueY2 = y, areaValueY3 = y, areaValueY4 = y,
            };
        }

        static float[] Even(int n) { return Enumerable.Range(0, n).Select(c => 20f * c).ToArray(); }

        [Fact]
        public void ReportedPointsAreCorrectedAndCarryTheAxes()
        {
            Host host = new Host(TestImages.Bitmap(200, 150, Host.Step), 1.5f, -2f, 3f);
            host.Delect.SetCalibrationValue(Grid(Even(12), 9, 0));
            host.Delect.BCalibration = true;
            SinglePoint point = new SinglePoint { Pt1 = new PointF(70, 75), Pt2 = new PointF(130, 75) };
            Report r = host.Run(DelectType.OnePoint, () => host.Delect.SetDelectArea(point));
            Assert.Equal(new[] { 1.5f, -2f, 3f }, new[] { r.X, r.Y, r.Z });
            Assert.InRange(r.Points[0].X, 49.5, 50.5);
            Assert.Equal(37.5, r.Points[0].Y, 3);

            // The same edge with vertical grid lines that lean 2 pixels a row: at y 75 they stand
            // 7.5 pixels further right, so the edge is 3.75 units nearer the origin.
            host.Delect.SetCalibrationValue(Grid(Even(12), 9, 2));
            r = host.Run(DelectType.OnePoint, () => host.Delect.SetDelectArea(point));
            Assert.InRange(r.Points[0].X, 49.5 - 3.75, 50.5 - 3.75);
            Assert.Equal(37.5, r.Points[0].Y, 3);

            // A slot's points come back from GetDelectArea corrected too.
            AutoDelect slot = new Host(Host.Slot).Delect;
            slot.SetCalibrationValue(Grid(Even(12), 9, 0));
            slot.BCalibration = true;
            LongHolePoint hole;
            slot.CreatDelectArce(Host.SlotClicks, 10, out hole);
            List<PointF> all;
            Assert.InRange(Host.Distance(slot.GetDelectArea(hole, new ArcePointBase(), out all)[4], new PointF(30, 40)), 0, 1);
        }

        [Fact]
        public void CalibrationLooksUpTheRightCellOfANonSquareTable()
        {
            AutoDelect delect = new AutoDelect();
            delect.SetBitmap(new byte[200, 300], null, null, 0, 0, 0);
            // Twelve columns but only six rows, and cells of unequal width. The tables are smoothed on
            // the way in, so columns 7 and 8 stand at 140 and 166.67 in row 0.
            float[] columns = { 0, 20, 40, 60, 80, 100, 120, 140, 160, 200, 240, 280 };
            delect.SetCalibrationValue(Grid(columns, 6, 2));
            // At y 65 they have moved to 146.5 and 173.17: x 169, right of column 8 in row 0, lies in cell 7.
            PointF p = delect.CalibrationLoction(new PointF(169, 65), false);
            Assert.Equal(70 + 10 * (169 - 146.5) / (173.1667 - 146.5), p.X, 2);
            Assert.Equal(32.5, p.Y, 3);
            // A point on a slanted grid line comes out on that line's true value.
            p = delect.CalibrationLoction(new PointF(40 + 2 * 50 / 20f, 50), false);
            Assert.Equal(20, p.X, 3);
            // Both sets of lines lean 4 pixels a cell. (60, 70) truly stands at (23.96, 30.21): the row
            // found after the column moved is read from its own table.
            delect.SetCalibrationValue(Grid(Even(12), 9, 4, 4));
            p = delect.CalibrationLoction(new PointF(60, 70), false);
            Assert.InRange(p.X, 23.5, 24.5);
            Assert.InRange(p.Y, 29.7, 30.7);
        }

        /// <summary>A faint step at x 100 (30 to 45) that only the host's pre-processing makes visible.</summary>
        static byte[,] Faint()
        {
            byte[,] datas = new byte[150, 200];
            for (int y = 0; y < 150; y++)
                for (int x = 0; x < 200; x++) datas[y, x] = (byte)(x < 100 ? 30 : 45);
            return datas;
        }

        static Report MeasureFaint(AutoDelect delect, List<Report> reports)
        {
            delect.NowUsedType = DelectType.OnePoint;
            delect.SetDelectArea(new SinglePoint { Pt1 = new PointF(70, 75), Pt2 = new PointF(130, 75) });
            reports.Clear();
            delect.RunDelectArea();
            return reports.FirstOrDefault();
        }

        static byte[,] Stretch(byte[,] datas)
        {
            byte[,] stretched = (byte[,])datas.Clone();
            for (int y = 0; y < datas.GetLength(0); y++)
                for (int x = 0; x < datas.GetLength(1); x++) stretched[y, x] = (byte)(datas[y, x] >= 40 ? 220 : 30);
            return stretched;
        }

        [Fact]
        public void PreProcessingReachesTheTilesOfBothSlotEnds()
        {
            byte[,] slot = TestImages.Datas(200, 150, g => Host.Slot(g, new SolidBrush(Color.FromArgb(45, 45, 45))));
            // The left end of the slot lies in the second tile, which only its own arc search prepares.
            var tiles = new List<Rectangle> { new Rectangle(70, 0, 130, 150), new Rectangle(0, 0, 70, 150) };
            var offsets = new List<Point> { Point.Empty, Point.Empty };
            Host host = new Host(new Bitmap(1, 1));
            AutoDelect delect = host.Delect;
            delect.BExtendImageProcess = true;
            delect.ImagePreparatoryProcessing += (sender, datas, n) => Stretch(datas);
            LongHolePoint hole;
            delect.CreatDelectArce(Host.SlotClicks, 10, out hole);

            delect.SetBitmap(slot, tiles, offsets, 0, 0, 0);
            Report r = host.Run(DelectType.LongHole, () => delect.SetDelectArea(hole));
            Assert.InRange(Host.Distance(r.Points[4], new PointF(60, 80)), 0, 1.5);

            delect.SetBitmap(slot, tiles, offsets, 0, 0, 0);
            List<PointF> all;
            PointF[] pts = delect.GetDelectArea(hole, new ArcePointBase(), out all);
            Assert.InRange(Host.Distance(pts[4], new PointF(60, 80)), 0, 1.5);
        }

        [Fact]
        public void PreProcessingDecidesWhatIsSearched()
        {
            AutoDelect delect = new AutoDelect();
            var reports = new List<Report>();
            delect.DelectOver += (e, x, y, z, pts, n, t) => reports.Add(new Report { Points = pts });
            var handed = new List<Size>();
            delect.ImagePreparatoryProcessing += (sender, datas, n) =>
            {
                handed.Add(new Size(datas.GetLength(1), datas.GetLength(0)));
                return Stretch(datas);
            };

            delect.SetBitmap(Faint(), null, null, 0, 0, 0);
            Assert.Null(MeasureFaint(delect, reports));

            delect.BExtendImageProcess = true;
            delect.SetBitmap(Faint(), null, null, 0, 0, 0);
            Assert.Equal(new[] { new Size(200, 150) }, handed);
            Assert.InRange(MeasureFaint(delect, reports).Points[0].X, 99, 101);

            // Tiles: the first is prepared with the image, the second when the scan line reaches it.
            handed.Clear();
            delect.SetBitmap(Faint(), new List<Rectangle> { new Rectangle(0, 0, 100, 150), new Rectangle(100, 0, 100, 150) },
                new List<Point> { Point.Empty, Point.Empty }, 0, 0, 0);
            Assert.Equal(new[] { new Size(100, 150) }, handed);
            Assert.InRange(MeasureFaint(delect, reports).Points[0].X, 99, 101);
            Assert.Equal(2, handed.Count);

            // The host hears when an image is not taken: tiles without offsets, a failing pre-processing.
            Assert.ThrowsAny<Exception>(() => delect.SetBitmap(new Bitmap(200, 150), new List<Rectangle> { new Rectangle(0, 0, 100, 150) }, null, 0, 0, 0));
            delect.ImagePreparatoryProcessing += (sender, datas, n) => { throw new InvalidOperationException(); };
            Assert.Throws<InvalidOperationException>(() => delect.SetBitmap(Faint(), null, null, 0, 0, 0));
        }
    }
}
