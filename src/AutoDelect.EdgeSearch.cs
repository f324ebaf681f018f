/*
 * Finds edge points in a grayscale image held as a byte array indexed [row, column]. For a
 * rectangle, DelectPointArea cuts the area into strips and samples each strip by nearest pixel or
 * bilinear weighting. ProjectionDatas averages each strip's rows into a clamped, optionally
 * smoothed profile, DifferentialDatas turns it into one-direction differences, and
 * GetEdgeLocationSingle picks a peak, refines it with the three-point fit of GetAkimaValueMin and
 * GetValueAkima, and the point is mapped back to image coordinates. The circle and arc overloads
 * step a ray around a centre and gather each ray's points. The DeleteDifferentPoint overloads
 * shrink a point set toward a refitted line or circle, and CreatDelectArceLevelEdge hands a
 * cropped area to one of three outline searchers and raises DelectOver; the bDLineInterpolation
 * field picks the sampling path and positionOffsetValue shifts every refined location.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using GarnoTia.IElement;

namespace GarnoTia.AutoDelect
{
    public partial class AutoDelect : IAutoDelect
    {
        /// <summary>
        /// 求最大变化梯度对应的索引
        /// </summary>
        /// <param name="grayDatas">灰度值</param>
        /// <param name="differentialDatas">差分值</param>
        /// <param name="differentialMaxData">差分最大值</param>
        /// <param name="delicacy">找边计算精度</param>
        /// <param name="fLoctions">索引列</param>
        private void GetEdgeLocationTwo(float[] grayDatas, float[] differentialDatas, float differentialMaxData, float delicacy, byte dirGray,
            out List<float> fLoctions)
        {
            // iIndexs collects, per closed run, the position in differentialDatas of its strongest
            // value; fLoctions then gets one refined location per collected index, in the same
            // order.
            List<int> iIndexs = new List<int>();
            fLoctions = new List<float>();


            int iCount = differentialDatas.Length;
            // Same run detection as GetEdgeLocationSingle, plus a special rule for the first run.
            // Locations are not merged here.
            float item = differentialMaxData * delicacy;
            List<float> tems = new List<float>();

            // iIndex and iItem track the strongest absolute value of the run in progress; iItem
            // equal to float.MinValue marks that no run is open.
            int iIndex = 0;
            float iItem = float.MinValue;
            // bStart stays true until the first run closes, so only that run is tested against
            // dirGray.
            bool bStart = true;
            // The threshold test is strict, so with a largest difference of 0 nothing qualifies. A
            // run is only closed by a later sample at or below the threshold, so a run still open
            // at the last sample adds no index.
            for (int j = 0; j < iCount; j++)
            {
                ///未设置阀值，或符合设置阀值的数据预保存
                if (Math.Abs(differentialDatas[j]) > item)
                {
                    tems.Add(differentialDatas[j]);
                    // Strict comparison: among equal peaks in one run the first one is kept.
                    if (Math.Abs(differentialDatas[j]) > iItem)
                    {
                        iItem = Math.Abs(differentialDatas[j]);
                        iIndex = j;
                    }
                }
                ///如果当前变化数据不在阀值范围内，开始判断预保存的数据是否有效，同时清空预保存的数据继续下次循环
                else
                {
                    // With dirGray 0 a first run whose peak is negative is dropped, with dirGray 1
                    // one whose peak is positive; a first run of the other sign and every later
                    // run are kept. Example, dirGray 0 with peaks -8 then +6: only the +6 run is
                    // kept. bStart is cleared either way.
                    if (iItem != float.MinValue)
                    {
                        //如果为开始数据，且数据大于0且其间绝对数值大于设定值
                        if (bStart && dirGray == 0 && differentialDatas[iIndex] < 0)
                        {
                            bStart = false;
                        }
                        else if (bStart && dirGray == 1 && differentialDatas[iIndex] > 0)
                        {
                            bStart = false;
                        }
                        else
                        {
                            bStart = false;
                            iIndexs.Add(iIndex);
                        }
                    }
                    tems.Add(0);
                    // Resetting iItem closes the run; iIndex keeps its old value but is only read
                    // after a new run has overwritten it.
                    iItem = float.MinValue;
                }
            }

            if (iIndexs != null && iIndexs.Count != 0)
            {
                foreach (int index in iIndexs)
                {
                    List<float> datas = new List<float>();
                    // Same window rule as GetEdgeLocationSingle: index 0, index 1 and the last
                    // index get no sub-pixel fit.
                    if (index - 1 > 0 && index - 1 < differentialDatas.Length)
                        datas.Add(differentialDatas[index - 1]);
                    datas.Add(differentialDatas[index]);
                    if (index + 1 < differentialDatas.Length)
                        datas.Add(differentialDatas[index + 1]);
                    if (datas.Count == 3)
                    {
                        double value = 0;
                        // GetAkimaValueMin returns the turning point of the parabola through the
                        // three values, measured from the index-1 sample.
                        GetAkimaValueMin(datas, out value);
                        // The sign of the peak picks the direction of the positionOffsetValue
                        // shift: added for a negative difference, subtracted for a positive one.
                        if (datas[1] < 0)
                            fLoctions.Add((float)(index + value - 0.5 + positionOffsetValue));//定义在 1736.25 到 1736.75 之间为1736，上面方程求到的X0是另左边界为0的拟合函数，因此还要减掉0.5
                        else
                            fLoctions.Add((float)(index + value - 0.5 - positionOffsetValue));//定义在 1736.25 到 1736.75 之间为1736，上面方程求到的X0是另左边界为0的拟合函数，因此还要减掉0.5
                    }
                    else
                    {
                        // Without a full three-value window the bare index is used, with the same
                        // half-sample shift but no offset.
                        fLoctions.Add(index - 0.5f);
                    }
                }
            }
        }
        /// <summary>
        /// 自动求算指定区域中的线条
        /// </summary>
        /// <param name="pts4">四个顶点，第一个为起始点，第二个和第三个点与X Y轴平行，第四个点和第一个点与X Y轴平行</param>
        /// <param name="dirWidth">矩形分区方向，宽（半高）</param>
        /// <param name="sumPit">矩形分区数量</param>
        /// <param name="sourceBitmap">原始数据</param>
        private void DelectPointArea(PointF[] pts4, byte dirWidth, int sumPit, byte[,] sourceBitmap,
            out List<PointF> fLoction, byte dirGray, float sensitivity, byte maxGray, byte minGray, byte filterWidth, byte filterHeight, byte sharpValue)
        {
            // width and height are the lengths of the sides from pts4[0] to pts4[1] and from
            // pts4[0] to pts4[3]; the layout reads only those three vertices.
            float width = (float)Math.Sqrt((pts4[1].X - pts4[0].X) * (pts4[1].X - pts4[0].X)
                + (pts4[1].Y - pts4[0].Y) * (pts4[1].Y - pts4[0].Y));
            float height = (float)Math.Sqrt((pts4[0].X - pts4[3].X) * (pts4[0].X - pts4[3].X)
                + (pts4[0].Y - pts4[3].Y) * (pts4[0].Y - pts4[3].Y));

            // p1 and p2 are unit vectors along those sides: p1 steps along a profile, p2 steps
            // across the rows of a strip and from strip to strip.
            PointF p1 = new PointF((pts4[1].X - pts4[0].X) / width,
                                        (pts4[1].Y - pts4[0].Y) / width);
            PointF p2 = new PointF((pts4[3].X - pts4[0].X) / height,
                                            (pts4[3].Y - pts4[0].Y) / height);


            // Default layout: s3 = sumPit strips of s2 = dirWidth rows each, starting s4 =
            // height/sumPit apart along p2.
            int s4 = (int)(height / sumPit);

            int s3 = sumPit; int s2 = dirWidth;
            int s5 = 1;
            // s5 is how many dirWidth-deep strips fit into the height; dirWidth 0 counts as none
            // fitting.
            if (dirWidth != 0)
                s5 = (int)(height / dirWidth);
            else
                s5 = 0;
            // When none fit, one strip covers the whole height. Example: height 8, dirWidth 20
            // gives s5 = 0, so s2 = s4 = 8 and s3 = 1.
            if (s5 == 0)
            {
                s2 = (int)height;
                s3 = 1;
                s4 = (int)height;
            }
            else
            {
                // When fewer fit than requested, strips are laid edge to edge. Example: height
                // 100, sumPit 10, dirWidth 20 gives s5 = 5, so five strips 20 apart; with dirWidth
                // 5, s5 = 20 keeps ten 5-row strips 10 apart.
                if (s5 < sumPit)
                {
                    s4 = dirWidth;
                    s3 = s5;
                }
            }


            float[,] s1 = null;
            byte[,] tem = null;

            float[,] tem1 = null;
            float[,] tem2 = null;
            float[] tem3 = null;
            float[] tem8 = null;
            // fLoction gets at most one point per strip, in strip order; a skipped strip adds
            // nothing.
            fLoction = new List<PointF>();

            float minGray1, maxGray1, sumMinGray;
            List<float> loctions = null;
            // The loop is bounded by both a < height and the strip count i < s3, so no more than
            // s3 strips are read.
            for (int a = 0, i = 0; a < height && i < s3; a += s4, i++)
            {
                // pk3 is the strip's first corner, a units along p2 from pts4[0].
                PointF pk3 = pts4[0];
                pk3.X += a * p2.X;
                pk3.Y += a * p2.Y;

                float offsetValue = 0;
                // Both the nearest-pixel and the bilinear path sample s2 rows per strip.
                if (bDLineInterpolation == false)
                {
                    // Nearest-pixel path: tem gets s2 rows by (int)width columns of whole-pixel
                    // values.
                    GetByteSource(sourceBitmap,
                    pk3,
                    p1,
                    width,
                    p2,
                    s2,
                    out tem, out tem1, out tem2);
                    ProjectionDatas(tem, filterWidth, minGray, maxGray, out tem3, out maxGray1, out minGray1);
                }
                else
                {    //双线差值
                    GetByteSource(sourceBitmap,
                        pk3,
                        p1,
                        width,
                        p2,
                        s2,
                        out s1);
                    ProjectionDatas(s1, filterWidth, minGray, maxGray, out tem3, out maxGray1, out minGray1);
                }

                // A strip whose clamped profile spans fewer than filterHeight gray levels is
                // skipped as too flat.
                if (maxGray1 - minGray1 < filterHeight)
                    continue;
                offsetValue = 0;

                // sumMinGray receives the largest absolute difference; below sharpValue no edge in
                // the strip is steep enough and the strip is skipped.
                DifferentialDatas(tem3, dirGray, out tem8, out sumMinGray);
                //找边

                if (sumMinGray < sharpValue)
                    continue;

                // sensitivity is the fraction of that largest difference a run must exceed to
                // count.
                GetEdgeLocationSingle(tem3, tem8, sumMinGray, sensitivity, out loctions);
                // Only the first location is used. GetEdgeLocationSingle reduces its list to at
                // most one value.
                if (loctions != null && loctions.Count != 0)
                {
                    // The location is measured along p1 from pk3, and the point sits on the
                    // strip's middle row, s2/2 along p2. The nearest-pixel branch truncates pk3 to
                    // whole pixels before adding these offsets.
                    if (bDLineInterpolation)
                        fLoction.Add(new PointF(pk3.X + p1.X * (loctions[0] + offsetValue) + p2.X * s2 / 2, pk3.Y + p1.Y * (loctions[0] + offsetValue) + p2.Y * s2 / 2));
                    else
                        fLoction.Add(new PointF((int)pk3.X + p1.X * (loctions[0] + offsetValue) + p2.X * s2 / 2, (int)pk3.Y + p1.Y * (loctions[0] + offsetValue) + p2.Y * s2 / 2));
                }
            }
        }

        private void DelectPointArea(PointF midPoint, float radius1, float radius2, int sumPit, byte[,] sourceBitmap, byte dirWidth,
            out List<PointF> fLoction, byte dirGray, float sensitivity, byte maxGray, byte minGray, byte filterWidth, byte filterHeight, byte sharpValue)
        {
            float startAngle = 0;
            float sweepAngle = 360;

            // Rays are spaced 360/sumPit degrees apart; sumPit 8 gives rays at 0, 45, up to 315
            // degrees, and i = 360 ends the loop.
            float itemAngle = 360f / sumPit;
            // Both ray ends start on the horizontal line through midPoint, radius1 and radius2 to
            // the right of it.
            PointF inner = new PointF(midPoint.X + radius1, midPoint.Y);
            PointF external = new PointF(midPoint.X + radius2, midPoint.Y);

            fLoction = new List<PointF>();
            for (float i = startAngle; i < sweepAngle; i += itemAngle)
            {
                List<PointF> points1 = null;
                // Each ray is handed to the two-point overload with the same filter settings; its
                // points are appended in ray order.
                DelectPointArea(new PointF[] { inner, external },
                    dirWidth, sourceBitmap, out points1, dirGray, sensitivity, maxGray, minGray, filterWidth, filterHeight, sharpValue);

                // The angle passed to VectorRotate is the step converted from degrees to radians
                // and negated; both ends use the same centre and angle.
                inner = VectorRotate(midPoint, inner, -(float)(itemAngle / 180 * Math.PI));
                external = VectorRotate(midPoint, external, -(float)(itemAngle / 180 * Math.PI));
                if (points1 != null && points1.Count != 0)
                {
                    fLoction.AddRange(points1.ToArray());
                }
            }
        }

        /// <param name="midPoint">圆弧开始半径的中心点</param>
        /// <param name="radius1">内圈半径</param>
        /// <param name="radius2">外圈半径</param>
        /// <param name="temStart">开始角度</param>
        /// <param name="temSweep">扇形角度</param>
        /// <param name="sumPit">扇形分割的个数</param>
        /// <param name="sourceBitmap">原始数据</param>
        private void DelectPointArea(PointF midPoint, float radius1, float radius2, float temStart, float temSweep,
            int sumPit, byte[,] sourceBitmap, byte dirWidth, out List<PointF> fLoction,
            byte dirGray, float sensitivity, byte maxGray, byte minGray, byte filterWidth, byte filterHeight, byte sharpValue)
        {
            // startAngle holds the end of the sweep, temStart + temSweep.
            float startAngle = temStart + temSweep;
            float itemAngle = temSweep / sumPit;

            PointF inner = new PointF(midPoint.X + radius1, midPoint.Y);
            PointF external = new PointF(midPoint.X + radius2, midPoint.Y);

            // Before the loop both ends are turned to temStart, with the same negated-radian
            // convention as each later step.
            inner = VectorRotate(midPoint, inner, -(float)(temStart / 180 * Math.PI));
            external = VectorRotate(midPoint, external, -(float)(temStart / 180 * Math.PI));


            fLoction = new List<PointF>();
            // The end angle itself is not sampled: temStart 30, temSweep 90, sumPit 3 gives rays
            // at 30, 60 and 90 degrees, and i = 120 ends the loop.
            for (float i = temStart; i < startAngle; i += itemAngle)
            {
                List<PointF> points1 = null;
                DelectPointArea(new PointF[] { inner, external },
                    dirWidth, sourceBitmap, out points1, dirGray, sensitivity, maxGray, minGray, filterWidth, filterHeight, sharpValue);
                inner = VectorRotate(midPoint, inner, -(float)(itemAngle / 180 * Math.PI));
                external = VectorRotate(midPoint, external, -(float)(itemAngle / 180 * Math.PI));
                if (points1 != null && points1.Count != 0)
                {
                    fLoction.AddRange(points1.ToArray());
                }
            }
        }

        /// <summary>
        /// 求找边的值
        /// </summary>
        /// <param name="grayDatas">原始值</param>
        /// <param name="differentialDatas">差分值</param>
        /// <param name="differentialMaxData">差分最大值</param>
        /// <param name="delicacy">找边计算精度</param>
        /// <param name="fLoctions">索引列</param>
        private void GetEdgeLocationSingle(float[] grayDatas, float[] differentialDatas, float differentialMaxData,
            float delicacy, out List<float> fLoctions)
        {
            // Runs are found as in GetEdgeLocationTwo, but every closed run is kept with no
            // first-run test, and the list is then cut to one location.
            List<int> iIndexs = new List<int>();
            fLoctions = new List<float>();

            int iCount = differentialDatas.Length;
            float item = differentialMaxData * delicacy;
            List<float> tems = new List<float>();

            int iIndex = 0;
            float iItem = float.MinValue;
            // As in GetEdgeLocationTwo, a run still open at the last sample is never closed and
            // adds nothing.
            for (int j = 0; j < iCount; j++)
            {
                ///未设置阀值，或符合设置阀值的数据预保存
                if (Math.Abs(differentialDatas[j]) > item)
                {
                    tems.Add(differentialDatas[j]);
                    if (Math.Abs(differentialDatas[j]) > iItem)
                    {
                        iItem = Math.Abs(differentialDatas[j]);
                        iIndex = j;
                    }
                }
                ///如果当前变化数据不在阀值范围内，开始判断预保存的数据是否有效，同时清空预保存的数据继续下次循环
                else
                {
                    if (iItem != float.MinValue)
                    {
                        iIndexs.Add(iIndex);
                    }
                    tems.Add(0);
                    iItem = float.MinValue;
                }
            }

            if (iIndexs != null && iIndexs.Count != 0)
            {
                foreach (int index in iIndexs)
                {
                    List<float> datas = new List<float>();
                    if (index - 1 > 0 && index - 1 < differentialDatas.Length)
                        datas.Add(differentialDatas[index - 1]);
                    datas.Add(differentialDatas[index]);
                    if (index + 1 < differentialDatas.Length)
                        datas.Add(differentialDatas[index + 1]);
                    if (datas.Count == 3)
                    {
                        double value = 0;
                        // Same three-point parabola refinement and sign-dependent
                        // positionOffsetValue shift as in GetEdgeLocationTwo.
                        GetAkimaValueMin(datas, out value);
                        if (datas[1] < 0)
                            fLoctions.Add((float)(index + value - 0.5 + positionOffsetValue));//定义在 1736.25 到 1736.75 之间为1736，上面方程求到的X0是另左边界为0的拟合函数，因此还要减掉0.5
                        else
                            fLoctions.Add((float)(index + value - 0.5 - positionOffsetValue));//定义在 1736.25 到 1736.75 之间为1736，上面方程求到的X0是另左边界为0的拟合函数，因此还要减掉0.5
                    }
                    else
                    {
                        fLoctions.Add(index - 0.5f);
                    }
                }
                //相邻两点差值小于5像素时取两点中间值，否则只取前点
                if (fLoctions.Count > 1)
                {
                    // With three or more locations, if the second gap is both smaller than the
                    // first and under 5, the midpoint of the second and third is kept. Example
                    // [10, 30, 33]: gaps 20 and 3 give 31.5.
                    if (fLoctions.Count > 2 && fLoctions[1] - fLoctions[0] > fLoctions[2] - fLoctions[1] && fLoctions[2] - fLoctions[1] < 5)
                    {
                        var mid = (fLoctions[1] + fLoctions[2]) / 2;
                        fLoctions.Clear();
                        fLoctions.Add(mid);
                    }
                    else if (fLoctions[1] - fLoctions[0] < 5)
                    {
                        // Otherwise a first gap under 5 keeps the midpoint of the first two.
                        // Example [10, 12, 40] gives 11.
                        var mid = (fLoctions[0] + fLoctions[1]) / 2;
                        fLoctions.Clear();
                        fLoctions.Add(mid);
                    }
                    else
                    {
                        // Otherwise only the first location survives. Example [10, 20, 50] gives
                        // 10.
                        var value1 = fLoctions[0];
                        fLoctions.Clear();
                        fLoctions.Add(value1);

                    }
                }
            }

        }

        /// <summary>
        /// 差分数据
        /// </summary>
        /// <param name="sourceDatas">原数据</param>
        /// <param name="dirType">查找方向0为白到黑,1为黑到白</param>
        /// <param name="datas">差分数据</param>
        /// <param name="maxData">差分最大值</param>
        private void DifferentialDatas(float[] sourceDatas, byte dirType, out float[] datas, out float maxData)
        {
            // Entry i is sourceDatas[i+1] - sourceDatas[i], so datas has one entry fewer than the
            // profile.
            datas = new float[sourceDatas.Length - 1];
            // maxData ends as the largest absolute difference; it stays float.MinValue for a
            // one-sample profile.
            maxData = float.MinValue;
            for (int i = 0; i < sourceDatas.Length - 1; i++)
            {
                datas[i] = sourceDatas[i + 1] - sourceDatas[i];
                // dirType 1 keeps only falls by zeroing positive changes, and dirType 0 keeps only
                // rises; any other value keeps both. Example [10, 10, 50, 50]: dirType 0 gives [0,
                // 40, 0] with maxData 40, and dirType 1 gives all zeros with maxData 0.
                switch (dirType)
                {
                    case 1:
                        if (datas[i] > 0) datas[i] = 0;
                        break;
                    case 0:
                        if (datas[i] < 0) datas[i] = 0;
                        break;
                }
                if (Math.Abs(datas[i]) > maxData)
                {
                    maxData = Math.Abs(datas[i]);
                }
            }
        }

        /// <summary>
        /// 投影数据
        /// </summary>
        /// <param name="sourceBit">原数据</param>
        /// <param name="datas">投影数据</param>
        /// <param name="maxData">绝对投影数据最大值</param>
        private void ProjectionDatas(byte[,] sourceBit, byte filterWidth, byte minGray, byte maxGray,
            out float[] datas, out float maxData, out float minData)
        {
            // Dimension 0 holds rows and dimension 1 columns, so datas gets one value per column:
            // that column's mean over all sampled rows.
            int width = sourceBit.GetLength(1);
            int height = sourceBit.GetLength(0);
            datas = new float[width];

            maxData = float.MinValue;
            minData = float.MaxValue;
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    datas[i] += sourceBit[j, i];
                }
                // The average is clamped into [minGray, maxGray] before max and min are taken, so
                // the range check in the caller sees clamped values.
                datas[i] /= height;

                if (datas[i] < minGray)
                    datas[i] = minGray;
                if (datas[i] > maxGray)
                    datas[i] = maxGray;
                if (datas[i] > maxData)
                    maxData = datas[i];

                if (datas[i] < minData)
                    minData = datas[i];
            }

            // Smoothing runs only for filterWidth 3 or more, using temRange neighbours on each
            // side; filterWidth 5 gives 2.
            if (filterWidth != 0 && filterWidth > 2)
            {
                // Only maxData is recomputed after smoothing, as the largest absolute smoothed
                // value; minData keeps the clamped, unsmoothed minimum.
                maxData = float.MinValue;
                //滤波处理
                float[] temdDatas = new float[datas.Length];

                int temRange = (filterWidth - 1) / 2;
                // Each output reads only unsmoothed values, because results go to temdDatas until
                // the loop ends.
                for (int z = 0; z < datas.Length; z++)
                {
                    float temValue = datas[z];
                    float leftTem = 0;
                    bool bLeftError = false;
                    bool bRightError = false;
                    //判断向右（+）判断距离
                    for (int z1 = z + 1; z1 <= z + temRange; z1++)
                    {
                        // The rightward walk stops at the last index without using it. leftTem
                        // becomes the mean of the neighbours gathered before that point, or 0 if
                        // none were gathered.
                        if (z1 > 0 && z1 < datas.Length - 1)
                        {
                            leftTem += datas[z1];
                        }
                        else
                        {
                            if (z1 - z - 1 == 0)
                            {
                                break;
                            }
                            else
                            {
                                leftTem = leftTem / (z1 - z - 1);
                                bLeftError = true;
                            }
                            break;
                        }
                    }
                    if (bLeftError == false)
                        leftTem = leftTem / temRange;

                    float rightTem = 0;
                    //判断向左（-）判断距离
                    for (int z2 = z - 1; z2 >= z - temRange; z2--)
                    {
                        // The leftward walk stops at index 0 without using it, so index 0 never
                        // serves as a neighbour. Example with filterWidth 5 and z = 2: only index
                        // 1 is gathered, so rightTem is d1 alone.
                        if (z2 > 0 && z2 < datas.Length - 1)
                        {
                            rightTem += datas[z2];
                        }
                        else
                        {
                            if (z - 1 - z2 == 0)
                            {
                                break;
                            }
                            else
                            {
                                rightTem = rightTem / (z - 1 - z2);
                                bRightError = true;
                            }
                            break;
                        }
                    }
                    if (bRightError == false)
                        rightTem = rightTem / temRange;

                    // A side whose mean is 0 drops out and the sample is averaged with the other
                    // side only. Example with filterWidth 5 and z = 1: the leftward walk stops at
                    // once, rightTem is 0, and the result is (d1 + (d2 + d3)/2) / 2.
                    if (rightTem == 0)
                        temValue = (temValue + leftTem) / 2;
                    else if (leftTem == 0)
                        temValue = (temValue + rightTem) / 2;
                    else if (rightTem != 0 && leftTem != 0)
                        temValue = (temValue + rightTem + leftTem) / 3;

                    temdDatas[z] = temValue;

                    if (Math.Abs(temValue) > maxData)
                        maxData = Math.Abs(temValue);
                }

                datas = temdDatas;
            }
        }
        /// <summary>
        /// Same projection, clamping and smoothing as the byte overload, applied to the float
        /// samples of the bilinear path.
        /// </summary>
        private void ProjectionDatas(float[,] sourceBit, byte filterWidth, byte minGray, byte maxGray,
            out float[] datas, out float maxData, out float minData)
        {
            int width = sourceBit.GetLength(1);
            int height = sourceBit.GetLength(0);
            datas = new float[width];

            maxData = float.MinValue;
            minData = float.MaxValue;
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    datas[i] += sourceBit[j, i];
                }
                datas[i] /= height;

                if (datas[i] < minGray)
                    datas[i] = minGray;
                if (datas[i] > maxGray)
                    datas[i] = maxGray;
                if (datas[i] > maxData)
                    maxData = datas[i];

                if (datas[i] < minData)
                    minData = datas[i];
            }

            if (filterWidth != 0 && filterWidth > 2)
            {
                maxData = float.MinValue;
                //滤波处理
                float[] temdDatas = new float[datas.Length];

                int temRange = (filterWidth - 1) / 2;
                for (int z = 0; z < datas.Length; z++)
                {
                    float temValue = datas[z];
                    float leftTem = 0;
                    bool bLeftError = false;
                    bool bRightError = false;
                    //判断向右（+）判断距离
                    for (int z1 = z + 1; z1 <= z + temRange; z1++)
                    {
                        if (z1 > 0 && z1 < datas.Length - 1)
                        {
                            leftTem += datas[z1];
                        }
                        else
                        {
                            if (z1 - z - 1 == 0)
                            {
                                break;
                            }
                            else
                            {
                                leftTem = leftTem / (z1 - z - 1);
                                bLeftError = true;
                            }
                            break;
                        }
                    }
                    if (bLeftError == false)
                        leftTem = leftTem / temRange;

                    float rightTem = 0;
                    //判断向左（-）判断距离
                    for (int z2 = z - 1; z2 >= z - temRange; z2--)
                    {
                        if (z2 > 0 && z2 < datas.Length - 1)
                        {
                            rightTem += datas[z2];
                        }
                        else
                        {
                            if (z - 1 - z2 == 0)
                            {
                                break;
                            }
                            else
                            {
                                rightTem = rightTem / (z - 1 - z2);
                                bRightError = true;
                            }
                            break;
                        }
                    }
                    if (bRightError == false)
                        rightTem = rightTem / temRange;

                    if (rightTem == 0)
                        temValue = (temValue + leftTem) / 2;
                    else if (leftTem == 0)
                        temValue = (temValue + rightTem) / 2;
                    else if (rightTem != 0 && leftTem != 0)
                        temValue = (temValue + rightTem + leftTem) / 3;

                    temdDatas[z] = temValue;

                    if (Math.Abs(temValue) > maxData)
                        maxData = Math.Abs(temValue);
                }

                datas = temdDatas;
            }
        }

        /// <summary>
        /// 获取矩形范围内采集区域的直线上的像素值
        /// </summary>
        /// <param name="sourceBitmap">原数据</param>
        /// <param name="pt0">起始点</param>
        /// <param name="pk1">分配方向</param>
        /// <param name="w">分配方向上数据宽度</param>
        /// <param name="pk2">垂直方向</param>
        /// <param name="h">垂直 宽度</param>
        private void GetByteSource(byte[,] sourceBitmap, PointF pt0, PointF pk1, float w, PointF pk2, float h, out byte[,] newBit, out float[,] offsetX, out float[,] offsetY)
        {
            // Outputs are [row, column] with (int)h rows and (int)w columns; entry [j, i] comes
            // from the point pt0 + i*pk1 + j*pk2.
            newBit = new byte[(int)h, (int)w];
            offsetX = new float[(int)h, (int)w];
            offsetY = new float[(int)h, (int)w];

            int maxPkW = (int)w;
            int maxPkH = (int)h;
            byte itb = 0;
            PointF pt1 = new PointF();
            int startX = 0;
            int startY = 0;
            for (int i = 0; i < maxPkW; i++)
            {
                // Each column restarts exactly from pt0 along pk1, so the repeated pk2 additions
                // only build up within one column.
                pt1.X = pt0.X + i * pk1.X;
                pt1.Y = pt0.Y + i * pk1.Y;
                for (int j = 0; j < maxPkH; j++)
                {
                    // Casting truncates toward zero, which for non-negative coordinates picks the
                    // pixel at or before the point; offsetX and offsetY keep the remaining
                    // fraction. sourceBitmap is indexed [y, x], and every sampled point must lie
                    // inside it or the array access throws.
                    startY = (int)pt1.Y;
                    startX = (int)pt1.X;
                    itb = sourceBitmap[startY, startX];
                    newBit[j, i] = itb;
                    offsetX[j, i] = pt1.X - startX;
                    offsetY[j, i] = pt1.Y - startY;
                    pt1.X += pk2.X;
                    pt1.Y += pk2.Y;
                }
            }
        }
        private void GetByteSource(byte[,] sourceBitmap, PointF pt0, PointF pk1, float w, PointF pk2, float h, out float[,] newBit)
        {
            // Same sampling grid as the other overload, but each value is a bilinear blend of four
            // pixels.
            newBit = new float[(int)h, (int)w];

            int maxPkW = (int)w;
            int maxPkH = (int)h;

            float floatValue;
            int startX = 0;
            int startY = 0;
            float offX = 0;
            float offY = 0;
            byte d1, d2, d3, d4;

            byte itb = 0;
            PointF pt1 = new PointF();
            for (int i = 0; i < maxPkW; i++)
            {
                pt1.X = pt0.X + i * pk1.X;
                pt1.Y = pt0.Y + i * pk1.Y;
                for (int j = 0; j < maxPkH; j++)
                {
                    startX = (int)pt1.X;
                    startY = (int)pt1.Y;
                    offX = pt1.X - startX;
                    offY = pt1.Y - startY;
                    // The corners include x+1 and y+1, so every sampled point must sit at least
                    // one pixel inside the right and bottom edges.
                    d1 = sourceBitmap[startY, startX];
                    d2 = sourceBitmap[startY, startX + 1];
                    d3 = sourceBitmap[startY + 1, startX];
                    d4 = sourceBitmap[startY + 1, startX + 1];
                    // Example: offX 0.25, offY 0, d1 100, d2 200 gives 0.75*100 + 0.25*200 = 125.
                    floatValue = (1 - offX) * (1 - offY) * d1 + offX * (1 - offY) * d2 + (1 - offX) * offY * d3 + offX * offY * d4;

                    // Values are rounded to one decimal place.
                    newBit[j, i] = (float)Math.Round(floatValue, 1);

                    pt1.X += pk2.X;
                    pt1.Y += pk2.Y;
                }
            }
        }
        /// <summary>
        /// Returns the x where s1*x + s2*x² has zero slope, -s1/(2*s2); a curvature within 1e-7 of
        /// zero returns 0.
        /// </summary>
        private double GetXValue(double s2, double s1)
        {
            if (s2 == 0 || Math.Abs(s2) < 0.0000001)
                return 0;
            else
                return -s1 / (2.0 * s2);
        }
        /// <summary>
        /// Treats the three values as samples at x = 0, 1 and 2 and returns the x of the fitted
        /// curve's turning point, counted from the first value.
        /// </summary>
        private void GetAkimaValueMin(List<float> value1, out double minIndex)
        {
            var coef = new double[5];
            minIndex = 0;
            double[] value = new double[value1.Count];
            for (int i = 0; i < value1.Count; i++)
            {
                // Inputs are rounded to three decimals before fitting.
                value[i] = Math.Round(value1[i], 3);
            }

            // With n = 3, xStep 1 and t 0.5, segment 0 is chosen and the end slopes are extended
            // linearly, so both Akima weights come out equal. The coefficients then reduce to the
            // parabola through the three points, with coef[3] = 0.
            GetValueAkima(3, 0, 1, value, 0.5, ref coef, -1);


            // Example [1, 3, 2]: coef[1] = 3.5 and coef[2] = -1.5, so the turning point is 3.5/3,
            // about 1.167, just past the middle sample toward the larger neighbour.
            var tem = GetXValue(coef[2], coef[1]);

            minIndex += tem;

        }

        /// <summary>
        /// 求指定位置的AKIMA插值
        /// </summary>
        /// <param name="n">插值数据</param>
        /// <param name="x0">起始值</param>
        /// <param name="xStep">步距</param>
        /// <param name="y">数据集</param>
        /// <param name="t">插值点</param>
        /// <param name="s">系数</param>
        /// <param name="k">起始位置</param>
        /// <returns>指定点的Akima插值</returns>
        private double GetValueAkima(int n, double x0, double xStep, double[] y, double t, ref double[] s, int k)
        {
            // Works on the uniform grid x0 + i*xStep. For two or more points, s[0] to s[3] are the
            // coefficients of one segment in the offset from its left node, and s[4] is its value
            // at t when k is negative; a non-negative k selects segment k and leaves s[4] at 0.
            int i, j, m;
            double[] p = new double[5];
            s[4] = 0;
            s[0] = 0;
            s[1] = 0;
            s[2] = 0;
            s[3] = 0;
            // With fewer than three points: none gives all zeros, one gives a constant, and two
            // give the straight line through them.
            if (n < 1)
                return s[4];
            else if (n == 1)
            {
                s[0] = y[0];
                s[4] = y[0];
                return s[4];
            }
            else if (n == 2)
            {
                s[0] = y[0];
                s[1] = (y[1] - y[0]) / xStep;
                if (k < 0)
                    s[4] = (y[1] * (t - x0) - y[0] * (t - x0 - xStep)) / xStep;
                return s[4];
            }
            else
            {
                if (k < 0)
                {
                    // t at or before the second node uses the first segment, and t at or past the
                    // last node uses the final one; otherwise a bisection over node numbers finds
                    // the segment holding t.
                    if (t <= x0 + xStep)
                        i = 0;
                    else if (t >= x0 + (n - 1) * xStep)
                        i = n - 2;
                    else
                    {
                        i = 1;
                        j = n;
                        while (i - j != 1 && i - j != -1)
                        {
                            m = (i + j) / 2;
                            if (t < x0 + (m - 1) * xStep) j = m; else i = m;
                        }
                        i--;
                    }
                }
                else
                    i = k;
                // i is clamped so that y[i+1] exists.
                if (i >= n - 1) i = n - 2;
                // p[2] is the chosen segment's slope; p[0] and p[1] are the two slopes before it,
                // and p[3] and p[4] the two after it.
                p[2] = (y[i + 1] - y[i]) / xStep;
                // A neighbour slope that would fall outside the data is extended linearly as
                // 2*near - far.
                if (n == 3)
                {
                    if (i == 0)
                    {
                        p[3] = (y[2] - y[1]) / xStep;
                        p[4] = 2 * p[3] - p[2];
                        p[1] = 2 * p[2] - p[3];
                        p[0] = 2 * p[1] - p[2];
                    }
                    else
                    {
                        p[1] = (y[1] - y[0]) / xStep;
                        p[0] = 2 * p[1] - p[2];
                        p[3] = 2 * p[2] - p[1];
                        p[4] = 2 * p[3] - p[2];
                    }
                }
                else
                {
                    if (i <= 1)
                    {
                        p[3] = (y[i + 2] - y[i + 1]) / xStep;
                        if (i == 1)
                        {
                            p[1] = (y[1] - y[0]) / xStep;
                            p[0] = 2 * p[1] - p[2];
                            if (n == 4) p[4] = 2 * p[3] - p[2]; else p[4] = (y[4] - y[3]) / xStep;
                        }
                        else
                        {
                            p[1] = 2 * p[2] - p[3];
                            p[0] = 2 * p[1] - p[2];
                            p[4] = (y[3] - y[2]) / xStep;
                        }
                    }
                    else if (i >= n - 3)
                    {
                        p[1] = (y[i] - y[i - 1]) / xStep;
                        if (i == n - 3)
                        {
                            p[3] = (y[n - 1] - y[n - 2]) / xStep;
                            p[4] = 2 * p[3] - p[2];
                            if (n == 4) p[0] = 2 * p[1] - p[2]; else p[0] = (y[i - 1] - y[i - 2]) / xStep;
                        }
                        else
                        {
                            p[3] = 2 * p[2] - p[1];
                            p[4] = 2 * p[3] - p[2];
                            p[0] = (y[i - 1] - y[i - 2]) / xStep;
                        }
                    }
                    else
                    {
                        p[1] = (y[i] - y[i - 1]) / xStep;
                        p[0] = (y[i - 1] - y[i - 2]) / xStep;
                        p[3] = (y[i + 2] - y[i + 1]) / xStep;
                        p[4] = (y[i + 3] - y[i + 2]) / xStep;
                    }
                }
                // The tangent at the left node weights the two slopes beside it by the opposite
                // slope differences. The s + 1 == 1 tests treat both weights as zero when they
                // vanish next to 1 in double precision, and the plain average is used instead.
                s[0] = Math.Abs(p[3] - p[2]);
                s[1] = Math.Abs(p[0] - p[1]);
                double p32;
                if (s[0] + 1 == 1 && s[1] + 1 == 1)
                    p32 = (p[1] + p[2]) / 2.0;
                else
                    p32 = (s[0] * p[1] + s[1] * p[2]) / (s[0] + s[1]);
                // Same rule for the tangent at the right node.
                s[0] = Math.Abs(p[3] - p[4]);
                s[1] = Math.Abs(p[2] - p[1]);
                double p43;
                if (s[0] + 1 == 1 && s[1] + 1 == 1)
                    p43 = (p[2] + p[3]) / 2.0;
                else
                    p43 = (s[0] * p[2] + s[1] * p[3]) / (s[0] + s[1]);
                // Cubic coefficients come from the node value, the two tangents and the segment
                // slope; s[3] briefly holds xStep before taking its final value.
                s[0] = y[i];
                s[1] = p32;
                s[3] = xStep;
                s[2] = (3 * p[2] - 2 * p32 - p43) / s[3];
                s[3] = (p43 + p32 - 2 * p[2]) / (s[3] * s[3]);
                if (k < 0)
                {
                    // p32 is reused as the offset of t from the segment's left node.
                    p32 = t - (x0 + i * xStep);
                    s[4] = s[0] + s[1] * p32 + s[2] * p32 * p32 + s[3] * p32 * p32 * p32;
                }
                return s[4];
            }
        }
    
        /// <summary>
        /// 创建矩形范围内的寻边点
        /// </summary>
        /// <param name="rectSearch">采集信息</param>
        private bool CreatDelectArceLevelEdge(DelectType type, RectSearch rectSearch)
        {
            // res is set to true after any search, so the method only returns true.
            bool res = false;
            ///处理区域原始图像数据
            byte[,] sourceBitmap = null;
            RectangleF rect = rectSearch.RectSearchArce;
            // The search rectangle is truncated to whole pixels before cropping.
            Rectangle rect1 = new Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
            sourceBitmap = outlineSearch0.CutImageBit(usedSourceBitmap, rect1.X, rect1.Y, rect1.Width, rect1.Height);


            ///处理过后的数据
            LevelEdge[] levelEdges = null;
            //点range
            Rectangle[] rs = new Rectangle[1];
            // The range given to the searcher covers the whole cropped image in its own
            // coordinates, starting at 0,0.
            rs[0] = new Rectangle(0, 0, rect1.Width, rect1.Height);
            // UsedModeType -1, 0 and 1 select outlineSearch0, outlineSearch1 and outlineSearch2;
            // any other value runs no search and stores null in AllLeveEdge.
            switch (rectSearch.UsedModeType + 1)
            {
                case 0:
                    ///计算算法
                    outlineSearch0.InitializationLevelEdge(sourceBitmap, rectSearch.LevelValue,
                        rectSearch.LimitValue,
                        rectSearch.BUseAngle, rectSearch.StatAngle, rectSearch.EndAngle, rectSearch.StepAngle, rectSearch.FilterValue,
                         rectSearch.BUseBinaryData, rectSearch.BReverseData, rs, out levelEdges);
                    break;
                case 1:
                    ///计算算法
                    outlineSearch1.InitializationLevelEdge(sourceBitmap, rectSearch.LevelValue,
                        rectSearch.LimitValue,
                        rectSearch.BUseAngle, rectSearch.StatAngle, rectSearch.EndAngle, rectSearch.StepAngle, rectSearch.FilterValue,
                        rectSearch.BUseBinaryData, rectSearch.BReverseData, rs, out levelEdges);
                    break;
                case 2:
                    ///计算算法
                    outlineSearch2.InitializationLevelEdge(sourceBitmap, rectSearch.LevelValue,
                        rectSearch.LimitValue,
                        rectSearch.BUseAngle, rectSearch.StatAngle, rectSearch.EndAngle, rectSearch.StepAngle, rectSearch.FilterValue,
                         rectSearch.BUseBinaryData, rectSearch.BReverseData, rs, out levelEdges);
                    break;
            }

            rectSearch.AllLeveEdge = levelEdges;
            res = true;
            // DelectOver is raised only when a handler is attached; it receives the search object,
            // the current axis values, a null list and 0.
            if (DelectOver != null)
            {
                DelectOver(rectSearch, 
                    axisX, axisY, axisZ,
                    null,
                    0, type);
            }
            return res;
        }

        /// <summary>
        /// 根据已知的直线求它一定比例范围内的点，根据这些点再重新求出直线，经过循环处理
        /// </summary>
        /// <param name="line2">已知的直线两个点</param>
        /// <param name="keepCount">保留的比例</param>
        /// <param name="pts">当前点集中所有点</param>
        /// <param name="temN">偏离最大值小的集合</param>
        public void DeleteDifferentPoint(PointF[] line2, PointF[] pts, float keepCount, float minCount, out List<PointF> temN)
        {
            float maxL = float.MinValue;
            float minL = float.MaxValue;

            // countMax and countMin are truncated shares of the input: 100 points with keepCount
            // 0.8 and minCount 0.5 give 80 and 50.
            int countMax = (int)(pts.Length * keepCount);
            int countMin = (int)(pts.Length * minCount);

            float L = 0;
            foreach (PointF p in pts)
            {
                L = (float)PointLineDistance(p, line2[0], line2[1]);
                if (L > maxL) maxL = L; if (L < minL) minL = L;
            }

            temN = new List<PointF>();
            // If the point distances to the line span less than 0.1, all points are returned
            // unchanged.
            if (maxL - minL < 0.1)
            {
                temN.AddRange(pts);
                return;
            }
            // tem is the set still being narrowed; temN is the candidate set and the result.
            List<PointF> tem = new List<PointF>();

            tem.AddRange(pts);
            bool sta = true;
            int i = 0;
            do
            {
                i++;
                // Each pass sets the cut to the middle of the current distance range and keeps
                // points of tem strictly closer than it.
                maxL = (maxL - minL) / 2 + minL;
                // If this return is taken, temN still holds the previous pass's set.
                if (maxL < minL)
                {
                    return;
                }
                temN.Clear();
                foreach (PointF p in tem)
                {
                    L = (float)PointLineDistance(p, line2[0], line2[1]);
                    if (L < maxL)
                        temN.Add(p);
                }
                // Over countMax kept: the line is refitted from the kept points, the range is
                // widened by the previous set's distances to the new line, and the kept points
                // become the set to narrow.
                if (temN.Count > countMax)
                {
                    line2 = MorePointToLine(temN.ToArray());

                    foreach (PointF p in tem)
                    {
                        L = (float)PointLineDistance(p, line2[0], line2[1]);
                        if (L > maxL) maxL = L; if (L < minL) minL = L;
                    }

                    tem.Clear();
                    tem.AddRange(temN);
                }
                else
                {
                    // Between countMin and countMax kept: this set is the result.
                    if (temN.Count > countMin)
                    {
                        sta = false;
                    }
                    else
                    {
                        // Too few kept: the cut is doubled and applied to all original points
                        // against the current line, and the loop ends. Example: 40 of 100 survive
                        // with countMin 50, so the doubled cut recollects from the full set.
                        maxL *= 2;
                        temN.Clear();
                        foreach (PointF p in pts)
                        {
                            L = (float)PointLineDistance(p, line2[0], line2[1]);
                            if (L < maxL)
                                temN.Add(p);
                        }
                        sta = false;
                    }
                }
            } while (temN.Count > countMax && maxL > minL && sta && i < 100);
        }

        /// <summary>
        /// 根据已知的圆求它一定比例范围内的点，根据这些点再重新求出圆，经过循环处理
        /// </summary>
        /// <param name="midPoint">已知圆的圆心</param>
        /// <param name="r">已知圆的半径</param>
        /// <param name="keepCount">保留的比例</param>
        /// <param name="pts">当前点集中所有点</param>
        /// <param name="temN">偏离最大值小的集合</param>
        public void DeleteDifferentPoint(PointF midPoint, float r, PointF[] pts, float keepCount, float minCount, out List<PointF> temN)
        {
            // Same trimming as the line overload, with a point's distance taken as the gap between
            // its distance from midPoint and r.
            float maxL = float.MinValue;
            float minL = float.MaxValue;

            int countMax = (int)(pts.Length * keepCount);
            int countMin = (int)(pts.Length * minCount);

            float L = 0;
            foreach (PointF p in pts)
            {
                L = (float)Math.Abs(Math.Sqrt((midPoint.X - p.X) * (midPoint.X - p.X) +
                    (midPoint.Y - p.Y) * (midPoint.Y - p.Y)) - r);
                if (L > maxL) maxL = L; if (L < minL) minL = L;
            }



            temN = new List<PointF>();
            if (maxL - minL < 0.1)
            {
                temN.AddRange(pts);
                return;
            }
            List<PointF> tem = new List<PointF>();

            tem.AddRange(pts);
            bool sta = true;
            int i = 0;
            do
            {
                i++;
                maxL = (maxL - minL) / 2 + minL;
                if (maxL < minL)
                {
                    return;
                }
                temN.Clear();
                foreach (PointF p in tem)
                {
                    L = (float)Math.Abs(Math.Sqrt((midPoint.X - p.X) * (midPoint.X - p.X) +
                    (midPoint.Y - p.Y) * (midPoint.Y - p.Y)) - r);
                    if (L < maxL)
                        temN.Add(p);
                }
                if (temN.Count > countMax)
                {
                    // The refit replaces midPoint and r for later passes; unlike the line
                    // overload, the range is widened from the newly kept points.
                    MorePointToSpoint(temN.ToArray(), out midPoint, out r);

                    foreach (PointF p in temN)
                    {
                        L = (float)Math.Abs(Math.Sqrt((midPoint.X - p.X) * (midPoint.X - p.X) +
                    (midPoint.Y - p.Y) * (midPoint.Y - p.Y)) - r);
                        if (L > maxL) maxL = L; if (L < minL) minL = L;
                    }

                    tem.Clear();
                    tem.AddRange(temN);
                }
                else
                {
                    if (temN.Count > countMin)
                    {
                        sta = false;
                    }
                    else
                    {
                        // Too few kept: the doubled cut is applied to all original points against
                        // the latest circle, and the loop ends.
                        maxL *= 2;
                        temN.Clear();
                        foreach (PointF p in pts)
                        {
                            L = (float)Math.Abs(Math.Sqrt((midPoint.X - p.X) * (midPoint.X - p.X) +
                  (midPoint.Y - p.Y) * (midPoint.Y - p.Y)) - r);
                            if (L < maxL)
                                temN.Add(p);
                        }
                        sta = false;
                    }
                }
            } while (temN.Count > countMax && maxL > minL && sta && i < 100);
        }

        /// <summary>
        /// 测量结束后返回寻边点
        /// </summary>
        public event DelectOverHandler DelectOver;

        /// <summary>
        /// 设置光标
        /// </summary>
        public event SetCursorHandler SetCursor;
        /// <summary>
        /// 图像预处理算法
        /// </summary>
        public event ImagePreparatoryProcessingHandler ImagePreparatoryProcessing;
        /// <summary>
        /// 修改投射阵列容差
        /// </summary>
        public event ArceProjectChangedHandler ArceProjectChanged;

    }
}
