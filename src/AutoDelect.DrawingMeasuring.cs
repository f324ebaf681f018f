/*
 * Draws the tool's measuring shapes onto a Graphics surface and runs edge detection inside the
 * same shapes on the current source image. The shapes are arc bands, long holes, search rectangles
 * and search circles. The drawing routines multiply positions and lengths by a magnification
 * factor and turn points with VectorRotate where a shape has an angle. They stroke the first
 * outline (Rect1, Axial2, Radius1, RectSearchArce) with primaryPen and the second with
 * secondaryPen, adding small handles when selected. The point-detection overloads call
 * ProcessUnusedPiece on the region when bUsedAllPiece is false, then call DelectPointArea or
 * DelectPointAreaTwo on usedSourceBitmap with the ArcePointBase settings, and pass the found
 * points through CalibrationLoction when bCalibration is set. The rectangle search instead crops
 * usedSourceBitmap and hands the crop to one of three outline searchers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarnoTia.IElement;
using System.Drawing;
using System.Windows.Forms; 
using System.Drawing.Imaging;

namespace GarnoTia.AutoDelect
{
    public partial class AutoDelect:GarnoTia.IElement.IAutoDelect
    {
        #region IAutoDelect 成员
        /// <summary>
        /// Draws an arc band from ArcPoint.Rect1 with primaryPen and Rect2 with secondaryPen, both
        /// sharing StartAngle and SweepAngle. Each end of the band is then marked by a two-coloured
        /// radial line that ends in an arrowhead at the Rect2 side.
        /// </summary>
        public void DrawDelectArea(GarnoTia.IElement.ArcPoint arcPoint, Graphics g, bool selectd, float magnification)
        {
            // RectangleF is a struct, so these locals are copies and scaling them below leaves the
            // ArcPoint itself unchanged.
            RectangleF rect1= arcPoint.Rect1;
            RectangleF rect2=arcPoint.Rect2;
            #region 缩放
            // Position and size are both multiplied, so magnification 2 turns a box (10,10,40,20)
            // into (20,20,80,40).
            rect1.X *= magnification;
            rect1.Y *= magnification;
            rect1.Width *= magnification;
            rect1.Height *= magnification;
            rect2.X *= magnification;
            rect2.Y *= magnification;
            rect2.Width *= magnification;
            rect2.Height *= magnification;
            #endregion   
            // An arc is stroked only when its scaled box has positive width and height, so a
            // zero-sized or negative box is skipped rather than passed to DrawArc.
            if (rect1.Width > 0 && rect1.Height > 0)
                g.DrawArc(primaryPen, rect1, arcPoint.StartAngle, arcPoint.SweepAngle);
            if (rect2.Width > 0 && rect2.Height > 0)
                g.DrawArc(secondaryPen, rect2, arcPoint.StartAngle, arcPoint.SweepAngle);
            // This is the centre of the scaled Rect1; both sets of end points below are turned
            // about this one centre, including the set built from Rect2.
            PointF firstMidpoint = new PointF(rect1.X + rect1.Width / 2, rect1.Y + rect1.Height / 2);
            // Each end point starts at the right-edge midpoint of the box, the zero-degree point.
            // It is turned by the negated start angle and by the negated end angle, converted from
            // degrees to radians. For StartAngle 30 and SweepAngle 60 the rotations are -π/6 and
            // -π/2.
            PointF[] firstPoints ={ VectorRotate(firstMidpoint,new PointF(rect1.X+rect1.Width,rect1.Y+rect1.Height/2), -(float)(arcPoint.StartAngle  / 180 * System.Math.PI)),
                                    VectorRotate(firstMidpoint,new PointF(rect1.X+rect1.Width,rect1.Y+rect1.Height/2), -(float)((arcPoint.StartAngle+arcPoint.SweepAngle)  / 180 * System.Math.PI))  };
            // This uses the same construction for Rect2, with the radius being the distance from
            // Rect1's centre to Rect2's right-edge midpoint.
            PointF[] secondPoints ={ VectorRotate(firstMidpoint,new PointF(rect2.X+rect2.Width,rect2.Y+rect2.Height/2), -(float)(arcPoint.StartAngle  / 180 * System.Math.PI)),
                                    VectorRotate(firstMidpoint,new PointF(rect2.X+rect2.Width,rect2.Y+rect2.Height/2), -(float)((arcPoint.StartAngle+arcPoint.SweepAngle)  / 180 * System.Math.PI))  };
            // Index 0 is the start end and index 1 the sweep end of the band.
            for (byte i = 0; i < 2; i++)
            {
                if (selectd)
                {
                    // Selection handles are 4x4 circles centred on each end point by the offset of
                    // 2 in both axes.
                    g.DrawEllipse(primaryPen, new RectangleF(firstPoints[i].X - 2, firstPoints[i].Y - 2, 4, 4));
                    g.DrawEllipse(secondaryPen, new RectangleF(secondPoints[i].X - 2, secondPoints[i].Y - 2, 4, 4));
                }
                // The connector is split at its midpoint. The half touching the Rect1 end uses
                // primaryPen and the half touching the Rect2 end uses secondaryPen, matching the
                // colour of each arc.
                g.DrawLine(primaryPen, firstPoints[i], new PointF((firstPoints[i].X + secondPoints[i].X) / 2, (firstPoints[i].Y + secondPoints[i].Y) / 2));
                g.DrawLine(secondaryPen, new PointF((firstPoints[i].X + secondPoints[i].X) / 2, (firstPoints[i].Y + secondPoints[i].Y) / 2), secondPoints[i]);
                ///线箭头
                g.DrawLine(secondaryPen, SlashLine(firstPoints[i], secondPoints[i], 15, -(float)(System.Math.PI / 6)), secondPoints[i]);
                // The second arrowhead stroke uses +π/6 where the previous one used -π/6, with the
                // same length argument 15; both strokes end at the Rect2 end point.
                g.DrawLine(secondaryPen, SlashLine(firstPoints[i], secondPoints[i], 15, (float)(System.Math.PI / 6)), secondPoints[i]);
            }
        }
        /// <summary>
        /// Draws a long hole (straight sides joined by half-circle ends) twice around the same
        /// centre line, which is Axial1 long and tilted by Angle degrees. The Axial2 outline uses
        /// primaryPen and the Axial3 outline uses secondaryPen. The drawing adds joining lines,
        /// arrow ticks and, when selected, edge handles and crosshairs.
        /// </summary>
        public void DrawDelectArea(GarnoTia.IElement.LongHolePoint longhole, Graphics g, bool selectd, float magnification)
        {
            // The middle point and all three axial lengths are scaled by magnification; Angle
            // stays in degrees and is not scaled.
            PointF  midPointF = longhole.MidPoint;
            midPointF.X *= magnification;
            midPointF.Y *= magnification;
            float  axial1 = longhole.Axial1*magnification;
            float  axial2 = longhole.Axial2*magnification;
            float  axial3 = longhole.Axial3*magnification;
            float  angle = longhole.Angle; 
            // Points are first laid out with the centre line horizontal. The end points sit
            // Axial1/2 left and right of the middle, and each end gets points above and below it
            // at half of Axial2 and half of Axial3. For MidPoint (100,100), Axial1 80 and Axial2
            // 20, the right end is (140,100) with (140,90) above it.
            PointF PointRight = new PointF( midPointF.X + axial1 / 2, midPointF.Y);                       //轴1右端点
            PointF PointLeft = new PointF( midPointF.X - axial1 / 2, midPointF.Y);                        //轴1左端点
            PointF PointR1Long = new PointF(PointRight.X,     PointRight.Y - axial2 / 2);                 //轴右2框上端点
            PointF PointR2Long = new PointF(PointRight.X,     PointRight.Y - axial3 / 2);                 //轴右3框上端点
            PointF PointR1Down = new PointF(PointRight.X,   PointRight.Y + axial2 / 2);                   //轴右2框下端点
            PointF PointR2Down = new PointF(PointRight.X,    PointRight.Y + axial3 / 2);                  //轴右3框下端点
            PointF PointL1Long = new PointF(PointLeft.X,  PointLeft.Y - axial2 / 2);                      //轴左2框上端点
            PointF PointL2Long = new PointF(PointLeft.X,   PointLeft.Y - axial3 / 2);                     //轴左3框上端点
            PointF PointL1Down = new PointF(PointLeft.X,   PointLeft.Y + axial2 / 2);                     //轴左2框下端点
            PointF PointL2Down = new PointF(PointLeft.X,    PointLeft.Y + axial3 / 2);                    //轴左3框下端点
            // All ten points are then turned about the scaled middle by the negated Angle in
            // radians, so one tilt applies to every point before anything is drawn.
            PointRight = VectorRotate(midPointF, PointRight, (float)(-(longhole.Angle * System.Math.PI) / 180));
            PointLeft = VectorRotate(midPointF, PointLeft, (float)(-(longhole.Angle * System.Math.PI) / 180));
            PointR1Long = VectorRotate(midPointF, PointR1Long, (float)(-(longhole.Angle * System.Math.PI) / 180));
            PointR2Long = VectorRotate(midPointF, PointR2Long, (float)(-(longhole.Angle * System.Math.PI) / 180));
            PointR1Down = VectorRotate(midPointF, PointR1Down,(float) (-(longhole.Angle * System.Math.PI) / 180));
            PointR2Down = VectorRotate(midPointF, PointR2Down,(float) (-(longhole.Angle * System.Math.PI) / 180));
            PointL1Long = VectorRotate(midPointF, PointL1Long, (float)(-(longhole.Angle * System.Math.PI) / 180));
            PointL2Long = VectorRotate(midPointF, PointL2Long,(float) (-(longhole.Angle * System.Math.PI) / 180));
            PointL1Down = VectorRotate(midPointF, PointL1Down,(float) (-(longhole.Angle * System.Math.PI) / 180));
            PointL2Down = VectorRotate(midPointF, PointL2Down,(float) (-(longhole.Angle * System.Math.PI) / 180));
            ///绘制长方形           
            g.DrawLine(primaryPen, PointR1Long, PointL1Long);
            g.DrawLine(secondaryPen, PointR2Long, PointL2Long);
            g.DrawLine(primaryPen, PointR1Down, PointL1Down);
            g.DrawLine(secondaryPen, PointR2Down, PointL2Down);
            // The round ends are half-circles of diameter Axial2 or Axial3, centred on the rotated
            // end points. The right end sweeps 180 degrees from 270 + Angle and the left end
            // sweeps from 90 + Angle, which closes each outline.
            g.DrawArc(primaryPen, new RectangleF(PointRight.X - axial2 / 2, PointRight.Y - axial2 / 2, axial2, axial2), 270 + longhole.Angle, 180);
            g.DrawArc(secondaryPen, new RectangleF(PointRight.X - axial3 / 2, PointRight.Y - axial3 / 2, axial3, axial3), 270 + longhole.Angle, 180);
            g.DrawArc(primaryPen, new RectangleF(PointLeft.X - axial2 / 2, PointLeft.Y - axial2 / 2, axial2, axial2), 90 + longhole.Angle, 180);
            g.DrawArc(secondaryPen, new RectangleF(PointLeft.X - axial3 / 2, PointLeft.Y - axial3 / 2, axial3, axial3), 90 + longhole.Angle, 180);
            // Each Axial2 point is joined to its Axial3 partner by a line split at its midpoint:
            // the primary half is on the Axial2 side and the secondary half is on the Axial3 side.
            g.DrawLine(primaryPen, PointR1Long, new PointF((PointR1Long.X + PointR2Long.X) / 2, (PointR1Long.Y + PointR2Long.Y) / 2));
            g.DrawLine(secondaryPen, PointR2Long, new PointF((PointR1Long.X + PointR2Long.X) / 2, (PointR1Long.Y + PointR2Long.Y) / 2));
            g.DrawLine(primaryPen, PointR1Down, new PointF((PointR1Down.X + PointR2Down.X) / 2, (PointR1Down.Y + PointR2Down.Y) / 2));
            g.DrawLine(secondaryPen, PointR2Down, new PointF((PointR1Down.X + PointR2Down.X) / 2, (PointR1Down.Y + PointR2Down.Y) / 2));
            g.DrawLine(primaryPen, PointL1Long, new PointF((PointL1Long.X + PointL2Long.X) / 2, (PointL1Long.Y + PointL2Long.Y) / 2));
            g.DrawLine(secondaryPen, PointL2Long, new PointF((PointL1Long.X + PointL2Long.X) / 2, (PointL1Long.Y + PointL2Long.Y) / 2));
            g.DrawLine(primaryPen, PointL1Down, new PointF((PointL1Down.X + PointL2Down.X) / 2, (PointL1Down.Y + PointL2Down.Y) / 2));
            g.DrawLine(secondaryPen, PointL2Down, new PointF((PointL1Down.X + PointL2Down.X) / 2, (PointL1Down.Y + PointL2Down.Y) / 2)); ///长小圆衔接处短线绘制（22.5度）    
            // The two tick directions come from turning the Axial2 upper-right point about the
            // Axial3 upper-right point in both senses.
            PointF myPointF1 = VectorRotate(PointR2Long, PointR1Long, (float)(22.5 * (System.Math.PI / 180)));
            PointF myPointF2 = VectorRotate(PointR2Long, PointR1Long, (float)(-22.5 * (System.Math.PI / 180)));
            // This is the distance between the Axial2 and Axial3 upper-right points, which before
            // scaling is |Axial2 - Axial3| / 2; with Axial2 20 and Axial3 40 it is 10. Dividing by
            // it below gives unit directions. When the two axials are equal it is zero, and the
            // float divisions give non-finite values instead of throwing.
            float length = (float)System.Math.Sqrt(((PointR1Long.X - PointR2Long.X) * (PointR1Long.X - PointR2Long.X) + (PointR1Long.Y - PointR2Long.Y) * (PointR1Long.Y - PointR2Long.Y)));
            PointF myPointF3 = new PointF((myPointF1.X - PointR2Long.X) / length, (myPointF1.Y - PointR2Long.Y) / length);
            PointF myPointF4 = new PointF((myPointF2.X - PointR2Long.X) / length, (myPointF2.Y - PointR2Long.Y) / length);
            // Each tick runs 20 units along a unit direction from an Axial3 point. The left ticks
            // reuse the right-side directions, which fits because both ends share the same
            // rotation.
            g.DrawLine(secondaryPen, new PointF(myPointF4.X * 20 + PointR2Long.X, myPointF4.Y * 20 + PointR2Long.Y), PointR2Long);
            g.DrawLine(secondaryPen, new PointF(myPointF3.X * 20 + PointR2Long.X, myPointF3.Y * 20 + PointR2Long.Y), PointR2Long);
            g.DrawLine(secondaryPen, new PointF(myPointF4.X * 20 + PointL2Long.X, myPointF4.Y * 20 + PointL2Long.Y), PointL2Long);
            g.DrawLine(secondaryPen, new PointF(myPointF3.X * 20 + PointL2Long.X, myPointF3.Y * 20 + PointL2Long.Y), PointL2Long);
            // Reversing both unit vectors turns the same V shape to face the other way at the
            // lower Axial3 points.
            myPointF3.X *= -1;
            myPointF3.Y *= -1;
            myPointF4.X *= -1;
            myPointF4.Y *= -1;
            g.DrawLine(secondaryPen, new PointF(myPointF4.X * 20 + PointR2Down.X, myPointF4.Y * 20 + PointR2Down.Y), PointR2Down);
            g.DrawLine(secondaryPen, new PointF(myPointF3.X * 20 + PointR2Down.X, myPointF3.Y * 20 + PointR2Down.Y), PointR2Down);
            g.DrawLine(secondaryPen, new PointF(myPointF4.X * 20 + PointL2Down.X, myPointF4.Y * 20 + PointL2Down.Y), PointL2Down);
            g.DrawLine(secondaryPen, new PointF(myPointF3.X * 20 + PointL2Down.X, myPointF3.Y * 20 + PointL2Down.Y), PointL2Down);
            // When selected, 4x4 square handles mark the middle of each straight side. Crosshairs
            // reaching 10 units each way mark the middle and both end points of the centre line.
            if (selectd)
            {
                g.DrawRectangle(primaryPen, (PointR1Long.X + PointL1Long.X) / 2 - 2, (PointR1Long.Y + PointL1Long.Y) / 2 - 2, 4, 4);
                g.DrawRectangle(secondaryPen, (PointR2Long.X + PointL2Long.X) / 2 - 2, (PointR2Long.Y + PointL2Long.Y) / 2 - 2, 4, 4);
                g.DrawRectangle(primaryPen, (PointR1Down.X + PointL1Down.X) / 2 - 2, (PointR1Down.Y + PointL1Down.Y) / 2 - 2, 4, 4);
                g.DrawRectangle(secondaryPen, (PointR2Down.X + PointL2Down.X) / 2 - 2, (PointR2Down.Y + PointL2Down.Y) / 2 - 2, 4, 4);
                g.DrawLine(secondaryPen, new PointF(midPointF.X - 10, midPointF.Y), new PointF(midPointF.X + 10, midPointF.Y));
                g.DrawLine(secondaryPen, new PointF(midPointF.X, midPointF.Y - 10), new PointF(midPointF.X, midPointF.Y + 10));
                g.DrawLine(secondaryPen, new PointF(PointRight.X - 10, PointRight.Y), new PointF(PointRight.X + 10, PointRight.Y));
                g.DrawLine(secondaryPen, new PointF(PointRight.X, PointRight.Y - 10), new PointF(PointRight.X, PointRight.Y + 10));
                g.DrawLine(secondaryPen, new PointF(PointLeft.X - 10, PointLeft.Y), new PointF(PointLeft.X + 10, PointLeft.Y));
                g.DrawLine(secondaryPen, new PointF(PointLeft.X, PointLeft.Y - 10), new PointF(PointLeft.X, PointLeft.Y + 10));
            }
        }
        /// <summary>
        /// Draws RectSearchArce with primaryPen and RectSearchArce2 with secondaryPen, returning at
        /// once on a null search. Scaling uses the class-level magnification member, and the corner
        /// handles are drawn when the bSelectd member is set.
        /// </summary>
        private void DrawRectSearch(GarnoTia.IElement.RectSearch rectSearch, Graphics g, bool selectd)
        {
           if (rectSearch == null) return;
           RectangleF rect = rectSearch.RectSearchArce; 
           RectangleF rect2 = rectSearch.RectSearchArce2;
           #region 缩放
           rect.X *= magnification;
           rect.Y *= magnification;
           rect.Width *= magnification;
           rect.Height *= magnification;
           rect2.X *= magnification;
           rect2.Y *= magnification;
           rect2.Width *= magnification;
           rect2.Height *= magnification;
           #endregion
           // Each rectangle is drawn only when its scaled size is positive in both directions.
           if (rect.Width > 0 && rect.Height > 0)
           g.DrawRectangle(primaryPen, rect.X, rect.Y, rect.Width, rect.Height); 
           if (rect2.Width > 0 && rect2.Height > 0)
               g.DrawRectangle(secondaryPen, rect2.X, rect2.Y, rect2.Width, rect2.Height);
           if (bSelectd)
           {
               // Four 4x4 handles sit on the corners of each rectangle, centred by the -2 offset;
               // both sets use primaryPen.
               g.DrawRectangle(primaryPen, rect.X - 2, rect.Y - 2, 4, 4);
               g.DrawRectangle(primaryPen, rect.X - 2 + rect.Width, rect.Y - 2, 4, 4);
               g.DrawRectangle(primaryPen, rect.X - 2 + rect.Width, rect.Y - 2 + rect.Height, 4, 4);
               g.DrawRectangle(primaryPen, rect.X - 2, rect.Y - 2 + rect.Height, 4, 4);

               g.DrawRectangle(primaryPen, rect2.X - 2, rect2.Y - 2, 4, 4);
               g.DrawRectangle(primaryPen, rect2.X - 2 + rect2.Width, rect2.Y - 2, 4, 4);
               g.DrawRectangle(primaryPen, rect2.X - 2 + rect2.Width, rect2.Y - 2 + rect2.Height, 4, 4);
               g.DrawRectangle(primaryPen, rect2.X - 2, rect2.Y - 2 + rect2.Height, 4, 4);
           }   
        }
        /// <summary>
        /// Draws the Radius1 circle with primaryPen and the Radius2 circle with secondaryPen around
        /// Center, plus a line from the centre marking StartAngle. Like DrawRectSearch, it scales
        /// by the magnification member and shows its handle from bSelectd.
        /// </summary>
        private void DrawCircleSearch(GarnoTia.IElement.CircleSearch circleSearch, Graphics g, bool selectd)
        {
            PointF center = circleSearch.Center;
            float radius1 = circleSearch.Radius1;
            float  radius2 = circleSearch.Radius2;
            // The start-angle line reaches halfway between the two radii: Radius1 20 and Radius2
            // 40 give 30 before scaling.
            float  radius3 = (radius1 + radius2) / 2;
            #region 缩放
            center.X *= magnification;
            center.Y *= magnification;
            radius1 *= magnification;
            radius2 *= magnification;
            radius3 *= magnification;
            #endregion
            // These are the bounding squares of each circle, with side 2 × radius and the top-left
            // corner at the centre minus the radius.
            RectangleF rect1 = new RectangleF(center.X - radius1, center.Y - radius1, 2 * radius1, 2 * radius1);
            RectangleF rect2 = new RectangleF(center.X - radius2, center.Y - radius2, 2 * radius2, 2 * radius2);       
            if (rect1.Width > 0 && rect1.Height > 0)
                g.DrawEllipse(primaryPen, rect1.X, rect1.Y,rect1.Width,rect1.Height);
            if(rect2.Width > 0 && rect2.Height > 0)
                g.DrawEllipse(secondaryPen, rect2.X, rect2.Y,rect2.Width,rect2.Height);
            // A point at radius3 along the positive x direction is turned about the centre by the
            // negated StartAngle in radians. This is the same sign convention the arc and
            // long-hole drawings use.
            PointF startPt = new PointF(center.X + radius3, center.Y);
            startPt = VectorRotate(center,startPt,(float)(-circleSearch.StartAngle*(System.Math.PI/180)));///极坐标角度
            g.DrawLine(secondaryPen, center, startPt);
            if (bSelectd)
            {
                g.DrawRectangle(primaryPen, center.X - 2, center.Y - 2, 4, 4);
            }
        }
        /// <summary>
        /// Finds edge points along the segment Pt1–Pt2 using the projection, direction, gray-range,
        /// filter and sharpness settings of pointBase. It returns null when nothing is found;
        /// otherwise it returns the points, passed through CalibrationLoction when bCalibration is
        /// set.
        /// </summary>
        public PointF[] GetDelectArea(GarnoTia.IElement.SinglePoint singlePoint, ArcePointBase pointBase)
        {
            List<PointF> pieceList = null;
            if (!bUsedAllPiece)
            {
                // ProcessUnusedPiece gets the same points the detector will scan and runs before
                // the detection call, which then reads usedSourceBitmap.
                ProcessUnusedPiece(new PointF[] { singlePoint.Pt1, singlePoint.Pt2 });
            }
            // Sensitivity is divided by 100f, so a setting of 75 reaches the detector as 0.75.
            DelectPointArea(new PointF[] { singlePoint.Pt1, singlePoint.Pt2 },pointBase.ProjectionWidth, usedSourceBitmap, out pieceList, pointBase.DirectionValue, 
                pointBase.Sensitivity/100f,pointBase.MaxGray,pointBase.MinGray,pointBase.FilterValue,pointBase.FilterHeight,pointBase.SharpValue);
            // Null and empty results both give null here, while the other overloads convert an
            // empty list to an array.
            if (pieceList == null || pieceList.Count == 0)
                return null;
            if (bCalibration)
            {
                return CalibrationLoction(pieceList.ToArray());//镜头补正
            }
            else
            {
                return pieceList.ToArray();
            }
        }

        /// <summary>
        /// Runs the same detection over the four-corner region Pts4 and also passes SumPoint. Any
        /// exception raised during detection is written to the console by its Source and turned
        /// into a null result.
        /// </summary>
        public PointF[] GetDelectArea(GarnoTia.IElement.MultiPoint multiPoint, ArcePointBase pointBase)
        {
            try
            {
                PointF[] pieceArray = null;
                PointF[] myPoints = multiPoint.Pts4;
                List<PointF> pieceList = null;
                if (!bUsedAllPiece)
                {
                    ProcessUnusedPiece(myPoints);
                }
                DelectPointArea(myPoints, pointBase.ProjectionWidth,pointBase.SumPoint, usedSourceBitmap, out pieceList, pointBase.DirectionValue,
                    pointBase.Sensitivity / 100f, pointBase.MaxGray, pointBase.MinGray, pointBase.FilterValue, pointBase.FilterHeight,pointBase.SharpValue);
                // A null list leaves pieceArray null; an empty list still yields an array.
                if (pieceList != null)
                {
                    if (bCalibration)
                        pieceArray = CalibrationLoction(pieceList.ToArray());
                    else
                        pieceArray = pieceList.ToArray();
                }
                return pieceArray;
            }
            catch (Exception ex)
            {
                Console.WriteLine("GetDelectArea Exception:"+ex.Source);
                return null;
            }
        }

        /// <summary>
        /// Passes MidPoint, both radii, StartAngle, SweepAngle and the pointBase settings to the
        /// arc form of DelectPointArea, then converts and optionally calibrates the result.
        /// </summary>
        public PointF[] GetDelectArea(GarnoTia.IElement.ArcPoint arePoint, GarnoTia.IElement.ArcePointBase pointBase)
        {
            PointF[] pieceArray = null;
            // This list is replaced through the out argument of DelectPointArea, so only the
            // detector's result decides whether an array comes back.
            List<PointF> pieceList = new List<PointF>();
            PointF centerPoint = arePoint.MidPoint;
            if (!bUsedAllPiece)
            {
                // The region given to ProcessUnusedPiece is the pair of bounding squares for
                // Radius1 and Radius2, truncated to int. MidPoint (100.7,100) with Radius1 20
                // gives Rectangle(80,80,40,40).
                ProcessUnusedPiece(new Rectangle[] { new Rectangle((int)(centerPoint.X - arePoint.Radius1), (int)(centerPoint.Y - arePoint.Radius1), (int)(2 * arePoint.Radius1), (int)(2 * arePoint.Radius1)),
                                                    new Rectangle((int)(centerPoint.X-arePoint.Radius2),(int)(centerPoint.Y-arePoint.Radius2),(int)(2*arePoint.Radius2),(int)(2*arePoint.Radius2))});
            }
            DelectPointArea(centerPoint,arePoint.Radius1, arePoint.Radius2, arePoint.StartAngle, arePoint.SweepAngle, pointBase.SumPoint,
               usedSourceBitmap,pointBase.ProjectionWidth, out pieceList, pointBase.DirectionValue, pointBase.Sensitivity / 100f, pointBase.MaxGray, pointBase.MinGray, pointBase.FilterValue, pointBase.FilterHeight, pointBase.SharpValue);
            if (pieceList != null)
            {
                if (bCalibration)
                    pieceArray = CalibrationLoction(pieceList.ToArray());
                else
                    pieceArray = pieceList.ToArray();
            }
            return pieceArray;
        }


        /// <summary>
        /// Runs the circle form of the same flow: both radii around MidPoint with no angle range,
        /// the same bounding squares for ProcessUnusedPiece and the same calibration step.
        /// </summary>
        public PointF[] GetDelectArea(GarnoTia.IElement.CirclePoint circlePoint, GarnoTia.IElement.ArcePointBase pointBase)
        {
            PointF[] pieceArray = null;
            List<PointF> pieceList = null;
            PointF centerPoint = circlePoint.MidPoint;
            if (!bUsedAllPiece)
            {
                ProcessUnusedPiece(new Rectangle[] { new Rectangle((int)(centerPoint.X - circlePoint.Radius1), (int)(centerPoint.Y - circlePoint.Radius1), (int)(2 * circlePoint.Radius1), (int)(2 * circlePoint.Radius1)),
                                                            new Rectangle((int)(centerPoint.X - circlePoint.Radius2), (int)(centerPoint.Y - circlePoint.Radius2), (int)(2 * circlePoint.Radius2), (int)(2 * circlePoint.Radius2)) });
            }
            DelectPointArea(centerPoint, circlePoint.Radius1, circlePoint.Radius2,pointBase.SumPoint,
                usedSourceBitmap,pointBase.ProjectionWidth, out pieceList, pointBase.DirectionValue, pointBase.Sensitivity / 100f, pointBase.MaxGray, pointBase.MinGray, pointBase.FilterValue, pointBase.FilterHeight, pointBase.SharpValue);
            if (pieceList != null)
            {
                if (bCalibration)
                    pieceArray = CalibrationLoction(pieceList.ToArray());
                else
                    pieceArray = pieceList.ToArray();
            }
            return pieceArray;
        }

        /// <summary>
        /// Measures a long hole in image coordinates with four detections in order: the upper
        /// straight side, the lower straight side, then a 90-degree window at each round end. Any
        /// detection that finds fewer than two points ends the call with null. The result holds the
        /// points MorePointToLine returns for the upper side, then the right-end point, the middle
        /// of the lower side and the left-end point. allPoints collects every uncalibrated detected
        /// point and keeps what was gathered before an early null.
        /// </summary>
        public PointF[] GetDelectArea(GarnoTia.IElement.LongHolePoint longHoleArce, GarnoTia.IElement.ArcePointBase arcePointBase, out List<PointF> allPoints)
        {
            List<PointF> pieceList = null;
            allPoints = new List<PointF>();
            PointF midPointF = longHoleArce.MidPoint;
            PointF PointRight, PointLeft;
            PointRight = new PointF();
            PointLeft = new PointF();
            // Unlike the drawing overload, this geometry is not multiplied by magnification, so
            // all points stay in source-image pixels.
            float  axial1 = longHoleArce.Axial1;
            float  axial2 = longHoleArce.Axial2;
            float  axial3 = longHoleArce.Axial3;
            float  angle = longHoleArce.Angle;
            List<PointF> PieceLeftList = null;                                                          //识别左侧的点集合
            List<PointF> PieceRightList = null;                                                         //识别右侧的点集合
            List<PointF> PieceLeftCenterlist = null;
            List<PointF> PieceRightCenterlist = null;
            // The ten outline points are built and rotated the same way as in the long-hole
            // drawing.
            PointRight = new PointF(midPointF.X + axial1 / 2, midPointF.Y);                       //轴1右端点
            PointLeft = new PointF(midPointF.X - axial1 / 2, midPointF.Y);                        //轴1左端点
            PointF PointR1Long = new PointF(PointRight.X,     PointRight.Y - axial2 / 2);                 //轴右2框上端点
            PointF PointR2Long = new PointF(PointRight.X,     PointRight.Y - axial3 / 2);                 //轴右3框上端点
            PointF PointR1Down = new PointF(PointRight.X,   PointRight.Y + axial2 / 2);                   //轴右2框下端点
            PointF PointR2Down = new PointF(PointRight.X,    PointRight.Y + axial3 / 2);                  //轴右3框下端点
            PointF PointL1Long = new PointF(PointLeft.X,  PointLeft.Y - axial2 / 2);                      //轴左2框上端点
            PointF PointL2Long = new PointF(PointLeft.X,   PointLeft.Y - axial3 / 2);                     //轴左3框上端点
            PointF PointL1Down = new PointF(PointLeft.X,   PointLeft.Y + axial2 / 2);                     //轴左2框下端点
            PointF PointL2Down = new PointF(PointLeft.X,    PointLeft.Y + axial3 / 2);                    //轴左3框下端点
            PointRight = VectorRotate(midPointF, PointRight, (float)(-(longHoleArce.Angle * System.Math.PI) / 180));
            PointLeft = VectorRotate(midPointF, PointLeft, (float)(-(longHoleArce.Angle * System.Math.PI) / 180));
            PointR1Long = VectorRotate(midPointF, PointR1Long, (float)(-(longHoleArce.Angle * System.Math.PI) / 180));
            PointR2Long = VectorRotate(midPointF, PointR2Long, (float)(-(longHoleArce.Angle * System.Math.PI) / 180));
            PointR1Down = VectorRotate(midPointF, PointR1Down,(float) (-(longHoleArce.Angle * System.Math.PI) / 180));
            PointR2Down = VectorRotate(midPointF, PointR2Down,(float) (-(longHoleArce.Angle * System.Math.PI) / 180));
            PointL1Long = VectorRotate(midPointF, PointL1Long, (float)(-(longHoleArce.Angle * System.Math.PI) / 180));
            PointL2Long = VectorRotate(midPointF, PointL2Long,(float) (-(longHoleArce.Angle * System.Math.PI) / 180));
            PointL1Down = VectorRotate(midPointF, PointL1Down,(float) (-(longHoleArce.Angle * System.Math.PI) / 180));
            PointL2Down = VectorRotate(midPointF, PointL2Down,(float) (-(longHoleArce.Angle * System.Math.PI) / 180));
            // The upper search region is the quadrilateral between the Axial2 and Axial3 upper
            // points, ordered left Axial2, left Axial3, right Axial3, right Axial2; its results
            // land in PieceRightList.
            PointF[] myPoints = new PointF[] { PointL1Long, PointL2Long, PointR2Long, PointR1Long };
            if (!bUsedAllPiece)
            {
                ProcessUnusedPiece(myPoints);
            }
            DelectPointArea(myPoints,arcePointBase.ProjectionWidth,arcePointBase.SumPoint, usedSourceBitmap, out PieceRightList,
                arcePointBase.DirectionValue, arcePointBase.Sensitivity / 100f, arcePointBase.MaxGray, arcePointBase.MinGray, arcePointBase.FilterValue, arcePointBase.FilterHeight, arcePointBase.SharpValue);
            PointF[] rightPoints=null;
          // Fewer than two points ends the call with null. Later code indexes the first two
          // elements of each MorePointToLine result.
          if (PieceRightList == null || PieceRightList.Count < 2)
            {
                return null;
            }
          else
          {
              allPoints.AddRange(PieceRightList.ToArray());
              rightPoints=  MorePointToLine(PieceRightList.ToArray());       
          }
            // The lower region has the same shape on the Down points, and its results land in
            // PieceLeftList.
            myPoints = new PointF[] { PointR1Down, PointR2Down, PointL2Down, PointL1Down };
            if (!bUsedAllPiece)
            {
                ProcessUnusedPiece(myPoints);
            }
            DelectPointArea(myPoints,arcePointBase.ProjectionWidth,arcePointBase.SumPoint, usedSourceBitmap, out PieceLeftList, 
                arcePointBase.DirectionValue, arcePointBase.Sensitivity / 100f, arcePointBase.MaxGray, arcePointBase.MinGray, arcePointBase.FilterValue, arcePointBase.FilterHeight,arcePointBase.SharpValue);
            PointF[] leftPoints = null;
            if (PieceLeftList == null || PieceLeftList.Count < 2)
            {
                return null;
            }
            else
            {
                allPoints.AddRange(PieceLeftList.ToArray());
                leftPoints= MorePointToLine(PieceLeftList.ToArray()); 
            }
            // PointTop is the midpoint of the first two points fitted to the lower side. It is
            // paired with the ProjectPointOnLine result on the upper line to form the segment
            // given to GetMaxPointOnLine for both round ends.
            PointF PointTop = new PointF((leftPoints[0].X+leftPoints[1].X)/2,(leftPoints[0].Y+leftPoints[1].Y)/2);
            PointF intersectionpoint = ProjectPointOnLine(PointTop, rightPoints[1], rightPoints[0]);    
            if (!bUsedAllPiece)
            {
                // Each end region for ProcessUnusedPiece is two squares centred on the end point,
                // with sides Axial3 and Axial2 (2 × axial / 2).
                ProcessUnusedPiece(new Rectangle[] { new Rectangle((int)(PointRight.X - axial3 / 2), (int)(PointRight.Y - axial3 / 2), (int)(2 * axial3 / 2), (int)(2 * axial3 / 2)),
                                                    new Rectangle((int)(PointRight.X-axial2/2),(int)(PointRight.Y-axial2/2),(int)(2*axial2/2),(int)(2*axial2/2))});
            }
            // The right-end window uses radii Axial3/2 and Axial2/2, starts at Angle - 45 and
            // sweeps 90 degrees, so it is centred on Angle; with Angle 0 it spans -45 to 45.
            DelectPointArea(PointRight, axial3 / 2, axial2 / 2, angle - 45, 90,arcePointBase.SumPoint,
               usedSourceBitmap,arcePointBase.ProjectionWidth, out PieceRightCenterlist, arcePointBase.DirectionValue, arcePointBase.Sensitivity / 100f, arcePointBase.MaxGray, arcePointBase.MinGray, arcePointBase.FilterValue, arcePointBase.FilterHeight, arcePointBase.SharpValue);
            PointF centerCirclepointRight= new PointF();
            if (PieceRightCenterlist == null || PieceRightCenterlist.Count < 2)
            {
                return null;
            }
            else
            {
                allPoints.AddRange(PieceRightCenterlist.ToArray());
                // GetMaxPointOnLine takes the segment from the projected point to PointTop
                // together with the right-end points, and yields the single point kept for the
                // right end.
                centerCirclepointRight =GetMaxPointOnLine(new PointF[] { intersectionpoint, PointTop }, PieceRightCenterlist.ToArray()); 
            }
            if (!bUsedAllPiece)
            {
                ProcessUnusedPiece(new Rectangle[] { new Rectangle((int)(PointLeft.X - axial3 / 2), (int)(PointLeft.Y - axial3 / 2), (int)(2 * axial3 / 2), (int)(2 * axial3 / 2)) ,
                                                     new Rectangle((int)(PointLeft.X-axial2/2),(int)(PointLeft.Y-axial2/2),(int)(2*axial2/2),(int)(2*axial2/2))});
            }
            // The left-end window starts at Angle + 135, so it is centred on the opposite
            // direction, Angle + 180; with Angle 0 it spans 135 to 225.
            DelectPointArea(PointLeft, axial3 / 2, axial2 / 2, angle + 135, 90, arcePointBase.SumPoint,
                usedSourceBitmap, arcePointBase.ProjectionWidth, out PieceLeftCenterlist, arcePointBase.DirectionValue, arcePointBase.Sensitivity / 100f, arcePointBase.MaxGray, arcePointBase.MinGray, arcePointBase.FilterValue, arcePointBase.FilterHeight,arcePointBase.SharpValue);
            PointF centerCircle = new PointF();
            if (PieceLeftCenterlist == null || PieceLeftCenterlist.Count < 2)
            {
                return null;
            }
            else
            {
                allPoints.AddRange(PieceLeftCenterlist.ToArray());
                centerCircle =  GetMaxPointOnLine(new PointF[] { intersectionpoint, PointTop }, PieceLeftCenterlist.ToArray()); ;
            }
            // The result is ordered as the upper-side points, the right-end point, PointTop and
            // the left-end point, so the array has three more entries than rightPoints.
            pieceList = new List<PointF>();
            pieceList.AddRange(rightPoints);
            pieceList.Add(centerCirclepointRight);
            pieceList.Add(PointTop);
            pieceList.Add(centerCircle);
            if (bCalibration)
                return CalibrationLoction(pieceList.ToArray());
            return pieceList.ToArray();
        }

        /// <summary>
        /// Finds points along the centre line of the four-corner region Pts4, using the distance
        /// between Pts4[0] and Pts4[3] as the search width.
        /// </summary>
        public PointF[] GetDelectArea(GarnoTia.IElement.SpaceDelect spaceArce, GarnoTia.IElement.ArcePointBase arcePointBase, out List<PointF> allPoints)
        {
            // allPoints is set through the out argument of DelectPointAreaTwo and keeps the points
            // as detected, even when the return array is calibrated.
            allPoints = null;
            PointF[] pieceArray = null;
            PointF[] myPoints = spaceArce.Pts4;
            // Corners 0 and 3 form one short side and corners 1 and 2 the other. With (0,0),
            // (50,0), (50,10), (0,10) the width is 10 and the centre line runs from (0,5) to
            // (50,5).
            float width = (float)System.Math.Sqrt((myPoints[0].X - myPoints[3].X) * (myPoints[0].X - myPoints[3].X) + (myPoints[0].Y - myPoints[3].Y) * (myPoints[0].Y - myPoints[3].Y));
            PointF midPointLeft = new PointF((myPoints[0].X + myPoints[3].X) / 2, (myPoints[0].Y + myPoints[3].Y) / 2);
            PointF midPointRight = new PointF((myPoints[1].X + myPoints[2].X) / 2, (myPoints[1].Y + myPoints[2].Y) / 2);
            if (!bUsedAllPiece)
            {
                ProcessUnusedPiece(myPoints);
            }
            DelectPointAreaTwo(new PointF[] { midPointLeft, midPointRight },width, usedSourceBitmap, out allPoints,arcePointBase.DirectionValue, 
                arcePointBase.Sensitivity / 100f, arcePointBase.MaxGray, arcePointBase.MinGray, arcePointBase.FilterValue, arcePointBase.FilterHeight, arcePointBase.SharpValue);
            if (allPoints != null )
            {
                if (bCalibration)
                    pieceArray = CalibrationLoction(allPoints.ToArray());
                else
                    pieceArray = allPoints.ToArray();
            }
            return pieceArray;
        }
        /// <summary>
        /// Runs a template search inside the outer rectangle RectSearchArce2, clipped to the image.
        /// It returns null when the clipped area is empty or not larger than RectSearchArce in both
        /// width and height, or when UsedModeType selects no searcher.
        /// </summary>
        public SeatchValue[] GetDelectArea(GarnoTia.IElement.RectSearch rectSearch)
        {
            SeatchValue[] seatchValues = null;
            RectangleF outSide = rectSearch.RectSearchArce2;
            RectangleF inSide = rectSearch.RectSearchArce;
            // The outer rectangle is truncated to ints and clipped to the image, whose width is
            // dimension 1 and height dimension 0 of usedSourceBitmap. An outer rectangle
            // (-10,5,100,50) on a 640x480 image becomes (0,5,90,50).
            Rectangle allDect = new Rectangle((int)outSide.X, (int)outSide.Y, (int)outSide.Width, (int)outSide.Height);
            Rectangle bounds = new Rectangle(0, 0, usedSourceBitmap.GetLength(1), usedSourceBitmap.GetLength(0));
            allDect = Rectangle.Intersect(allDect, bounds);
            // The comparison is strict, so a clipped area exactly as wide or as high as the inner
            // rectangle skips the search.
            if (allDect != Rectangle.Empty && allDect.Width > inSide.Width && allDect.Height > inSide.Height)
            {
                byte[,] bitArry = outlineSearch0.CutImageBit(usedSourceBitmap, allDect.X, allDect.Y, allDect.Width, allDect.Height);
                // The mode is shifted by one before matching, so UsedModeType -1, 0 and 1 pick
                // outlineSearch0, 1 and 2. Any other value runs no search and leaves the result
                // null.
                switch (rectSearch.UsedModeType + 1)
                {
                    case 0:
                        outlineSearch0.TemplateSearchLeveEdge(bitArry, rectSearch.LevelValue,rectSearch.LimitValue,rectSearch.MaxCount,
                            rectSearch.SimilarityValue,rectSearch.SpacingValue,rectSearch.BUseBinaryData,rectSearch.BReverseData,rectSearch.FilterValue,
                            rectSearch.AllLeveEdge,rectSearch.BUseAngle,rectSearch.BAreaFilter, out seatchValues);
                        break;
                    case 1:
                        outlineSearch1.TemplateSearchLeveEdge(bitArry, rectSearch.LevelValue, rectSearch.LimitValue, rectSearch.MaxCount,
                            rectSearch.SimilarityValue, rectSearch.SpacingValue, rectSearch.BUseBinaryData, rectSearch.BReverseData, rectSearch.FilterValue,
                            rectSearch.AllLeveEdge, rectSearch.BUseAngle, rectSearch.BAreaFilter, out seatchValues);
                        break;
                    case 2:
                        outlineSearch2.TemplateSearchLeveEdge(bitArry, rectSearch.LevelValue, rectSearch.LimitValue, rectSearch.MaxCount,
                            rectSearch.SimilarityValue, rectSearch.SpacingValue, rectSearch.BUseBinaryData, rectSearch.BReverseData, rectSearch.FilterValue,
                            rectSearch.AllLeveEdge, rectSearch.BUseAngle, rectSearch.BAreaFilter, out seatchValues);
                        break;
                }
                //由切图坐标转为图像坐标
                if (seatchValues != null)
                {
                    // The crop origin is added in place to each element of the returned array,
                    // which C# permits on a foreach variable only when SeatchValue is a reference
                    // type.
                    foreach (SeatchValue seatchValue in seatchValues)
                    {
                        seatchValue.AbsoluteX += allDect.X;
                        seatchValue.AbsoluteY += allDect.Y;
                    }
                }
            }
            return seatchValues;
        }
        #endregion
    }
}
