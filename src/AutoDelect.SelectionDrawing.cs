/*
 * Hit-tests and draws the marked shapes (quadrilaterals, rectangle pairs, circles, long holes,
 * segments, arcs and points) against a clicked point. Each SelectDelectArea or SelectElement
 * overload compares selectPoint with the shape's stored coordinates, with no magnification
 * applied, and returns true on the first rule that matches within a tolerance. Each DrawDelectArea
 * overload copies the stored coordinates and multiplies them by magnification before drawing. It
 * then draws with the primaryPen and secondaryPen fields, adding 20-unit arrow barbs and, when
 * selected, 4x4 handle circles. The partial class supplies these pens, meRectSearch,
 * PointLineDistance, VectorRotate and SlashLine.
 */
using System;
using System.Linq;
using GarnoTia.IElement;
using System.Drawing;
using System.Windows.Forms;

namespace GarnoTia.AutoDelect
{
    public partial class AutoDelect : IAutoDelect
    {
        /// <summary>
        /// Hit-tests the four-corner shape Pts4 by trying its corners, then its sides, then its
        /// interior. Pts4 must hold at least four points. By the time the side tests run, all four
        /// corner distances dis1..dis4 have been computed, because each corner test returns early
        /// only on a hit.
        /// </summary>
        public bool SelectDelectArea(SpaceDelect SpacePoint, float disValue, PointF selectPoint)
        {
            PointF[] pts = SpacePoint.Pts4;
            // A corner counts as hit when the straight-line distance is strictly below disValue,
            // so a disValue of zero never selects a corner.
            float dis1 = (float)Math.Sqrt((pts[0].X - selectPoint.X) * (pts[0].X - selectPoint.X) + (pts[0].Y - selectPoint.Y) * (pts[0].Y - selectPoint.Y));
            if (dis1 < disValue)
            {
                return true;
            }
            float dis2 = (float)Math.Sqrt((pts[1].X - selectPoint.X) * (pts[1].X - selectPoint.X) + (pts[1].Y - selectPoint.Y) * (pts[1].Y - selectPoint.Y));
            if (dis2 < disValue)
            {
                return true;
            }
            float dis3 = (float)Math.Sqrt((pts[2].X - selectPoint.X) * (pts[2].X - selectPoint.X) + (pts[2].Y - selectPoint.Y) * (pts[2].Y - selectPoint.Y));
            if (dis3 < disValue)
            {
                return true;
            }
            float dis4 = (float)Math.Sqrt((pts[3].X - selectPoint.X) * (pts[3].X - selectPoint.X) + (pts[3].Y - selectPoint.Y) * (pts[3].Y - selectPoint.Y));
            if (dis4 < disValue)
            {
                return true;
            }

            // A side counts only if the point is near its line and closer than the side length to
            // both of that side's corners. For corners (0,0) and (10,0) with disValue 2, the point
            // (12,1) has dis1 about 12.04, which exceeds dyl1 = 10, so it is rejected here.
            float dy1 = (float)PointLineDistance(selectPoint, pts[0], pts[1]);
            float dyl1 = (float)Math.Sqrt((pts[0].X - pts[1].X) * (pts[0].X - pts[1].X) + (pts[0].Y - pts[1].Y) * (pts[0].Y - pts[1].Y));
            if (dy1 < disValue)
            {
                if (dis1 < dyl1 && dis2 < dyl1)
                {
                    return true;
                }
            }

            float dy2 = (float)PointLineDistance(selectPoint, pts[1], pts[2]);
            float dyl2 = (float)Math.Sqrt((pts[1].X - pts[2].X) * (pts[1].X - pts[2].X) + (pts[1].Y - pts[2].Y) * (pts[1].Y - pts[2].Y));
            if (dy2 < disValue)
            {
                if (dis3 < dyl2 && dis2 < dyl2)
                {
                    return true;
                }
            }

            // Side 2-3 reuses dyl1, and side 0-3 below reuses dyl2, so opposite sides are taken to
            // have equal length.
            float dy3 = (float)PointLineDistance(selectPoint, pts[2], pts[3]);
            if (dy3 < disValue)
            {
                if (dis3 < dyl1 && dis4 < dyl1)
                {
                    return true;
                }
            }

            float dy4 = (float)PointLineDistance(selectPoint, pts[0], pts[3]);
            if (dy4 < disValue)
            {
                if (dis4 < dyl2 && dis1 < dyl2)
                {
                    return true;
                }
            }

            // Interior test: inside a rectangle, the distances to two opposite sides add up to the
            // other side length. For corners (0,0),(10,0),(10,5),(0,5) and the point (5,2), dy1 +
            // dy3 = 2 + 3 = 5 = dyl2 and dy2 + dy4 = 5 + 5 = 10 = dyl1, so it hits. For (5,7), dy1
            // + dy3 = 7 + 2 = 9, so it misses. The tolerances differ: 0.1 for the first sum and
            // 0.01 for the second.
            if (Math.Abs(dy1 + dy3 - dyl2) < 0.1f && Math.Abs(dy2 + dy4 - dyl1) < 0.01f)
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// Hit-tests the edges of meRectSearch.RectSearchArce and RectSearchArce2. It builds a band
        /// 2*disValue thick around each of the eight edges, so a point deep inside either rectangle
        /// does not match.
        /// </summary>
        private bool SelectDelectArea(RectSearch rectSearch, float disValue, PointF selectPoint)
        {
            RectangleF rectF = meRectSearch.RectSearchArce;
            RectangleF rectF2 = meRectSearch.RectSearchArce2;
            // Top band: it widens the top edge by disValue on each side. For a rectangle
            // (0,0,10,10) with disValue 2, the band is (-2,-2,14,4). RectangleF.Contains includes
            // the left and top borders but excludes the right and bottom ones.
            RectangleF rect = new RectangleF(  rectF.X - disValue ,  rectF.Y - disValue , rectF.Width + 2 * disValue,  disValue * 2 );
            if (rect.Contains(selectPoint))
            {
                return true;
            }
            // Right band, then bottom and left bands, each extending disValue past both corners so
            // the corners are covered twice.
            rect = new RectangleF(rectF.X - disValue + rectF.Width, rectF.Y - disValue, 2 * disValue, rectF.Height + 2 * disValue);
            if (rect.Contains(selectPoint))
            {
                return true;
            }
            rect = new RectangleF(rectF.X - disValue   , rectF.Y- disValue + rectF.Height, 2 * disValue + rectF.Width, 2 * disValue);
            if (rect.Contains(selectPoint))
            {
                return true;
            }
            rect = new RectangleF(rectF.X - disValue, rectF.Y - disValue, 2 * disValue, 2 * disValue + rectF.Height);
            if (rect.Contains(selectPoint))
            {
                return true;
            }
            // The same four bands are repeated for the second rectangle.
            rect = new RectangleF(rectF2.X - disValue, rectF2.Y - disValue, disValue * 2 + rectF2.Width, disValue * 2);
            if (rect.Contains(selectPoint))
            {
                return true;
            }
            rect = new RectangleF(rectF2.X - disValue + rectF2.Width, rectF2.Y - disValue, 2 * disValue, rectF2.Height + 2 * disValue);
            if (rect.Contains(selectPoint))
            {
                return true;
            }
            rect = new RectangleF(rectF2.X - disValue, rectF2.Y - disValue + rectF2.Height, 2 * disValue + rectF2.Width, 2 * disValue);
            if (rect.Contains(selectPoint))
            {
                return true;
            }
            rect = new RectangleF(rectF2.X - disValue, rectF2.Y - disValue, 2 * disValue, disValue * 2 + rectF2.Height);
            if (rect.Contains(selectPoint))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Selects the whole disc out to the larger of Radius1 and Radius2 plus disValue, not just
        /// its rim.
        /// </summary>
        private bool SelectDelectArea(CircleSearch circleSearch, float disValue, PointF selectPoint)
        {
            float r = circleSearch.Radius1;
            float rh = circleSearch.Radius2;
            PointF center = circleSearch.Center;
            float dr = (float)Math.Sqrt((center.X - selectPoint.X) * (center.X - selectPoint.X) + (center.Y - selectPoint.Y) * (center.Y - selectPoint.Y));
            // The && operators bind before the ||. If Radius2 is the larger radius, the first or
            // second clause holds for dr < Radius2 + disValue. If Radius1 is larger, the third
            // clause holds for dr < Radius1 + disValue. For Radius1 5, Radius2 8 and disValue 2,
            // dr = 9 gives 9 - 8 = 1 < 2 and hits, while dr = 10.5 misses.
            if (r < rh && rh > dr || dr - rh < disValue || rh < r && (r > dr || dr - r < disValue))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 判断长孔顶点是否被选中
        /// </summary>
        /// <param name="longhole">长孔数据</param>
        /// <param name="disValue">可选中的灵敏度</param>
        /// <param name="selectPoint">当前选中点</param>
        /// <param name="befferSelected">指过中不再被选中</param>
        public bool SelectDelectArea(LongHolePoint longhole, float disValue, PointF selectPoint, bool befferSelected)
        {
            // Axial2 and Axial3 are diameters and are halved below. shortAxis and shortAxis2 are
            // the larger and smaller half-widths, and they bound the accepted distance band.
            PointF midPoint = longhole.MidPoint; //长孔的中点

            float longAxis = longhole.Axial1;  //长孔的长轴直径
            float axial2 = longhole.Axial2;    //第一个端点的半径
            float axial3 = longhole.Axial3;    //第二个端点的半径

            //旋转后产生的长孔的四个点
            //如果第一个端点的半径大于第二个端点，默认第一个端点半径为长孔的半径
            float shortAxis = longhole.Axial2 > longhole.Axial3 ? longhole.Axial2 / 2 : longhole.Axial3 / 2;
            //如果第二个端点的半径大于第一个端点，默认第二个端点半径为长孔的半径
            float shortAxis2 = longhole.Axial3 < longhole.Axial2 ? longhole.Axial3 / 2 : longhole.Axial2 / 2;
            // The end centres start on a horizontal line through midPoint, longAxis / 2 either
            // side of it. They are then rotated about midPoint by the negated Angle, converted
            // from degrees to radians.
            PointF LpoleD = new PointF(midPoint.X + longAxis / 2, midPoint.Y);
            PointF LpoleC = new PointF(midPoint.X - longAxis / 2, midPoint.Y);
            LpoleD = VectorRotate(midPoint, LpoleD, -(float)(longhole.Angle * Math.PI / 180));
            LpoleC = VectorRotate(midPoint, LpoleC, -(float)(longhole.Angle * Math.PI / 180));

            //判断
            if (befferSelected)
            {
                // Handle points lie at plus or minus half of Axial2 and half of Axial3 above and
                // below each end centre, before rotation, so they turn together with the long
                // axis.
                PointF ApoleA = new PointF(LpoleD.X, LpoleD.Y - axial2 / 2);
                PointF ApoleB = new PointF(LpoleD.X, LpoleD.Y - axial3 / 2);
                PointF ApoleC = new PointF(LpoleD.X, LpoleD.Y + axial2 / 2);
                PointF ApoleD = new PointF(LpoleD.X, LpoleD.Y + axial3 / 2);

                PointF BpoleA = new PointF(LpoleC.X, LpoleC.Y - axial2 / 2);
                PointF BpoleB = new PointF(LpoleC.X, LpoleC.Y - axial3 / 2);
                PointF BpoleC = new PointF(LpoleC.X, LpoleC.Y + axial2 / 2);
                PointF BpoleD = new PointF(LpoleC.X, LpoleC.Y + axial3 / 2);

                ApoleA = VectorRotate(midPoint, ApoleA, -(float)(longhole.Angle * Math.PI / 180));
                ApoleB = VectorRotate(midPoint, ApoleB, -(float)(longhole.Angle * Math.PI / 180));
                ApoleC = VectorRotate(midPoint, ApoleC, -(float)(longhole.Angle * Math.PI / 180));
                ApoleD = VectorRotate(midPoint, ApoleD, -(float)(longhole.Angle * Math.PI / 180));
                BpoleA = VectorRotate(midPoint, BpoleA, -(float)(longhole.Angle * Math.PI / 180));
                BpoleB = VectorRotate(midPoint, BpoleB, -(float)(longhole.Angle * Math.PI / 180));
                BpoleC = VectorRotate(midPoint, BpoleC, -(float)(longhole.Angle * Math.PI / 180));
                BpoleD = VectorRotate(midPoint, BpoleD, -(float)(longhole.Angle * Math.PI / 180));

                // Averaging the matching points at the two ends places each 4x4 handle on the
                // centre line's perpendicular at midPoint: A and C sit at half of Axial2, B and D
                // at half of Axial3.
                RectangleF rectA = new RectangleF((ApoleA.X + BpoleA.X) / 2 - 2, (ApoleA.Y + BpoleA.Y) / 2 - 2, 4, 4);
                RectangleF rectB = new RectangleF((ApoleB.X + BpoleB.X) / 2 - 2, (ApoleB.Y + BpoleB.Y) / 2 - 2, 4, 4);
                RectangleF rectC = new RectangleF((ApoleC.X + BpoleC.X) / 2 - 2, (ApoleC.Y + BpoleC.Y) / 2 - 2, 4, 4);
                RectangleF rectD = new RectangleF((ApoleD.X + BpoleD.X) / 2 - 2, (ApoleD.Y + BpoleD.Y) / 2 - 2, 4, 4);
                // The centre and both end centres get larger 10x10 handles. Any handle hit returns
                // before the outline test.
                RectangleF rectlongMidPoint = new RectangleF(midPoint.X - 5, midPoint.Y - 5, 10, 10);
                RectangleF rectLPoleD = new RectangleF(LpoleD.X - 5, LpoleD.Y - 5, 10, 10);
                RectangleF rectLPoleC = new RectangleF(LpoleC.X - 5, LpoleC.Y - 5, 10, 10);

                if (rectlongMidPoint.Contains(selectPoint))
                {
                    return true;
                }
                if (rectLPoleD.Contains(selectPoint))
                {
                    return true;
                }
                if (rectLPoleC.Contains(selectPoint))
                {
                    return true;
                }
                if (rectA.Contains(selectPoint) || rectC.Contains(selectPoint))
                {
                    return true;
                }
                if (rectB.Contains(selectPoint) || rectD.Contains(selectPoint))
                {
                    return true;
                }
            }
            //判断是否为长孔
            float dy = (float)PointLineDistance(selectPoint, LpoleD, LpoleC);
            // End caps: a point hits end D when its distance from D lies within disValue of the
            // band from shortAxis2 to shortAxis, and it is farther than Axial1 from C. That places
            // it on D's far side, away from C. The same holds with the roles of C and D swapped.
            float ld = (float)Math.Sqrt((selectPoint.X - LpoleD.X) * (selectPoint.X - LpoleD.X) + (selectPoint.Y - LpoleD.Y) * (selectPoint.Y - LpoleD.Y));
            float lc = (float)Math.Sqrt((selectPoint.X - LpoleC.X) * (selectPoint.X - LpoleC.X) + (selectPoint.Y - LpoleC.Y) * (selectPoint.Y - LpoleC.Y));
            //长孔
            if (ld - shortAxis < disValue && shortAxis2 - ld < disValue && lc > longhole.Axial1 ||
                ld > longhole.Axial1 && lc - shortAxis < disValue && shortAxis2 - lc < disValue)
            {
                return true;
            }
            // Straight sides: the distance to the centre line must fall in the same band, and the
            // point must lie between the ends. For Axial1 20, Axial2 = Axial3 = 6 and disValue 1,
            // dy must lie in (2,4). A point 3 off the axis at the middle has ld and lc about 10.4
            // each, both below 20 with a sum above 20, so it hits.
            if (dy - shortAxis < disValue && shortAxis2 - dy < disValue)
            {
                if (ld + lc > longhole.Axial1 && ld < longhole.Axial1 && lc < longhole.Axial1)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Segment hit test from Pt1 to Pt2: near either end, or near the line while closer than
        /// the segment length to both ends.
        /// </summary>
        public bool SelectDelectArea(SinglePoint singlePoint, float disValue, PointF selectPoint)
        {
            PointF p1 = singlePoint.Pt1;
            PointF p2 = singlePoint.Pt2;
            float dis1 = (float)Math.Sqrt((p1.X - selectPoint.X) * (p1.X - selectPoint.X) + (p1.Y - selectPoint.Y) * (p1.Y - selectPoint.Y));
            if (dis1 < disValue)
            {
                return true;
            }
            float dis2 = (float)Math.Sqrt((p2.X - selectPoint.X) * (p2.X - selectPoint.X) + (p2.Y - selectPoint.Y) * (p2.Y - selectPoint.Y));
            if (dis2 < disValue)
            {
                return true;
            }
            // For Pt1 (0,0), Pt2 (10,0) and disValue 2, the point (5,1) has dis1 = dis2 of about
            // 5.1, below pl = 10, so it hits. The point (12,1) fails both checks because dis1 of
            // about 12.04 exceeds 10. If Pt1 equals Pt2, pl is 0 and only the end checks can
            // match.
            float dis3 = (float)PointLineDistance(selectPoint, singlePoint.Pt1, singlePoint.Pt2);
            if (dis3 < disValue)
            {
                float pl = (float)Math.Sqrt((p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y));
                if (pl > dis1 && pl > dis2)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Arc hit test in degrees: a point within offset of the centre always hits. Otherwise it
        /// must lie within offset of radius and inside the angular span from startAngle to
        /// startAngle + sweepAngle.
        /// </summary>
        public bool SelectElement(PointF midPoint, float radius, float startAngle, float sweepAngle, PointF selectPoint, float offset)
        {
            float r = (float)Math.Sqrt((midPoint.X - selectPoint.X) * (midPoint.X - selectPoint.X) + (midPoint.Y - selectPoint.Y) * (midPoint.Y - selectPoint.Y));
            float angle = (float)(Math.Atan2(selectPoint.Y - midPoint.Y, selectPoint.X - midPoint.X) * 180 / Math.PI);
            // Atan2 yields -180..180, so adding 360 to negatives maps the angle into 0..360.
            // startAngle itself is compared without being normalised.
            angle = angle < 0 ? angle + 360 : angle;
            angle = angle > 360 ? angle % 360 : angle;
            float endAngle = startAngle + sweepAngle;
            endAngle = endAngle < 0 ? endAngle + 360 : endAngle;
            endAngle = endAngle > 360 ? endAngle % 360 : endAngle;
            if (r < offset)
            {
                return true;
            }
            // A span that crosses 0 degrees ends up with endAngle < startAngle. For start 300 and
            // sweep 120, endAngle = 420 % 360 = 60, so 350 and 30 hit but 100 misses. Angles
            // exactly equal to either bound are excluded.
            if (Math.Abs(r - radius) < offset)
            {
                if (endAngle < startAngle && (angle > startAngle || angle < endAngle) || endAngle > startAngle && angle > startAngle && angle < endAngle)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Hit-tests only the two semicircular end arcs of a long hole of radius shortAxisValue / 2
        /// around the rotated end centres. The straight sides are not tested, and retainValue is
        /// not read.
        /// </summary>
        public bool SelectElement(PointF midPoint, float longHlongAxisValue, float shortAxisValue, float angleValue, PointF selectPoint, float offset, int retainValue)
        {
            PointF longMidPoint = midPoint; //长孔的中点

            float longAxis = longHlongAxisValue;
            float shortAxis = shortAxisValue;
            float angle = angleValue;
            PointF longpoleD = new PointF(longMidPoint.X + longAxis / 2, longMidPoint.Y);
            PointF longpoleC = new PointF(longMidPoint.X - longAxis / 2, longMidPoint.Y);

            longpoleD = VectorRotate(longMidPoint, longpoleD, -(float)(angle * Math.PI / 180));
            longpoleC = VectorRotate(longMidPoint, longpoleC, -(float)(angle * Math.PI / 180));

            double ld = Math.Sqrt((selectPoint.X - longpoleD.X) * (selectPoint.X - longpoleD.X) + (selectPoint.Y - longpoleD.Y) * (selectPoint.Y - longpoleD.Y));

            // At end D, the accepted half-circle runs from angleValue + 270 to angleValue + 90,
            // modulo 360. With angleValue 0, angAB = 270 and angD = 450 % 360 = 90. Because angD <
            // angAB, angC must be above 270 or below 90, which is the half facing away from C.
            float angAB = angle + 270;
            angAB = angAB < 0 ? angAB + 360 : angAB;
            angAB = angAB > 360 ? angAB % 360 : angAB;
            float angC = (float)(Math.Atan2(selectPoint.Y - longpoleD.Y, selectPoint.X - longpoleD.X) * 180 / Math.PI);
            angC = angC < 0 ? angC + 360 : angC;
            angC = angC > 360 ? angC % 360 : angC;
            float angD = angAB + 180;
            angD = angD < 0 ? angD + 360 : angD;
            angD = angD > 360 ? angD % 360 : angD;

            if (Math.Abs(ld - shortAxis / 2) < offset)
            {
                if (angD < angAB && (angC > angAB || angC < angD) || angD > angAB && angC > angAB && angC < angD)
                {
                    return true;
                }
            }

            double lc = Math.Sqrt((selectPoint.X - longpoleC.X) * (selectPoint.X - longpoleC.X) + (selectPoint.Y - longpoleC.Y) * (selectPoint.Y - longpoleC.Y));

            // At end C, the half-circle runs from angleValue + 90 to angleValue + 270. With
            // angleValue 0, angC must lie between 90 and 270, the half facing away from D. The
            // wrap-around case is written as nested ifs but gives the same result as the test at
            // D.
            angAB = angle + 90;
            angAB = angAB < 0 ? angAB + 360 : angAB;
            angAB = angAB > 360 ? angAB % 360 : angAB;
            angC = (float)(Math.Atan2(selectPoint.Y - longpoleC.Y, selectPoint.X - longpoleC.X) * 180 / Math.PI);
            angC = angC < 0 ? angC + 360 : angC;
            angC = angC > 360 ? angC % 360 : angC;
            angD = angAB + 180;
            angD = angD < 0 ? angD + 360 : angD;
            angD = angD > 360 ? angD % 360 : angD;

            if (Math.Abs(lc - shortAxis / 2) < offset)
            {
                if (angD < angAB) { if (angC > angAB || angC < angD) { return true; } }
                else 
                {
                   if(angC > angAB && angC < angD) { return true; }
                }               
            }
            return false;
        }

        /// <summary>
        /// Circle hit test: within offset of the rim, or within offset of the centre.
        /// </summary>
        public bool SelectElement(PointF midPoint, float radius, PointF selectPoint, float offset)
        {
            float r = (float)Math.Sqrt((midPoint.X - selectPoint.X) * (midPoint.X - selectPoint.X) + (midPoint.Y - selectPoint.Y) * (midPoint.Y - selectPoint.Y));
            if ((Math.Abs(r - radius) < offset) || (r < offset))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same segment rule as the SinglePoint overload, using the first two elements of linePt2.
        /// </summary>
        public bool SelectElement(PointF[] linePt2, PointF selectPoint, float offset)
        {
            PointF p1 = linePt2[0];
            PointF p2 = linePt2[1];
            float dis1 = (float)Math.Sqrt((p1.X - selectPoint.X) * (p1.X - selectPoint.X) + (p1.Y - selectPoint.Y) * (p1.Y - selectPoint.Y));
            if (dis1 < offset)
            {
                return true;
            }
            float dis2 = (float)Math.Sqrt((p2.X - selectPoint.X) * (p2.X - selectPoint.X) + (p2.Y - selectPoint.Y) * (p2.Y - selectPoint.Y));
            if (dis2 < offset)
            {
                return true;
            }
            float dis3 = (float)PointLineDistance(selectPoint, linePt2[0], linePt2[1]);
            if (dis3 < offset)
            {
                float pl = (float)Math.Sqrt((p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y));
                if (pl > dis1 && pl > dis2)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The tolerance is doubled here, so offset 3 selects anything closer than 6.
        /// </summary>
        public bool SelectElement(PointF point, PointF selectPoint, float offset)
        {
            //判断是否在探测点的半径内.
            float r = (float)Math.Sqrt((point.X - selectPoint.X) * (point.X - selectPoint.X) + (point.Y - selectPoint.Y) * (point.Y - selectPoint.Y));
            if (r < offset * 2)
            {                
                return true;
            }
            else { return false; }
        }

        /// <summary>
        /// Draws the segment as an arrow from Pt1 to Pt2 in display coordinates. Pt1 and Pt2 are
        /// copied into locals, so scaling them leaves singleDelect unchanged.
        /// </summary>
        public void DrawDelectArea(SinglePoint singleDelect, Graphics g, bool selectd, float magnification)
        {
            PointF p1 = singleDelect.Pt1;
            PointF p2 = singleDelect.Pt2;
            p1.X = p1.X * magnification;
            p1.Y = p1.Y * magnification;
            p2.X = p2.X * magnification;
            p2.Y = p2.Y * magnification;
            // The first half is drawn with primaryPen and the second half with secondaryPen, which
            // marks the start from the end.
            g.DrawLine(primaryPen, p1, new PointF((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2));
            g.DrawLine(secondaryPen, new PointF((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2), p2);
            PointF RotatePoint1, RotatePoint2;
            // Rotating p1 about p2 by plus and minus 0.3926991 radians (about 22.5 degrees) gives
            // two directions either side of the segment, pointing back from p2 for the arrowhead
            // barbs.
            RotatePoint1 = VectorRotate(p2, p1, 0.3926991f);
            RotatePoint2 = VectorRotate(p2, p1, -0.3926991f);
            float TempDis;
            PointF Nrot1, Nrot2;
            // The rotated points stay TempDis away from p2, so dividing by TempDis gives unit
            // vectors, and multiplying by 20 makes barbs 20 units long whatever the segment
            // length. If the endpoints coincide, TempDis is 0 and the float division yields NaN.
            TempDis = (float)Math.Sqrt((p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y));
            Nrot1 = new PointF((RotatePoint1.X - p2.X) / TempDis, (RotatePoint1.Y - p2.Y) / TempDis);
            Nrot2 = new PointF((RotatePoint2.X - p2.X) / TempDis, (RotatePoint2.Y - p2.Y) / TempDis);
            g.DrawLine(secondaryPen, new PointF(Nrot1.X * 20 + p2.X, Nrot1.Y * 20 + p2.Y), p2);
            g.DrawLine(secondaryPen, new PointF(Nrot2.X * 20 + p2.X, Nrot2.Y * 20 + p2.Y), p2);
            // When selected, 4x4 circles mark both ends, each in its end's pen.
            if (selectd == true)
            {               
                g.DrawEllipse(primaryPen, new RectangleF(p1.X - 2,  p1.Y - 2, 4, 4));
                g.DrawEllipse(secondaryPen, new RectangleF(p2.X - 2, p2.Y - 2, 4, 4));
            }
        }

        /// <summary>
        /// Draws the four-point shape with its sides 0-1 and 3-2 as arrows ending at pts[1] and
        /// pts[2].
        /// </summary>
        public void DrawDelectArea(MultiPoint multiPoint, Graphics g, bool selectd, float magnification)
        {
            // Pts4 is cloned. Because PointF is a struct, scaling the copy leaves the stored
            // points untouched.
            PointF[] pts = (PointF[])multiPoint.Pts4.Clone();
            for (int i = 0; i < pts.Length; i++)
            {
                pts[i].X = pts[i].X * magnification;
                pts[i].Y = pts[i].Y * magnification;
            }
            // Side 0-3 and the halves of sides 0-1 and 3-2 nearest it use primaryPen. The far
            // halves and side 1-2 use secondaryPen.
            g.DrawLine(primaryPen, pts[0], pts[3]);
            g.DrawLine(primaryPen, pts[0], new PointF((pts[0].X + pts[1].X) / 2, (pts[0].Y + pts[1].Y) / 2));
            g.DrawLine(primaryPen, pts[3], new PointF((pts[2].X + pts[3].X) / 2, (pts[2].Y + pts[3].Y) / 2));
            g.DrawLine(secondaryPen, new PointF((pts[0].X + pts[1].X) / 2, (pts[0].Y + pts[1].Y) / 2), pts[1]);
            g.DrawLine(secondaryPen, new PointF((pts[2].X + pts[3].X) / 2, (pts[2].Y + pts[3].Y) / 2), pts[2]);
            g.DrawLine(secondaryPen, pts[1], pts[2]);
            //画带角度的箭头
            PointF RotatePoint1 = VectorRotate(pts[1], pts[0], -0.3926991f);
            // Barb directions come from rotating pts[0] about pts[1] and pts[3] about pts[2]. Both
            // are divided by the length of side 0-1, so Nrot2 is a unit vector only when side 3-2
            // has the same length.
            PointF RotatePoint2 = VectorRotate(pts[2], pts[3], 0.3926991f);
            float TempDis = (float)Math.Sqrt((pts[0].X - pts[1].X) * (pts[0].X - pts[1].X) + (pts[0].Y - pts[1].Y) * (pts[0].Y - pts[1].Y));
            PointF Nrot1 = new PointF((RotatePoint1.X - pts[1].X) / TempDis, (RotatePoint1.Y - pts[1].Y) / TempDis);
            PointF Nrot2 = new PointF((RotatePoint2.X - pts[2].X) / TempDis, (RotatePoint2.Y - pts[2].Y) / TempDis);
            // The same two barb directions are drawn at both pts[1] and pts[2], which matches the
            // sides only when 0-1 and 3-2 are parallel.
            g.DrawLine(secondaryPen, new PointF(Nrot2.X * 20 + pts[1].X, Nrot2.Y * 20 + pts[1].Y), pts[1]);
            g.DrawLine(secondaryPen, new PointF(Nrot1.X * 20 + pts[1].X, Nrot1.Y * 20 + pts[1].Y), pts[1]);
            g.DrawLine(secondaryPen, new PointF(Nrot2.X * 20 + pts[2].X, Nrot2.Y * 20 + pts[2].Y), pts[2]);
            g.DrawLine(secondaryPen, new PointF(Nrot1.X * 20 + pts[2].X, Nrot1.Y * 20 + pts[2].Y), pts[2]);
            if (selectd == true)
            {     
                g.DrawEllipse(primaryPen, new RectangleF(pts[0].X - 2, pts[0].Y - 2, 4, 4));
                g.DrawEllipse(primaryPen, new RectangleF(pts[3].X - 2, pts[3].Y - 2, 4, 4));
                g.DrawEllipse(secondaryPen, new RectangleF(pts[1].X - 2, pts[1].Y - 2, 4, 4));
                g.DrawEllipse(secondaryPen, new RectangleF(pts[2].X - 2, pts[2].Y - 2, 4, 4));
            }
        }

        /// <summary>
        /// Draws a SpaceDelect exactly as the MultiPoint overload draws its Pts4: side colouring,
        /// mid-side pen change and barbs at pts[1] and pts[2].
        /// </summary>
        public void DrawDelectArea(SpaceDelect spaceDelect, Graphics g, bool selectd, float magnification)
        {
            PointF[] pts = (PointF[])spaceDelect.Pts4.Clone();      //多边形的顶点
            for (int i = 0; i < pts.Length; i++)
            {
                pts[i].X = pts[i].X * magnification;
                pts[i].Y = pts[i].Y * magnification;
            }
            g.DrawLine(primaryPen, pts[0], pts[3]);
            g.DrawLine(primaryPen, pts[0], new PointF((pts[0].X + pts[1].X) / 2, (pts[0].Y + pts[1].Y) / 2));
            g.DrawLine(primaryPen, pts[3], new PointF((pts[2].X + pts[3].X) / 2, (pts[2].Y + pts[3].Y) / 2));
            g.DrawLine(secondaryPen, new PointF((pts[0].X + pts[1].X) / 2, (pts[0].Y + pts[1].Y) / 2), pts[1]);
            g.DrawLine(secondaryPen, new PointF((pts[2].X + pts[3].X) / 2, (pts[2].Y + pts[3].Y) / 2), pts[2]);
            g.DrawLine(secondaryPen, pts[1], pts[2]);
            //画带角度的箭头
            PointF RotatePoint1 = VectorRotate(pts[1], pts[0], -0.3926991f);
            PointF RotatePoint2 = VectorRotate(pts[2], pts[3], 0.3926991f);
            float TempDis = (float)Math.Sqrt((pts[0].X - pts[1].X) * (pts[0].X - pts[1].X) + (pts[0].Y - pts[1].Y) * (pts[0].Y - pts[1].Y));
            PointF Nrot1 = new PointF((RotatePoint1.X - pts[1].X) / TempDis, (RotatePoint1.Y - pts[1].Y) / TempDis);
            PointF Nrot2 = new PointF((RotatePoint2.X - pts[2].X) / TempDis, (RotatePoint2.Y - pts[2].Y) / TempDis);
            g.DrawLine(secondaryPen, new PointF(Nrot2.X * 20 + pts[1].X, Nrot2.Y * 20 + pts[1].Y), pts[1]);
            g.DrawLine(secondaryPen, new PointF(Nrot1.X * 20 + pts[1].X, Nrot1.Y * 20 + pts[1].Y), pts[1]);
            g.DrawLine(secondaryPen, new PointF(Nrot2.X * 20 + pts[2].X, Nrot2.Y * 20 + pts[2].Y), pts[2]);
            g.DrawLine(secondaryPen, new PointF(Nrot1.X * 20 + pts[2].X, Nrot1.Y * 20 + pts[2].Y), pts[2]);
            if (selectd == true)
            {     
                g.DrawEllipse(primaryPen, new RectangleF(pts[0].X - 2, pts[0].Y - 2, 4, 4));
                g.DrawEllipse(primaryPen, new RectangleF(pts[3].X - 2, pts[3].Y - 2, 4, 4));
                g.DrawEllipse(secondaryPen, new RectangleF(pts[1].X - 2, pts[1].Y - 2, 4, 4));
                g.DrawEllipse(secondaryPen, new RectangleF(pts[2].X - 2, pts[2].Y - 2, 4, 4));
            }
        }

        /// <summary>
        /// Draws two ellipses from the bounding rectangles Rect1 and Rect2, scaled by
        /// magnification. It links their matching edge points with arrows pointing toward Rect2.
        /// </summary>
        public void DrawDelectArea(CirclePoint circlePoint, Graphics g, bool selectd, float magnification)
        {
            RectangleF rect1 = circlePoint.Rect1;
            RectangleF rect2 = circlePoint.Rect2;
            rect1.X = rect1.X * magnification;
            rect1.Y = rect1.Y * magnification;
            rect1.Width = rect1.Width * magnification;
            rect1.Height = rect1.Height * magnification;
            rect2.X = rect2.X * magnification;
            rect2.Y = rect2.Y * magnification;
            rect2.Width = rect2.Width * magnification;
            rect2.Height = rect2.Height * magnification;
            // Ellipses with zero or negative scaled size are skipped. Their edge points are still
            // computed and linked below.
            if (rect1.Width > 0 && rect1.Height > 0)
                g.DrawEllipse(primaryPen, rect1);
            if (rect2.Width > 0 && rect2.Height > 0)
                g.DrawEllipse(secondaryPen, rect2);

            // Each list holds the top, right, bottom and left midpoints of its rectangle in that
            // order, so index i in list1 pairs with the same side in list2.
            PointF[] list1 = new PointF[] { new PointF(rect1.X + rect1.Width / 2, rect1.Y), new PointF(rect1.X + rect1.Width, rect1.Y + rect1.Height / 2), new PointF(rect1.X + rect1.Width / 2, rect1.Y + rect1.Height), new PointF(rect1.X, rect1.Y + rect1.Height / 2) };
            PointF[] list2 = new PointF[] { new PointF(rect2.X + rect2.Width / 2, rect2.Y), new PointF(rect2.X + rect2.Width, rect2.Y + rect2.Height / 2), new PointF(rect2.X + rect2.Width / 2, rect2.Y + rect2.Height), new PointF(rect2.X, rect2.Y + rect2.Height / 2) };

            if (selectd == true)
            {
                foreach (PointF p in list1)
                {
                    g.DrawEllipse(primaryPen, new RectangleF(p.X - 2, p.Y - 2, 4, 4));
                }
                foreach (PointF p in list2)
                {
                    g.DrawEllipse(secondaryPen, new RectangleF(p.X - 2, p.Y - 2, 4, 4));
                }
            }

            // A cross is drawn through the first ellipse. It uses primaryPen when Rect1 is
            // narrower than Rect2 and secondaryPen otherwise, including when the widths are equal.
            if (rect1.Width < rect2.Width)
            {
                g.DrawLine(primaryPen, list1[0], list1[2]);
                g.DrawLine(primaryPen, list1[1], list1[3]);
            }
            else
            {
                g.DrawLine(secondaryPen, list1[0], list1[2]);
                g.DrawLine(secondaryPen, list1[1], list1[3]);
            }

            // For each side, a line joins the two edge points. Two barbs run to list2[i] from the
            // points SlashLine returns for length argument 10 and plus and minus 0.3926991
            // radians.
            for (byte i = 0; i < 4; i++)
            {
                g.DrawLine(secondaryPen, list1[i], list2[i]);
                g.DrawLine(secondaryPen, SlashLine(list1[i], list2[i], 10, 0.3926991f), list2[i]);
                g.DrawLine(secondaryPen, SlashLine(list1[i], list2[i], 10, -0.3926991f), list2[i]);
            }



        }
    }
}
