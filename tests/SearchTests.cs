/*
 * Checks template and circle searches against synthetic TestImages parts on a Host. Teach plays
 * the user: it puts a SearchProject on the AutoDelect, builds a RectSearch over a box, selects it
 * and runs it, and the host records which element and type ran. Later GetDelectArea calls search
 * with the taught element, and the tests swap in a new image with SetBitmap before each one. A
 * counting subclass of OutlineSearch shows which searcher a RectSearch actually uses.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GarnoTia.IElement;
using Xunit;

namespace GarnoTia.AutoDelect.Tests
{
    public class SearchTests
    {
        /// <summary>The real searcher, counting its template searches.</summary>
        class CountingSearch : OutlineSearch
        {
            /// <summary>
            /// Incremented once per template search; the test reads it to see whether this instance
            /// was used.
            /// </summary>
            public int Searches;
            public override void TemplateSearchLeveEdge(byte[,] inPutSourceData, int levelValue, int limitLevel, int maxCount, float similarityValue, int spacingValue,
                bool bUseBinaryData, bool bBReverseData, byte filterValue, LevelEdge[] levelEdges, bool bUseAngle, bool bAreaFilter, out SeatchValue[] lSeatchValue)
            {
                Searches++;
                // Passes every argument on to the base search, so results match the plain searcher
                // while the calls are counted.
                base.TemplateSearchLeveEdge(inPutSourceData, levelValue, limitLevel, maxCount, similarityValue, spacingValue, bUseBinaryData, bBReverseData, filterValue, levelEdges, bUseAngle, bAreaFilter, out lSeatchValue);
            }
        }

        /// <summary>Teaches a template over box in the host's image, as a host does: draw it, choose the tool, run.</summary>
        static RectSearch Teach(Host host, SearchProject project, RectangleF box)
        {
            host.Delect.MeSearchProject = project;
            RectSearch rectSearch;
            // The box's top-left and bottom-right corners define the template; success comes back
            // as a bool.
            Assert.True(host.Delect.CreatDelectArea(new[] { box.Location, new PointF(box.Right, box.Bottom) }, out rectSearch));
            host.Delect.NowUsedType = DelectType.RectSearch;
            host.Delect.SetDelectArea(rectSearch);
            host.Delect.RunDelectArea();
            // Host.Last must hold the RectSearch just run, together with its type.
            Assert.Same(rectSearch, host.Last.Element);
            Assert.Equal(DelectType.RectSearch, host.Last.Type);
            return rectSearch;
        }

        static readonly RectangleF Box = new RectangleF(50, 40, 80, 70);

        [Fact]
        public void TemplateSearchFindsThePartInImageCoordinates()
        {
            Host host = new Host(TestImages.Bitmap(240, 200, g => TestImages.Part(g, 60, 50)));
            RectSearch rectSearch = Teach(host, MouseTests.Search, Box);
            Assert.Equal(3, rectSearch.AllLeveEdge.Length);

            host.Delect.SetBitmap(TestImages.Bitmap(240, 200, g => TestImages.Part(g, 97, 71)), null, null, 0, 0, 0);
            SeatchValue found = host.Delect.GetDelectArea(rectSearch).Single();
            // The part moved from (60, 50) to (97, 71), a shift of (37, 21). The box centre (90,
            // 75) moved by that shift gives the expected (127, 96), so results are absolute image
            // coordinates of the taught box's centre.
            Assert.InRange(found.AbsoluteX, 127 - 1.5, 127 + 1.5);
            Assert.InRange(found.AbsoluteY, 96 - 1.5, 96 + 1.5);
            Assert.True(found.MatchValue > 0.9);

            SearchProject turning = MouseTests.Search;
            turning.BUseAngle = true;
            host.Delect.SetBitmap(TestImages.Bitmap(240, 200, g => TestImages.Part(g, 60, 50)), null, null, 0, 0, 0);
            rectSearch = Teach(host, turning, Box);
            // The part is turned 12 degrees about (90, 75), the box centre, so the centre stays
            // near x 90 while RelativeA reports about 12.
            host.Delect.SetBitmap(TestImages.Bitmap(240, 200, g => TestImages.Part(g, 60, 50, 12, 90, 75)), null, null, 0, 0, 0);
            found = host.Delect.GetDelectArea(rectSearch).Single();
            Assert.InRange(found.RelativeA, 10, 14);
            Assert.InRange(found.AbsoluteX, 88, 92);
        }

        [Fact]
        public void TemplateSearchKeepsToItsAreaCountAndSearcher()
        {
            Host host = new Host(TestImages.Bitmap(400, 260, g => TestImages.Part(g, 60, 50)));
            SearchProject project = MouseTests.Search;
            // Only the lower half of the image is searched, for at most two parts.
            project.BMaxSearchArea = false;
            project.SearchStartX = 0;
            project.SearchStartY = 110;
            project.SearchWidth = 400;
            project.SearchHeight = 150;
            project.MaxCount = 2;
            project.BUseAngle = true;
            project.SimilarityValue = 0.5f;
            RectSearch rectSearch = Teach(host, project, Box);
            // The search rectangle set on the project is stored on the RectSearch unchanged.
            Assert.Equal(new RectangleF(0, 110, 400, 150), rectSearch.RectSearchArce2);

            host.Delect.SetBitmap(TestImages.Bitmap(400, 260, g =>
            {
                TestImages.Part(g, 40, 20);
                TestImages.Part(g, 60, 160);
                TestImages.Part(g, 200, 170);
                TestImages.Part(g, 300, 30);
            }), null, null, 0, 0, 0);
            // Sorting by X makes the checks independent of the order in which matches are
            // returned.
            SeatchValue[] found = host.Delect.GetDelectArea(rectSearch).OrderBy(f => f.AbsoluteX).ToArray();
            Assert.Equal(2, found.Length);
            // Parts at (40, 20) and (300, 30) lie above y 110 and are not found. The two inside
            // give their corner plus the (30, 25) offset of the box centre from the taught corner:
            // (60, 160) gives (90, 185) and (200, 170) gives (230, 195).
            Assert.InRange(found[0].AbsoluteX, 88, 92);
            Assert.InRange(found[0].AbsoluteY, 183, 187);
            Assert.InRange(found[1].AbsoluteX, 228, 232);
            Assert.InRange(found[1].AbsoluteY, 193, 197);

            // UsedModeType 1 uses the searcher handed in for slot 2.
            CountingSearch mine = new CountingSearch();
            host.Delect.SetNewOutLineSearch(mine, 2);
            rectSearch.UsedModeType = 1;
            // One call with UsedModeType 1 must run exactly one template search on mine.
            Assert.Equal(2, host.Delect.GetDelectArea(rectSearch).Length);
            Assert.Equal(1, mine.Searches);
            rectSearch.UsedModeType = -1;
            // With UsedModeType -1 the count stays at 1, so mine is not used.
            host.Delect.GetDelectArea(rectSearch);
            Assert.Equal(1, mine.Searches);
        }

        static void Notched(Graphics g, float angle)
        {
            // A disc with a dark notch at 0 degrees, turned clockwise by angle about its centre.
            g.TranslateTransform(100, 80);
            g.RotateTransform(angle);
            // The notch spans x 15 to 45 and so crosses the disc's rim at radius 40.
            g.FillEllipse(TestImages.BrightBrush, -40, -40, 80, 80);
            g.FillRectangle(new SolidBrush(Color.FromArgb(30, 30, 30)), 15, -8, 30, 16);
            // ResetTransform leaves g untransformed for anything drawn after this helper.
            g.ResetTransform();
        }

        [Fact]
        public void CircleSearchGivesTheTurnOfThePart()
        {
            Host host = new Host(TestImages.Bitmap(200, 160, g => Notched(g, 0)));
            CircleSearch circle = new CircleSearch { Center = new PointF(100, 80), Radius1 = 20, Radius2 = 36, LeveValue = 1, WidthValue = 2, MaxAngleValue = 360 };
            host.Delect.NowUsedType = DelectType.CircleSearch;
            host.Delect.SetDelectArea(circle);
            host.Delect.RunDelectArea();
            Assert.Same(circle, host.Last.Element);
            Assert.Equal(DelectType.CircleSearch, host.Last.Type);
            int samples = circle.SourceBitmaps.Length;
            // The test expects (10 + 18) × π / 2 ≈ 43.98, truncated to 43 samples. That makes step
            // 360 / 43 ≈ 8.37 degrees, the tolerance for each turn found.
            Assert.Equal((int)((10 + 18) * Math.PI / 2), samples);
            float step = 360f / samples;

            foreach (float turn in new[] { 0f, 30f, 200f })
            {
                host.Delect.SetBitmap(TestImages.Bitmap(200, 160, g => Notched(g, turn)), null, null, 0, 0, 0);
                // On a CircleSearch, GetDelectArea returns an angle; each turn of the notched disc
                // must come back within one sample step.
                Assert.InRange(host.Delect.GetDelectArea(circle), turn - step, turn + step);
            }
            // The turn adds to the start angle, below 360.
            circle.StartAngle = 170;
            // The last bitmap, turned 200, is still loaded, so 170 + 200 = 370 wraps to 10.
            Assert.InRange(host.Delect.GetDelectArea(circle), 10 - step, 10 + step);
        }
    }
}
