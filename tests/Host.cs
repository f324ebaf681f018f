using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GarnoTia.IElement;

namespace GarnoTia.AutoDelect.Tests
{
    /// <summary>What DelectOver reported.</summary>
    class Report
    {
        public object Element;
        public float X, Y, Z;
        public PointF[] Points;
        public int Count;
        public DelectType Type;
    }

    /// <summary>Joins an AutoDelect to a synthetic image the way a host window does, and records DelectOver.</summary>
    class Host
    {
        public readonly AutoDelect Delect = new AutoDelect();
        public readonly List<Report> Reports = new List<Report>();

        public Host(Bitmap image, float axisX = 0, float axisY = 0, float axisZ = 0)
        {
            Delect.DelectOver += (e, x, y, z, pts, n, t) => Reports.Add(new Report { Element = e, X = x, Y = y, Z = z, Points = pts, Count = n, Type = t });
            Delect.MeDelectProject = new DelectProject { AutoSearchWidth = 10, ShowPen = Color.Lime, Color1 = Color.Red, Color2 = Color.Blue, ContrastValue = 60 };
            Delect.SetBitmap(image, null, null, axisX, axisY, axisZ);
        }

        public Host(Action<Graphics> paint, int w = 200, int h = 150) : this(TestImages.Bitmap(w, h, paint)) { }

        public Report Last { get { return Reports.Last(); } }

        /// <summary>Chooses the tool, hands the element in with the given SetDelectArea and runs it.</summary>
        public Report Run(DelectType tool, Action setArea)
        {
            Delect.NowUsedType = tool;
            setArea();
            int before = Reports.Count;
            Delect.RunDelectArea();
            return Reports.Count > before ? Last : null;
        }

        /// <summary>A vertical step from dark to bright at x = 100.</summary>
        public static void Step(Graphics g) { g.FillRectangle(TestImages.BrightBrush, 100, 0, 200, 300); }

        /// <summary>A bright disc of radius 40 around (100, 80).</summary>
        public static void Disc(Graphics g) { g.FillEllipse(TestImages.BrightBrush, 60, 40, 80, 80); }

        /// <summary>A bright slot from x 60 to 140 and y 60 to 100 with round ends.</summary>
        public static void Slot(Graphics g) { Slot(g, TestImages.BrightBrush); }

        public static void Slot(Graphics g, Brush brush)
        {
            g.FillRectangle(brush, 80, 60, 40, 40);
            g.FillEllipse(brush, 60, 60, 40, 40);
            g.FillEllipse(brush, 100, 60, 40, 40);
        }

        /// <summary>Two points on the slot's top side, its left end, a point on its bottom side, its right end.</summary>
        public static readonly PointF[] SlotClicks = { new PointF(70, 60), new PointF(130, 60), new PointF(60, 80), new PointF(100, 100), new PointF(140, 80) };

        /// <summary>A dark gap from x 90 to 110 between bright ground.</summary>
        public static void Gap(Graphics g)
        {
            g.FillRectangle(TestImages.BrightBrush, 0, 0, 90, 150);
            g.FillRectangle(TestImages.BrightBrush, 110, 0, 90, 150);
        }

        public static double Distance(PointF a, PointF b) { return Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y)); }
    }
}
