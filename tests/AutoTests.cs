/*
 * Checks the automatic tools end to end on drawn images. A hover must find a shape and draw it, a
 * click followed by RunDelectArea must report one measurement of the expected element type, and
 * the reported points must lie on the drawn edge. Hover, PressAndMeasure and Drawn are the steps
 * the tests chain, on a fresh Host for each image.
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
    public class AutoTests
    {
        /// <summary>
        /// Disc and arc images are expected to give points 38 to 42 pixels from this centre; the
        /// hover point (128, 108) lies sqrt(28² + 28²) ≈ 39.6 from it, on that edge.
        /// </summary>
        static readonly PointF Centre = new PointF(100, 80);

        /// <summary>Hovers at p with the given auto tool; returns the OutDatas calls.</summary>
        static List<long> Hover(AutoDelect delect, DelectType tool, PointF p)
        {
            var times = new List<long>();
            // The handler stays attached after Hover returns, so the list goes on collecting any
            // later OutDatas calls.
            delect.OutDatas += (n1, n2, n3, n4, n5, n6) => times.Add(n1);
            delect.NowUsedType = tool;
            // With no button pressed this is a hover; the coordinates are truncated to whole
            // pixels.
            delect.MouseMove(delect, new MouseEventArgs(MouseButtons.None, 0, (int)p.X, (int)p.Y, 0));
            return times;
        }

        static Report PressAndMeasure(Host host, PointF p)
        {
            MouseTests.Click(host.Delect, p);
            host.Delect.RunDelectArea();
            // Single fails unless exactly one report was collected.
            return host.Reports.Single();
        }

        static int Drawn(AutoDelect delect)
        {
            int right;
            using (Bitmap canvas = TestImages.Bitmap(200, 150, g => { }))
            {
                using (Graphics g = Graphics.FromImage(canvas)) delect.OverlayUpdate(delect, g);
                // The canvas starts blank, so the count from Coloured reflects only what the
                // overlay drew; the tests read a count above 50 as a drawn shape.
                return TestImages.Coloured(canvas, out right);
            }
        }

        [Theory]
        [InlineData(DelectType.AutoDelect)]
        [InlineData(DelectType.HorsionAuto)]
        public void AutoLineIsFoundAndMeasured(DelectType tool)
        {
            Host host = new Host(Host.Step);
            Assert.Single(Hover(host.Delect, tool, new PointF(103, 75)));
            Assert.True(Drawn(host.Delect) > 50);
            Report r = PressAndMeasure(host, new PointF(103, 75));
            Assert.IsType<MultiPoint>(r.Element);
            Assert.Equal(tool, r.Type);
            Assert.True(r.Points.Length >= 3);
            Assert.All(r.Points, p => Assert.InRange(p.X, 99, 101));
            // The measured line stays drawn.
            Assert.True(Drawn(host.Delect) > 50);

            // Found near the top of the image, the line still grows down to the bottom of the edge.
            host = new Host(Host.Step);
            Hover(host.Delect, tool, new PointF(103, 15));
            // The image is 150 pixels high, so a largest Y above 140 means the line grew to within
            // 10 pixels of the bottom.
            Assert.True(((MultiPoint)PressAndMeasure(host, new PointF(103, 15)).Element).Pts4.Max(p => p.Y) > 140);
        }

        [Fact]
        public void AutoCircleIsFoundAndMeasured()
        {
            Host host = new Host(Host.Disc);
            Hover(host.Delect, DelectType.CircleAuto, new PointF(128, 108));
            Report r = PressAndMeasure(host, new PointF(128, 108));
            Assert.IsType<CirclePoint>(r.Element);
            Assert.True(r.Points.Length >= 5);
            Assert.All(r.Points, p => Assert.InRange(Host.Distance(p, Centre), 38, 42));
        }

        [Theory]
        [InlineData(DelectType.ArcAuto)]
        [InlineData(DelectType.VerticalAuto)]
        [InlineData(DelectType.RightSkewAuto)]
        public void AutoArcIsFoundAndMeasured(DelectType tool)
        {
            // FillPie from 0 degrees sweeping 180, clockwise on screen, fills the lower half of a
            // disc centred at (100, 80) with radius 40, so the hover point lies on its curved
            // edge.
            Host host = new Host(g => g.FillPie(TestImages.BrightBrush, 60, 40, 80, 80, 0, 180));
            Hover(host.Delect, tool, new PointF(128, 108));
            Report r = PressAndMeasure(host, new PointF(128, 108));
            Assert.IsType<ArcPoint>(r.Element);
            Assert.True(r.Points.Length >= 3);
            Assert.All(r.Points, p => Assert.InRange(Host.Distance(p, Centre), 38, 42));
        }

        [Fact]
        public void AutoAnyChoosesTheBetterFit()
        {
            Host host = new Host(Host.Step);
            Hover(host.Delect, DelectType.AutoDelect2, new PointF(103, 75));
            Assert.IsType<MultiPoint>(PressAndMeasure(host, new PointF(103, 75)).Element);

            host = new Host(Host.Disc);
            Hover(host.Delect, DelectType.AutoDelect2, new PointF(128, 108));
            Report r = PressAndMeasure(host, new PointF(128, 108));
            // IsAssignableFrom also accepts an ArcPoint, since ArcPoint derives from CirclePoint.
            Assert.IsAssignableFrom<CirclePoint>(r.Element);
            Assert.All(r.Points, p => Assert.InRange(Host.Distance(p, Centre), 38, 42));
        }

        [Fact]
        public void AFoundShapeIsDraggedAndReapplied()
        {
            // Repainting y 100 to 150 dark leaves the step edge only above y 100, so the line
            // found at y 40 and dragged to y 60 still lies on it.
            Host host = new Host(g => { Host.Step(g); g.FillRectangle(new SolidBrush(Color.FromArgb(30, 30, 30)), 0, 100, 200, 50); });
            var changed = new List<object>();
            host.Delect.ArceProjectChanged += o => changed.Add(o);
            Hover(host.Delect, DelectType.AutoDelect, new PointF(103, 40));
            // Pressing freezes the line; dragging it down moves the region.
            MouseTests.Drag(host.Delect, new PointF(103, 40), new PointF(103, 60));
            MultiPoint line = (MultiPoint)changed.Single();
            host.Delect.RunDelectArea();
            Report r = host.Reports.Single();
            Assert.Same(line, r.Element);
            Assert.All(r.Points, p => Assert.InRange(p.X, 99, 101));
        }
    }
}
