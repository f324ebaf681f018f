/*
 * Drives AutoDelect through its MouseDown, MouseMove and MouseUp handlers, the way a host window
 * forwards its mouse events. Regions are built by clicks, then selected, moved, resized and
 * rotated by drags. The tests watch the SetCursor and ArceProjectChanged events and the region's
 * corner points. Measurement runs only when RunDelectArea is called, and its DelectOver reports
 * are collected by Host. Click and Drag turn image coordinates into the integer pixel coordinates
 * a mouse event carries, scaled by the magnification when one is given.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GarnoTia.IElement;
using Xunit;

namespace GarnoTia.AutoDelect.Tests
{
    public class MouseTests
    {
        static readonly PointF Centre = new PointF(100, 80);

        /// <summary>
        /// Image coordinates are multiplied by the magnification and rounded to whole pixels; for
        /// example, the circle point (140, 80) at magnification 2 becomes the mouse position (280,
        /// 160).
        /// </summary>
        static MouseEventArgs At(float x, float y, float magnification = 1)
        {
            return new MouseEventArgs(MouseButtons.Left, 1, (int)Math.Round(x * magnification), (int)Math.Round(y * magnification), 0);
        }

        /// <summary>
        /// A click is a press followed by a release at the same point, with no move in between.
        /// </summary>
        public static void Click(AutoDelect delect, PointF p, float magnification = 1)
        {
            delect.MouseDown(delect, At(p.X, p.Y, magnification));
            delect.MouseUp(delect, At(p.X, p.Y, magnification));
        }

        /// <summary>
        /// The move event carries zero clicks and truncates to int instead of rounding, so
        /// fractional points can land one pixel short of where the press and release land.
        /// </summary>
        public static void Drag(AutoDelect delect, PointF from, PointF to)
        {
            delect.MouseDown(delect, At(from.X, from.Y));
            delect.MouseMove(delect, new MouseEventArgs(MouseButtons.Left, 0, (int)to.X, (int)to.Y, 0));
            delect.MouseUp(delect, At(to.X, to.Y));
        }

        /// <summary>
        /// For each tool this table holds the image painter, the clicks that build the region in
        /// order, and a check run on the resulting report. The Circle and Arc clicks lie on the
        /// disc rim at radius 40 around Centre; for example, (128, 108) is 28 right and 28 down,
        /// about 39.6 from it. The RectSearch clicks are opposite corners of the 80 by 70 box, and
        /// its check expects three AllLeveEdge entries, the same number as LevelValue in Search.
        /// </summary>
        static readonly Dictionary<DelectType, Tuple<Action<Graphics>, PointF[], Action<Report>>> Tools = new Dictionary<DelectType, Tuple<Action<Graphics>, PointF[], Action<Report>>>
        {
            { DelectType.OnePoint, Tuple.Create<Action<Graphics>, PointF[], Action<Report>>(Host.Step, new[] { new PointF(70, 75), new PointF(130, 75) },
                r => Assert.InRange(r.Points.Single().X, 99, 101)) },
            { DelectType.MultiPoint, Tuple.Create<Action<Graphics>, PointF[], Action<Report>>(Host.Step, new[] { new PointF(70, 75), new PointF(130, 75) },
                r => { Assert.True(r.Points.Length >= 3); Assert.All(r.Points, p => Assert.InRange(p.X, 99, 101)); }) },
            { DelectType.Circle, Tuple.Create<Action<Graphics>, PointF[], Action<Report>>(Host.Disc, new[] { new PointF(140, 80), new PointF(100, 120), new PointF(60, 80) },
                r => { Assert.Equal(10, r.Points.Length); Assert.All(r.Points, p => Assert.InRange(Host.Distance(p, Centre), 38.5, 41.5)); }) },
            { DelectType.Arc, Tuple.Create<Action<Graphics>, PointF[], Action<Report>>(Host.Disc, new[] { new PointF(140, 80), new PointF(128, 108), new PointF(100, 120) },
                r => Assert.All(r.Points, p => Assert.True(Math.Abs(Host.Distance(p, Centre) - 40) < 1.5 && p.X >= 99 && p.Y >= 79))) },
            { DelectType.LongHole, Tuple.Create<Action<Graphics>, PointF[], Action<Report>>(Host.Slot, Host.SlotClicks,
                r => { Assert.Equal(5, r.Points.Length); Assert.InRange(Host.Distance(r.Points[4], new PointF(60, 80)), 0, 1.5); }) },
            { DelectType.SpaceDelect, Tuple.Create<Action<Graphics>, PointF[], Action<Report>>(Host.Gap, new[] { new PointF(70, 75), new PointF(130, 75), new PointF(100, 90) },
                r => Assert.Equal(new[] { 90.0, 110.0 }, r.Points.Select(p => Math.Round(p.X / 2) * 2).OrderBy(x => x))) },
            { DelectType.RectSearch, Tuple.Create<Action<Graphics>, PointF[], Action<Report>>(g => TestImages.Part(g, 60, 50), new[] { new PointF(50, 40), new PointF(130, 110) },
                r => { Assert.Equal(new RectangleF(50, 40, 80, 70), ((RectSearch)r.Element).RectSearchArce); Assert.Equal(3, ((RectSearch)r.Element).AllLeveEdge.Length); }) },
            { DelectType.CircleSearch, Tuple.Create<Action<Graphics>, PointF[], Action<Report>>(Host.Disc, new[] { Centre, new PointF(100, 40) },
                r => { Assert.Equal(Centre, ((CircleSearch)r.Element).Center); Assert.NotEmpty(((CircleSearch)r.Element).SourceBitmaps); }) },
        };

        /// <summary>
        /// Tests that create search tools assign this shared instance to MeSearchProject before
        /// clicking.
        /// </summary>
        public static SearchProject Search = new SearchProject
        {
            BMaxSearchArea = true, SimilarityValue = 0.7f, MaxCount = 1, LimitValue = 1, LevelValue = 3, FilterValue = 40,
            StatAngle = -30, EndAngle = 30, StepAngle = 1, SpacingValue = 10, UsedModeType = -1,
        };

        [Theory]
        [InlineData(DelectType.OnePoint, 1)]
        [InlineData(DelectType.MultiPoint, 1)]
        [InlineData(DelectType.Circle, 2)]
        [InlineData(DelectType.Arc, 1)]
        [InlineData(DelectType.LongHole, 1)]
        [InlineData(DelectType.SpaceDelect, 1)]
        [InlineData(DelectType.RectSearch, 1)]
        [InlineData(DelectType.CircleSearch, 1)]
        public void EachManualToolIsCreatedByItsClicks(DelectType tool, float magnification)
        {
            // Item1 paints the image, Item2 holds the clicks and Item3 checks the report.
            var spec = Tools[tool];
            Host host = new Host(spec.Item1);
            host.Delect.MeSearchProject = Search;
            host.Delect.Magnification = magnification;
            host.Delect.NowUsedType = tool;
            // Every click except the last is made here, so the region is still unfinished when
            // RunDelectArea is first called.
            foreach (PointF p in spec.Item2.Take(spec.Item2.Length - 1)) Click(host.Delect, p, magnification);
            host.Delect.RunDelectArea();
            // An unfinished region must produce no DelectOver report at all.
            Assert.Empty(host.Reports);
            // The final click completes the region, and the next run must give exactly one report;
            // Single fails on zero or on two.
            Click(host.Delect, spec.Item2.Last(), magnification);
            host.Delect.RunDelectArea();
            Report r = host.Reports.Single();
            Assert.NotNull(r.Element);
            spec.Item3(r);
        }

        [Fact]
        public void ARegionIsSelectedAndDragged()
        {
            Host host = new Host(Host.Step);
            AutoDelect delect = host.Delect;
            var cursors = new List<Cursor>();
            var changed = new List<object>();
            delect.SetCursor += (s, c) => cursors.Add(c);
            delect.ArceProjectChanged += o => changed.Add(o);
            delect.BShowDelectElement = false;
            delect.NowUsedType = DelectType.MultiPoint;
            MultiPoint line;
            delect.CreatDelectArea(new[] { new PointF(60, 75), new PointF(120, 75) }, 20, out line);
            delect.SetDelectArea(line);
            // Pts4 is cloned because the drag is expected to change the corner array in place, and
            // the copy keeps the old corners for comparison.
            PointF[] before = (PointF[])line.Pts4.Clone();

            // Move: press inside and drag by (10, 5); the release re-applies the region.
            Drag(delect, new PointF(90, 75), new PointF(100, 80));
            // Pressing at (90, 75), inside the band, and releasing at (100, 80) should shift all
            // four corners by (10, 5). ArceProjectChanged should fire once, with the line itself.
            Assert.Equal(before.Select(p => new PointF(p.X + 10, p.Y + 5)), line.Pts4);
            Assert.Same(line, changed.Single());
            using (Bitmap canvas = TestImages.Bitmap(200, 150, g => { }))
            {
                // The overlay is drawn onto a blank canvas, so the only lime pixels are the
                // preview marks in the lime ShowPen colour that Host sets.
                using (Graphics g = Graphics.FromImage(canvas)) delect.OverlayUpdate(this, g);
                // The preview crosses stand on the edge at x 100.
                var lime = new List<int>();
                for (int y = 0; y < 150; y++)
                    for (int x = 0; x < 200; x++)
                        if (canvas.GetPixel(x, y) == Color.FromArgb(0, 255, 0)) lime.Add(x);
                Assert.True(lime.Count > 50);
                // More than 50 lime pixels, all within 10 pixels of x 100, show that the preview
                // found the Step edge even though RunDelectArea was never called.
                Assert.All(lime, x => Assert.InRange(x, 90, 110));
            }

            // Resize: hovering the lower edge shows the resize cursor; dragging it down widens the band.
            float bottom = line.Pts4[2].Y;
            delect.MouseMove(delect, new MouseEventArgs(MouseButtons.None, 0, 110, (int)bottom, 0));
            // Hovering with no button pressed only changes the cursor; the last SetCursor value
            // must be the north-south resize cursor.
            Assert.Equal(Cursors.SizeNS, cursors.Last());
            Drag(delect, new PointF(110, bottom), new PointF(110, bottom + 6));
            // Moving the lower edge down by 6 should raise the largest corner Y by 6, compared to
            // three decimal places.
            Assert.Equal(bottom + 6, line.Pts4.Max(p => p.Y), 3);

            // Rotate: a corner turns the region about its centre.
            PointF corner = line.Pts4[1];
            delect.MouseMove(delect, new MouseEventArgs(MouseButtons.None, 0, (int)corner.X, (int)corner.Y, 0));
            Assert.Equal(Cursors.Cross, cursors.Last());
            // The centre is the midpoint of the diagonal from corner 0 to corner 2, which is the
            // point the corners should turn about.
            PointF centre = new PointF((line.Pts4[0].X + line.Pts4[2].X) / 2, (line.Pts4[0].Y + line.Pts4[2].Y) / 2);
            double turn = Math.Atan2(corner.Y - centre.Y, corner.X - centre.X);
            Drag(delect, corner, new PointF(corner.X - 10, corner.Y - 10));
            double turned = Math.Atan2(line.Pts4[1].Y - centre.Y, line.Pts4[1].X - centre.X);
            // Screen y points down, so a smaller atan2 angle means the corner turned
            // counter-clockwise as seen. The drop must exceed 0.1 radian.
            Assert.True(turned < turn - 0.1);
            // Three changes are expected in all, one each for the move, the resize and the
            // rotation.
            Assert.Equal(3, changed.Count);

            // A press outside drops the selection: hovering a handle no longer sets the cursor.
            Click(delect, new PointF(5, 5));
            int shown = cursors.Count;
            // After the click at (5, 5) outside the region, hovering the same corner must raise no
            // SetCursor event, so the cursor count stays where it was.
            delect.MouseMove(delect, new MouseEventArgs(MouseButtons.None, 0, (int)line.Pts4[1].X, (int)line.Pts4[1].Y, 0));
            Assert.Equal(shown, cursors.Count);
        }

        [Fact]
        public void RestCreatStartsANewRegionOfTheSameTool()
        {
            Host host = new Host(Host.Step);
            AutoDelect delect = host.Delect;
            delect.NowUsedType = DelectType.OnePoint;
            Click(delect, new PointF(70, 30));
            Click(delect, new PointF(130, 30));
            // RestCreat returns true when a finished region exists to start over from; the
            // immediate second call has nothing to restart and returns false.
            Assert.True(delect.RestCreat());
            Assert.False(delect.RestCreat());
            Click(delect, new PointF(70, 110));
            Click(delect, new PointF(130, 110));
            delect.RunDelectArea();
            // The measured point sits near y 110, so the region built by the second pair of
            // clicks, not the one at y 30, is the one measured.
            Assert.InRange(host.Last.Points.Single().Y, 109, 111);

            // The circle search starts anew too.
            delect.NowUsedType = DelectType.CircleSearch;
            Click(delect, Centre);
            Click(delect, new PointF(100, 40));
            Assert.True(delect.RestCreat());
            Click(delect, new PointF(60, 70));
            Click(delect, new PointF(60, 40));
            delect.RunDelectArea();
            // The new centre click at (60, 70) replaces the first centre.
            Assert.Equal(new PointF(60, 70), ((CircleSearch)host.Last.Element).Center);
        }

        [Fact]
        public void RingsAndArcsMoveByTheirBand()
        {
            Host host = new Host(Host.Disc);
            AutoDelect delect = host.Delect;
            delect.ArceProjectChanged += o => { };
            // Radii 30 and 50: a press at radius 40 grabs the band, one at the centre nothing.
            CirclePoint circle;
            delect.CreatDelectArea(Centre, 40, Centre, 10, out circle);
            delect.NowUsedType = DelectType.Circle;
            delect.SetDelectArea(circle);
            // The press at (140, 80) is 40 from the centre, inside the band between radii 30 and
            // 50. A 10-pixel drag moves MidPoint from (100, 80) to (110, 80).
            Drag(delect, new PointF(140, 80), new PointF(150, 80));
            Assert.Equal(new PointF(110, 80), circle.MidPoint);
            // (110, 80) is now the circle's centre, 0 from it and outside the band, so this drag
            // must leave the circle where it is.
            Drag(delect, new PointF(110, 80), new PointF(120, 80));
            Assert.Equal(new PointF(110, 80), circle.MidPoint);

            // A half arc from 180 degrees ends at 360; its band grabs it all the same.
            ArcPoint arc;
            delect.CreatDelectArea(Centre, 40, 180, 180, Centre, 10, out arc);
            delect.NowUsedType = DelectType.Arc;
            delect.SetDelectArea(arc);
            // The arc starts at 180 degrees and sweeps through 270 degrees, which points up on
            // screen. So (100, 40), the top of the rim, is on the band even though the end angle
            // is 360.
            Drag(delect, new PointF(100, 40), new PointF(110, 40));
            Assert.Equal(new PointF(110, 80), arc.MidPoint);

            // So does a circle search's ring.
            delect.NowUsedType = DelectType.CircleSearch;
            Click(delect, Centre);
            Click(delect, new PointF(100, 40));
            delect.RunDelectArea();
            CircleSearch search = (CircleSearch)host.Last.Element;
            float band = (search.Radius1 + search.Radius2) / 2;
            // Pressing at the mean of the two radii, right of the centre, is inside the ring band;
            // a 10-pixel drag should move Center to (110, 80).
            Drag(delect, new PointF(100 + band, 80), new PointF(110 + band, 80));
            Assert.Equal(new PointF(110, 80), search.Center);
            Drag(delect, new PointF(110, 80), new PointF(120, 80));
            Assert.Equal(new PointF(110, 80), search.Center);
        }

        [Fact]
        public void ASlotDraggedOffItsEdgesIsNotMeasured()
        {
            // The blank image has no edge anywhere for a measurement to find.
            Host host = new Host(g => { });
            var changed = new List<object>();
            host.Delect.ArceProjectChanged += o => changed.Add(o);
            LongHolePoint hole;
            host.Delect.CreatDelectArce(Host.SlotClicks, 10, out hole);
            host.Delect.NowUsedType = DelectType.LongHole;
            host.Delect.SetDelectArea(hole);
            // A press on its side selects it, then its centre handle moves it.
            Click(host.Delect, new PointF(100, 60));
            Drag(host.Delect, Centre, new PointF(100, 70));
            // The move must raise ArceProjectChanged exactly once, with the hole, while DelectOver
            // never fires.
            Assert.Same(hole, changed.Single());
            Assert.Empty(host.Reports);
        }
    }
}
