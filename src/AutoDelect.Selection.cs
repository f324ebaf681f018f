/*
 * Hit-tests a click point against the shapes used when marking areas for deletion, using plain
 * distance geometry over each shape's stored points, bounding rectangles, radii and angles. The
 * private SelectDelectArce overloads report which part was hit, as a selection code plus an arceNo
 * part number. Most of them test small handles first, then edges or rings, then the body, and
 * return at the first match, so the earlier test wins where tolerances overlap. Edge and ring hits
 * pass a direction in degrees to GetSelectType, while vertices and bodies return fixed codes. The
 * public SelectDelectArea overloads give a yes/no answer for arcs, circles and four-vertex
 * regions. The rectangle overload reads the shared meRectSearch field instead of its argument.
 */
using GarnoTia.IElement;
using System;
using System.Drawing;
namespace GarnoTia.AutoDelect
{
    public partial class AutoDelect : IAutoDelect
    {
        //选择多边行的时候
        private byte SelectDelectArce(MultiPoint multiPoint, PointF selectPoint, float disValue, out byte arceNo)
        {
            // Hit-test for a four-vertex region. selectType 0 means a miss, 1 a vertex, 2 the
            // interior, and any other value is the cursor code from GetSelectType. arceNo 1-4 is
            // a vertex, 5-8 an edge and 9 the body.
            byte selectType = 0;
            arceNo = 0;
            // Pts4 must hold at least four points, taken as consecutive corners, so the sides are
            // 0-1, 1-2, 2-3 and 3-0.
            PointF[] vPoint = multiPoint.Pts4;            //顶点列表
            //顶点
            float dt1 = (float)Math.Sqrt((vPoint[0].X - selectPoint.X) * (vPoint[0].X - selectPoint.X) + (vPoint[0].Y - selectPoint.Y) * (vPoint[0].Y - selectPoint.Y));
            // Vertices are tested before sides, so a click within disValue of a corner reports the
            // vertex even though it is also near two sides. The test is strict: a distance exactly
            // equal to disValue misses.
            if (dt1 < disValue)
            {
                //选择在第一个顶点    
                arceNo = 1;
                selectType = 1;
                return selectType;
            }
            float dt2 = (float)Math.Sqrt((vPoint[1].X - selectPoint.X) * (vPoint[1].X - selectPoint.X) + (vPoint[1].Y - selectPoint.Y) * (vPoint[1].Y - selectPoint.Y));
            if (dt2 < disValue)
            {
                //选择在第二个顶点  
                arceNo = 2;
                selectType = 1;
                return selectType;
            }
            float dt3 = (float)Math.Sqrt((vPoint[2].X - selectPoint.X) * (vPoint[2].X - selectPoint.X) + (vPoint[2].Y - selectPoint.Y) * (vPoint[2].Y - selectPoint.Y));
            if (dt3 < disValue)
            {
                //选择在第三个顶点      
                arceNo = 3;
                selectType = 1;
                return selectType;
            }
            float dt4 = (float)Math.Sqrt((vPoint[3].X - selectPoint.X) * (vPoint[3].X - selectPoint.X) + (vPoint[3].Y - selectPoint.Y) * (vPoint[3].Y - selectPoint.Y));
            if (dt4 < disValue)
            {
                //选择在第四个顶点   
                arceNo = 4;
                selectType = 1;
                return selectType;
            }
            // PointLineDistance measures the distance from the click to the line through the two vertices. The
            // dt-against-length test below then limits a hit to roughly the length of the segment.
            float l1 = (float)PointLineDistance(selectPoint, vPoint[0], vPoint[1]);
            //一个顶点到对角线的距离（底）
            float h1 = (float)Math.Sqrt((vPoint[0].X - vPoint[1].X) * (vPoint[0].X - vPoint[1].X) + (vPoint[0].Y - vPoint[1].Y) * (vPoint[0].Y - vPoint[1].Y));
            //两点间的距离（高）
            if (l1 < disValue)
            {
                // Example: side (0,0)-(10,0), disValue 3, click (5,1): l1 = 1 and dt1 = dt2 ≈ 5.1,
                // both under h1 = 10, so the result is arceNo 5. A click at (15,1) has dt1 ≈ 15
                // and is not a side hit.
                if (dt1 < h1 && dt2 < h1)
                {
                    //选择在第一条边上  
                    arceNo = 5;
                    //需要计算垂直的角度
                    float angle = (float)(Math.Atan2(vPoint[0].Y - vPoint[1].Y, vPoint[0].X - vPoint[1].X) * 180 / Math.PI);//计算开始的角度
                    // Atan2 gives the side direction in degrees, from -180 to 180, and adding 90
                    // turns it to the perpendicular. For the side (0,0)-(10,0), Atan2(0, -10) is
                    // 180, so GetSelectType receives 270.
                    angle = angle + 90;
                    selectType = GetSelectType(angle);
                    return selectType;
                }
            }
            //底
            float l2 = (float)PointLineDistance(selectPoint, vPoint[1], vPoint[2]);
            //高
            float h2 = (float)Math.Sqrt((vPoint[1].X - vPoint[2].X) * (vPoint[1].X - vPoint[2].X) + (vPoint[1].Y - vPoint[2].Y) * (vPoint[1].Y - vPoint[2].Y));
            if (l2 < disValue)
            {
                // Side 1-2 is bounded by its own length h2, computed just above.
                if (dt3 < h2 && dt2 < h2)
                {
                    //选择在第二条边上  
                    arceNo = 6;
                    float angle = (float)(Math.Atan2(vPoint[1].Y - vPoint[2].Y, vPoint[1].X - vPoint[2].X) * 180 / Math.PI);//计算开始的角度
                    angle = angle + 90;
                    selectType = GetSelectType(angle);
                    return selectType;
                }
            }
            float l3 = (float)PointLineDistance(selectPoint, vPoint[2], vPoint[3]);
            if (l3 < disValue)
            {
                // Side 2-3 uses h1, the length of side 0-1, as its bound. That equals this side's
                // length only when opposite sides match, as in a rectangle or parallelogram.
                if (dt3 < h1 && dt4 < h1)
                {
                    //选择在第三条边上             
                    arceNo = 7;
                    // Here the direction runs from vertex 2 to vertex 3. For the rectangle
                    // (0,0),(10,0),(10,5),(0,5) this gives Atan2(0, -10) = 180, the same 270 as
                    // side 0-1.
                    float angle = (float)(Math.Atan2(vPoint[3].Y - vPoint[2].Y, vPoint[3].X - vPoint[2].X) * 180 / Math.PI);//计算开始的角度
                    angle = angle + 90;
                    selectType = GetSelectType(angle);
                    return selectType;
                }
            }

            float l4 = (float)PointLineDistance(selectPoint, vPoint[0], vPoint[3]);
            if (l4 < disValue)
            {
                // Side 3-0 is bounded by h2, the length of side 1-2, under the same
                // equal-opposite-sides rule.
                if (dt4 < h2 && dt1 < h2)
                {
                    //选择在第四条边上   
                    arceNo = 8;
                    float angle = (float)(Math.Atan2(vPoint[3].Y - vPoint[0].Y, vPoint[3].X - vPoint[0].X) * 180 / Math.PI);//计算开始的角度
                    angle = angle + 90;
                    selectType = GetSelectType(angle);
                    return selectType;
                }
            }
            // Inside a rectangle, the distances from a point to two opposite side lines add up to
            // the gap between those lines. With corners (0,0),(10,0),(10,5),(0,5), h1 = 10 and h2
            // = 5. Click (3,2) gives l1 + l3 = 2 + 3 = 5 and l2 + l4 = 7 + 3 = 10, so it is
            // inside. Click (12,2) gives l2 + l4 = 2 + 12 = 14 and misses. The two sums use
            // tolerances of 0.1 and 0.01.
            if (Math.Abs(l1 + l3 - h2) < 0.1f && Math.Abs(l2 + l4 - h1) < 0.01f)
            {
                //判断是否点在形状上面
                arceNo = 9;
                selectType = 2;
            }
            // A click that hits nothing returns 0 with arceNo still 0.
            return selectType;
        }
        //选择圆形的时候
        private byte SelectDelectArce(CirclePoint circlePoint, PointF selectPoint, float disValue, out byte arceNo)
        {
            byte selectType = 0;
            arceNo = 0;
            //外部半径
            float r1 = circlePoint.Rect1.Width / 2;
            // The center is Rect1's top-left corner plus r1 on both axes, so Rect1 is taken as a
            // square. Rect2 contributes only its width and is taken to share this center.
            PointF bp = new PointF(circlePoint.Rect1.X + r1, circlePoint.Rect1.Y + r1); //计算中心点
            float dist = (float)Math.Sqrt((bp.X - selectPoint.X) * (bp.X - selectPoint.X) + (bp.Y - selectPoint.Y) * (bp.Y - selectPoint.Y));
            // The outer ring is tested first: a click counts if it is within disValue of radius
            // r1, inward or outward. If both circles lie within disValue of the click, this one
            // wins.
            if (Math.Abs(r1 - dist) < disValue)
            {
                //在外面的圆上
                arceNo = 1;
                // The angle passed on is the direction from the center to the click, in degrees
                // from -180 to 180.
                selectType = GetSelectType((float)(Math.Atan2(selectPoint.Y - bp.Y, selectPoint.X - bp.X) * 180 / Math.PI));
                return selectType;
            }
            float r2 = circlePoint.Rect2.Width / 2;
            if (Math.Abs(r2 - dist) < disValue)
            {
                //在内部的圆上
                arceNo = 2;
                selectType = GetSelectType((float)(Math.Atan2(selectPoint.Y - bp.Y, selectPoint.X - bp.X) * 180 / Math.PI));
                return selectType;
            }
            // The body is the band between the two circles.
            if (r1 < r2 && r1 < dist && dist < r2 || r2 < r1 && r2 < dist && dist < r1)
            {
                //判断是否点在中间
                arceNo = 3;
                // This works with either radius the larger. With equal radii the band is empty and
                // this never matches. Example: r1 = 20, r2 = 10, disValue 3: a click at distance
                // 15 misses both rings and lands in the band, giving arceNo 3.
                selectType = 2;
                return selectType;
            }
            return selectType;
        }
        //选择弧形的时候
        private byte SelectDelectArce(ArcPoint arcPoint, PointF selectPoint, float disValue, out byte arceNo)
        {
            byte selectType = 0;
            arceNo = 0;
            //外部半径
            float r1 = arcPoint.Rect1.Width / 2;
            // The center and outer radius come from Rect1 as in the circle overload, and Rect2 is
            // taken as concentric.
            PointF bp = new PointF(arcPoint.Rect1.X + r1, arcPoint.Rect1.Y + r1); //计算中心点
            float dist = (float)Math.Sqrt((bp.X - selectPoint.X) * (bp.X - selectPoint.X) + (bp.Y - selectPoint.Y) * (bp.Y - selectPoint.Y));
            // This is the click direction in degrees, which the next line moves into 0 to 360 so
            // it can be compared with StartAngle and the end angle.
            float selectAngle = (float)(Math.Atan2(selectPoint.Y - bp.Y, selectPoint.X - bp.X) * 180 / Math.PI); //计算选择的角度
            //判断范围
            if (selectAngle < 0) { selectAngle += 360; }
            if (selectAngle > 360) { selectAngle = selectAngle % 360; }
            // StartAngle + SweepAngle can pass 360, and the later branches split on that. Example:
            // start 300 and sweep 120 give 420.
            float endAngle = arcPoint.StartAngle + arcPoint.SweepAngle;
            //计算出开始两个点的坐标
            PointF[] startPoints = new PointF[]
             {
                VectorRotate(bp,new PointF(arcPoint.Rect1.X + arcPoint.Rect1.Width, arcPoint.Rect1.Y + arcPoint.Rect1.Height/2), (float)(-arcPoint.StartAngle / 180f * Math.PI)),
                VectorRotate(bp,new PointF(arcPoint.Rect1.X + arcPoint.Rect1.Width, arcPoint.Rect1.Y + arcPoint.Rect1.Height/2), (float)(-(arcPoint.StartAngle+arcPoint.SweepAngle) / 180f * Math.PI))
             };
            // startPoints are the start-angle and end-angle points on the Rect1 circle. Each is
            // built by handing the right-middle of Rect1, at angle zero from the center, to
            // VectorRotate about bp with the negated angle in radians.
            float dt1 = (float)Math.Sqrt((startPoints[0].X - selectPoint.X) * (startPoints[0].X - selectPoint.X) + (startPoints[0].Y - selectPoint.Y) * (startPoints[0].Y - selectPoint.Y));
            // End handles are checked before the ring and band. Those later tests use strict angle
            // comparisons and so never match exactly at StartAngle or at the end angle.
            if (dt1 < disValue)
            {
                // arceNo names handles by circle size, not by Rect1 or Rect2: 1 and 2 are the
                // smaller circle's start and end points, and 3 and 4 the larger circle's. Equal
                // widths fall to the else branch, so Rect1's points become 3 and 4.
                if (arcPoint.Rect1.Width < arcPoint.Rect2.Width)
                {
                    arceNo = 1;
                }
                else
                {
                    arceNo = 3;
                }
                selectType = 1;
                return selectType;
            }
            dt1 = (float)Math.Sqrt((startPoints[1].X - selectPoint.X) * (startPoints[1].X - selectPoint.X) + (startPoints[1].Y - selectPoint.Y) * (startPoints[1].Y - selectPoint.Y));
            if (dt1 < disValue)
            {
                if (arcPoint.Rect1.Width < arcPoint.Rect2.Width)
                {
                    arceNo = 2;
                }
                else
                {
                    arceNo = 4;
                }
                selectType = 1;
                return selectType;
            }
            // endPoints are the same start-angle and end-angle points on the Rect2 circle, rotated
            // about the Rect1 center bp.
            PointF[] endPoints = new PointF[]
            {
                VectorRotate(bp,new PointF(arcPoint.Rect2.X + arcPoint.Rect2.Width, arcPoint.Rect2.Y + arcPoint.Rect2.Height/2), (float)(-arcPoint.StartAngle / 180f * Math.PI)),
                VectorRotate(bp,new PointF(arcPoint.Rect2.X + arcPoint.Rect2.Width, arcPoint.Rect2.Y + arcPoint.Rect2.Height/2), (float)(-(arcPoint.StartAngle+arcPoint.SweepAngle) / 180f * Math.PI))
            };
            dt1 = (float)Math.Sqrt((endPoints[0].X - selectPoint.X) * (endPoints[0].X - selectPoint.X) + (endPoints[0].Y - selectPoint.Y) * (endPoints[0].Y - selectPoint.Y));
            if (dt1 < disValue)
            {
                // This mirrors the mapping above: when Rect2 is the larger circle its start point
                // is 3, otherwise 1.
                if (arcPoint.Rect1.Width < arcPoint.Rect2.Width)
                {
                    arceNo = 3;
                }
                else
                {
                    arceNo = 1;
                }
                selectType = 1;
                return selectType;
            }
            dt1 = (float)Math.Sqrt((endPoints[1].X - selectPoint.X) * (endPoints[1].X - selectPoint.X) + (endPoints[1].Y - selectPoint.Y) * (endPoints[1].Y - selectPoint.Y));
            if (dt1 < disValue)
            {
                if (arcPoint.Rect1.Width < arcPoint.Rect2.Width)
                {
                    arceNo = 4;
                }
                else
                {
                    arceNo = 2;
                }
                selectType = 1;
                return selectType;
            }
            // Non-wrapping arc: the click angle must lie strictly between start and end.
            if (endAngle <= 360)
            {
                if (arcPoint.StartAngle < selectAngle && selectAngle < endAngle)
                {
                    //在角度范围之内
                    if (Math.Abs(r1 - dist) < disValue)
                    {
                        //在外面的圆上
                        arceNo = 5;
                        // For ring hits on an arc, the direction handed to GetSelectType is
                        // already in 0 to 360, unlike in the circle overload.
                        selectType = GetSelectType(selectAngle);
                        return selectType;
                    }
                    // r2 is read only after the angle test passes. The ring and band tests then
                    // follow the circle overload, numbered 5, 6 and 7 for the arc.
                    float r2 = arcPoint.Rect2.Width / 2;
                    if (Math.Abs(r2 - dist) < disValue)
                    {
                        //在内部的圆上
                        arceNo = 6;
                        selectType = GetSelectType(selectAngle);
                        return selectType;
                    }
                    if (r1 > r2 && r1 > dist && dist > r2 || r2 > r1 && r2 > dist && dist > r1)
                    {
                        //判断是否点在中间
                        arceNo = 7;
                        selectType = 2;
                        return selectType;
                    }
                }
            }
            // This handles a range that crosses 0 degrees. The end wraps to endAngle % 360, and
            // the click matches if it lies after the start or before the wrapped end. Example:
            // start 300 and sweep 120 give end 420 and endangle 60; a click at 30 degrees matches,
            // one at 200 does not.
            if (endAngle > 360)
            {
                float endangle = endAngle % 360;
                // The angle check is folded into each of the three tests here, so a click outside
                // the range falls through all of them and returns 0.
                if (Math.Abs(r1 - dist) < disValue && (selectAngle > arcPoint.StartAngle || selectAngle < endangle))
                {
                    //在外面的圆上
                    arceNo = 5;
                    selectType = GetSelectType(selectAngle);
                    return selectType;
                }
                float r2 = arcPoint.Rect2.Width / 2;
                if (Math.Abs(r2 - dist) < disValue && (selectAngle > arcPoint.StartAngle || selectAngle < endangle))
                {
                    //在内部的圆上
                    arceNo = 6;
                    selectType = GetSelectType(selectAngle);
                    return selectType;
                }
                if ((r1 > r2 && r1 > dist && dist > r2 || r2 > r1 && r2 > dist && dist > r1) && (selectAngle > arcPoint.StartAngle || selectAngle < endangle))
                {
                    //判断是否点在中间
                    arceNo = 7;
                    selectType = 2;
                    return selectType;
                }
            }
            // A click outside the range of a non-wrapping arc also ends here with 0, because the
            // wrapping branch runs only when the end passes 360.
            return selectType;
        }
        //选择直线的时候
        private byte SelectDelectArce(SinglePoint singlePoint, PointF p, float disValue, out byte arceNo)
        {
            // Pt1 and Pt2 are the segment's ends, and the endpoints are tested before the body.
            PointF pt1 = singlePoint.Pt1, pt2 = singlePoint.Pt2;
            arceNo = 0;
            byte selectType = 0;
            float dt1 = (float)Math.Sqrt((pt1.X - p.X) * (pt1.X - p.X) + (pt1.Y - p.Y) * (pt1.Y - p.Y));
            if (dt1 < disValue)
            {
                arceNo = 1;
                // An endpoint hit reports the direction from the segment's midpoint to the click,
                // which points outward past that end. For (0,0)-(10,0), a click at (0,0) gives
                // Atan2(0, -5) = 180 degrees.
                PointF mpt = new PointF((pt1.X + pt2.X) / 2, (pt1.Y + pt2.Y) / 2);//中点
                selectType = GetSelectType((float)(Math.Atan2(p.Y - mpt.Y, p.X - mpt.X) * 180 / Math.PI));
                return selectType;
            }
            float dt2 = (float)Math.Sqrt((pt2.X - p.X) * (pt2.X - p.X) + (pt2.Y - p.Y) * (pt2.Y - p.Y));
            if (dt2 < disValue)
            {
                arceNo = 2;
                PointF mpt = new PointF((pt1.X + pt2.X) / 2, (pt1.Y + pt2.Y) / 2);
                selectType = GetSelectType((float)(Math.Atan2(p.Y - mpt.Y, p.X - mpt.X) * 180 / Math.PI));
                return selectType;
            }
            // This is the distance to the unbounded line through both ends. The length test below
            // keeps the hit to the segment.
            float l = (float)PointLineDistance(p, pt1, pt2);
            if (l < disValue)
            {
                // arceNo becomes 3 as soon as the click is near the line, even when the bound
                // below then fails and selectType stays 0. Callers must therefore judge the hit by
                // selectType.
                arceNo = 3;
                float l1 = (float)Math.Sqrt((pt1.X - pt2.X) * (pt1.X - pt2.X) + (pt1.Y - pt2.Y) * (pt1.Y - pt2.Y));
                // Both ends must be closer than the length l1. For the line (0,0)-(10,0) with
                // disValue 3, click (5,1) has dt1 = dt2 ≈ 5.1 < 10 and is a body hit. Click (15,1)
                // has dt1 ≈ 15 > 10 and returns 0.
                if (l1 > dt1 && l1 > dt2)
                {
                    //判断是否点在形状上面
                    selectType = 2;
                }
            }
            return selectType;
        }
        //选择矩形的时候
        private byte SelectDelectArce(RectSearch rectSearch, PointF p, float disValue, out byte arceNo)
        {
            arceNo = 0;//那一个边
            byte selectType = 0;//那一种形状
            //为什么可以使用meRectSearch，因为通过这个函数都会设置meRectSearch
            RectangleF rtc1 = meRectSearch.RectSearchArce;
            RectangleF rtc2 = meRectSearch.RectSearchArce2;
            //选择矩形的时候有8个点，这边一定不会出现点击区域内部的情况
            //左上角点
            RectangleF rtc = new RectangleF(rtc1.X - disValue, rtc1.Y - disValue, 2 * disValue, 2 * disValue);
            if (rtc.Contains(p))
            {
                arceNo = 1;
                // Corners on the same diagonal share a code in both rectangles: top-left and
                // bottom-right return 6, and top-right and bottom-left return 5.
                selectType = 6;
                return selectType;
            }
            //右上角点
            rtc = new RectangleF(rtc1.X - disValue + rtc1.Width, rtc1.Y - disValue, 2 * disValue, 2 * disValue);
            if (rtc.Contains(p))
            {
                arceNo = 2;
                selectType = 5;
                return selectType;
            }
            //右下角点
            rtc = new RectangleF(rtc1.X - disValue + rtc1.Width, rtc1.Y - disValue + rtc1.Height, 2 * disValue, 2 * disValue);
            if (rtc.Contains(p))
            {
                arceNo = 3;
                selectType = 6;
                return selectType;
            }
            //左下角点
            rtc = new RectangleF(rtc1.X - disValue, rtc1.Y - disValue + rtc1.Height, 2 * disValue, 2 * disValue);
            if (rtc.Contains(p))
            {
                arceNo = 4;
                selectType = 5;
                return selectType;
            }
            //左上角点
            rtc = new RectangleF(rtc2.X - disValue, rtc2.Y - disValue, 2 * disValue, 2 * disValue);
            // arceNo 5 to 8 are the same four corners, in the same order, on the second rectangle.
            // They are tested only after all four corners of the first.
            if (rtc.Contains(p))
            {
                arceNo = 5;
                selectType = 6;
                return selectType;
            }
            //右上角点
            rtc = new RectangleF(rtc2.X - disValue + rtc2.Width, rtc2.Y - disValue, 2 * disValue, 2 * disValue);
            if (rtc.Contains(p))
            {
                arceNo = 6;
                selectType = 5;
                return selectType;
            }
            //右下角点
            rtc = new RectangleF(rtc2.X - disValue + rtc2.Width, rtc2.Y - disValue + rtc2.Height, 2 * disValue, 2 * disValue);
            if (rtc.Contains(p))
            {
                arceNo = 7;
                selectType = 6;
                return selectType;
            }
            //左下角点
            rtc = new RectangleF(rtc2.X - disValue, rtc2.Y - disValue + rtc2.Height, disValue * 2, disValue * 2);
            if (rtc.Contains(p))
            {
                arceNo = 8;
                selectType = 5;
                return selectType;
            }
            // Only corners count, so a click inside either rectangle but away from its corners
            // returns 0.
            return selectType;
        }
        //选择圆形的时候
        private byte SelectDelectArce(CircleSearch circleSearch, PointF selectPoint, float disValue, out byte arceNo)
        {
            byte selectType = 0;
            arceNo = 0;
            //外部半径
            float r1 = circleSearch.Radius1;
            // The center and both radii come straight from circleSearch rather than from bounding
            // rectangles. The ring and band tests match the CirclePoint overload, outer ring
            // first.
            PointF bp = circleSearch.Center;
            float dist = (float)Math.Sqrt((bp.X - selectPoint.X) * (bp.X - selectPoint.X) + (bp.Y - selectPoint.Y) * (bp.Y - selectPoint.Y));
            if (Math.Abs(r1 - dist) < disValue)
            {
                //在外面的圆上
                arceNo = 1;
                selectType = GetSelectType((float)(Math.Atan2(selectPoint.Y - bp.Y, selectPoint.X - bp.X) * 180 / Math.PI));
                return selectType;
            }
            float r2 = circleSearch.Radius2;
            if (Math.Abs(r2 - dist) < disValue)
            {
                //在内部的圆上
                arceNo = 2;
                selectType = GetSelectType((float)(Math.Atan2(selectPoint.Y - bp.Y, selectPoint.X - bp.X) * 180 / Math.PI));
                return selectType;
            }
            // Either radius may be the larger, and the band lies strictly between them.
            if (r1 < r2 && r1 < dist && dist < r2 || r2 < r1 && r2 < dist && dist < r1)
            {
                //判断是否点在中间
                arceNo = 3;
                selectType = 2;
                return selectType;
            }
            return selectType;
        }
        //选择长圆孔的时候
        private byte SelectDelectArce(LongHolePoint longHole, PointF selectPoint, float disValue, out byte arceNo)
        {
            byte selectType = 0;
            arceNo = 0;
            // In the code below, d1 sets the spacing of the two end centers along the unrotated
            // axis. d2 and d3 are two widths, each split evenly above and below that axis.
            PointF mid = longHole.MidPoint;
            float d1 = longHole.Axial1;
            float d2 = longHole.Axial2;
            float d3 = longHole.Axial3;
            float angle = longHole.Angle;

            //先计算出所有点的坐标
            PointF ep1 = new PointF(mid.X + d1 / 2, mid.Y);
            // The points are first laid out with the axis horizontal: ep1 and ep2 sit d1/2 either
            // side of mid. np1-np4 at ep1 and np11-np14 at ep2 sit d2/2 and d3/2 above and below.
            // Example: mid (0,0), d1 20, d2 8 and d3 12 give ep1 (10,0), np1 (10,-4) and np2
            // (10,-6).
            PointF ep2 = new PointF(mid.X - d1 / 2, mid.Y);
            PointF np1 = new PointF(ep1.X, ep1.Y - d2 / 2);
            PointF np2 = new PointF(ep1.X, ep1.Y - d3 / 2);
            PointF np3 = new PointF(ep1.X, ep1.Y + d2 / 2);
            PointF np4 = new PointF(ep1.X, ep1.Y + d3 / 2);
            PointF np11 = new PointF(ep2.X, ep2.Y - d2 / 2);
            PointF np12 = new PointF(ep2.X, ep2.Y - d3 / 2);
            PointF np13 = new PointF(ep2.X, ep2.Y + d2 / 2);
            PointF np14 = new PointF(ep2.X, ep2.Y + d3 / 2);
            //旋转之后的坐标
            ep1 = VectorRotate(mid, ep1, -(float)(longHole.Angle * Math.PI / 180));
            ep2 = VectorRotate(mid, ep2, -(float)(longHole.Angle * Math.PI / 180));
            np1 = VectorRotate(mid, np1, -(float)(longHole.Angle * Math.PI / 180));
            np2 = VectorRotate(mid, np2, -(float)(longHole.Angle * Math.PI / 180));
            np3 = VectorRotate(mid, np3, -(float)(longHole.Angle * Math.PI / 180));
            np4 = VectorRotate(mid, np4, -(float)(longHole.Angle * Math.PI / 180));
            np11 = VectorRotate(mid, np11, -(float)(longHole.Angle * Math.PI / 180));
            np12 = VectorRotate(mid, np12, -(float)(longHole.Angle * Math.PI / 180));
            np13 = VectorRotate(mid, np13, -(float)(longHole.Angle * Math.PI / 180));
            np14 = VectorRotate(mid, np14, -(float)(longHole.Angle * Math.PI / 180));
            //计算出选择的区域
            //长圆孔的两条直线
            RectangleF deleterectf1 = new RectangleF((np1.X + np11.X) / 2 - 2, (np1.Y + np11.Y) / 2 - 2, 4, 4);
            // Each side handle is a fixed 4 by 4 box centered on the midpoint of a matching pair
            // of points at the two ends. Pairs 1-11 and 3-13 are at the d2 offset, and pairs 2-12
            // and 4-14 at d3. With the example above and angle 0, the top d2 handle spans x -2 to
            // 2 and y -6 to -2.
            RectangleF deleterectf2 = new RectangleF((np2.X + np12.X) / 2 - 2, (np2.Y + np12.Y) / 2 - 2, 4, 4);
            RectangleF deleterectf3 = new RectangleF((np3.X + np13.X) / 2 - 2, (np3.Y + np13.Y) / 2 - 2, 4, 4);
            RectangleF deleterectf4 = new RectangleF((np4.X + np14.X) / 2 - 2, (np4.Y + np14.Y) / 2 - 2, 4, 4);
            //两个圆心
            RectangleF deleterectf5 = new RectangleF(mid.X - 5, mid.Y - 5, 10, 10);
            // The center handles are fixed 10 by 10 boxes; none of the handle sizes in this
            // overload depend on disValue.
            RectangleF deleterectf6 = new RectangleF(ep1.X - 5, ep1.Y - 5, 10, 10);
            RectangleF deleterectf7 = new RectangleF(ep2.X - 5, ep2.Y - 5, 10, 10);
            // The else-if order sets priority where boxes overlap: mid first, then ep1, then ep2,
            // then the d2 handles, then the d3 handles. In the example, a click at (0,-4) lies in
            // both the mid box and the top d2 box and reports the mid box. There is no early
            // return, and selectType stays 0 on a miss.
            if (deleterectf5.Contains(selectPoint))
            {
                //选择的是中心位置区域
                arceNo = 1;
                // The mid box is the only body hit in this overload (type 2), while the end-center
                // boxes return 1, like vertices.
                selectType = 2;
            }
            else if (deleterectf6.Contains(selectPoint))
            {
                //选择的是中心位置区域
                arceNo = 2;
                selectType = 1;
            }
            else if (deleterectf7.Contains(selectPoint))
            {
                //选择的是中心位置区域
                arceNo = 3;
                selectType = 1;
            }
            else if (deleterectf1.Contains(selectPoint) || deleterectf3.Contains(selectPoint))
            {
                //选择的是直线的弧形位置区域
                arceNo = 4;
                // Side handles pass GetSelectType the direction from mid to the click.
                selectType = GetSelectType((float)(Math.Atan2(selectPoint.Y - mid.Y, selectPoint.X - mid.X) * 180 / Math.PI));
            }
            else if (deleterectf2.Contains(selectPoint) || deleterectf4.Contains(selectPoint))
            {
                //选择的是直线的直线位置区域
                arceNo = 5;
                selectType = GetSelectType((float)(Math.Atan2(selectPoint.Y - mid.Y, selectPoint.X - mid.X) * 180 / Math.PI));
            }
            return selectType;
        }
        //选择不规则矩形
        //这边做的有一点不好，在绘画区域的时候就已经设置坐标了，所以不方便数据的传入，选择矩形区域的判断只能在这边做了
        private byte SelectDelectArce(SpaceDelect spaceDelect, PointF selectPoint, float disValue, out byte arceNo)
        {
            byte selectType = 0;
            arceNo = 0;
            // These are the same vertex, side and interior tests as the four-vertex overload, over
            // SpaceDelect.Pts4. They keep the same arceNo numbering 1 to 9 and the same
            // equal-opposite-sides rule for side bounds and interior sums.
            PointF[] vPoint = spaceDelect.Pts4;           //顶点列表
            //顶点
            float dt1 = (float)Math.Sqrt((vPoint[0].X - selectPoint.X) * (vPoint[0].X - selectPoint.X) + (vPoint[0].Y - selectPoint.Y) * (vPoint[0].Y - selectPoint.Y));
            if (dt1 < disValue)
            {
                //选择在第一个顶点    
                arceNo = 1;
                selectType = 1;
                return selectType;
            }
            float dt2 = (float)Math.Sqrt((vPoint[1].X - selectPoint.X) * (vPoint[1].X - selectPoint.X) + (vPoint[1].Y - selectPoint.Y) * (vPoint[1].Y - selectPoint.Y));
            if (dt2 < disValue)
            {
                //选择在第二个顶点  
                arceNo = 2;
                selectType = 1;
                return selectType;
            }
            float dt3 = (float)Math.Sqrt((vPoint[2].X - selectPoint.X) * (vPoint[2].X - selectPoint.X) + (vPoint[2].Y - selectPoint.Y) * (vPoint[2].Y - selectPoint.Y));
            if (dt3 < disValue)
            {
                //选择在第三个顶点      
                arceNo = 3;
                selectType = 1;
                return selectType;
            }
            float dt4 = (float)Math.Sqrt((vPoint[3].X - selectPoint.X) * (vPoint[3].X - selectPoint.X) + (vPoint[3].Y - selectPoint.Y) * (vPoint[3].Y - selectPoint.Y));
            if (dt4 < disValue)
            {
                //选择在第四个顶点   
                arceNo = 4;
                selectType = 1;
                return selectType;
            }


            float l1 = (float)PointLineDistance(selectPoint, vPoint[0], vPoint[1]);
            //一个顶点到对角线的距离（底）
            float h1 = (float)Math.Sqrt((vPoint[0].X - vPoint[1].X) * (vPoint[0].X - vPoint[1].X) + (vPoint[0].Y - vPoint[1].Y) * (vPoint[0].Y - vPoint[1].Y));
            //两点间的距离（高）
            if (l1 < disValue)
            {
                if (dt1 < h1 && dt2 < h1)
                {
                    //选择在第一条边上  
                    arceNo = 5;
                    //需要计算垂直的角度
                    float angle = (float)(Math.Atan2(vPoint[0].Y - vPoint[1].Y, vPoint[0].X - vPoint[1].X) * 180 / Math.PI);//计算开始的角度
                    angle = angle + 90;
                    selectType = GetSelectType(angle);
                    return selectType;
                }
            }
            //底
            float l2 = (float)PointLineDistance(selectPoint, vPoint[1], vPoint[2]);
            //高
            float h2 = (float)Math.Sqrt((vPoint[1].X - vPoint[2].X) * (vPoint[1].X - vPoint[2].X) + (vPoint[1].Y - vPoint[2].Y) * (vPoint[1].Y - vPoint[2].Y));
            if (l2 < disValue)
            {
                if (dt3 < h2 && dt2 < h2)
                {
                    //选择在第二条边上
                    arceNo = 6;
                    float angle = (float)(Math.Atan2(vPoint[1].Y - vPoint[2].Y, vPoint[1].X - vPoint[2].X) * 180 / Math.PI);//计算开始的角度
                    angle = angle + 90;
                    selectType = GetSelectType(angle);
                    return selectType;
                }
            }
            float l3 = (float)PointLineDistance(selectPoint, vPoint[2], vPoint[3]);
            if (l3 < disValue)
            {
                // As in the four-vertex overload, h1 bounds side 2-3 and h2 bounds side 3-0.
                if (dt3 < h1 && dt4 < h1)
                {
                    //选择在第三条边上
                    arceNo = 7;
                    float angle = (float)(Math.Atan2(vPoint[3].Y - vPoint[2].Y, vPoint[3].X - vPoint[2].X) * 180 / Math.PI);//计算开始的角度
                    angle = angle + 90;
                    selectType = GetSelectType(angle);
                    return selectType;
                }
            }
            float l4 = (float)PointLineDistance(selectPoint, vPoint[0], vPoint[3]);
            if (l4 < disValue)
            {
                if (dt4 < h2 && dt1 < h2)
                {
                    //选择在第四条边上
                    arceNo = 8;
                    float angle = (float)(Math.Atan2(vPoint[3].Y - vPoint[0].Y, vPoint[3].X - vPoint[0].X) * 180 / Math.PI);//计算开始的角度
                    angle = angle + 90;
                    selectType = GetSelectType(angle);
                    return selectType;
                }
            }
            if (Math.Abs(l1 + l3 - h2) < 0.1f && Math.Abs(l2 + l4 - h1) < 0.01f)
            {
                //判断是否点在形状上面
                arceNo = 9;
                selectType = 2;
            }
            return selectType;
        }
        //选中区域的时候
        ///<summary>
        ///删除的时候选中删除区域
        ///</summary>
        public bool SelectDelectArea(ArcPoint arcPoint, float disValue, PointF selectPoint)
        {
            //外部半径
            float r1 = arcPoint.Rect1.Width / 2;
            // This is the yes/no form of the arc hit test: the same four end handles, angle-range
            // rules and ring and band tests, without an arceNo or cursor code. The arguments come
            // in the order shape, tolerance, then click point.
            PointF bp = new PointF(arcPoint.Rect1.X + r1, arcPoint.Rect1.Y + r1); //计算中心点
            float dist = (float)Math.Sqrt((bp.X - selectPoint.X) * (bp.X - selectPoint.X) + (bp.Y - selectPoint.Y) * (bp.Y - selectPoint.Y));
            float selectAngle = (float)(Math.Atan2(selectPoint.Y - bp.Y, selectPoint.X - bp.X) * 180 / Math.PI); //计算选择的角度
            //判断范围
            if (selectAngle < 0) { selectAngle += 360; }
            if (selectAngle > 360) { selectAngle = selectAngle % 360; }
            float endAngle = arcPoint.StartAngle + arcPoint.SweepAngle;
            //计算出开始两个点的坐标
            PointF[] startPoints = new PointF[]
             {
                VectorRotate(bp,new PointF(arcPoint.Rect1.X + arcPoint.Rect1.Width, arcPoint.Rect1.Y + arcPoint.Rect1.Height/2), (float)(-arcPoint.StartAngle / 180f * Math.PI)),
                VectorRotate(bp,new PointF(arcPoint.Rect1.X + arcPoint.Rect1.Width, arcPoint.Rect1.Y + arcPoint.Rect1.Height/2), (float)(-(arcPoint.StartAngle+arcPoint.SweepAngle) / 180f * Math.PI))
             };
            float dt1 = (float)Math.Sqrt((startPoints[0].X - selectPoint.X) * (startPoints[0].X - selectPoint.X) + (startPoints[0].Y - selectPoint.Y) * (startPoints[0].Y - selectPoint.Y));
            // Any of the four end handles returns true at once.
            if (dt1 < disValue)
            {
                return true;
            }
            dt1 = (float)Math.Sqrt((startPoints[1].X - selectPoint.X) * (startPoints[1].X - selectPoint.X) + (startPoints[1].Y - selectPoint.Y) * (startPoints[1].Y - selectPoint.Y));
            if (dt1 < disValue)
            {
                return true;
            }
            PointF[] endPoints = new PointF[]
            {
                VectorRotate(bp,new PointF(arcPoint.Rect2.X + arcPoint.Rect2.Width, arcPoint.Rect2.Y + arcPoint.Rect2.Height/2), (float)(-arcPoint.StartAngle / 180f * Math.PI)),
                VectorRotate(bp,new PointF(arcPoint.Rect2.X + arcPoint.Rect2.Width, arcPoint.Rect2.Y + arcPoint.Rect2.Height/2), (float)(-(arcPoint.StartAngle+arcPoint.SweepAngle) / 180f * Math.PI))
            };
            dt1 = (float)Math.Sqrt((endPoints[0].X - selectPoint.X) * (endPoints[0].X - selectPoint.X) + (endPoints[0].Y - selectPoint.Y) * (endPoints[0].Y - selectPoint.Y));
            if (dt1 < disValue)
            {
                return true;
            }
            dt1 = (float)Math.Sqrt((endPoints[1].X - selectPoint.X) * (endPoints[1].X - selectPoint.X) + (endPoints[1].Y - selectPoint.Y) * (endPoints[1].Y - selectPoint.Y));
            if (dt1 < disValue)
            {
                return true;
            }
            // Clicks exactly at StartAngle or at the end angle can reach true only through the
            // handle tests above.
            if (endAngle <= 360)
            {
                if (arcPoint.StartAngle < selectAngle && selectAngle < endAngle)
                {
                    //在角度范围之内
                    if (Math.Abs(r1 - dist) < disValue)
                    {
                        //在外面的圆上
                        return true;
                    }
                    float r2 = arcPoint.Rect2.Width / 2;
                    if (Math.Abs(r2 - dist) < disValue)
                    {
                        //在内部的圆上
                        return true;
                    }
                    if (r1 > r2 && r1 > dist && dist > r2 || r2 > r1 && r2 > dist && dist > r1)
                    {
                        //判断是否点在中间
                        return true;
                    }
                }
            }
            if (endAngle > 360)
            {
                // The end wraps into 0 to 360 as in the private arc overload; start 300 and sweep
                // 120 give 60.
                float endangle = endAngle % 360;
                if (Math.Abs(r1 - dist) < disValue && (selectAngle > arcPoint.StartAngle || selectAngle < endangle))
                {
                    //在外面的圆上
                    return true;
                }
                float r2 = arcPoint.Rect2.Width / 2;
                if (Math.Abs(r2 - dist) < disValue && (selectAngle > arcPoint.StartAngle || selectAngle < endangle))
                {
                    //在内部的圆上
                    return true;
                }
                // The angle check is repeated on each side of the ||, because && binds tighter
                // than ||.
                if (r1 > r2 && r1 > dist && dist > r2 && (selectAngle > arcPoint.StartAngle || selectAngle < endangle)
                    || r2 > r1 && r2 > dist && dist > r1 && (selectAngle > arcPoint.StartAngle || selectAngle < endangle))
                {
                    //判断是否点在中间
                    return true;
                }
            }
            return false;
        }
        ///<summary>
        ///删除的时候选中删除区域
        ///</summary>
        public bool SelectDelectArea(CirclePoint circlePoint, float disValue, PointF selectPoint)
        {
            //外部半径
            float r1 = circlePoint.Radius1;
            // This overload reads Radius1, Radius2 and MidPoint instead of the Rect fields used by
            // the private CirclePoint overload.
            float r2 = circlePoint.Radius2;
            PointF bp = circlePoint.MidPoint; //计算中心点   
            float dist = (float)Math.Sqrt((bp.X - selectPoint.X) * (bp.X - selectPoint.X) + (bp.Y - selectPoint.Y) * (bp.Y - selectPoint.Y));
            // Because && binds tighter than ||, dist - r2 < disValue stands on its own. Traced
            // through every ordering, the test reduces to dist < max(r1, r2) + disValue: any click
            // inside the larger circle, or within disValue outside it, counts. Example: with r1
            // 10, r2 20 and disValue 2, distances 5 and 21.5 return true and 23 returns false.
            if (r1 < r2 && r2 > dist || dist - r2 < disValue || r2 < r1 && (r1 > dist || dist - r1 < disValue))
            {
                //判断是否点在中间
                return true;
            }
            return false;
        }
        ///<summary>
        ///删除的时候选中删除区域
        ///</summary>
        public bool SelectDelectArea(MultiPoint multiPoint, float disValue, PointF selectPoint)
        {
            // This is the yes/no form of the four-vertex test: vertices, then sides bounded by h1
            // and h2, then the opposite-side distance sums for the interior, returning true at the
            // first match.
            PointF[] vPoint = multiPoint.Pts4;//知道是哪一个矩形被删除了
            float dt1 = (float)Math.Sqrt((vPoint[0].X - selectPoint.X) * (vPoint[0].X - selectPoint.X) + (vPoint[0].Y - selectPoint.Y) * (vPoint[0].Y - selectPoint.Y));
            if (dt1 < disValue)
            { return true; }
            float dt2 = (float)Math.Sqrt((vPoint[1].X - selectPoint.X) * (vPoint[1].X - selectPoint.X) + (vPoint[1].Y - selectPoint.Y) * (vPoint[1].Y - selectPoint.Y));
            if (dt2 < disValue)
            { return true; }
            float dt3 = (float)Math.Sqrt((vPoint[2].X - selectPoint.X) * (vPoint[2].X - selectPoint.X) + (vPoint[2].Y - selectPoint.Y) * (vPoint[2].Y - selectPoint.Y));
            if (dt3 < disValue)
            { return true; }
            float dt4 = (float)Math.Sqrt((vPoint[3].X - selectPoint.X) * (vPoint[3].X - selectPoint.X) + (vPoint[3].Y - selectPoint.Y) * (vPoint[3].Y - selectPoint.Y));
            if (dt4 < disValue)
            { return true; }
            float l1 = (float)PointLineDistance(selectPoint, vPoint[0], vPoint[1]);
            //一个顶点到对角线的距离（底）
            float h1 = (float)Math.Sqrt((vPoint[0].X - vPoint[1].X) * (vPoint[0].X - vPoint[1].X) + (vPoint[0].Y - vPoint[1].Y) * (vPoint[0].Y - vPoint[1].Y));
            //两点间的距离（高）
            if (l1 < disValue)
            {
                if (dt1 < h1 && dt2 < h1)
                { return true; }
            }
            //底
            float l2 = (float)PointLineDistance(selectPoint, vPoint[1], vPoint[2]);
            //高
            float h2 = (float)Math.Sqrt((vPoint[1].X - vPoint[2].X) * (vPoint[1].X - vPoint[2].X) + (vPoint[1].Y - vPoint[2].Y) * (vPoint[1].Y - vPoint[2].Y));
            if (l2 < disValue)
            {
                if (dt3 < h2 && dt2 < h2)
                { return true; }
            }
            float l3 = (float)PointLineDistance(selectPoint, vPoint[2], vPoint[3]);
            if (l3 < disValue)
            {
                if (dt3 < h1 && dt4 < h1)
                { return true; }
            }
            float l4 = (float)PointLineDistance(selectPoint, vPoint[0], vPoint[3]);
            if (l4 < disValue)
            {
                if (dt4 < h2 && dt1 < h2)
                { return true; }
            }
            // These are the same interior sums as the private overload. For the 10 by 5 rectangle
            // example, click (3,2) gives sums of 5 and 10 and returns true.
            if (Math.Abs(l1 + l3 - h2) < 0.1f && Math.Abs(l2 + l4 - h1) < 0.01f)
            { return true; }
            return false;
        }
    }
}
