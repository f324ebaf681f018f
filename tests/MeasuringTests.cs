/*
 * Runs each measuring tool end to end on synthetic images. A Host paints the picture. The region
 * is built with one of AutoDelect's CreatDelectArea or CreatDelectArce overloads, or filled in
 * directly, and passed in with SetDelectArea. RunDelectArea then produces the Report that
 * DelectOver raised. Each test checks that the element comes back as the same object, which type
 * is reported, and that the found points land within a pixel or two of the drawn geometry.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GarnoTia.IElement;
using Xunit;

namespace GarnoTia.AutoDelect.Tests
{
    public class MeasuringTests
    {
        static readonly PointF Centre = new PointF(100, 80);

        [Fact]
        public void PointFindsTheEdgeOnItsScanLine()
        {
            Host host = new Host(Host.Step);
            // A horizontal scan from x 70 to x 130 at y 75 crosses the Step image's dark-to-bright
            // edge at x 100 exactly once, so one point near (100, 75) is expected.
            SinglePoint point = new SinglePoint { Pt1 = new PointF(70, 75), Pt2 = new PointF(130, 75) };
            Report r = host.Run(DelectType.OnePoint, () => host.Delect.SetDelectArea(point));
            Assert.Same(point, r.Element);
            // The report carries DelectTypeSP even though the tool chosen was OnePoint, so the
            // reported type does not have to match NowUsedType.
            Assert.Equal(DelectType.DelectTypeSP, r.Type);
            Assert.Single(r.Points);
            Assert.InRange(r.Points[0].X, 99, 101);
            Assert.InRange(r.Points[0].Y, 74, 76);

            // A 32-bit colour image is measured on its grey values: the step is yellow, its blue stays dark.
            Bitmap colour = new Bitmap(200, 150, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(colour))
            {
                g.Clear(Color.FromArgb(30, 30, 30));
                g.FillRectangle(new SolidBrush(Color.FromArgb(220, 220, 30)), 100, 0, 100, 150);
            }
            // A new Host is needed because SetBitmap is only called from the constructor, and the
            // same SinglePoint object is then measured on the colour picture.
            host = new Host(colour);
            r = host.Run(DelectType.OnePoint, () => host.Delect.SetDelectArea(point));
            Assert.InRange(r.Points[0].X, 99, 101);
        }

        [Theory]
        [InlineData(DelectType.MultiPoint)]
        [InlineData(DelectType.Horzion)]
        [InlineData(DelectType.Vertical)]
        [InlineData(DelectType.RightSkew)]
        public void LineFindsPointsAlongAStraightEdge(DelectType tool)
        {
            Host host = new Host(Host.Step);
            MultiPoint line;
            // The creation call returns true on success and gives back the MultiPoint through its
            // out parameter; 40 is the width handed to CreatDelectArea.
            Assert.True(host.Delect.CreatDelectArea(new[] { new PointF(70, 75), new PointF(130, 75) }, 40, out line));
            Report r = host.Run(tool, () => host.Delect.SetDelectArea(line));
            Assert.Equal(tool, r.Type);
            // A straight vertical edge should give many hits, all at x 100. Their Y values must
            // spread by more than 50 pixels along the edge, so the hits are spread along the edge
            // rather than bunched on the drawn line.
            Assert.True(r.Points.Length >= 8);
            Assert.All(r.Points, p => Assert.InRange(p.X, 99, 101));
            Assert.True(r.Points.Max(p => p.Y) - r.Points.Min(p => p.Y) > 50);
        }

        [Fact]
        public void CircleFindsTheRimAndItsFit()
        {
            Host host = new Host(Host.Disc);
            CirclePoint circle;
            // The ring is centred on the disc's own centre with the disc's radius, so every sample
            // line crosses the rim.
            Assert.True(host.Delect.CreatDelectArea(Centre, 40, Centre, 10, out circle));
            Report r = host.Run(DelectType.Circle, () => host.Delect.SetDelectArea(circle));
            Assert.Equal(10, r.Points.Length);
            Assert.All(r.Points, p => Assert.InRange(Host.Distance(p, Centre), 38.5, 41.5));
            PointF centre;
            float radius;
            // MorePointToSpoint fits a circle to the reported rim points; the fit should return
            // the drawn centre within 1 pixel and a radius of 40 within 1.
            Assert.True(host.Delect.MorePointToSpoint(r.Points, out centre, out radius));
            Assert.InRange(Host.Distance(centre, Centre), 0, 1);
            Assert.InRange(radius, 39, 41);
        }

        [Fact]
        public void ArcFindsTheRimWithinItsAngles()
        {
            Host host = new Host(Host.Disc);
            ArcPoint arc;
            // From 0 degrees (right) a quarter turn clockwise on screen (to the bottom).
            Assert.True(host.Delect.CreatDelectArea(Centre, 40, 0, 90, Centre, 10, out arc));
            Report r = host.Run(DelectType.Arc, () => host.Delect.SetDelectArea(arc));
            Assert.Equal(DelectType.Arc, r.Type);
            Assert.True(r.Points.Length >= 8);
            Assert.All(r.Points, p =>
            {
                Assert.InRange(Host.Distance(p, Centre), 38.5, 41.5);
                // Both coordinates at or beyond the centre (less a pixel of slack) keep every
                // point inside the lower-right quarter that the 0 to 90 degree arc covers.
                Assert.True(p.X >= Centre.X - 1 && p.Y >= Centre.Y - 1);
            });
        }

        [Fact]
        public void LongHoleGivesTheFivePointsOfASlot()
        {
            Host host = new Host(Host.Slot);
            LongHolePoint hole;
            // The clicks lie on the Slot drawing: (70, 60) and (130, 60) on its top side, (60, 80)
            // at its left end, (100, 100) on its bottom side and (140, 80) at its right end.
            Assert.True(host.Delect.CreatDelectArce(Host.SlotClicks, 10, out hole));
            Report r = host.Run(DelectType.LongHole, () => host.Delect.SetDelectArea(hole));
            // As with the single point, the reported type is the result kind DelectTypeLongHole,
            // not the LongHole tool.
            Assert.Equal(DelectType.DelectTypeLongHole, r.Type);
            Assert.Equal(5, r.Points.Length);
            // The top edge line, the right end, the bottom edge's middle, the left end.
            Assert.All(r.Points.Take(2), p => Assert.InRange(p.Y, 59, 61));
            // The reported order differs from the click order: the right end comes third, the
            // bottom middle fourth and the left end last.
            Assert.InRange(Host.Distance(r.Points[2], new PointF(140, 80)), 0, 1.5);
            Assert.InRange(Host.Distance(r.Points[3], new PointF(100, 100)), 0, 1.5);
            Assert.InRange(Host.Distance(r.Points[4], new PointF(60, 80)), 0, 1.5);
        }

        [Fact]
        public void SpaceFindsBothEdgesOfAGap()
        {
            Host host = new Host(Host.Gap);
            SpaceDelect space;
            // The line spans the gap at y 75, and the extra point (100, 90) is passed alongside
            // it.
            Assert.True(host.Delect.CreatDelectArce(new[] { new PointF(70, 75), new PointF(130, 75) }, new PointF(100, 90), 10, out space));
            Report r = host.Run(DelectType.SpaceDelect, () => host.Delect.SetDelectArea(space));
            Assert.Equal(DelectType.DelectTypeSS, r.Type);
            Assert.Equal(2, r.Points.Length);
            // Rounding X to the nearest even number absorbs sub-pixel error; for example, 89.6
            // becomes 44.8, then 45, then 90, and 110.4 becomes 55.2, then 55, then 110. The
            // values are sorted so that the order of the two edges does not matter.
            Assert.Equal(new[] { 90.0, 110.0 }, r.Points.Select(p => Math.Round(p.X / 2) * 2).OrderBy(x => x));
        }
    }
}
