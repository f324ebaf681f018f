/*
 * Turns user picks and image edges into inspection regions (line bands, circle rings, arcs, long
 * holes, rectangle template searches) and maps image points through a calibration grid. The
 * private CreatDelectArce(mousePt, arceH, newByte) is the automatic path: it collects
 * strong-gradient pixels around the mouse, fits a line or circle with helpers, and builds a region
 * through the CreatDelectArea overloads into the meMultiPoint, meCirclePoint or meArcPoint fields,
 * setting autoDelectType to the result. CreatDelectArceCircleSearch records a ring intensity
 * profile in circleSearch.SourceBitmaps, and GetDelectArea later correlates a fresh profile
 * against it to find a rotation angle. CalibrationLoction does nothing until SetCalibrationValue
 * has stored a grid; until then points come back unchanged.
 */
namespace GarnoTia.AutoDelect
{
    using GarnoTia.IElement;
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    public partial class AutoDelect : IAutoDelect
    {
        /// <summary>
        /// Returns the rotation of a ring pattern relative to the reference profile in
        /// SourceBitmaps, or StartAngle unchanged when there is no reference or the window is not
        /// inside the image. Example: 360 samples, MaxAngleValue 90, best match at index 30 and
        /// StartAngle 350 give (30 + 350) % 360 = 20.
        /// </summary>
        public float GetDelectArea(CircleSearch circleSearch)
        {
            byte[,] variable = null;
            PointF ptZero = circleSearch.Center;
            // The window is centred on the circle with a side of twice the larger radius, rounded.
            // Example: centre (100, 80) and radii 20 and 30 give a window of (70, 50, 60, 60).
            float bigR = (circleSearch.Radius1 > circleSearch.Radius2) ? circleSearch.Radius1 : circleSearch.Radius2;
            // Radius1 and Radius2 keep their own order here. Only bigR is ordered, because it
            // sizes the window.
            float smallR = circleSearch.Radius1;
            float sbigR = circleSearch.Radius2;
            float startAngle = circleSearch.StartAngle;
            Rectangle range = new Rectangle((int) ((ptZero.X - bigR) + 0.5), (int) ((ptZero.Y - bigR) + 0.5), (int) ((bigR * 2f) + 0.5), (int) ((bigR * 2f) + 0.5));
            // The array is indexed [row, column], so GetLength(1) is the width and GetLength(0)
            // the height. The window must start at a strictly positive X and Y and end strictly
            // before the right and bottom edges.
            if (((circleSearch.SourceBitmaps != null) && ((((range.X > 0) && (range.Y > 0)) && (range.Width > 0)) && (range.Height > 0))) && ((range.X + range.Width) < this.usedSourceBitmap.GetLength(1)))
            {
                if ((range.Y + range.Height) < this.usedSourceBitmap.GetLength(0))
                {
                    variable = this.outlineSearch0.CutImageBit(this.usedSourceBitmap, range.X, range.Y, range.Width, range.Height);
                    if (circleSearch.LeveValue != 0)
                    {
                        // Each pyramid level is paired with halving both radii. With LeveValue 4,
                        // radii 20 and 30 become 1.25 and 1.875.
                        for (int i = 0; i < circleSearch.LeveValue; i++)
                        {
                            this.outlineSearch0.PyramidCompress(variable, out variable);
                            smallR /= 2f;
                            sbigR /= 2f;
                        }
                    }
                    // Because the window was cut centred on the circle, its centre in local
                    // coordinates is (R, R), where R is the larger reduced radius.
                    PointF ptStar = (smallR > sbigR) ? new PointF(smallR, smallR) : new PointF(sbigR, sbigR);
                    List<byte> searchArry = null;
                    this.outlineSearch0.DelectCircleSreach(ptStar, smallR, sbigR, circleSearch.WidthValue, variable, out searchArry);
                    byte[] dArray = circleSearch.SourceBitmaps;
                    byte[] sArray = searchArry.ToArray();
                    int count = sArray.Length;
                    int maxIndex = 0;
                    double tempValue = 0.0;
                    double maxValue = 0.0;
                    // Limits the search to the first MaxAngleValue degrees' worth of samples.
                    // count / 360f is samples per degree, so 720 samples and 180 degrees give 360
                    // shifts.
                    int maxSearchCount = (int) (circleSearch.MaxAngleValue * (count / 360f));
                    // The strict comparison keeps the earliest index on ties. If no score is above
                    // 0, maxIndex stays 0 and the angle offset is 0.
                    for (int i = 0; (i < count) && (i < maxSearchCount); i++)
                    {
                        this.outlineSearch0.Get_NNPROD_Value(sArray, i, dArray, out tempValue);
                        if (maxValue < tempValue)
                        {
                            maxIndex = i;
                            maxValue = tempValue;
                        }
                    }
                    // Converts the best sample shift back to degrees. With 720 samples, index 90
                    // is 45 degrees.
                    float temAngle = (360f / count) * maxIndex;
                    startAngle = (temAngle + circleSearch.StartAngle) % 360f;
                }
            }
            return startAngle;
        }

        /// <summary>
        /// Builds a rectangle 2h wide around the segment pt2[0]–pt2[1], offset along the normal
        /// that points from the line towards the mouse. This overload always returns true, and
        /// multipont is always set.
        /// </summary>
        public bool CreatDelectArea(PointF[] pt2, PointF mousePt, float h, out MultiPoint multipont)
        {
            multipont = null;
            // The vector from the mouse's projection onto the line to the mouse gives the side
            // normal. Its length is the mouse's distance from the line.
            PointF ptZero = ProjectPointOnLine(mousePt, pt2[0], pt2[1]);
            PointF ptTem = new PointF(mousePt.X - ptZero.X, mousePt.Y - ptZero.Y);
            float oldD = (float) Math.Sqrt((ptTem.X * ptTem.X) + (ptTem.Y * ptTem.Y));
            // A mouse within 0.001 of the line gives no usable direction, so the segment's own
            // normal (dy, -dx) is used instead.
            if (oldD < 0.001)
            {
                ptTem = new PointF(pt2[1].Y - pt2[0].Y, pt2[0].X - pt2[1].X);
                oldD = (float) Math.Sqrt((ptTem.X * ptTem.X) + (ptTem.Y * ptTem.Y));
            }
            PointF ptV = new PointF(ptTem.X / oldD, ptTem.Y / oldD);
            // Corners in order: end 1 plus normal, end 1 minus normal, end 0 minus normal, end 0
            // plus normal, each offset by h.
            PointF[] points = new PointF[] { new PointF(pt2[1].X + (ptV.X * h), pt2[1].Y + (ptV.Y * h)), new PointF(pt2[1].X - (ptV.X * h), pt2[1].Y - (ptV.Y * h)), new PointF(pt2[0].X - (ptV.X * h), pt2[0].Y - (ptV.Y * h)), new PointF(pt2[0].X + (ptV.X * h), pt2[0].Y + (ptV.Y * h)) };
            // ptTemZero comes from VectorRotate applied to the first two corners with an angle of
            // -π/2. It is used only for the corner-order test below.
            PointF ptTemZero = VectorRotate(points[0], points[1], -1.5707964f);
            float l1 = 2f * h;
            // l1 is the side across the band (2h), and l2 is the side along the segment.
            float l2 = (float) Math.Sqrt(((points[3].X - points[0].X) * (points[3].X - points[0].X)) + ((points[3].Y - points[0].Y) * (points[3].Y - points[0].Y)));
            float l3 = (float) Math.Sqrt(((ptTemZero.X - points[3].X) * (ptTemZero.X - points[3].X)) + ((ptTemZero.Y - points[3].Y) * (ptTemZero.Y - points[3].Y)));
            // When the shorter side plus l3 matches the longer side within 1 unit, the order is
            // kept. Otherwise the corners are reversed, so the polygon runs the other way around.
            if ((((l1 >= l2) && (Math.Abs((l3 + l2) - l1) < 1f)) || ((l1 <= l2) && (Math.Abs((l3 + l1) - l2) < 1f))))
            {
                multipont = new MultiPoint(points);
            }
            else
            {
                multipont = new MultiPoint(new PointF[] { points[3], points[2], points[1], points[0] });
            }
            return true;
        }

        /// <summary>
        /// Builds a ring of half width h about a circle of radius r. If the mouse is inside or on
        /// the circle, Rect1 is the inner bound (radius r - h) and Rect2 the outer (r + h);
        /// otherwise they swap. The method returns true only if both bounding squares are wider and
        /// taller than 1, which needs r - h above 0.5. Example: r 10 and h 4 give sides 12 and 28,
        /// so it returns true. r 4 and h 4 give an inner side of 0, so it returns false, though
        /// circlePoint is still set.
        /// </summary>
        public bool CreatDelectArea(PointF p, float r, PointF mousePt, float h, out CirclePoint circlePoint)
        {
            circlePoint = null;
            float minR = (float) Math.Sqrt(((p.X - mousePt.X) * (p.X - mousePt.X)) + ((p.Y - mousePt.Y) * (p.Y - mousePt.Y)));
            if (minR <= r)
            {
                circlePoint = new CirclePoint(new RectangleF((p.X - r) + h, (p.Y - r) + h, (r - h) * 2f, (r - h) * 2f), new RectangleF((p.X - r) - h, (p.Y - r) - h, (r + h) * 2f, (r + h) * 2f));
            }
            else
            {
                circlePoint = new CirclePoint(new RectangleF((p.X - r) - h, (p.Y - r) - h, (r + h) * 2f, (r + h) * 2f), new RectangleF((p.X - r) + h, (p.Y - r) + h, (r - h) * 2f, (r - h) * 2f));
            }
            return (((((circlePoint.Rect1 != RectangleF.Empty) && (circlePoint.Rect1.Width > 1f)) && (circlePoint.Rect1.Height > 1f)) && ((circlePoint.Rect2 != RectangleF.Empty) && (circlePoint.Rect2.Width > 1f))) && (circlePoint.Rect2.Height > 1f));
        }

        /// <summary>
        /// Builds a rectangle centred on the segment's midpoint, as long as the segment and 2h
        /// across, then turns its corners about the midpoint. Example: (0, 0)–(10, 0) gives
        /// midpoint (5, 0), w 5 and angle 0. The unrotated corners are (0, -h), (10, -h), (10, h)
        /// and (0, h).
        /// </summary>
        public bool CreatDelectArea(PointF[] pt2, float h, out MultiPoint multipont)
        {
            multipont = null;
            PointF ptMid = new PointF((pt2[0].X + pt2[1].X) / 2f, (pt2[0].Y + pt2[1].Y) / 2f);
            float oldW = (float) Math.Sqrt(((pt2[0].X - pt2[1].X) * (pt2[0].X - pt2[1].X)) + ((pt2[0].Y - pt2[1].Y) * (pt2[0].Y - pt2[1].Y)));
            // The Y difference is taken as y0 - y1 while the X difference is x1 - x0. The degree
            // value is converted back to radians for each VectorRotate call.
            float angle = (float) ((Math.Atan2(pt2[0].Y - pt2[1].Y, pt2[1].X - pt2[0].X) * 180.0) / Math.PI);
            float w = oldW / 2f;
            PointF[] points = new PointF[4];
            points[0] = new PointF(ptMid.X - w, ptMid.Y - h);
            points[1] = new PointF(ptMid.X + w, ptMid.Y - h);
            points[2] = new PointF(ptMid.X + w, ptMid.Y + h);
            points[3] = new PointF(ptMid.X - w, ptMid.Y + h);
            points[0] = this.VectorRotate(ptMid, points[0], (float) ((angle * Math.PI) / 180.0));
            points[1] = this.VectorRotate(ptMid, points[1], (float) ((angle * Math.PI) / 180.0));
            points[2] = this.VectorRotate(ptMid, points[2], (float) ((angle * Math.PI) / 180.0));
            points[3] = this.VectorRotate(ptMid, points[3], (float) ((angle * Math.PI) / 180.0));
            multipont = new MultiPoint(points);
            return true;
        }

        /// <summary>
        /// Builds a long-hole shape from five picks. pt5[0] and pt5[1] set a base line, pt5[2] and
        /// pt5[4] are projected onto it to mark the two ends, and pt5[3] sets the width by its
        /// distance from the end-to-end axis. Example: base on the X axis, pt5[2] (0, 5), pt5[4]
        /// (40, 5) and pt5[3] (20, 10) project to ends (0, 0) and (40, 0). That gives dLong 10,
        /// midpoint (20, 5), Axial1 30 and angle 0.
        /// </summary>
        public bool CreatDelectArce(PointF[] pt5, float h, out LongHolePoint longhole)
        {
            longhole = new LongHolePoint();
            PointF ptVnt = ProjectPointOnLine(pt5[2], pt5[0], pt5[1]);
            PointF ptVnt1 = ProjectPointOnLine(pt5[4], pt5[0], pt5[1]);
            PointF ptVnt2 = ProjectPointOnLine(pt5[3], ptVnt, ptVnt1);
            float dLong = (float) PointLineDistance(pt5[3], ptVnt, ptVnt1);
            // Unit vector from the axis towards pt5[3]. The midpoint is then moved half the width
            // along it, to the centre of the hole.
            PointF ptTemV = new PointF((pt5[3].X - ptVnt2.X) / dLong, (pt5[3].Y - ptVnt2.Y) / dLong);
            PointF midPoint = new PointF((ptVnt.X + ptVnt1.X) / 2f, (ptVnt.Y + ptVnt1.Y) / 2f);
            midPoint.X += (ptTemV.X * dLong) / 2f;
            midPoint.Y += (ptTemV.Y * dLong) / 2f;
            float temLong = (float) Math.Sqrt(((ptVnt.X - ptVnt1.X) * (ptVnt.X - ptVnt1.X)) + ((ptVnt.Y - ptVnt1.Y) * (ptVnt.Y - ptVnt1.Y)));
            // The angle runs from the first end to the second with Atan2(dy, dx), without the sign
            // change used in the rectangle overload.
            float angle = (float) ((Math.Atan2(ptVnt1.Y - ptVnt.Y, ptVnt1.X - ptVnt.X) * 180.0) / Math.PI);
            // Axial1 is the axis length less one width. Axial2 and Axial3 are the width widened
            // and narrowed by h.
            longhole.Axial1 = temLong - dLong;
            longhole.Axial2 = dLong + h;
            longhole.Axial3 = dLong - h;
            longhole.MidPoint = midPoint;
            longhole.Angle = angle;
            return true;
        }

        /// <summary>
        /// Builds a band of half width h on both sides of the segment, using the unit normal from
        /// the line to the mouse. Corners run end 1 minus normal, end 0 minus normal, end 0 plus
        /// normal, end 1 plus normal. This overload always returns true.
        /// </summary>
        public bool CreatDelectArce(PointF[] pt2, PointF mousePt, float h, out SpaceDelect spaceDelect)
        {
            spaceDelect = null;
            PointF ptZero = ProjectPointOnLine(mousePt, pt2[0], pt2[1]);
            PointF ptTem = new PointF(mousePt.X - ptZero.X, mousePt.Y - ptZero.Y);
            float oldD = (float) Math.Sqrt((ptTem.X * ptTem.X) + (ptTem.Y * ptTem.Y));
            PointF ptV = new PointF(ptTem.X / oldD, ptTem.Y / oldD);
            PointF[] points = new PointF[] { new PointF(pt2[1].X - (ptV.X * h), pt2[1].Y - (ptV.Y * h)), new PointF(pt2[0].X - (ptV.X * h), pt2[0].Y - (ptV.Y * h)), new PointF(pt2[0].X + (ptV.X * h), pt2[0].Y + (ptV.Y * h)), new PointF(pt2[1].X + (ptV.X * h), pt2[1].Y + (ptV.Y * h)) };
            spaceDelect = new SpaceDelect(points);
            return true;
        }

        /// <summary>
        /// Records the reference profile for ring matching. It cuts the same window, applies the
        /// same pyramid reduction and takes the same ring sample as GetDelectArea, then stores the
        /// samples in circleSearch.SourceBitmaps. GetDelectArea correlates against them later, so
        /// both must use the same LeveValue, radii and WidthValue. If the window is not strictly
        /// inside the image, it returns false and raises no event.
        /// </summary>
        private bool CreatDelectArceCircleSearch(DelectType type, CircleSearch circleSearch)
        {
            bool isOk = false;
            byte[,] newSourcBit = null;
            PointF ptZero = circleSearch.Center;
            float bigR = (circleSearch.Radius1 > circleSearch.Radius2) ? circleSearch.Radius1 : circleSearch.Radius2;
            float smallR = circleSearch.Radius1;
            float sbigR = circleSearch.Radius2;
            Rectangle range = new Rectangle((int) ((ptZero.X - bigR) + 0.5), (int) ((ptZero.Y - bigR) + 0.5), (int) ((bigR * 2f) + 0.5), (int) ((bigR * 2f) + 0.5));
            if (((((range.X > 0) && (range.Y > 0)) && (range.Width > 0)) && (range.Height > 0)) && ((range.Width + range.X) < this.usedSourceBitmap.GetLength(1)))
            {
                if ((range.Height + range.Y) < this.usedSourceBitmap.GetLength(0))
                {
                    newSourcBit = this.outlineSearch0.CutImageBit(this.usedSourceBitmap, range.X, range.Y, range.Width, range.Height);
                    if (circleSearch.LeveValue != 0)
                    {
                        for (int i = 0; i < circleSearch.LeveValue; i++)
                        {
                            this.outlineSearch0.PyramidCompress(newSourcBit, out newSourcBit);
                            smallR /= 2f;
                            sbigR /= 2f;
                        }
                    }
                    PointF ptStar = (smallR > sbigR) ? new PointF(smallR, smallR) : new PointF(sbigR, sbigR);
                    List<byte> d = null;
                    this.outlineSearch0.DelectCircleSreach(ptStar, smallR, sbigR, circleSearch.WidthValue, newSourcBit, out d);
                    circleSearch.SourceBitmaps = d.ToArray();
                    isOk = true;
                    if (DelectOver != null)
                    {
                        // The event receives the meCircleSearch field and the current axis values,
                        // not the circleSearch parameter.
                        DelectOver(this.meCircleSearch, this.axisX, this.axisY, this.axisZ, null, 0, type);
                    }
                }
            }
            return isOk;
        }
         
        /// <summary>
        /// Sets up a ring search about midPoint with radii r ± widthValue. If r - widthValue is
        /// negative, the inner radius stays r and the outer becomes r + 2·widthValue. Example: r 3
        /// and widthValue 5 give radii 3 and 13. Apart from the radii, the search gets fixed
        /// settings: a full 360-degree range, four pyramid levels and a sample width of 1.
        /// </summary>
        private bool CreatDelectArce(PointF midPoint, float r, byte widthValue, out CircleSearch circleSearch)
        {
            float smallR = r - widthValue;
            float bigR = r + widthValue;
            if (smallR < 0f)
            {
                smallR = r;
                bigR += widthValue;
            }
            circleSearch = new CircleSearch();
            circleSearch.WidthValue = 1;
            circleSearch.StartAngle = 0f;
            circleSearch.MaxAngleValue = 360;
            circleSearch.LeveValue = 4;
            circleSearch.Center = midPoint;
            circleSearch.Radius1 = smallR;
            circleSearch.Radius2 = bigR;
            return true;
        }

        /// <summary>
        /// Builds a rectangle template search from a drag. Selections of 50 pixels or less on
        /// either side give a null rectSearch. The full-image search area leaves a 10-pixel margin.
        /// </summary>
        public bool CreatDelectArea(PointF[] pts, out RectSearch rectSearch)
        {
            bool isOk = false;
            rectSearch = null;
            if (this.usedSourceBitmap != null)
            {
                // Normalises the drag so the rectangle is the same whichever corner the drag
                // started from.
                RectangleF selectRect = new RectangleF(Math.Min(pts[0].X, pts[1].X), Math.Min(pts[0].Y, pts[1].Y), Math.Abs(pts[0].X - pts[1].X), Math.Abs(pts[0].Y - pts[1].Y));
                // GetLength(1) is the image width and GetLength(0) its height.
                RectangleF searchRect = new RectangleF(10f, 10f, this.usedSourceBitmap.GetLength(1) - 20, this.usedSourceBitmap.GetLength(0) - 20);
                if ((selectRect.Width > 50f) && (selectRect.Height > 50f))
                {
                    // The project's explicit search region replaces the full-image one only when
                    // BMaxSearchArea is off.
                    if (!this.meSearchProject.BMaxSearchArea)
                    {
                        searchRect = new RectangleF(meSearchProject.SearchStartX, meSearchProject.SearchStartY, meSearchProject.SearchWidth, meSearchProject.SearchHeight);
                    }
                    rectSearch = new RectSearch(selectRect, searchRect);
                    // The remaining search settings are copied from meSearchProject as they stand
                    // at the time of the call.
                    rectSearch.SimilarityValue = this.meSearchProject.SimilarityValue;
                    rectSearch.MaxCount = this.meSearchProject.MaxCount;
                    rectSearch.LimitValue = meSearchProject.LimitValue;
                    rectSearch.LevelValue = meSearchProject.LevelValue;
                    rectSearch.FilterValue = this.meSearchProject.FilterValue;
                    rectSearch.BUseAngle = this.meSearchProject.BUseAngle;
                    rectSearch.StatAngle = this.meSearchProject.StatAngle;
                    rectSearch.EndAngle = this.meSearchProject.EndAngle;
                    rectSearch.SpacingValue = this.meSearchProject.SpacingValue;
                    rectSearch.StepAngle = this.meSearchProject.StepAngle;
                    rectSearch.BReverseData = this.meSearchProject.BReverseData;
                    rectSearch.BUseBinaryData = this.meSearchProject.BUseBinaryData;
                    rectSearch.UsedModeType = this.meSearchProject.UsedModeType;
                    rectSearch.UsedSpeed = this.meSearchProject.UsedSpeed;
                    rectSearch.BAreaFilter = this.meSearchProject.BAreaFilter;
                    isOk = true;
                }
            }
            return isOk;
        }
 
        /// <summary>
        /// Works like the ring overload, with inner and outer bounds swapped by the mouse side,
        /// plus the start and sweep angles. It returns true only when both bounding squares exceed
        /// 1 in width and height.
        /// </summary>
        public bool CreatDelectArea(PointF midPoint, float r, float startAngle, float sweepAngle, PointF mousePt, float h, out ArcPoint arcPoint)
        {
            arcPoint = null;
            float minR = (float) Math.Sqrt(((midPoint.X - mousePt.X) * (midPoint.X - mousePt.X)) + ((midPoint.Y - mousePt.Y) * (midPoint.Y - mousePt.Y)));
            if (minR <= r)
            {
                arcPoint = new ArcPoint(new RectangleF((midPoint.X - r) + h, (midPoint.Y - r) + h, (r - h) * 2f, (r - h) * 2f), new RectangleF((midPoint.X - r) - h, (midPoint.Y - r) - h, (r + h) * 2f, (r + h) * 2f), startAngle, sweepAngle);
            }
            else
            {
                arcPoint = new ArcPoint(new RectangleF((midPoint.X - r) - h, (midPoint.Y - r) - h, (r + h) * 2f, (r + h) * 2f), new RectangleF((midPoint.X - r) + h, (midPoint.Y - r) + h, (r - h) * 2f, (r - h) * 2f), startAngle, sweepAngle);
            }
            return (((((arcPoint.Rect1 != RectangleF.Empty) && (arcPoint.Rect1.Width > 1f)) && (arcPoint.Rect1.Height > 1f)) && ((arcPoint.Rect2 != RectangleF.Empty) && (arcPoint.Rect2.Width > 1f))) && (arcPoint.Rect2.Height > 1f));
        }

        /// <summary>
        /// Takes a copy of the calibration, with each area table smoothed by
        /// FilterCalibrationValue. A null argument leaves the previous calibration in place.
        /// </summary>
        public void SetCalibrationValue(Calibration calibrationValue)
        {
            if (calibrationValue != null)
            {
                this.calibrationValue = new Calibration();
                this.calibrationValue.MidPoint = calibrationValue.MidPoint;
                this.calibrationValue.spaceValue = calibrationValue.spaceValue;
                this.calibrationValue.startValue = calibrationValue.startValue;
                this.calibrationValue.UntilValue = calibrationValue.UntilValue;
                this.calibrationValue.areaValueX1 = this.FilterCalibrationValue(calibrationValue.areaValueX1);
                this.calibrationValue.areaValueX2 = this.FilterCalibrationValue(calibrationValue.areaValueX2);
                this.calibrationValue.areaValueX3 = this.FilterCalibrationValue(calibrationValue.areaValueX3);
                this.calibrationValue.areaValueX4 = this.FilterCalibrationValue(calibrationValue.areaValueX4);
                this.calibrationValue.areaValueY1 = this.FilterCalibrationValue(calibrationValue.areaValueY1);
                this.calibrationValue.areaValueY2 = this.FilterCalibrationValue(calibrationValue.areaValueY2);
                this.calibrationValue.areaValueY3 = this.FilterCalibrationValue(calibrationValue.areaValueY3);
                this.calibrationValue.areaValueY4 = this.FilterCalibrationValue(calibrationValue.areaValueY4);
            }
        }

        /// <summary>
        /// Replaces each inner value with the mean of itself and its two neighbours, read from the
        /// unsmoothed array, so results do not build on each other. The first entry is forced to 0
        /// and the last is kept. Example: [0, 10, 20, 33] becomes [0, 10, 21, 33]. A one-element
        /// array keeps its value, because the last-entry write overwrites the 0.
        /// </summary>
        private List<float[]> FilterCalibrationValue(List<float[]> value)
        {
            List<float[]> vlist = new List<float[]>();
            foreach (float[] arry in value)
            {
                float[] temArry = new float[arry.Length];
                temArry[0] = 0f;
                for (int i = 1; i < (arry.Length - 1); i++)
                {
                    temArry[i] = ((arry[i - 1] + arry[i]) + arry[i + 1]) / 3f;
                }
                temArry[arry.Length - 1] = arry[arry.Length - 1];
                vlist.Add(temArry);
            }
            return vlist;
        }

        /// <summary>
        /// Maps an image point to its calibrated position. The offset from MidPoint picks one of
        /// four quadrant tables. The offset's magnitudes go to the grid lookup, and signs are
        /// restored on the result. Points on an axis fall into the first branch that matches; an
        /// offset of (0, 0) uses set 1.
        /// </summary>
        public PointF CalibrationLoction(PointF oldPoint, bool bCustomize)
        {
            PointF ptTem = oldPoint;
            if (this.calibrationValue != null)
            {
                float UntilValue = this.calibrationValue.UntilValue;
                PointF midPoint = this.calibrationValue.MidPoint;
                Rectangle pieceRect = Rectangle.Empty;
                Point pieceOffset1 = Point.Empty;
                bool isInPiece = false;
                // Points inside a piece range are moved into piece-local coordinates before
                // mapping and moved back afterwards. Example: piece at (200, 0) with offset (50,
                // 0) maps (210, 5) to (60, 5), and 150 is added back to X after mapping.
                if (!bCustomize && this.GetPointInArea(ptTem, out pieceRect, out pieceOffset1))
                {
                    isInPiece = true;
                    ptTem.X = (oldPoint.X - pieceRect.X) + pieceOffset1.X;
                    ptTem.Y = (oldPoint.Y - pieceRect.Y) + pieceOffset1.Y;
                }
                float temValueX = ptTem.X - midPoint.X;
                float temValueY = ptTem.Y - midPoint.Y;
                // Offset X at least 0 and Y at most 0 uses set 1. Y is negated so the lookup
                // always sees non-negative distances.
                if ((temValueX >= 0f) && (temValueY <= 0f))
                {
                    float newValueX = 0f;
                    float newValueY = 0f;
                    this.CalibrationLoction(this.calibrationValue.startValue, this.calibrationValue.spaceValue, this.calibrationValue.UntilValue, temValueX, -temValueY, this.calibrationValue.areaValueX1, this.calibrationValue.areaValueY1, out newValueX, out newValueY);
                    ptTem.X = midPoint.X + newValueX;
                    ptTem.Y = midPoint.Y - newValueY;
                }
                else if ((temValueX >= 0f) && (temValueY >= 0f))
                {
                    float newValueX = 0f;
                    float newValueY = 0f;
                    this.CalibrationLoction(this.calibrationValue.startValue, this.calibrationValue.spaceValue, this.calibrationValue.UntilValue, temValueX, temValueY, this.calibrationValue.areaValueX2, this.calibrationValue.areaValueY2, out newValueX, out newValueY);
                    ptTem.X = midPoint.X + newValueX;
                    ptTem.Y = midPoint.Y + newValueY;
                }
                else if ((temValueX <= 0f) && (temValueY >= 0f))
                {
                    float newValueX = 0f;
                    float newValueY = 0f;
                    this.CalibrationLoction(this.calibrationValue.startValue, this.calibrationValue.spaceValue, this.calibrationValue.UntilValue, -temValueX, temValueY, this.calibrationValue.areaValueX3, this.calibrationValue.areaValueY3, out newValueX, out newValueY);
                    ptTem.X = midPoint.X - newValueX;
                    ptTem.Y = midPoint.Y + newValueY;
                }
                else
                {
                    float newValueX = 0f;
                    float newValueY = 0f;
                    this.CalibrationLoction(this.calibrationValue.startValue, this.calibrationValue.spaceValue, this.calibrationValue.UntilValue, -temValueX, -temValueY, this.calibrationValue.areaValueX4, this.calibrationValue.areaValueY4, out newValueX, out newValueY);
                    ptTem.X = midPoint.X - newValueX;
                    ptTem.Y = midPoint.Y - newValueY;
                }
                if (isInPiece)
                {
                    ptTem.X += pieceRect.X - pieceOffset1.X;
                    ptTem.Y += pieceRect.Y - pieceOffset1.Y;
                }
            }
            return ptTem;
        }

        /// <summary>
        /// Returns the first piece range that contains the point, truncated to integers. Ranges
        /// that overlap resolve to the lowest index. It assumes pieceOffset is at least as long as
        /// pieceRanges.
        /// </summary>
        private bool GetPointInArea(PointF pt, out Rectangle selectRect, out  Point offset)
        {
            bool isHas = false;
            selectRect = Rectangle.Empty;
            offset = new Point();
            for (int i = 0; i < this.pieceRanges.Length; i++)
            {
                if (this.pieceRanges[i].Contains((int) pt.X, (int) pt.Y))
                {
                    selectRect = this.pieceRanges[i];
                    isHas = true;
                    offset = this.pieceOffset[i];
                    break;
                }
            }
            return isHas;
        }

        /// <summary>
        /// Converts a non-negative offset from the grid centre into grid units.
        /// areaValueX[row][column] holds the X of each grid column along a row, and
        /// areaValueY[column][row] holds the Y of each grid row along a column. First it finds the
        /// cell whose lower-left grid line is at or below the point, then it interpolates within
        /// that cell.
        /// </summary>
        private void CalibrationLoction(float startValue, float spaceValue, float UntilValue, float temValueX, float temValueY, List<float[]> areaValueX, List<float[]> areaValueY, out float newValueX, out float newValueY)
        {
            newValueX = temValueX;
            newValueY = temValueY;
            // The default is the last column when no entry exceeds the value. Example: row [0, 10,
            // 20, 30] gives index 1 for x 14, 3 for x 35 and 0 for x -2.
            int calibrationIndeX = areaValueX[0].Length - 1;
            float[] arryX = areaValueX[0];
            for (int X_i = 0; X_i < arryX.Length; X_i++)
            {
                if (arryX[X_i] > temValueX)
                {
                    calibrationIndeX = X_i - 1;
                    if (calibrationIndeX < 0)
                    {
                        calibrationIndeX = 0;
                    }
                    break;
                }
            }
            // The Y search runs in the column picked by the X search in row 0.
            float[] arryY = areaValueY[calibrationIndeX];
            int calibrationIndeY = arryY.Length - 1;
            for (int Y_j = 0; Y_j < arryY.Length; Y_j++)
            {
                if (arryY[Y_j] > temValueY)
                {
                    calibrationIndeY = Y_j - 1;
                    if (calibrationIndeY < 0)
                    {
                        calibrationIndeY = 0;
                    }
                    break;
                }
            }
            bool bOk = true;
            // The search alternates between the X row and the Y column until neither index moves.
            do
            {
                bOk = true;
                // Each pass rechecks X in the current row and Y in the current column, stepping an
                // index by one when the point lies outside its cell. Only indices above 0 are
                // adjusted here.
                if (calibrationIndeY < areaValueX.Count)
                {
                    arryX = areaValueX[calibrationIndeY];
                    if ((calibrationIndeX > 0) && (calibrationIndeX < arryX.Length))
                    {
                        if (arryX[calibrationIndeX] > temValueX)
                        {
                            calibrationIndeX--;
                            if (calibrationIndeX < 0)
                            {
                                calibrationIndeX = 0;
                            }
                            bOk = false;
                        }
                        if (((calibrationIndeX + 1) < arryX.Length) && (arryX[calibrationIndeX + 1] < temValueX))
                        {
                            calibrationIndeX++;
                            bOk = false;
                        }
                    }
                }
                if (calibrationIndeX < areaValueY.Count)
                {
                    arryY = areaValueY[calibrationIndeX];
                    if ((calibrationIndeY > 0) && (calibrationIndeY < arryY.Length))
                    {
                        if (arryY[calibrationIndeY] > temValueY)
                        {
                            calibrationIndeY--;
                            if (calibrationIndeY < 0)
                                calibrationIndeY = 0;
                            bOk = false;
                        }
                        if (((calibrationIndeY + 1) < arryY.Length) && (arryY[calibrationIndeY + 1] < temValueY))
                        {
                            calibrationIndeY++;
                            bOk = false;
                        }
                    }
                }
            }
            while (!bOk);
            float bilX = 0f;
            float bilY = 0f;
            // This is the interior cell case. The next row and the next column both exist, so the
            // shear between neighbouring grid lines, prxX and prxY, is taken off.
            if (((calibrationIndeX + 1) < arryX.Length) && ((calibrationIndeY + 1) < arryY.Length))
            {
                float x = arryX[calibrationIndeX];
                float x1 = arryX[calibrationIndeX + 1];
                bilX = spaceValue / (x1 - x);
                // arryX and arryY are replaced by the next row and column only after their current
                // values have been read.
                arryX = areaValueX[calibrationIndeY + 1];
                float x2 = arryX[calibrationIndeX];
                float y = arryY[calibrationIndeY];
                float y1 = arryY[calibrationIndeY + 1];
                bilY = spaceValue / (y1 - y);
                arryY = areaValueY[calibrationIndeX + 1];
                float y2 = arryY[calibrationIndeY];
                float prxX = ((((x2 - x) * bilX) * (temValueY - y)) * bilY) / spaceValue;
                float prxY = ((((y2 - y) * bilY) * (temValueX - x)) * bilX) / spaceValue;
                // The result is the cell index times spaceValue plus the scaled fraction within
                // the cell, less the shear, divided by UntilValue.
                newValueX = ((((temValueX - x) * bilX) + (calibrationIndeX * spaceValue)) - prxX) / UntilValue;
                newValueY = ((((temValueY - y) * bilY) + (calibrationIndeY * spaceValue)) - prxY) / UntilValue;
            }
            else
            {
                // At the last grid line the previous interval sets the scale, so points beyond the
                // grid are extrapolated linearly. No shear correction is made here.
                if ((calibrationIndeX + 1) >= arryX.Length)
                {
                    float x = arryX[calibrationIndeX];
                    bilX = spaceValue / (x - arryX[calibrationIndeX - 1]);
                }
                else
                {
                    float x = arryX[calibrationIndeX];
                    bilX = spaceValue / (arryX[calibrationIndeX + 1] - x);
                }
                if ((calibrationIndeY + 1) >= arryY.Length)
                {
                    float y = arryY[calibrationIndeY];
                    bilY = spaceValue / (y - arryY[calibrationIndeY - 1]);
                }
                else
                {
                    float y = arryY[calibrationIndeY];
                    bilY = spaceValue / (arryY[calibrationIndeY + 1] - y);
                }
                newValueX = (((temValueX - arryX[calibrationIndeX]) * bilX) + (calibrationIndeX * spaceValue)) / UntilValue;
                newValueY = (((temValueY - arryY[calibrationIndeY]) * bilY) + (calibrationIndeY * spaceValue)) / UntilValue;
            }
        }

        /// <summary>
        /// Maps each point with bCustomize false, so piece ranges apply. The result is a new array
        /// of the same length.
        /// </summary>
        public PointF[] CalibrationLoction(PointF[] oldPoint)
        {
            PointF[] newPt = new PointF[oldPoint.Length];
            for (int i = 0; i < oldPoint.Length; i++)
            {
                newPt[i] = this.CalibrationLoction(oldPoint[i], false);
            }
            return newPt;
        }

        /// <summary>
        /// Automatic region detection around the mouse. If newByte is null it returns before
        /// autoDelectType is reset, so the previous result stands. The other early returns leave it
        /// as None. No early return stops myTimer or raises OutDatas.
        /// </summary>
        private void CreatDelectArce(PointF mousePt, byte arceH, byte[,] newByte)
        {
            this.myTimer.Reset();
            this.myTimer.Start();
            if (newByte == null)
            {
                return;
            }
            this.autoDelectType = ArceType.None;
            // The window has side 2·arceH around the truncated mouse point and must lie wholly
            // inside the image; any clipping by the intersection means it does not. Example: arceH
            // 20 at mouse X 15 gives X -5, so the method returns.
            Rectangle ranBase = new Rectangle((int) mousePt.X - arceH, (int) mousePt.Y - arceH, 2 * arceH, 2 * arceH);
            Rectangle ranBase1 = Rectangle.Intersect(ranBase, new Rectangle(0, 0, newByte.GetLength(1), newByte.GetLength(0)));
            if (ranBase != ranBase1)
            {
                return;
            }
            float oldLong = 0f;
            List<PointF> lsPoint = new List<PointF>();
            // Steps over 2×2 blocks and takes the Roberts cross gradient magnitude. Blocks of 125
            // or more are kept as (column, row) points. The -1 bounds keep i + 1 and j + 1 inside
            // the window.
            for (int i = ranBase.Y; i < ((ranBase.Y + ranBase.Height) - 1); i += 2)
            {
                for (int j = ranBase.X; j < ((ranBase.X + ranBase.Width) - 1); j += 2)
                {
                    oldLong = (float) Math.Sqrt(((newByte[i, j] - newByte[i + 1, j + 1]) * (newByte[i, j] - newByte[i + 1, j + 1])) + ((newByte[i, j + 1] - newByte[i + 1, j]) * (newByte[i, j + 1] - newByte[i + 1, j])));
                    if (oldLong >= 125f)
                    {
                        lsPoint.Add(new PointF(j, i));
                    }
                }
            }
            // At least five edge points are needed before any fit is tried.
            if (lsPoint.Count <= 4)
            {
                return;
            }
            PointF pt2;
            PointF[] points;
            float r;
            switch (this.nowUsedType)
            {
                case DelectType.HorsionAuto:
                case DelectType.AutoDelect:
                    // Fits a line, builds a band, extends the line with ExtendDelectArce and
                    // rebuilds. The band overload always returns true, so this branch ends with
                    // Line unless a call throws.
                    points = this.MorePointToLine(lsPoint.ToArray());
                    if (this.CreatDelectArea(points, mousePt, arceH, out this.meMultiPoint))
                    {
                        this.ExtendDelectArce(points, mousePt, arceH, newByte, out points);
                        if (this.CreatDelectArea(points, mousePt, arceH, out this.meMultiPoint))
                        {
                            this.autoDelectType = ArceType.Line;
                        }
                    }
                    break;

                case (DelectType.CircleAuto):

                    // The circle fit gives a centre and radius. The ring must pass the size check
                    // both before and after ExtendDelectArce refines the circle.
                    if (this.MorePointToSpoint(lsPoint.ToArray(), out pt2, out r))
                    {
                        if (this.CreatDelectArea(pt2, r, mousePt, arceH, out this.meCirclePoint))
                        {
                            PointF pt1;
                            float r1;
                            this.ExtendDelectArce(pt2, r, mousePt, arceH, newByte, out pt1, out r1);
                            if (this.CreatDelectArea(pt1, r1, mousePt, arceH, out this.meCirclePoint))
                            {
                                this.autoDelectType = ArceType.Circle;
                            }
                        }
                    }
                    break;

                case (DelectType.ArcAuto):
                case (DelectType.VerticalAuto):
                case DelectType.RightSkewAuto:
                    if (this.MorePointToSpoint(lsPoint.ToArray(), out pt2, out r))
                    {
                        PointF midp;
                        float r1;
                        float startAngle;
                        float sweepAngle;
                        // For arc modes the first ring is not size-checked; ExtendDelectArce
                        // supplies the centre, radius, start angle and sweep directly.
                        this.ExtendDelectArce(pt2, r, mousePt, arceH, newByte, out midp, out r1, out startAngle, out sweepAngle);
                        if (this.CreatDelectArea(midp, r1, startAngle, sweepAngle, mousePt, arceH, out this.meArcPoint))
                        {
                            this.autoDelectType = ArceType.Arc;
                        }
                    }
                    break;

                case (DelectType.AutoDelect2):
                    {
                        // Fits both a line and a circle and keeps the better one. temMaxA is the
                        // largest point distance from the line, and temBMax the largest radial
                        // error from the circle. Example: 0.8 against 2.1 picks the line.
                        points = this.MorePointToLine(lsPoint.ToArray());
                        float degree;
                        PointF temKy;
                        if (this.MorePointToSpoint(lsPoint.ToArray(), out temKy, out degree))
                        {
                            float temA;
                            float temMaxA;
                            float temBMax = temMaxA = 0f;
                            foreach (PointF vectorJ in lsPoint)
                            {
                                temA = (float) this.PointLineDistance(vectorJ, points[0], points[1]);
                                if (temMaxA < temA)
                                {
                                    temMaxA = temA;
                                }
                                temA = (float) Math.Sqrt(((vectorJ.X - temKy.X) * (vectorJ.X - temKy.X)) + ((vectorJ.Y - temKy.Y) * (vectorJ.Y - temKy.Y)));
                                if (temBMax < Math.Abs(temA - degree))
                                {
                                    temBMax = Math.Abs(temA - degree);
                                }
                            }
                            if (temMaxA <= temBMax)
                            {
                                if (this.CreatDelectArea(points, mousePt, arceH, out this.meMultiPoint))
                                {
                                    this.ExtendDelectArce(points, mousePt, arceH, newByte, out points);
                                    if (this.CreatDelectArea(points, mousePt, arceH, out this.meMultiPoint))
                                    {
                                        this.autoDelectType = ArceType.Line;
                                    }
                                }
                                break;
                            }
                            PointF newZeroCm;
                            float r1;
                            float angle;
                            float angleDegree;
                            this.ExtendDelectArce(temKy, degree, mousePt, arceH, newByte, out newZeroCm, out r1, out angle, out angleDegree);
                            // A sweep of 355 degrees or more is treated as a full circle; anything
                            // less becomes an arc.
                            if (angleDegree >= 355f)
                            {
                                if (this.CreatDelectArea(newZeroCm, r1, mousePt, arceH, out this.meCirclePoint))
                                {
                                    this.autoDelectType = ArceType.Circle;
                                }
                            }
                            else if (this.CreatDelectArea(newZeroCm, r1, angle, angleDegree, mousePt, arceH, out this.meArcPoint))
                            {
                                this.autoDelectType = ArceType.Arc;
                            }
                            break;
                        }
                        // Reached only when the circle fit fails, so the line is used alone.
                        if (this.CreatDelectArea(points, mousePt, arceH, out this.meMultiPoint))
                        {
                            this.ExtendDelectArce(points, mousePt, arceH, newByte, out points);
                            if (this.CreatDelectArea(points, mousePt, arceH, out this.meMultiPoint))
                            {
                                this.autoDelectType = ArceType.Line;
                            }
                        }
                    }
                    break;
            }
            // OutDatas receives the total elapsed milliseconds and the milliseconds component of
            // the elapsed time.
            this.myTimer.Stop();
            if (OutDatas != null)
            {
                OutDatas(this.myTimer.ElapsedMilliseconds, this.myTimer.Elapsed.Milliseconds, 0, 0f, 0f, 0f);
            }
        }
    }
}
