/*
 * Grows an edge-detected straight line or circular arc along a grayscale image until it covers the
 * full visible edge, and provides the geometry and threshold helpers that search uses. Each
 * ExtendDelectArce overload runs rounds in which it probes a small rectangular strip just beyond
 * each current end with GetStripEdgePoints. Accepted hits are pooled and the whole pool is refit,
 * with MorePointToLine for lines and MorePointToSpoint for circles, before the next round starts
 * from the refit shape. A probe distance halves after each miss or rejected batch, and a direction
 * ends once that distance falls to 1 pixel (lines) or about 1° (arcs); a round counter caps the
 * search. The mouse position decides which side of the edge each scan starts from. Image arrays
 * are indexed [y, x], and every edge test compares a gradient against
 * meDelectProject.ContrastValue.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using GarnoTia.IElement;
using System.Windows.Forms;

namespace GarnoTia.AutoDelect
{
    public partial class AutoDelect : IAutoDelect
    {

        /// <summary>
        /// 拓展直线查找
        /// </summary>
        private void ExtendDelectArce(PointF[] pt2, PointF mousePt, float arceH, byte[,] newByte, out PointF[] pts2)
        {
            // ptList pools every accepted edge point, starting with the two input ends, and the
            // whole pool is refit after each round, so earlier hits keep weighting later fits.
            List<PointF> ptList = new List<PointF>();
            ptList.AddRange(pt2);
            ///计算线单位向量
            float len = (float)Math.Sqrt((pt2[0].X - pt2[1].X) * (pt2[0].X - pt2[1].X) + (pt2[0].Y - pt2[1].Y) * (pt2[0].Y - pt2[1].Y));
            ///力度
            PointF vct = new PointF((pt2[1].X - pt2[0].X) / len, (pt2[1].Y - pt2[0].Y) / len);
            // LastStep is the forward probe distance beyond an end along vct and Step the backward
            // one. Each starts at 30 and only shrinks, halving on a miss or rejected batch: 30,
            // 15, 7.5, 3.75, 1.875, 0.9375, so five failures end a direction. A success leaves the
            // step unchanged, so the next round probes just as far.
            float LastStep = 30;
            float Step = 30;
            ///查找是否继续
            bool isSearching = true;

            ///拓展前先存储
            pts2 = pt2;
            // mCount counts outer rounds; searching stops after the 51st round even if both steps
            // are still large, which is how the loop ends when every probe keeps succeeding.
            int mCount = 0;
            PointF P1 = pts2[1]; PointF P2 = pts2[0];
            while (isSearching && (LastStep > 1 || Step > 1))
            {
                // center is the foot of the mouse point on the current line and per the unit
                // vector from the mouse toward that foot, so offsets along -per lie on the mouse
                // side. Both are recomputed from the refit pts2 each round, while vct stays the
                // direction of the input line.
                PointF center = ProjectPointOnLine(mousePt, pts2[0], pts2[1]);
                PointF per = new PointF(center.X - mousePt.X, center.Y - mousePt.Y);
                float per_lon = (float)Math.Sqrt(per.X * per.X + per.Y * per.Y);
                per.X = per.X / per_lon; per.Y = per.Y / per_lon;
                PointF[] p4;bool isEx1 = false;
                // Each round restarts with P1 = pts2[1] for the forward probe along +vct and P2 =
                // pts2[0] for the backward probe along -vct.
                P1 = pts2[1]; P2 = pts2[0];
                while (LastStep > 1)
                {
                    if (LastStep > 1)
                    {
                        PointF p44 = new PointF(P1.X + vct.X * LastStep, P1.Y + vct.Y * LastStep);
                        float len4 = (float)Math.Sqrt((p44.X - center.X) * (p44.X - center.X) + (p44.Y - center.Y) * (p44.Y - center.Y));
                        float len5 = (float)Math.Sqrt((P1.X - center.X) * (P1.X - center.X) + (P1.Y - center.Y) * (P1.Y - center.Y));
                        float len44 = (float)Math.Sqrt((p44.X - P1.X) * (p44.X - P1.X) + (p44.Y - P1.Y) * (p44.Y - P1.Y));
                        // Keeps P1 only if stepping from it moves straight away from center: len4
                        // must exceed len5 and equal len5 + len44 within 1 pixel. Example with
                        // center at 0 on the line, P1 at +20 and a 30 step: len4 = 50 = 20 + 30,
                        // so P1 stays; with P1 at -20, len4 = 10 ≤ 20, so the other end pts2[0] is
                        // used.
                        if (len4 <= len5 || Math.Abs(len4 - (len5 + len44)) >= 1)
                        {
                            P1 = pts2[0];
                        }

                        // Strip corners [0] and [1] sit LastStep beyond P1 at arceH on the mouse
                        // side and on the far side, and [3] and [2] sit 5 pixels further out.
                        // GetStripEdgePoints therefore scans across the line from the mouse side,
                        // on rows stepping outward along vct.
                        p4 = GetStripEdgePoints(new PointF[] {
                        new PointF(P1.X + vct.X * LastStep- per.X * arceH, P1.Y + vct.Y * LastStep- per.Y * arceH),
                        new PointF(P1.X + vct.X * LastStep + per.X * arceH, P1.Y + vct.Y * LastStep + per.Y * arceH),
                        new PointF(P1.X + vct.X * (LastStep+5) + per.X * arceH, P1.Y + vct.Y * (LastStep+5) + per.Y * arceH),
                        new PointF(P1.X + vct.X * (LastStep+5) - per.X * arceH, P1.Y + vct.Y * (LastStep+5) - per.Y * arceH)},
                            newByte);
                    }
                    else
                    {
                        p4 = null;
                    }
                    // A null result (strip leaves the image) and an empty one (no gradient hit)
                    // are handled the same way: the step halves.
                    if (p4 != null && p4.Length > 0)
                    {
                        bool hasOutlier = false;
                        foreach (PointF item in p4)
                        {
                            // A batch is all-or-nothing. If any hit lies more than arceH/2 from
                            // the current line, every point of the probe is dropped; with arceH
                            // 10, one hit 6 pixels off the line discards the batch and halves
                            // LastStep.
                            float f = (float)PointLineDistance(item, pts2[0], pts2[1]);
                            if (f > arceH / 2)
                            {
                                p4 = null;
                                LastStep /= 2;
                                hasOutlier = true;
                                break;
                            }
                        }
                        if (!hasOutlier)
                        {
                            isEx1 = true;
                            // isEx1 records that this round produced new points in either
                            // direction, which triggers the refit below.
                            ptList.AddRange(p4);
                        }
                    }
                    else
                    {
                        if (LastStep > 1)
                            LastStep /= 2;
                    }
                    // After a miss or rejection the probe retries in the same round at the halved
                    // distance; an accepted batch, or a step at or below 1, leaves the loop.
                    if ((p4 == null || p4.Length == 0) && LastStep > 1)
                        continue;
                    break;
                }
                PointF[] p5 = null;

                while (Step > 1)
                {
                    if (Step > 1)
                    {
                        PointF p55 = new PointF(P2.X - vct.X * Step, P2.Y - vct.Y * Step);
                        float len4 = (float)Math.Sqrt((p55.X - center.X) * (p55.X - center.X) + (p55.Y - center.Y) * (p55.Y - center.Y));
                        float len5 = (float)Math.Sqrt((P2.X - center.X) * (P2.X - center.X) + (P2.Y - center.Y) * (P2.Y - center.Y));
                        float len55 = (float)Math.Sqrt((p55.X - P2.X) * (p55.X - P2.X) + (p55.Y - P2.Y) * (p55.Y - P2.Y));
                        // Mirror of the forward test: P2 is kept only if stepping back along -vct
                        // moves straight away from center, otherwise the other end pts2[1] is
                        // used.
                        if (len4 <= len5 || Math.Abs(len4 - (len5 + len55)) >= 1)
                        {
                            P2 = pts2[1];
                        }
                        // Same strip layout as the forward probe, placed Step to Step + 5 pixels
                        // behind P2.
                        p5 = GetStripEdgePoints(new PointF[] {
                        new PointF(P2.X - vct.X * Step- per.X * arceH, P2.Y - vct.Y * Step- per.Y * arceH),
                        new PointF(P2.X - vct.X * Step + per.X * arceH, P2.Y - vct.Y * Step + per.Y * arceH),
                        new PointF(P2.X - vct.X * (Step+5) + per.X * arceH, P2.Y - vct.Y * (Step+5) + per.Y * arceH),
                        new PointF(P2.X - vct.X * (Step+5) - per.X * arceH, P2.Y - vct.Y * (Step+5) - per.Y * arceH)},
                            newByte);
                    }
                    else
                    {
                        p5 = null;
                    }
                    if (p5 != null && p5.Length > 0)
                    {
                        bool hasOutlier = false;
                        foreach (PointF item in p5)
                        {
                            // Outliers are judged against pts2 from the start of the round;
                            // forward hits accepted in this round do not move the line until the
                            // refit below.
                            float f = (float)PointLineDistance(item, pts2[0], pts2[1]);
                            if (f > arceH / 2)
                            {
                                p5 = null;
                                Step /= 2;
                                hasOutlier = true;
                                break;
                            }
                        }
                        if (!hasOutlier)
                        {
                            isEx1 = true;
                            ptList.AddRange(p5);
                        }
                    }
                    else
                    {
                        if (Step > 1)
                            Step /= 2;
                    }
                    if ((p5 == null || p5.Length == 0) && Step > 1)
                        continue;
                    break;
                }

                if (isEx1)
                {
                    // The refit runs once per round, after both directions, so the next round's
                    // center, per and end points come from the line fitted through all pooled
                    // points.
                    pts2 = MorePointToLine(ptList.ToArray());
                }
                if (++mCount > 50)
                {///最多拓展50次
                    isSearching = false;
                }

            }
        }
        /// <summary>
        /// 拓展圆弧查找
        /// </summary>
        private void ExtendDelectArce(PointF midPoint, float r2, PointF mousePt, float arceH, byte[,] newByte, out PointF temP0, out float temR)
        {
            // If GetBothCircleNode returns false, no search runs and the outputs stay the input
            // center and radius.
            temP0 = midPoint;temR = r2;
            PointF[] p;
            ///如果鼠标所指方向 未超出 端点 则继续进行拓展
            if (GetBothCircleNode(midPoint, r2, mousePt, arceH, out p))
            {
                // Both arc directions start with a 10° step (0.01745 rad × 10) and halve on each
                // failure until the step is at or below oneDegree, which is about 1°.
                float angle1 = 0.017453292519943295792825542952831f * 10;
                float angle2 = 0.017453292519943295792825542952831f * 10;
                // ppp1 and ppp2 are the current arc ends, starting at p[0] and p[2]. p[1] stays
                // fixed and serves as the reference for the order check after each refit.
                PointF ppp1 = p[0]; PointF ppp2 = p[2];
                bool isSearching = true;

                ///以下求鼠标方向
                float mouseR = (float)Math.Sqrt((mousePt.X - midPoint.X) * (mousePt.X - midPoint.X) + (mousePt.Y - midPoint.Y) * (mousePt.Y - midPoint.Y));
                // negative is 1 when the mouse lies inside the circle and -1 otherwise. It flips
                // the radial vector so the strip scan starts on the mouse's side of the arc, as
                // -per does for lines.
                int negative = mouseR < r2 ? 1 : -1;

                List<PointF> ptList = new List<PointF>();
                ptList.AddRange(p);
                int mCount = 0;
                // About 0.01745 rad. A direction ends once its angle halves to this or less: 10°,
                // 5°, 2.5°, 1.25°, 0.625°, so four failures end it.
                float oneDegree = (1.0f / 180.0f) * 3.1415926f;
                while (isSearching && (angle1 > oneDegree || angle2 > oneDegree))
                {
                    PointF[] pp1 = null;
                    bool isEx = false;
                    ///第一方向
                    while (angle1 > oneDegree)
                    {
                        // p1 is the current end ppp1 rotated by angle1 about the current center.
                        // The second direction uses -angle2, so the two ends are pushed in
                        // opposite rotational senses.
                        PointF p1 = VectorRotate(temP0, ppp1, angle1);
                        // p1v is the radial vector at the current end ppp1, divided by temR rather
                        // than by its own length and signed by negative; perp turns it by 90° to
                        // run along the tangent.
                        PointF p1v = new PointF((ppp1.X - temP0.X) / temR * negative, (ppp1.Y - temP0.Y) / temR * negative);
                        PointF perp = new PointF(-p1v.Y, p1v.X);
                        // The strip reaches arceH to each side of the arc radially and 2.5 pixels
                        // to each side along the tangent, giving a depth of 2·arceH and a width of
                        // 5. GetStripEdgePoints scans radially from corner [0] toward [1], on rows
                        // stepping along -perp.
                        pp1 = GetStripEdgePoints(new PointF[] {new PointF(p1.X - p1v.X * arceH+perp.X*2.5f,   p1.Y - p1v.Y * arceH+perp.Y*2.5f),
                        new PointF(p1.X + p1v.X * arceH+perp.X*2.5f, p1.Y + p1v.Y * arceH+perp.Y*2.5f),
                        new PointF(p1.X + p1v.X * arceH-perp.X*2.5f, p1.Y + p1v.Y * arceH-perp.Y*2.5f),
                        new PointF(p1.X - p1v.X * arceH-perp.X*2.5f, p1.Y - p1v.Y * arceH-perp.Y*2.5f) }, newByte);
                        if (pp1 != null && pp1.Length > 0)
                        {
                            bool hasOutlier = false;
                            foreach (PointF v in pp1)
                            {
                                // The radial residual is |distance to center − temR|. If any hit's
                                // residual exceeds arceH/2, the whole batch is rejected and angle1
                                // halves.
                                float len = Math.Abs((float)Math.Sqrt((v.X - temP0.X) * (v.X - temP0.X)
                                + (v.Y - temP0.Y) * (v.Y - temP0.Y)) - temR);
                                if (len > arceH / 2)
                                {
                                    pp1 = null;
                                    angle1 /= 2;
                                    hasOutlier = true;
                                    break;
                                }
                            }
                            if (!hasOutlier)
                            {
                                isEx = true;
                                ptList.AddRange(pp1);
                                // The first hit, from the first scanned row, becomes the new end,
                                // so the next probe rotates from there.
                                ppp1 = pp1[0];
                            }
                        }
                        else
                        {
                            if (angle1 > oneDegree)
                                angle1 /= 2;
                        }
                        if ((pp1 == null || pp1.Length == 0) && angle1 > oneDegree)
                            continue;
                        break;
                    }
                    ///第二方向
                    PointF[] pp2 = null;
                    while (angle2 > oneDegree)
                    {
                        // Mirror of the first direction, rotating ppp2 by -angle2.
                        PointF p2 = VectorRotate(temP0, ppp2, -angle2);
                        PointF p2v = new PointF((ppp2.X - temP0.X) / temR * negative, (ppp2.Y - temP0.Y) / temR * negative);
                        PointF perp = new PointF(-p2v.Y, p2v.X);
                        pp2 = GetStripEdgePoints(new PointF[] {new PointF(p2.X - p2v.X * arceH+perp.X*2.5f, p2.Y - p2v.Y * arceH+perp.Y*2.5f),
                        new PointF(p2.X + p2v.X * arceH+perp.X*2.5f, p2.Y + p2v.Y * arceH+perp.Y*2.5f),
                        new PointF(p2.X + p2v.X * arceH-perp.X*2.5f, p2.Y + p2v.Y * arceH-perp.Y*2.5f),
                        new PointF(p2.X - p2v.X * arceH-perp.X*2.5f , p2.Y - p2v.Y * arceH-perp.Y*2.5f)}, newByte);
                        if (pp2 != null && pp2.Length > 0)
                        {
                            bool hasOutlier = false;
                            foreach (PointF v in pp2)
                            {
                                float len = Math.Abs((float)Math.Sqrt((v.X - temP0.X) * (v.X - temP0.X)
                                + (v.Y - temP0.Y) * (v.Y - temP0.Y)) - temR);
                                if (len > arceH / 2)
                                {
                                    pp2 = null;
                                    angle2 /= 2;
                                    hasOutlier = true;
                                    break;
                                }
                            }
                            if (!hasOutlier)
                            {
                                isEx = true;
                                ptList.AddRange(pp2);
                                // The second end likewise moves to its first accepted hit.
                                ppp2 = pp2[0];
                            }
                        }
                        else
                        {
                            if (angle2 > oneDegree)
                                angle2 /= 2;
                        }
                        if ((pp2 == null || pp2.Length == 0) && angle2 > oneDegree)
                            continue;
                        break;
                    }

                    if (isEx)
                    {///拟合所有点为最佳圆弧
                        // The circle is refit through all pooled points. The new temP0 and temR
                        // feed the next round's rotations, radial vectors and residual tests, and
                        // are what the caller receives.
                        MorePointToSpoint(ptList.ToArray(), out temP0, out temR);
                    }
                    // End and reference angles are taken about the refit center in degrees.
                    // Math.Atan2 gives (-180, 180], and values ≤ 0 gain 360, so the range is (0,
                    // 360] and 0 becomes 360.
                    PointF aa1 = new PointF(ppp1.X - temP0.X, ppp1.Y - temP0.Y);
                    PointF aa2 = new PointF(p[1].X - temP0.X, p[1].Y - temP0.Y);
                    PointF aa3 = new PointF(ppp2.X - temP0.X, ppp2.Y - temP0.Y);
                    float aAngle1 = (float)(Math.Atan2(aa1.Y, aa1.X) * 180.0f / Math.PI);
                    float aAngle2 = (float)(Math.Atan2(aa2.Y, aa2.X) * 180.0f / Math.PI);
                    float aAngle3 = (float)(Math.Atan2(aa3.Y, aa3.X) * 180.0f / Math.PI);
                    aAngle1 = aAngle1 > 0 ? aAngle1 : aAngle1 + 360;
                    aAngle2 = aAngle2 > 0 ? aAngle2 : aAngle2 + 360;
                    aAngle3 = aAngle3 > 0 ? aAngle3 : aAngle3 + 360;
                    // The three clauses are the three cyclic rotations of aAngle1 < aAngle2 <
                    // aAngle3. The test holds exactly when increasing the angle from end 1 reaches
                    // p[1] before end 2, and equal angles fail it. Example: 350, 10, 40 passes the
                    // third clause even though 350 > 40.
                    if ((aAngle1 < aAngle2 && aAngle1 > aAngle3) ||
                        (aAngle1 < aAngle2 && aAngle2 < aAngle3) ||
                        (aAngle1 > aAngle3 && aAngle3 > aAngle2 && aAngle1 > aAngle2))
                    {

                    }
                    else
                    {///超过一半为不合理进行终止
                        isSearching = false;
                    }
                    if (++mCount > 50) isSearching = false;///最多拓展50次

                }
            }
        }

        /// <summary>
        /// 拓展圆弧查找
        /// </summary>
        private void ExtendDelectArce(PointF p, float r2, PointF mousePt, float arceH, byte[,] newByte,
            out PointF temP0, out float temR, out float startAngle, out float sweepAngle)
        {
            // If GetBothCircleNode fails, center and radius come back unchanged and both angles
            // are 0.
            startAngle = 0; sweepAngle = 0;
            temP0 = p; temR = r2;
            PointF[] ps = null;
            PointF pppArce1 = new PointF();
            PointF pppArce2 = new PointF();
            ///如果鼠标所指方向 未超出 端点 则继续进行拓展
            if (GetBothCircleNode(p, r2, mousePt, arceH, out ps))
            {
                // Same 10° starting steps, halving and stop rule as the overload above; this
                // overload also reports the arc span.
                float angle1 = 0.017453292519943295792825542952831f * 10;
                float angle2 = 0.017453292519943295792825542952831f * 10;
                pppArce1 = ps[0];
                pppArce2 = ps[2];
                bool isSearching = true;
                float mouseR = (float)Math.Sqrt((mousePt.X - p.X) * (mousePt.X - p.X) + (mousePt.Y - p.Y) * (mousePt.Y - p.Y));
                // Same sign rule: 1 for a mouse inside the circle, -1 outside, choosing the side
                // where each radial scan starts.
                int negative = mouseR < r2 ? 1 : -1;

                List<PointF> ptList = new List<PointF>();
                ptList.AddRange(ps);
                int mCount = 0;
                float oneDegree = (1.0f / 180.0f) * 3.1415926f;
                while (isSearching && (angle1 > oneDegree || angle2 > oneDegree))
                {
                    PointF[] pp1 = null;
                    bool isEx = false;
                    ///下方向
                    while (angle1 > oneDegree)
                    {
                        // pppArce1 is rotated by +angle1, and pppArce2 below by -angle2, about the
                        // current center.
                        PointF p1 = VectorRotate(temP0, pppArce1, angle1);
                        PointF p1v = new PointF((pppArce1.X - temP0.X) / temR * negative, (pppArce1.Y - temP0.Y) / temR * negative);
                        PointF perp = new PointF(-p1v.Y, p1v.X);
                        pp1 = GetStripEdgePoints(new PointF[] {new PointF(p1.X - p1v.X * arceH+perp.X*2.5f, p1.Y - p1v.Y * arceH+perp.Y*2.5f),
                        new PointF(p1.X + p1v.X * arceH+perp.X*2.5f, p1.Y + p1v.Y * arceH+perp.Y*2.5f),
                        new PointF(p1.X + p1v.X * arceH-perp.X*2.5f, p1.Y + p1v.Y * arceH-perp.Y*2.5f),
                        new PointF(p1.X - p1v.X * arceH-perp.X*2.5f, p1.Y - p1v.Y * arceH-perp.Y*2.5f) }, newByte);
                        if (pp1 != null && pp1.Length > 0)
                        {
                            bool hasOutlier = false;
                            foreach (PointF v in pp1)
                            {
                                float len = Math.Abs((float)Math.Sqrt((v.X - temP0.X) * (v.X - temP0.X)
                                + (v.Y - temP0.Y) * (v.Y - temP0.Y)) - temR);
                                // Same all-or-nothing rule: one hit more than arceH/2 off the
                                // circle drops the batch and halves angle1.
                                if (len > arceH / 2)
                                {
                                    pp1 = null;
                                    angle1 /= 2;
                                    hasOutlier = true;
                                    break;
                                }
                            }
                            if (!hasOutlier)
                            {
                                isEx = true;
                                ptList.AddRange(pp1);
                                // The first accepted hit becomes the new end 1 for the next probe.
                                pppArce1 = pp1[0];
                            }
                        }
                        else
                        {
                            if (angle1 > oneDegree)
                                angle1 /= 2;
                        }
                        if ((pp1 == null || pp1.Length == 0) && angle1 > oneDegree)
                            continue;
                        break;
                    }
                    ///顺方向
                    PointF[] pp2 = null;
                    while (angle2 > oneDegree)
                    {
                        PointF p2 = VectorRotate(temP0, pppArce2, -angle2);
                        PointF p2v = new PointF((pppArce2.X - temP0.X) / temR * negative, (pppArce2.Y - temP0.Y) / temR * negative);
                        PointF perp = new PointF(-p2v.Y, p2v.X);
                        pp2 = GetStripEdgePoints(new PointF[] {new PointF(p2.X - p2v.X * arceH+perp.X*2.5f, p2.Y - p2v.Y * arceH+perp.Y*2.5f),
                        new PointF(p2.X + p2v.X * arceH+perp.X*2.5f, p2.Y + p2v.Y * arceH+perp.Y*2.5f),
                        new PointF(p2.X + p2v.X * arceH-perp.X*2.5f, p2.Y + p2v.Y * arceH-perp.Y*2.5f),
                        new PointF(p2.X - p2v.X * arceH-perp.X*2.5f , p2.Y - p2v.Y * arceH-perp.Y*2.5f)}, newByte);

                        if (pp2 != null && pp2.Length > 0)
                        {
                            bool hasOutlier = false;
                            foreach (PointF v in pp2)
                            {
                                float len = Math.Abs((float)Math.Sqrt((v.X - temP0.X) * (v.X - temP0.X)
                                + (v.Y - temP0.Y) * (v.Y - temP0.Y)) - temR);
                                // Same radial rejection rule for the second direction.
                                if (len > arceH / 2)
                                {
                                    pp2 = null;
                                    angle2 /= 2;
                                    hasOutlier = true;
                                    break;
                                }
                            }
                            if (!hasOutlier)
                            {
                                isEx = true;
                                ptList.AddRange(pp2);
                                // The first accepted hit becomes the new end 2.
                                pppArce2 = pp2[0];
                            }
                        }
                        else
                        {
                            if (angle2 > oneDegree)
                                angle2 /= 2;
                        }
                        if ((pp2 == null || pp2.Length == 0) && angle2 > oneDegree)
                            continue;

                        break;
                    }

                    if (isEx)
                    {
                        // The refit center and radius become the outputs and the basis for the
                        // next round.
                        MorePointToSpoint(ptList.ToArray(), out temP0, out temR);
                    }
                    PointF aa1 = new PointF(pppArce1.X - temP0.X, pppArce1.Y - temP0.Y);
                    PointF aa2 = new PointF(ps[1].X - temP0.X, ps[1].Y - temP0.Y);
                    PointF aa3 = new PointF(pppArce2.X - temP0.X, pppArce2.Y - temP0.Y);
                    float aAngle1 = (float)(Math.Atan2(aa1.Y, aa1.X) * 180.0f / Math.PI);
                    float aAngle2 = (float)(Math.Atan2(aa2.Y, aa2.X) * 180.0f / Math.PI);
                    float aAngle3 = (float)(Math.Atan2(aa3.Y, aa3.X) * 180.0f / Math.PI);
                    aAngle1 = aAngle1 > 0 ? aAngle1 : aAngle1 + 360;
                    aAngle2 = aAngle2 > 0 ? aAngle2 : aAngle2 + 360;
                    aAngle3 = aAngle3 > 0 ? aAngle3 : aAngle3 + 360;
                    if ((aAngle1 < aAngle2 && aAngle1 > aAngle3) ||
                        (aAngle1 < aAngle2 && aAngle2 < aAngle3) ||
                        (aAngle1 > aAngle3 && aAngle3 > aAngle2 && aAngle1 > aAngle2))
                    {
                        // Sweep runs from end 1 with increasing angle to end 2. When aAngle1 >
                        // aAngle3 the arc crosses 360/0: start 350 and end 40 give 360 − 350 + 40
                        // = 50. Otherwise 30 to 120 gives 120 − 30 = 90.
                        if (aAngle1 > aAngle3)
                        {
                            startAngle = aAngle1;
                            sweepAngle = 360 - aAngle1 + aAngle3;
                        }
                        else
                        {
                            startAngle = aAngle1;
                            sweepAngle = aAngle3 - aAngle1;
                        }
                    }
                    else
                    {
                        // When the order check fails, the arc is reported as 355° from end 1 and
                        // the search stops.
                        startAngle = aAngle1;
                        sweepAngle = 355;
                        isSearching = false;
                    }
                    // A computed sweep above 355 stops the search but is returned as computed, so
                    // the output can exceed 355.
                    if (sweepAngle > 355) isSearching = false;///最多355°
                    if (++mCount > 50) isSearching = false;///最多拓展50次

                }
            }
        }

        /// <summary>
        /// 在四个角点围成的条带内逐行查找第一个梯度达到 ContrastValue 的边缘点
        /// </summary>
        /// <param name="pts4"></param>
        /// <param name="newByte"></param>
        /// <returns></returns>
        private PointF[] GetStripEdgePoints(PointF[] pts4, byte[,] newByte)
        {
            // Dimension 1 of the [y, x] array is the width and dimension 0 the height.
            int Width = newByte.GetLength(1);
            int Height = newByte.GetLength(0);
            // Any corner outside the image returns null before scanning, unlike an empty array for
            // a scan with no hits.
            foreach (PointF item in pts4)
            {
                if (item.X < 0 || item.Y < 0 || item.X > Width || item.Y > Height)
                {
                    return null;
                }
            }
            List<PointF> ptlist = new List<PointF>();

            // Edge [0]→[3] sets the direction in which rows advance and edge [0]→[1] the direction
            // each row is scanned; both are normalised to 1-pixel steps.
            float len13 = (float)Math.Sqrt((pts4[0].X - pts4[3].X) * (pts4[0].X - pts4[3].X)
                + (pts4[0].Y - pts4[3].Y) * (pts4[0].Y - pts4[3].Y));
            float len12 = (float)Math.Sqrt((pts4[0].X - pts4[1].X) * (pts4[0].X - pts4[1].X)
                + (pts4[0].Y - pts4[1].Y) * (pts4[0].Y - pts4[1].Y));
            PointF v13 = new PointF((pts4[3].X - pts4[0].X) / len13, (pts4[3].Y - pts4[0].Y) / len13);
            PointF v12 = new PointF((pts4[1].X - pts4[0].X) / len12, (pts4[1].Y - pts4[0].Y) / len12);
            // Rows run from i = 1 while i < len13 − 2. For the 5-pixel depth the callers use, that
            // is i = 1 and 2, so at most two points come back.
            for (int i = 1; i < len13 - 2; i++)
            {
                PointF p1 = pts4[0];
                p1.X = p1.X + v13.X * i;
                p1.Y = p1.Y + v13.Y * i;
                PointF p2 = pts4[0];
                p2.X = p2.X + v13.X * (i + 1);
                p2.Y = p2.Y + v13.Y * (i + 1);
                // Columns run from j = 1 while j < len12 − 2; with arceH 10, len12 is 20 and j
                // covers 1 to 17.
                for (int j = 1; j < len12 - 2; j++)
                {
                    PointF t1 = new PointF(p1.X + v12.X * j, p1.Y + v12.Y * j);
                    PointF t2 = new PointF(p1.X + v12.X * (j + 1), p1.Y + v12.Y * (j + 1));
                    PointF t3 = new PointF(p2.X + v12.X * j, p2.Y + v12.Y * j);
                    PointF t4 = new PointF(p2.X + v12.X * (j + 1), p2.Y + v12.Y * (j + 1));
                    // A Roberts-cross gradient on a 2×2 sample: t1 and t2 on this row, t3 and t4
                    // on the next, coordinates truncated to int. Byte differences are computed as
                    // int, so nothing wraps. Example: t1 200, t4 50, t2 180, t3 60 gives √(150² +
                    // 120²) ≈ 192.1.
                    float len = (float)Math.Sqrt(
                        (newByte[(int)t1.Y, (int)t1.X] - newByte[(int)t4.Y, (int)t4.X]) * (newByte[(int)t1.Y, (int)t1.X] - newByte[(int)t4.Y, (int)t4.X])
                          + (newByte[(int)t2.Y, (int)t2.X] - newByte[(int)t3.Y, (int)t3.X]) * (newByte[(int)t2.Y, (int)t2.X] - newByte[(int)t3.Y, (int)t3.X]));
                    if (len >= meDelectProject.ContrastValue)
                    {
                        // Only the first hit in each row is kept, as t1, so the point nearest the
                        // scan's start side wins.
                        ptlist.Add(t1);
                        break;
                    }
                }
            }

            return ptlist.ToArray();
        }

        /// <summary>
        /// 沿 pts2[0]→pts2[1] 查找第一个灰度差达到 ContrastValue 的边缘点
        /// </summary>
        /// <param name="pts2"></param>
        /// <param name="newByte"></param>
        /// <returns></returns>
        private PointF[] GetLineEdgePoint(PointF[] pts2, byte[,] newByte)
        {
            // Single-line version of GetStripEdgePoints. It walks from pts2[0] toward pts2[1] and
            // returns the midpoint of the first 1-pixel pair whose absolute grey difference
            // reaches ContrastValue.
            int Width = newByte.GetLength(1);
            int Height = newByte.GetLength(0);
            // An endpoint outside the image returns null; a walk with no hit returns an empty
            // array.
            foreach (PointF item in pts2)
            {
                if (item.X < 0 || item.Y < 0 || item.X > Width || item.Y > Height)
                {
                    return null;
                }
            }
            List<PointF> ptlist = new List<PointF>();

            float len = (float)Math.Sqrt((pts2[0].X - pts2[1].X) * (pts2[0].X - pts2[1].X) + (pts2[0].Y - pts2[1].Y) * (pts2[0].Y - pts2[1].Y));
            PointF v = new PointF((pts2[1].X - pts2[0].X) / len, (pts2[1].Y - pts2[0].Y) / len);

            // Pairs run from i = 1 while i < len − 2; a 10-pixel segment tests the pairs (1,2)
            // through (7,8).
            for (int i = 1; i < len - 2; i++)
            {
                PointF p1 = pts2[0];
                p1.X = p1.X + v.X * i;
                p1.Y = p1.Y + v.Y * i;
                PointF p2 = pts2[0];
                p2.X = p2.X + v.X * (i + 1);
                p2.Y = p2.Y + v.Y * (i + 1);
                // The square root of a single square is just the absolute grey difference of the
                // two samples.
                float len2 = (float)Math.Sqrt(
                    (newByte[(int)p1.Y, (int)p1.X] - newByte[(int)p2.Y, (int)p2.X]) * (newByte[(int)p1.Y, (int)p1.X] - newByte[(int)p2.Y, (int)p2.X]));
                if (len2 >= meDelectProject.ContrastValue)
                {
                    // A hit on the pair (4,5) yields the point 4.5 pixels from pts2[0].
                    ptlist.Add(new PointF(p1.X + v.X * 0.5f, p1.Y + v.Y * 0.5f));
                    break;
                }
            }

            return ptlist.ToArray();
        }

        /// <summary>
        /// 获取OTSU灰度阈值算法
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        private unsafe byte OTSUThresholdValue(Bitmap bitmap)
        {
            int width = bitmap.Width;
            int height = bitmap.Height;
            Rectangle rectangle = new Rectangle(0, 0, width, height);
            // The whole bitmap is locked read-only as 24 bits per pixel.
            BitmapData bitmapData = bitmap.LockBits(rectangle, ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            // psize is 3 bytes per pixel, and skip is the stride padding after each row that must
            // be stepped over.
            int psize = Image.GetPixelFormatSize(PixelFormat.Format24bppRgb) / 8;
            int skip = bitmapData.Stride - rectangle.Width * psize;
            double[] pixelProbability = new double[256];
            byte* point = (byte*)bitmapData.Scan0;
            for (int y = 0; y < rectangle.Height; y++)
            {
                for (int x = 0; x < rectangle.Width; x++)//计算各种像素值的概率
                {
                    // 24bpp data is stored blue, green, red, so point[2] is red. The weights sum
                    // to 65536, so >> 16 divides the weighted sum back to 0–255; white gives (255
                    // × 65536) >> 16 = 255.
                    byte value = (byte)((point[2] * 19661 + point[1] * 38666 + point[0] * 7209) >> 16);
                    // These are raw pixel counts per grey level, not probabilities.
                    pixelProbability[value]++;
                    point += psize;
                }
                point += skip;
            }
            bitmap.UnlockBits(bitmapData);
            int Threshold = 0;
            int pixelSum = width * height;//总像素
            double Avervalue = 0, Back = 0;
            // Afterwards Avervalue is the total intensity of all pixels and Back the total pixel
            // count.
            for (int i = 0; i < 256; i++)//256个灰度级
            {
                Avervalue += pixelProbability[i] * i;
                Back += pixelProbability[i];
            }
            double fore = 0, Foresum = 0, Backsum = 0, FB = 0, Variance = double.MinValue;
            // Level i splits the histogram into a lower class 0..i, held in Foresum and FB as
            // intensity sum and count, and an upper class i+1..255, held in fore and Backsum.
            for (int i = 0; i < 256; i++)
            {
                Foresum += pixelProbability[i] * i;//前景色总量
                FB += pixelProbability[i];//前景色的数量
                fore = Avervalue - Foresum;
                Backsum = Back - FB;
                // fore reaching 0 means no pixel lies above level i, so no further split has an
                // upper class.
                if (fore == 0)
                {
                    break;
                }
                // While no pixel has been counted yet, FB is 0 and the means are NaN; a NaN
                // variance never compares greater, so those levels are skipped.
                double a1 = Foresum / FB;
                double a2 = fore / Backsum;
                // Counts are not divided by the total, so this is the between-class variance
                // scaled by the squared pixel count; the maximising level is unaffected.
                double Variance1 = Backsum * FB * (a2 - a1) * (a2 - a1);//类间方差
                if (Variance1 > Variance)
                {
                    Variance = Variance1;//遍历最大的类间方差g  
                    Threshold = i;//取此时的最佳阈值  
                }
            }
            // The result is the top level of the lower class. An image entirely at level 100
            // returns 0. Equal counts at 50 and 200 score the same for every split from 50 to 199,
            // and the strict > keeps 50.
            return (byte)Threshold;
        }

        /// <summary>
        /// 求线段上最长点
        /// </summary>
        /// <param name="line"></param>
        /// <param name="pts"></param>
        /// <returns></returns>
        private PointF GetMaxPointOnLine(PointF[] line, PointF[] pts)
        {
            // Returns the point farthest from the line through line[0] and line[1], by PointLineDistance. If
            // every distance is 0, or pts holds a single point, it returns pts[0].
            PointF p = pts[0]; double lon = 0; double CurDis = 0;
            // An empty pts throws when reading pts[0]. Ties keep the earlier point because the
            // comparison is strict.
            foreach (PointF s in pts)
            {
                CurDis = PointLineDistance(s, line[0], line[1]);
                if (CurDis > lon)
                {
                    p = s;
                    lon = CurDis;
                }
            }
            return p;
        }
        /// <summary>
        /// 求得P点旋转角度a后的的的坐标t点，顺序为顺时针
        /// </summary>
        /// <param name="p"></param>
        /// <param name="t"></param>
        /// <param name="a"></param>
        /// <returns></returns>
        public PointF VectorRotate(PointF p, PointF t, float a)
        {
            // t is shifted so that p is the origin, rotated, and shifted back.
            PointF ttt = new PointF();
            ttt.X = t.X - p.X;
            ttt.Y = t.Y - p.Y;
            float[,] rrr = new float[3, 3];
            // The matrix maps (x, y) to (x·cos a + y·sin a, −x·sin a + y·cos a). For a = 90°, an
            // offset of (1, 0) becomes (0, −1), which on a y-down image moves a point on the right
            // of p to above it.
            rrr[0, 0] = (float)(Math.Cos(a));
            rrr[0, 1] = (float)(Math.Sin(a));
            rrr[0, 2] = 0;
            rrr[1, 0] = -(float)(Math.Sin(a));
            rrr[1, 1] = (float)(Math.Cos(a));
            rrr[1, 2] = 0;
            rrr[2, 0] = 0;
            rrr[2, 1] = 0;
            rrr[2, 2] = 1;
            // The third coordinate is 1, but the translation column is zero, so only the 2×2
            // rotation acts.
            float[,] ptpt = new float[3, 1];
            ptpt[0, 0] = ttt.X;
            ptpt[1, 0] = ttt.Y;
            ptpt[2, 0] = 1;

            float[,] c = new float[3, 1];
            float temp = 0f;
            // Row-by-column product of the matrix and the point; temp is reset after each row.
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    temp = temp + rrr[i, j] * ptpt[j, 0];
                }
                c[i, 0] = temp;
                temp = 0f;
            }
            PointF ppp = new PointF();
            ppp.X = c[0, 0] + p.X;
            ppp.Y = c[1, 0] + p.Y;

            return ppp;
        }

        /// <summary>
        /// 求得P点旋转角度a后的的的坐标t点，顺序为顺时针
        /// </summary>
        /// <param name="t"></param>
        /// <param name="a"></param>
        /// <returns></returns>
        public PointF VectorRotate(PointF t, float a)
        {
            // Same matrix as the overload above, applied about the origin, with no shift.
            float[,] rrr = new float[3, 3];
            rrr[0, 0] = (float)(Math.Cos(a));
            rrr[0, 1] = (float)(Math.Sin(a));
            rrr[0, 2] = 0;
            rrr[1, 0] = -(float)(Math.Sin(a));
            rrr[1, 1] = (float)(Math.Cos(a));
            rrr[1, 2] = 0;
            rrr[2, 0] = 0;
            rrr[2, 1] = 0;
            rrr[2, 2] = 1;
            float[,] ptpt = new float[3, 1];
            ptpt[0, 0] = t.X;
            ptpt[1, 0] = t.Y;
            ptpt[2, 0] = 1;

            float[,] c = new float[3, 1];
            float temp = 0f;
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    temp = temp + rrr[i, j] * ptpt[j, 0];
                }
                c[i, 0] = temp;
                temp = 0f;
            }
            PointF ppp = new PointF();
            ppp.X = c[0, 0];
            ppp.Y = c[1, 0];

            return ppp;
        }

        /// <summary>
        /// Returns the point at distance h from pt2 along the ray from pt2 to pt1 rotated by a
        /// about pt2.
        /// </summary>
        private PointF SlashLine(PointF pt1, PointF pt2, float h, float a)
        {
            PointF a1 = VectorRotate(pt2, pt1, a);
            float l = (float)Math.Sqrt((pt1.X - pt2.X) * (pt1.X - pt2.X) + (pt1.Y - pt2.Y) * (pt1.Y - pt2.Y));
            // Rotation keeps the distance to pt2, so dividing by the original length l makes v a
            // unit vector. For a = 0 and h = l, the result is pt1 itself.
            PointF v = new PointF((a1.X - pt2.X) / l, (a1.Y - pt2.Y) / l);
            return new PointF(v.X * h + pt2.X, v.Y * h + pt2.Y);
        }


    }
}
