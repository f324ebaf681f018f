/*
 * Exercises AutoDelect's region tools end to end: each test builds a region with a CreatDelectArea
 * or CreatDelectArce overload, then asks the same object to find points in it, hit-test a point
 * against it, or draw it. Point finding runs on the Host images (Step, Disc, Slot, Gap), while
 * hit-testing uses a bare AutoDelect that is given no image. Drawing is checked with
 * TestImages.Coloured, which counts only non-grey pixels, so the dark grey canvas adds nothing and
 * every counted pixel comes from the overlay.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using GarnoTia.IElement;
using Xunit;

namespace GarnoTia.AutoDelect.Tests
{
    public class RegionTests
    {
        static readonly PointF Centre = new PointF(100, 80);
        /// <summary>
        /// A default ArcePointBase, shared by every point search here; the expected positions below
        /// are the ones found with its default values.
        /// </summary>
        readonly ArcePointBase setting = new ArcePointBase();

        [Fact]
        public void GetDelectAreaReturnsTheEdgePoints()
        {
            AutoDelect step = new Host(Host.Step).Delect;
            PointF[] pts = step.GetDelectArea(new SinglePoint { Pt1 = new PointF(70, 75), Pt2 = new PointF(130, 75) }, setting);
            // Single throws if the search returns no points or several, so the test expects
            // exactly one.
            Assert.InRange(pts.Single().X, 99, 101);
            // A segment from x 10 to 60 stays left of the point found above, and the result is
            // expected to be null rather than an empty array.
            Assert.Null(step.GetDelectArea(new SinglePoint { Pt1 = new PointF(10, 75), Pt2 = new PointF(60, 75) }, setting));
            MultiPoint line;
            step.CreatDelectArea(new[] { new PointF(70, 75), new PointF(130, 75) }, 40, out line);
            pts = step.GetDelectArea(line, setting);
            // The region of width 40 built from the same segment is expected to give ten points,
            // all on the same edge near x 100.
            Assert.Equal(10, pts.Length);
            Assert.All(pts, p => Assert.InRange(p.X, 99, 101));

            AutoDelect disc = new Host(Host.Disc).Delect;
            CirclePoint circle;
            disc.CreatDelectArea(Centre, 40, Centre, 10, out circle);
            Assert.All(disc.GetDelectArea(circle, setting), p => Assert.InRange(Host.Distance(p, Centre), 38.5, 41.5));
            ArcPoint arc;
            // In screen coordinates with y pointing down, a start of 180 and a sweep of 90 run
            // from the left of Centre at (60, 80) up to its top at (100, 40). Every point must
            // therefore lie in the upper-left quadrant, with x at most 101 and y at most 81 to
            // allow a pixel.
            disc.CreatDelectArea(Centre, 40, 180, 90, Centre, 10, out arc);
            pts = disc.GetDelectArea(arc, setting);
            Assert.NotEmpty(pts);
            Assert.All(pts, p => Assert.True(Math.Abs(Host.Distance(p, Centre) - 40) < 1.5 && p.X <= 101 && p.Y <= 81));

            AutoDelect slot = new Host(Host.Slot).Delect;
            LongHolePoint hole;
            slot.CreatDelectArce(Host.SlotClicks, 10, out hole);
            List<PointF> all;
            pts = slot.GetDelectArea(hole, setting, out all);
            Assert.Equal(5, pts.Length);
            // The five points come in a fixed order: index 2 lies 40 right of Centre at (140, 80)
            // and index 4 lies 40 left of it at (60, 80).
            Assert.InRange(Host.Distance(pts[2], new PointF(140, 80)), 0, 1.5);
            Assert.InRange(Host.Distance(pts[4], new PointF(60, 80)), 0, 1.5);
            // The out list is expected to hold more than ten points, more than the five that are
            // returned.
            Assert.True(all.Count > 10);

            AutoDelect gap = new Host(Host.Gap).Delect;
            SpaceDelect space;
            gap.CreatDelectArce(new[] { new PointF(70, 75), new PointF(130, 75) }, new PointF(100, 90), 10, out space);
            gap.GetDelectArea(space, setting, out all);
            // Rounding each X to a multiple of 2 absorbs about a pixel of jitter. The two points
            // are expected 10 either side of x 100, and sorting them makes their return order
            // irrelevant.
            Assert.Equal(new[] { 90.0, 110.0 }, all.Select(p => Math.Round(p.X / 2) * 2).OrderBy(x => x));
        }

        [Fact]
        public void SelectionHitsInsideAndMissesOutside()
        {
            AutoDelect delect = new AutoDelect();
            SinglePoint point = new SinglePoint { Pt1 = new PointF(70, 75), Pt2 = new PointF(130, 75) };
            // With tolerance 3, a point 1 below the segment hits and one 10 below misses. (140,
            // 75) lies on the segment's line but 10 past its end, so the segment must not be
            // treated as endless.
            Assert.True(delect.SelectDelectArea(point, 3, new PointF(100, 76)));
            Assert.False(delect.SelectDelectArea(point, 3, new PointF(100, 85)));
            Assert.False(delect.SelectDelectArea(point, 3, new PointF(140, 75)));
            MultiPoint line;
            delect.CreatDelectArea(new[] { new PointF(70, 75), new PointF(130, 75) }, 40, out line);
            Assert.True(delect.SelectDelectArea(line, 3, new PointF(100, 75)));
            // (130, 100) lies 25 below the segment's end yet still hits, so the 40 given at
            // creation widens the selectable area well past the tolerance of 3.
            Assert.True(delect.SelectDelectArea(line, 3, new PointF(130, 100)));
            // (150, 75) is 20 past the end along the line and misses, so the region does not
            // extend lengthwise.
            Assert.False(delect.SelectDelectArea(line, 3, new PointF(150, 75)));
            CirclePoint circle;
            delect.CreatDelectArea(Centre, 40, Centre, 10, out circle);
            // (100, 130) is 50 from Centre, 10 beyond radius 40, and still hits, while (100, 140)
            // at 60 misses; this matches the outer ring of radius 50 in the drawing test.
            Assert.True(delect.SelectDelectArea(circle, 3, new PointF(100, 130)));
            Assert.False(delect.SelectDelectArea(circle, 3, new PointF(100, 140)));
            ArcPoint arc;
            delect.CreatDelectArea(Centre, 40, 0, 90, Centre, 10, out arc);
            // (128, 108) is offset (28, 28) from Centre, about 39.6 away at 45 degrees, inside the
            // 0 to 90 sweep. (72, 52) is just as far away at 225 degrees and misses, so the angle
            // is checked and not just the radius.
            Assert.True(delect.SelectDelectArea(arc, 3, new PointF(128, 108)));
            Assert.False(delect.SelectDelectArea(arc, 3, new PointF(72, 52)));
            // An arc that ends at 360 degrees is chosen on its curve.
            delect.CreatDelectArea(Centre, 40, 180, 180, Centre, 10, out arc);
            // (100, 30) is 50 above Centre, at 270 degrees, midway through the 180 to 360 sweep.
            Assert.True(delect.SelectDelectArea(arc, 3, new PointF(100, 30)));
            SpaceDelect space;
            delect.CreatDelectArce(new[] { new PointF(70, 75), new PointF(130, 75) }, new PointF(100, 90), 10, out space);
            Assert.True(delect.SelectDelectArea(space, 3, new PointF(100, 80)));
            Assert.False(delect.SelectDelectArea(space, 3, new PointF(100, 100)));
            LongHolePoint hole;
            delect.CreatDelectArce(Host.SlotClicks, 10, out hole);
            Assert.True(delect.SelectDelectArea(hole, 3, new PointF(100, 60), false));
            Assert.False(delect.SelectDelectArea(hole, 3, new PointF(20, 20), false));

            Assert.True(delect.SelectElement(Centre, 40, 0, 90, new PointF(128, 108), 3));
            Assert.False(delect.SelectElement(Centre, 40, 0, 90, new PointF(72, 52), 3));
            // A start of 330 with a sweep of 60 wraps past 360 to 30. (140, 80) sits at 0 degrees,
            // in the wrapped part, and must hit.
            Assert.True(delect.SelectElement(Centre, 40, 330, 60, new PointF(140, 80), 3));
            Assert.True(delect.SelectElement(Centre, 40, 40, 0, new PointF(140, 80), 3, 0));
            // (140, 80) on radius 40 hits while Centre itself misses, so this overload selects
            // near the curve and not inside it.
            Assert.False(delect.SelectElement(Centre, 40, 40, 0, new PointF(100, 80), 3, 0));
            Assert.True(delect.SelectElement(Centre, 40, new PointF(100, 121), 3));
            // This circle overload selects the outline: a point 41 from Centre hits, and one 30
            // from Centre, inside the circle, misses.
            Assert.False(delect.SelectElement(Centre, 40, new PointF(100, 110), 3));
            Assert.True(delect.SelectElement(new[] { new PointF(0, 0), new PointF(10, 0) }, new PointF(5, 1), 3));
            // (15, 1) lies 5 past the polyline's last point and misses, so the end segments are
            // not extended.
            Assert.False(delect.SelectElement(new[] { new PointF(0, 0), new PointF(10, 0) }, new PointF(15, 1), 3));
            Assert.True(delect.SelectElement(new PointF(5, 5), new PointF(9, 5), 3));
            Assert.False(delect.SelectElement(new PointF(5, 5), new PointF(12, 5), 3));
        }

        [Fact]
        public void RegionsAreDrawnOntoAGraphics()
        {
            Host host = new Host(Host.Disc);
            AutoDelect delect = host.Delect;
            CirclePoint circle;
            delect.CreatDelectArea(Centre, 40, Centre, 10, out circle);
            // The type is set before SetDelectArea, the same order Teach uses in SearchTests.
            delect.NowUsedType = DelectType.Circle;
            delect.SetDelectArea(circle);
            int right;
            // The outer ring (radius 50) reaches x 150, and twice as far at magnification 2.
            using (Bitmap canvas = TestImages.Bitmap(400, 320, g => { }))
            {
                using (Graphics g = Graphics.FromImage(canvas)) delect.OverlayUpdate(this, g);
                // More than 200 coloured pixels shows the ring was drawn; right is the right-most
                // coloured column.
                Assert.True(TestImages.Coloured(canvas, out right) > 200);
                Assert.InRange(right, 149, 151);
                delect.Magnification = 2;
                // The canvas is not cleared before the second draw. This does no harm because
                // right is a maximum and the new ring reaches further than the old one.
                using (Graphics g = Graphics.FromImage(canvas)) delect.OverlayUpdate(this, g);
                TestImages.Coloured(canvas, out right);
                Assert.InRange(right, 299, 301);
            }

            MultiPoint line;
            delect.CreatDelectArea(new[] { new PointF(70, 75), new PointF(130, 75) }, 40, out line);
            ArcPoint arc;
            delect.CreatDelectArea(Centre, 40, 0, 90, Centre, 10, out arc);
            LongHolePoint hole;
            delect.CreatDelectArce(Host.SlotClicks, 10, out hole);
            SpaceDelect space;
            delect.CreatDelectArce(new[] { new PointF(70, 75), new PointF(130, 75) }, new PointF(100, 90), 10, out space);
            // All five draws pass true for the selected state, which the plain slot draw below
            // passes as false.
            var draws = new Action<Graphics>[]
            {
                g => delect.DrawDelectArea(new SinglePoint { Pt1 = new PointF(70, 75), Pt2 = new PointF(130, 75) }, g, true, 1),
                g => delect.DrawDelectArea(line, g, true, 1),
                g => delect.DrawDelectArea(arc, g, true, 1),
                g => delect.DrawDelectArea(hole, g, true, 1),
                g => delect.DrawDelectArea(space, g, true, 1),
            };
            // A selected slot shows its handles.
            int plain;
            using (Bitmap canvas = TestImages.Bitmap(200, 160, g => { }))
            {
                using (Graphics g = Graphics.FromImage(canvas)) delect.DrawDelectArea(hole, g, false, 1);
                // plain counts the coloured pixels of the slot drawn unselected, the baseline for
                // the handle check below.
                plain = TestImages.Coloured(canvas, out right);
            }
            foreach (var draw in draws)
                using (Bitmap canvas = TestImages.Bitmap(200, 160, g => { }))
                {
                    using (Graphics g = Graphics.FromImage(canvas)) draw(g);
                    Assert.True(TestImages.Coloured(canvas, out right) > 50);
                    // Delegate equality picks out only the slot entry, since each lambda is a
                    // separate method. Its selected drawing must have more than ten coloured
                    // pixels above the baseline.
                    if (draw == draws[3]) Assert.True(TestImages.Coloured(canvas, out right) > plain + 10);
                }
        }
    }
}
