/*
 * Geometry, curve-fitting and pixel helpers for AutoDelect, working on greyscale images held as
 * byte[row, column] arrays. GetBandEdgePoints averages a band of bilinear-interpolated samples
 * along a line and returns the sub-pixel spot where neighbouring averages differ most.
 * MorePointToSpoint and MorePointToArc fit a circle to such points and describe the arc they span.
 * The MorePointToLine overloads fit a line using ProjectPointOnLine and RectangleOnMorePoint.
 * ShowImageToDatas and DatasToShowImage convert between Bitmap and the byte array, the paste and
 * rectangle methods copy blocks between them, and OTSUThresholdValue picks a binarisation
 * threshold.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using GarnoTia.IElement;

namespace GarnoTia.AutoDelect
{
    public partial class AutoDelect:IAutoDelect
    {
        #region 基础算法
        /// <summary>
        ///     取出与矢量垂直方向的点集
        /// </summary>
        /// <param name="pts2">两点坐标点集A </param>
        /// <param name="dir2">两点坐标点集B  AB相互垂直</param>
        /// <param name="temW">取平均像素的范围半径</param>
        /// <param name="newByte">像素位置</param>
        /// <returns></returns>
        private PointF[] GetBandEdgePoints(PointF[] pts2, PointF[] dir2, byte temW, byte[,] newByte)
        {
            // newByte is indexed [y, x], so dimension 1 is the width and dimension 0 the height.
            int picW = newByte.GetLength(1);
            int picH = newByte.GetLength(0);

            // Any end point outside the image returns null. X may equal picW and Y may equal picH
            // here, because the per-sample check below stops before reading the last row or
            // column.
            foreach (PointF pt in pts2)
            {
                if (pt.X < 0 || pt.Y < 0 || pt.X > picW || pt.Y > picH)
                    return null;
            }

            // Length of the scan line in pixels. The coarse profile takes one sample per whole
            // pixel, so a 10.4-pixel line gives 11 samples (i = 0..10).
            float lineLength = (float) (System.Math.Sqrt(((pts2[0].X - pts2[1].X)*(pts2[0].X - pts2[1].X) + (pts2[0].Y - pts2[1].Y)*(pts2[0].Y - pts2[1].Y))));
            PointF dirNormal1 = new PointF((pts2[1].X - pts2[0].X) / lineLength, (pts2[1].Y - pts2[0].Y) / lineLength);
            byte[,] showArea = new byte[temW * 2 + 1, (int)lineLength];


            float dirLength = (float)(System.Math.Sqrt(((dir2[1].X - dir2[0].X) * (dir2[1].X - dir2[0].X) + (dir2[1].Y - dir2[0].Y) * (dir2[1].Y - dir2[0].Y))));
            // This is the unit vector of dir2. Each profile sample averages 2*temW+1 points
            // stepped along it, one pixel apart and centred on the line. With temW = 2 that is 5
            // points.
            PointF dirNormal2 = new PointF((dir2[1].X - dir2[0].X) / dirLength, (dir2[1].Y - dir2[0].Y) / dirLength);

            PointF temPro = new PointF(dir2[0].X - dirNormal2.X * temW, dir2[0].Y - dirNormal2.Y * temW);

            bool bRecreat = false;

            List<float> pFList1 = new List<float>();

            for (int i = 0; i < lineLength; i++)
            {
                // Start of the band for position i: i pixels along the line from pts2[0], then
                // temW steps back along dirNormal2.
                PointF temP = new PointF(pts2[0].X + dirNormal1.X * i - dirNormal2.X * temW, pts2[0].Y + dirNormal1.Y*i - dirNormal2.Y * temW);

                float pF = 0;
                for (int k = -temW; k <= temW; k++)
                {
                    int nY = (int) temP.Y;
                    int nX = (int) temP.X;
                    float nYF = temP.Y - nY;
                    float nXF = temP.X - nX;
                    // Bilinear interpolation reads the pixel plus its right and lower neighbours,
                    // so a sample needs nX+1 < picW and nY+1 < picH. The first sample that fails
                    // ends the whole profile at the previous position instead of aborting the
                    // method.
                    if (nY + 1 >= picH || nX + 1 >= picW ||nY < 0 || nX < 0)
                    {
                        bRecreat = true;
                        break;
                    }
                    byte wl1 = newByte[nY, nX];
                    byte wl2 = newByte[nY + 1, nX];
                    byte wl3 = newByte[nY, nX + 1];
                    byte wl4 = newByte[nY + 1, nX + 1];

                    // Bilinear weights. At (2.25, 3.5) the fractions are nXF = 0.25 and nYF = 0.5,
                    // giving 0.375*[3,2] + 0.375*[4,2] + 0.125*[3,3] + 0.125*[4,3].
                    float cale = (1 - nYF)*(1 - nXF)*wl1 + (nYF)*(1 - nXF)*wl2 + (1 - nYF)*(nXF)*wl3 + (nYF)*(nXF)*wl4;
                    pF += cale;
                    temP.X += dirNormal2.X;
                    temP.Y += dirNormal2.Y;
                }
                if (bRecreat)
                {
                    break;
                }
                pF = pF/(2*temW + 1);
                pFList1.Add(pF);
            }
            // Three samples are needed to get two differences. A profile cut shorter than that by
            // the border returns null.
            if (pFList1.Count < 3) return null;
            float[] chaPList = new float[pFList1.Count - 1];
            for (int i = 0; i < chaPList.Length; i++)
            {
                chaPList[i] = System.Math.Abs(pFList1[i + 1] - pFList1[i]);
            }
            List<float> chaPList2 = new List<float>();
            chaPList2.AddRange(chaPList);
            // Sorting a copy leaves chaPList in profile order. The largest difference is therefore
            // the last sorted element, while the loop below still finds its position.
            chaPList2.Sort();

            float getF = chaPList2[chaPList2.Count - 1];
            List<PointF> getCha = new List<PointF>();
            float no1 = 0;
            // The first index holding the maximum wins. If that index is 0, no point is added and
            // the method returns an empty array. Otherwise the edge lies halfway between samples i
            // and i+1: a profile of 10, 12, 40, 42 gives differences 2, 28, 2, so i = 1 and the
            // edge is 1.5 pixels from pts2[0].
            for (int i = 0; i < chaPList.Length; i++)
            {
                if (chaPList[i] == getF && i == 0)
                {
                    break;
                }
                if (chaPList[i] == getF)
                {
                    no1 = i + 0.5f;
                    getCha.Add(new PointF(pts2[0].X + dirNormal1.X * (i + 0.5f), pts2[0].Y + dirNormal1.Y * (i + 0.5f)));
                    break;
                }
            }
            #region 细划分，精确边缘定位
            if (getCha.Count != 0)
            {
                bRecreat = false;
                pFList1.Clear();
                // The fine scan starts 2 pixels before the coarse edge and takes 50 samples 0.1
                // pixel apart, covering 5 pixels. For a coarse edge at 1.5 it samples positions
                // -0.5 to 4.4 along the line.
                no1 -= 2;
                for (int i = 0; i < 50; i++)
                {
                    PointF temP = new PointF(pts2[0].X + dirNormal1.X * (no1 + i / 10.0f) - dirNormal2.X * temW, pts2[0].Y + dirNormal1.Y * (no1 + i / 10.0f) - dirNormal2.Y * temW);

                    float pF = 0;
                    for (int k = -temW; k <= temW; k++)
                    {
                        int nY = (int)temP.Y;
                        int nX = (int)temP.X;
                        float nYF = temP.Y - nY;
                        float nXF = temP.X - nX;
                        if (nY + 1 >= picH || nX + 1 >= picW || nY < 0 || nX < 0)
                        {
                            bRecreat = true;
                            break;
                        }
                        byte wl1 = newByte[nY, nX];
                        byte wl2 = newByte[nY + 1, nX];
                        byte wl3 = newByte[nY, nX + 1];
                        byte wl4 = newByte[nY + 1, nX + 1];

                        float cale = (1 - nYF) * (1 - nXF) * wl1 + (nYF) * (1 - nXF) * wl2 + (1 - nYF) * (nXF) * wl3 + (nYF) * (nXF) * wl4;
                        pF += cale;
                        temP.X += dirNormal2.X;
                        temP.Y += dirNormal2.Y;
                    }
                    if (bRecreat)
                    {
                        break;
                    }
                    pF = pF / (2 * temW + 1);
                    pFList1.Add(pF);
                }
                // A fine scan cut short by the image border keeps the coarse edge.
                if (pFList1.Count < 2) return getCha.ToArray();
                chaPList = new float[pFList1.Count - 1];
                for (int i = 0; i < chaPList.Length; i++)
                {
                    chaPList[i] = System.Math.Abs(pFList1[i + 1] - pFList1[i]);
                }
                chaPList2 = new List<float>();
                chaPList2.AddRange(chaPList);
                chaPList2.Sort();

                // Unlike the coarse pass, a maximum at index 0 is accepted here.
                getF = chaPList2[chaPList2.Count - 1];
                getCha.Clear();
                for (int i = 0; i < chaPList.Length; i++)
                {
                    if (chaPList[i] == getF)
                    {
                        // The +0.05 places the edge midway between fine samples i and i+1. With
                        // no1 = -0.5 and i = 20, the edge is 1.55 pixels along the line.
                        getCha.Add(new PointF(pts2[0].X + dirNormal1.X * (no1 + i / 10.0f + 0.05f), pts2[0].Y + dirNormal1.Y * (no1 + i / 10.0f + 0.05f)));
                        break;
                    }
                }
            }
            #endregion
            // The result holds at most one point: empty when the coarse maximum was at index 0.
            return getCha.ToArray();
        }


        /// <summary>
        /// Averages each column of newByte from top to bottom and truncates the mean to a byte; a
        /// column of 10, 11, 12 gives 11. The loop stops at picW-1, so the result has picW-1
        /// entries, for columns 0 to picW-2.
        /// </summary>
        private byte[] GetVerticalDirAverage(byte[,]  newByte)
        {
            int picW = newByte.GetLength(1);
            int picH = newByte.GetLength(0);
            float aver1 = 0;
            List<byte> aver2 = new List<byte>();
            for (int i = 0; i < picW-1; i++)
            {
                aver1 = 0;
                for (int k = 0; k < picH; k++)
                {
                    aver1 += newByte[k, i];
                }
                aver2.Add((byte) System.Math.Abs(aver1/picH));
            }

            return aver2.ToArray();
        }
        /// <summary>
        ///     求出两圆相交的点，*/圆与圆相交不唯一
        /// </summary>
        /// <param name="p1">圆心1</param>
        /// <param name="r1">半径1</param>
        /// <param name="p2">圆心2</param>
        /// <param name="r2">半径2</param>
        /// <param name="pt3">交点</param>
        /// <returns></returns>
        private bool GetBothCircleNode(PointF p1,float r1,PointF p2,float r2,out PointF[] pt3)
        {
            // pt3 always has three entries. When the method returns false they stay at (0, 0).
            pt3=new PointF[3];
            float L = (float)System.Math.Sqrt(((p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y)));
            // The strict bounds require two distinct crossings. Tangent, nested and disjoint
            // circles all return false, and so do equal centres (L = 0).
            if (System.Math.Abs(r1 - r2) < L && L < r1 + r2)
            {
                PointF L1 = new PointF((p2.X - p1.X) / L, (p2.Y - p1.Y) / L);
                // By the law of cosines, k1 is the cosine of the angle at p1 between p2 and a
                // crossing. x1 is the distance from p1 to the common chord along the centre line,
                // and h1 is half the chord length.
                double k1 = (r1 * r1 + L * L - r2 * r2) / (2 * r1 * L);
                double x1 = k1 * r1;
                double h1 = System.Math.Sin(System.Math.Acos(k1)) * r1;
                PointF k11 = new PointF(-L1.Y, L1.X);
                PointF k12 = new PointF(L1.Y, -L1.X);
                // pt3[0] and pt3[2] are the crossings on either side of the centre line; k11 and
                // k12 are L1 turned by +90 and -90 degrees. pt3[1] is the point of circle 1 facing
                // p2, which lies between them.
                pt3[0] = new PointF((float) (k11.X*h1 + p1.X + L1.X*x1), (float) (k11.Y*h1 + p1.Y + L1.Y*x1));
                pt3[1] = new PointF(p1.X + L1.X*r1, p1.Y + L1.Y*r1);
                pt3[2] = new PointF((float) (k12.X*h1 + p1.X + L1.X*x1), (float) (k12.Y*h1 + p1.Y + L1.Y*x1));

                //通过角度变大变小来调整位置
                PointF temp1 = new PointF(pt3[0].X - p1.X, pt3[0].Y - p1.Y);
                PointF temp2 = new PointF(pt3[1].X - p1.X, pt3[1].Y - p1.Y);
                PointF temp3 = new PointF(pt3[2].X - p1.X, pt3[2].Y - p1.Y);

                float m11 = (float) (System.Math.Atan2(temp1.Y, temp1.X)*180/System.Math.PI);
                float m22 = (float) (System.Math.Atan2(temp2.Y, temp2.X)*180/System.Math.PI);
                float m33 = (float) (System.Math.Atan2(temp3.Y, temp3.X)*180/System.Math.PI);

                // Angles are mapped from atan2's range to (0, 360], so 0 becomes 360.
                m11 = m11 > 0 ? m11 : m11 + 360;
                m22 = m22 > 0 ? m22 : m22 + 360;
                m33 = m33 > 0 ? m33 : m33 + 360;

                // After the swap, sweeping from pt3[0] by increasing angle always meets pt3[1]
                // before pt3[2]. Example: p1 = (0,0), r1 = 5, p2 = (8,0), r2 = 5 gives crossings
                // (4,3) at 36.87 and (4,-3) at 323.13, with (5,0) at 360. Since 360 lies outside
                // that interval, the else branch runs and puts (4,-3) first.
                if ((m22 > m11 && m22 < m33) || ((m22 < m11) && (m22 > m33)))
                {
                    if (m11 > m33)
                    {
                        PointF lin = pt3[0];
                        pt3[0] = pt3[2];
                        pt3[2] = lin;
                    }
                }
                else
                {
                    if (m11 < m33)
                    {
                        PointF lin = pt3[0];
                        pt3[0] = pt3[2];
                        pt3[2] = lin;
                    }

                }

                return true;
            }
            return false;
        }
        #endregion
      


        #region 数学 轨迹坐标擬合
        /// <summary>
        ///     輪廓圓心點擬合
        /// </summary>
        /// <param name="pts">擬合坐標</param>
        /// <param name="po">擬合圓心</param>
        /// <param name="R">擬合半徑</param>
        /// <returns></returns>
        public bool MorePointToSpoint(PointF[] pts,out PointF po,out float R)
        {
            bool bSuccess = false;
            po = new PointF();
            R = 1;

            // Points are shifted by their smallest X and Y before summing, which keeps the cubic
            // sums small. The shift is added back to the centre at the end.
            float x1 = float.MaxValue;
            float y1 = float.MaxValue;
            foreach (PointF pt in pts)
            {
                if (pt.X < x1)
                    x1 = pt.X;
                if (pt.Y < y1)
                    y1 = pt.Y;
            }
            float x3 = 0;
            float y3 = 0;
            try
            {
                // Power sums of the shifted points, with L0 as the count. They feed a
                // least-squares fit of x² + y² + D·x + E·y + F = 0.
                double L1 = 0, L2 = 0, L3 = 0, L4 = 0, L5 = 0, L6 = 0, L7 = 0, L8 = 0, L9 = 0;
                int L0 = pts.Length;
                for (int i = 0; i < L0; i++)
                {
                    x3 = pts[i].X - x1;
                    y3 = pts[i].Y - y1;
                    L1 += x3;
                    L2 += y3;
                    L3 += x3 * x3;
                    L4 += y3 * y3;
                    L5 += x3 * x3 * x3;
                    L6 += y3 * y3 * y3;
                    L7 += x3 * y3;
                    L8 += x3 * y3 * y3;
                    L9 += x3 * x3 * y3;
                }

                double C = L0, A1, B1, A2, B2, C2, N;
                A1 = C * L3 - L1 * L1;
                B1 = C * L7 - L1 * L2;
                A2 = C * L5 + C * L8 - (L3 + L4) * L1;
                B2 = C * L4 - L2 * L2;
                C2 = C * L6 + C * L9 - (L3 + L4) * L2;
                // x2 (D) and y4 (E) solve the two normal equations by Cramer's rule; the two
                // denominators are negatives of each other. N (F) then follows from summing the
                // circle equation over all points.
                double x2 = (C2 * B1 - A2 * B2) / (A1 * B2 - B1 * B1);
                double y4 = (C2 * A1 - A2 * B1) / (B1 * B1 - B2 * A1);
                N = -(x2 * L1 + y4 * L2 + L3 + L4) / C;
                // The centre is (-D/2, -E/2) and the radius is sqrt(D² + E² - 4F)/2. For example,
                // D = -4, E = -6, F = 4 gives centre (2, 3) and radius sqrt(16 + 36 - 16)/2 = 3.
                double A = x2 / (-2);
                double B = y4 / (-2);
                R = (float)System.Math.Sqrt(x2 * x2 + y4 * y4 - 4 * N) / 2;
                po.X = (float)(A + x1);
                po.Y = (float)(B + y1);
                bSuccess = true;
               
                // A singular system yields NaN and is reported as failure. For example, when all
                // points are equal every sum is 0, so the divisions are 0/0.
                if (float.IsNaN(po.X) || float.IsNaN(po.Y) || float.IsNaN(R))
                    bSuccess = false;

            }
            catch
            {
                bSuccess = false;
            }
            
            return bSuccess;
        }
        /// <summary>
        ///     輪廓圓圓心擬合
        /// </summary>
        /// <param name="pts">擬合坐標</param>
        /// <param name="p">擬合圓心</param>
        /// <param name="R">擬合半徑</param>
        /// <param name="startAngle">起始角度</param>
        /// <param name="sweepAngle">角度範圍</param>
        /// <returns></returns>
        public bool MorePointToArc(PointF[] pts, PointF p, float R, out float startAngle, out float sweepAngle)
        {
            startAngle = 0;
            sweepAngle = 0;

            // Only the first, middle (index (n-1)/2) and last points are used, and R is not read.
            // A single point gives a zero sweep.
            PointF fr = new PointF(pts[0].X - p.X, pts[0].Y - p.Y);
            PointF fm = new PointF(pts[(pts.Length - 1) / 2].X - p.X, pts[(pts.Length - 1) / 2].Y - p.Y);
            PointF fe = new PointF(pts[pts.Length - 1].X - p.X, pts[pts.Length - 1].Y - p.Y);

            float rx = (float)(System.Math.Atan2(fr.Y, fr.X) * 180 / System.Math.PI);
            float mx = (float)(System.Math.Atan2(fm.Y, fm.X) * 180 / System.Math.PI);
            float ex = (float)(System.Math.Atan2(fe.Y, fe.X) * 180 / System.Math.PI);
            // Angles are in degrees, mapped to (0, 360] and measured with atan2 in the points' own
            // axes.
            rx = rx > 0 ? rx : rx + 360;
            mx = mx > 0 ? mx : mx + 360;
            ex = ex > 0 ? ex : ex + 360;
            float s1 = 0;
            float angle = 0;
            // The arc starts at startAngle and runs through sweepAngle degrees of increasing
            // angle, containing the middle point. If the middle angle lies numerically between the
            // end angles, the arc does not wrap. Otherwise it crosses 360 and starts at the larger
            // end. Example: ends at 350 and 30 with the middle at 10 give start 350 and sweep 40.
            if ((mx > rx && mx < ex) || ((mx < rx) && (mx > ex)))
            {
                s1 = System.Math.Min(rx, ex);
                angle = System.Math.Abs(rx - ex);
            }
            else
            {
                if (rx < ex)
                {
                    s1 = ex;
                    angle = 360 + rx - ex;
                }
                else
                {
                    s1 = rx;
                    angle = 360 + ex - rx;
                }
            }
            startAngle = s1;
            sweepAngle = angle;
            // Always returns true, and sweepAngle is never negative because both end angles lie in
            // (0, 360].
            return true;
        }
        #endregion

        #region 数学 直线分析求直线
        /// <summary>
        ///     點到兩定點直線的投影點座標
        /// </summary>
        /// <param name="pt">絕定點</param>
        /// <param name="lt1">直線座標1</param>
        /// <param name="lt2">直線座標2</param>
        /// <returns></returns>
        private PointF ProjectPointOnLine(PointF pt, PointF lt1, PointF lt2)
        {
            PointF ptO;
            ptO = new PointF();

            // Writes the line through lt1 and lt2 as A·x + B·y + C = 0 and returns the foot of the
            // perpendicular from pt. Example: lt1 = (0,0), lt2 = (10,0) and pt = (3,4) give A = 0,
            // B = -10, C = 0, k = 30 and a foot of (3, 0). Equal lt1 and lt2 give 0/0 and thus NaN
            // coordinates.
            double A = lt2.Y - lt1.Y;
            double B = lt1.X - lt2.X;
            double C = lt1.Y * lt2.X - lt1.X * lt2.Y;
            double k = A * pt.Y - B * pt.X;

            ptO.X = (float)((-1 * C * A - k * B) / (A * A + B * B));
            ptO.Y = (float)((A * k - B * C) / (A * A + B * B));

            return ptO;
        }
        /// <summary>
        ///     取出点集数据第一个像素点在内存的位置
        /// </summary>
        /// <param name="sourceDatas">图像像素集合</param>
        /// <returns></returns>
        public IntPtr GetIntPtrOnBytes(byte[,] sourceDatas)
        {
            // The array stays pinned while this object lives, so the address stays valid after
            // the return.
            GCHandle pin = GCHandle.Alloc(sourceDatas, GCHandleType.Pinned);
            // Each call adds a new handle, even for an array that is already pinned. The finalizer
            // below frees every handle in this list.
            pinnedDatas.Add(pin);
            // C# rectangular arrays are stored row-major, so the address is element [0, 0] and
            // element [y, x] lies y*width + x bytes after it.
            return pin.AddrOfPinnedObject();
        }
        List<GCHandle> pinnedDatas = new List<GCHandle>();
        /// <summary>
        /// Frees each pinned handle so the arrays can be moved and collected again.
        /// </summary>
        ~AutoDelect()
        {
            foreach (GCHandle pin in pinnedDatas) pin.Free();
        }
        /// <summary>
        ///     點到直線的距離
        /// </summary>
        /// <param name="pt">點</param>
        /// <param name="a">點1</param>
        /// <param name="b">點2</param>
        /// <returns></returns>
        private double PointLineDistance(PointF pt,PointF a,PointF b)
        {
            // Uses the general line form through a and b. Example: a = (0,0), b = (10,0), pt =
            // (3,4) give A = 0, B = 10, C = 0, so the distance is |40|/10 = 4. Equal a and b give
            // 0/0.
            double A = a.Y - b.Y;
            double B = b.X - a.X;
            double C = a.X * b.Y - a.Y * b.X;

            return System.Math.Abs(A * pt.X + B * pt.Y + C) / (System.Math.Sqrt(A * A + B * B));
        }
        #endregion


        #region 图像处理
        /// <summary>
        /// 根据OTSU法找到的阈值
        /// </summary>
        /// <param name="sourceBitmap"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        private byte OTSUThresholdValue(byte[,] sourceBitmap,int width,int height)
        {
            // Builds a grey-level histogram over the first height rows and width columns. These
            // sizes come from the caller, not from the array.
            double[] ptA = new double[256];
            byte thresholdValue =0;

            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    ptA[sourceBitmap[i, j]]++;
                }
            }

            // uT is the summed grey value of all counted pixels and wT is their number.
            double uT = 0;
            double wT = 0;

            for (int i = 0; i < 256; i++)
            {
                uT += ptA[i] * i;
                
                wT += ptA[i];
            }

            double w0 = 0;
            double w1 = 0;
            double u0 = 0;
            double u1 = 0;
            double uB = 0;

            double Gg = double.MinValue;//存储灰色每个计算的差异

            // For each candidate i, class 0 holds grey levels 0..i and class 1 holds the rest. The
            // method keeps the i that maximises the between-class variance w0·w1·(m1-m0)².
            for (int i = 0; i < 256; i++)
            {
                u0 += ptA[i] * i;
                w0 += ptA[i];

                u1 = uT - u0;
                w1 = wT - w0;

                // Once no pixel is brighter than i, class 1 is empty and the scan stops.
                if (u1 == 0)
                {
                    break;
                }

                // Leading empty bins give w0 = 0 and m0 = NaN; NaN never compares greater, so
                // those i are skipped. The strict > keeps the lowest i on ties. Example: half the
                // pixels at 50 and half at 200 give equal variance for every i from 50 to 199, so
                // 50 is returned.
                double m0 = u0 / w0;
                double m1 = u1 / w1;
                uB = w1 * w0 * (m1 - m0) * (m1 - m0);
                if (uB > Gg)
                {
                    Gg = uB;
                    thresholdValue = (byte)i;
                }
            }
            return thresholdValue;
        }


        #endregion


        #region 图像拼接

        public PointF[] MorePointToLine(PointF[] pts)
        {
            // The smallest X and Y are subtracted from every point, so the fit and the bounding
            // box work on non-negative coordinates.
            float x1 = float.MaxValue;
            float y1 = float.MaxValue;
            foreach (PointF pt in pts)
            {
                if (pt.X < x1)
                    x1 = pt.X;
                if (pt.Y < y1)
                    y1 = pt.Y;
            }

            float x0 = 0;
            float y0 = 0;
            // Summed offsets from the first point show the main direction. When Y changes more, X
            // and Y are swapped so the fit gives x as a function of y, keeping the slope of a
            // steep line bounded. Example: (0,0), (1,5), (2,10) give x0 = 3 and y0 = 15, so bX is
            // true.
            for (int i = 1; i < pts.Length; i++)
            {
                x0 += pts[i].X - pts[0].X;
                y0 += pts[i].Y - pts[0].Y;
            }
            bool bX = false;
            if (System.Math.Abs(y0) > System.Math.Abs(x0))
                bX = true;
            List<PointF> ptS = new List<PointF>();
            if (bX)
            {
                foreach (PointF pt in pts)
                {
                    ptS.Add(new PointF(pt.Y - y1, pt.X - x1));
                }
            }
            else
            {
                foreach (PointF pt in pts)
                {
                    ptS.Add(new PointF(pt.X - x1, pt.Y - y1));
                }
            }

            // Ordinary least squares for y = k·x + b, with L2 = Σx, L1 = Σy, L3 = Σxy and L4 =
            // Σx². This gives k = (ΣxΣy - nΣxy)/((Σx)² - nΣx²) and b = (Σy - kΣx)/n. If every
            // point has the same X in the fit frame, the denominator is 0.
            double L1 = 0, L2 = 0, L3 = 0, L4 = 0, L5 = 0;
            for (int i = 0; i < ptS.Count; i++)
            {
                L2 += ptS[i].X;
                L1 += ptS[i].Y;
                L3 += ptS[i].X * ptS[i].Y;
                L4 += ptS[i].X * ptS[i].X;
                L5 += ptS[i].Y + ptS[i].Y;
            }
            double k = (L1 * L2 - L3 * ptS.Count) / (L2 * L2 - L4 * ptS.Count);
            double b = (L1 - k * L2) / ptS.Count;

            // Bounding-box corners in the fit frame, in the order (minX,minY), (maxX,minY),
            // (maxX,maxY), (minX,maxY).
            PointF[] fEnd = RectangleOnMorePoint(ptS.ToArray());

            // Pla and Plb are the fitted line at x = 0 and x = 10; any two distinct points on it
            // serve for projecting.
            PointF Pla = new PointF();
            Pla.X = 0;
            Pla.Y = (float)b;

            PointF Plb = new PointF();
            Plb.X = 10;
            Plb.Y = (float)(b + k * 10);

            // Both box diagonals are projected onto the line and the longer projection is kept:
            // corners 0 and 2 for a rising line, corners 1 and 3 for a falling one. The kept pair
            // covers the projections of all the points.
            PointF[] fLit1 = new PointF[2];
            fLit1[0] = ProjectPointOnLine(fEnd[0], Pla, Plb);
            fLit1[1] = ProjectPointOnLine(fEnd[2], Pla, Plb);

            PointF[] fLit2 = new PointF[2];
            fLit2[0] = ProjectPointOnLine(fEnd[1], Pla, Plb);
            fLit2[1] = ProjectPointOnLine(fEnd[3], Pla, Plb);

            double Ri = System.Math.Sqrt(((fLit1[0].X - fLit1[1].X) * (fLit1[0].X - fLit1[1].X) + (fLit1[0].Y - fLit1[1].Y) * (fLit1[0].Y - fLit1[1].Y)));
            double Rk = System.Math.Sqrt(((fLit2[0].X - fLit2[1].X) * (fLit2[0].X - fLit2[1].X) + (fLit2[0].Y - fLit2[1].Y) * (fLit2[0].Y - fLit2[1].Y)));
            // Undoes the shift, and in the swapped case the swap as well, before returning the two
            // end points.
            if (!bX)
            {
                fLit1[0].X += x1;
                fLit1[0].Y += y1;
                fLit1[1].X += x1;
                fLit1[1].Y += y1;
                fLit2[0].X += x1;
                fLit2[0].Y += y1;
                fLit2[1].X += x1;
                fLit2[1].Y += y1;

                return Ri > Rk ? fLit1 : fLit2;
            }
            else
            {
                if (Ri > Rk)
                {
                    PointF[] fLit113 = new PointF[2];
                    fLit113[0].X = fLit1[0].Y + x1;
                    fLit113[0].Y = fLit1[0].X + y1;
                    fLit113[1].X = fLit1[1].Y + x1;
                    fLit113[1].Y = fLit1[1].X + y1;
                    return fLit113;
                }
                else
                {
                    PointF[] fLit114 = new PointF[2];
                    fLit114[0].X = fLit2[0].Y + x1;
                    fLit114[0].Y = fLit2[0].X + y1;
                    fLit114[1].X = fLit2[1].Y + x1;
                    fLit114[1].Y = fLit2[1].X + y1;
                    return fLit114;
                }
            }
        }
        public PointF[] MorePointToLine(PointF[] pt2,PointF[] pts)
        {
            // Uses the same orientation test and least-squares fit as the overload above, but on
            // unshifted points.
            float x0 = 0;
            float y0 = 0;
            for (int i = 1; i < pts.Length; i++)
            {
                x0 += pts[i].X - pts[0].X;
                y0 += pts[i].Y - pts[0].Y;
            }
            bool bX = false;
            if (System.Math.Abs(y0) > System.Math.Abs(x0))
                bX = true;
            List<PointF> ptS = new List<PointF>();
            if (bX)
            {
                foreach (PointF pt in pts)
                {
                    ptS.Add(new PointF( pt.Y, pt.X  ));
                }
            }
            else
                ptS.AddRange(pts);

            double L1 = 0, L2 = 0, L3 = 0, L4 = 0, L5 = 0;
            for (int i = 0; i < ptS.Count; i++)
            {
                L2 += ptS[i].X;
                L1 += ptS[i].Y;
                L3 += ptS[i].X * ptS[i].Y;
                L4 += ptS[i].X * ptS[i].X;
                L5 += ptS[i].Y + ptS[i].Y;
            }
            double k = (L1 * L2 - L3 * ptS.Count) / (L2 * L2 - L4 * ptS.Count);
            double b = (L1 - k * L2) / ptS.Count;

           PointF[] fEnd = RectangleOnMorePoint(ptS.ToArray());

            PointF Pla = new PointF();
            Pla.X = 0;
            Pla.Y = (float)b;

            PointF Plb = new PointF();
            Plb.X = 10;
            Plb.Y = (float)(b + k * 10);

            // The result holds the feet of pt2[0] and pt2[1] on the fitted line, in the original
            // axes.
            PointF[] fLit1 = new PointF[2];
            // The two given points are projected onto the fitted line, in the frame it was fitted
            // in, and swapped back.
            fLit1[0] = ProjectPointOnLine(bX ? new PointF(pt2[0].Y, pt2[0].X) : pt2[0], Pla, Plb);
            fLit1[1] = ProjectPointOnLine(bX ? new PointF(pt2[1].Y, pt2[1].X) : pt2[1], Pla, Plb);
            if (bX)
            {
                fLit1[0] = new PointF(fLit1[0].Y, fLit1[0].X);
                fLit1[1] = new PointF(fLit1[1].Y, fLit1[1].X);
            }

            return fLit1;
        }
        private PointF[] RectangleOnMorePoint(PointF[] pfs)
        {
            // Maxima start at 0 and minima at the first point, so a maximum is never below 0. The
            // first MorePointToLine overload passes shifted, non-negative points.
            float fMaxX = 0;
            float fMinX = 0;
            float fMaxY = 0;
            float fMinY = 0;

            fMinX = pfs[0].X;
            fMinY = pfs[0].Y;
            for (int i = 0; i < pfs.Length; i++)
            {
                if (fMaxX < pfs[i].X)
                    fMaxX = pfs[i].X;
                if (fMaxY < pfs[i].Y)
                    fMaxY = pfs[i].Y;
                if (fMinX > pfs[i].X)
                    fMinX = pfs[i].X;
                if (fMinY > pfs[i].Y)
                    fMinY = pfs[i].Y;
            }
            PointF[] pfL = new PointF[4];


            pfL[0].X = fMinX;
            pfL[0].Y = fMinY;

            pfL[1].X = fMaxX;
            pfL[1].Y = fMinY;

            pfL[2].X = fMaxX;
            pfL[2].Y = fMaxY;

            pfL[3].X = fMinX;
            pfL[3].Y = fMaxY;

            return pfL;
            
        }
        #endregion

        #region  像素复制
        /// <summary>
        ///     两张图像的拷贝
        /// </summary>
        /// <param name="writeImage">目标图像</param>
        /// <param name="readImage">源图像</param>
        /// <param name="offsetX">源图像位置在目标图像的坐标X</param>
        /// <param name="offsetY">源图像位置在目标图像的坐标Y</param>
        /// <param name="range1">重叠范围</param>
        public void PasteBitmapOnImage(ref Bitmap writeImage, Bitmap readImage, int offsetX, int offsetY, out Rectangle range1)
        {
            // Bytes per pixel of each bitmap, used as the step from one pixel to the next. Only
            // the first byte of each pixel is copied, so for multi-byte formats a single channel
            // is written.
            byte nB1 = (byte)(Image.GetPixelFormatSize(writeImage.PixelFormat) / 8);
            byte nB2 = (byte)(Image.GetPixelFormatSize(readImage.PixelFormat) / 8);
            Rectangle realRange = new Rectangle(offsetX, offsetY, readImage.Width, readImage.Height);
            // range1 is the part of the placed source that falls inside the target, and range2 is
            // the same area in source coordinates. Example: a 100x100 target with a 50x50 source
            // at (80, -10) gives range1 = (80, 0, 20, 40) and range2 = (0, 10, 20, 40).
            range1 = Rectangle.Intersect(new Rectangle(0, 0, writeImage.Width, writeImage.Height), realRange);
            Rectangle range2 = new Rectangle(range1.X - realRange.X, range1.Y - realRange.Y, range1.Width, range1.Height);
            BitmapData bD1 = writeImage.LockBits(range1, ImageLockMode.ReadWrite, writeImage.PixelFormat);
            BitmapData bD2 = readImage.LockBits(range2, ImageLockMode.ReadOnly, readImage.PixelFormat);
            // Padding at the end of each locked row: the stride minus the pixel bytes of the
            // locked width. It is skipped after each row.
            int pW1 = bD1.Stride - nB1 * range1.Width;
            int pW2 = bD2.Stride - nB2 * range2.Width;
            unsafe
            {
                byte* pB1 = (byte*)bD1.Scan0;
                byte* pB2 = (byte*)bD2.Scan0;
                for (int i = 0; i< range1.Height;i++)
                {
                    for (int k = 0; k < range1.Width; k++)
                    {
                        *pB1 = *pB2;
                        pB1 += nB1;
                        pB2 += nB2;
                    }
                    pB1 += pW1;
                    pB2 += pW2;

                }
            }
            readImage.UnlockBits(bD2);
            writeImage.UnlockBits(bD1);
        }
        /// <summary>
        ///     两张图像的拷贝
        /// </summary>
        /// <param name="writeDatas">目标图像</param>
        /// <param name="readImage">源图像</param>
        /// <param name="offsetX">源图像位置在目标图像的坐标X</param>
        /// <param name="offsetY">源图像位置在目标图像的坐标Y</param>
        /// <param name="range1">拷贝范围</param>
        public void PasteBitmapOnImage(ref byte[,] writeDatas, Bitmap readImage, int offsetX, int offsetY, out Rectangle range1)
        {
            // The target array is [y, x], so range1 is clipped to its width and height.
            int picsizeW = writeDatas.GetLength(1);
            int picsizeH = writeDatas.GetLength(0);

            byte nB2 = (byte)(Image.GetPixelFormatSize(readImage.PixelFormat) / 8);
            Rectangle realRange = new Rectangle(offsetX, offsetY, readImage.Width, readImage.Height);
            range1 = Rectangle.Intersect(new Rectangle(0, 0, picsizeW, picsizeH), realRange);
            Rectangle range2 = new Rectangle(range1.X - realRange.X, range1.Y - realRange.Y, range1.Width, range1.Height);
            
            BitmapData bD2 = readImage.LockBits(range2, ImageLockMode.ReadOnly, readImage.PixelFormat);

            int pW2 = bD2.Stride - nB2 * range2.Width;
            unsafe
            {
                byte* pB2 = (byte*)bD2.Scan0;
                for (int i = 0; i < range1.Height; i++)
                {
                    for (int k = 0; k < range1.Width; k++)
                    {
                        // Only the first byte of each source pixel is stored, at the target
                        // position inside range1.
                        writeDatas[range1.Y + i, range1.X + k] = *pB2;
                        pB2 += nB2;
                    }
                    pB2 += pW2;
                }

            }
            readImage.UnlockBits(bD2);

        }
        #endregion
        #region 取出相应数据源整块区域的元素
        /// <summary>
        /// Copies usedRect into a new array of its size. Rows and columns beyond the source's right
        /// or bottom edge are left at 0; for a source 10 wide, X = 8 and width 5, result columns
        /// 0-1 get source columns 8-9 and columns 2-4 stay 0.
        /// </summary>
        public byte[,] GetDatasByRectangle(byte[,] sourceBit,Rectangle usedRect)
        {
             int SourceW = sourceBit.GetLength(1);
             int Column = 0;
             int Row = 0;

            int BitH = sourceBit.GetLength(0);

            int sourceY = 0;
            int tagY = 0;
            int boolW = usedRect.Width;
            int boolH = usedRect.Height;

            byte[,] result = new byte[usedRect.Height,usedRect.Width];

            for (sourceY = usedRect.Y, tagY = 0; sourceY < BitH && tagY < boolH; sourceY++, tagY++)
            {
                Row = 0;
                for (Column = usedRect.X; Column < SourceW && Row < boolW; Column++, Row++)
                {
                    result[tagY, Row] = sourceBit[sourceY, Column];
                }
            }
            return result;
        }
        /// <summary>
        ///     为相应数据源整块区域赋值
        /// </summary>
        /// <param name="sourceBit">源数据</param>
        /// <param name="newBytes">新数据</param>
        /// <param name="usedRect">区域值</param>
        public void SetDatasByRectangle(ref byte[,] sourceBit, byte[,] newBytes, Rectangle usedRect)
        {
            // Writes newBytes into sourceBit at usedRect, skipping parts past sourceBit's right or
            // bottom edge. newBytes is read at [tagY, Row], so it needs at least as many rows and
            // columns as are written.
            int SourceW = sourceBit.GetLength(1);
            int Column = 0;
            int Row = 0;

            int BitH = sourceBit.GetLength(0);

            int sourceY = 0;
            int tagY = 0;
            int boolW = usedRect.Width;
            int boolH = usedRect.Height;
            for (sourceY = usedRect.Y, tagY = 0; sourceY < BitH && tagY < boolH; sourceY++, tagY++)
            {
                for (Column = usedRect.X, Row = 0; Column < SourceW && Row < boolW; Column++, Row++)
                {
                    sourceBit[sourceY, Column ] = newBytes[tagY , Row];
                }
            }
        }
        #endregion
        #region  初始化排除区域

        /// <summary>
        /// Each overload stores its area and clears bCreatElement.
        /// </summary>
        public void SetDelectArea(SinglePoint singlePointArea)
        {
            meSinglePoint = singlePointArea;
            bCreatElement = false;
        }
        public void SetDelectArea(MultiPoint multiPointArea)
        {
            meMultiPoint = multiPointArea;
            bCreatElement = false;
        }
        public void SetDelectArea(CirclePoint circlePointArea)
        {
            meCirclePoint = circlePointArea;
            bCreatElement = false;
        }
        public void SetDelectArea(ArcPoint arcPointArea)
        {
            meArcPoint = arcPointArea;
            bCreatElement = false;
        }
        /// <summary>
        /// The two search overloads clear bCreatElement only when nowUsedType is the matching
        /// search type; otherwise the flag is left as it was.
        /// </summary>
        public void SetDelectArea(RectSearch rectSearchArea)
        {
            meRectSearch = rectSearchArea;
            if (nowUsedType == DelectType.RectSearch)
            {
                bCreatElement = false;
            }
        }

        public void SetDelectArea(CircleSearch circleSearchArea)
        {
            meCircleSearch = circleSearchArea;
            if (nowUsedType == DelectType.CircleSearch)
            {
                bCreatElement = false;
            }
        }
        public void SetDelectArea(LongHolePoint longHolePointArea)
        {
            meLongHolePoint = longHolePointArea;
            bCreatElement = false;
        }

        public void SetDelectArea(SpaceDelect spaceDelectArea)
        {
            meSpaceDelect = spaceDelectArea;
            bCreatElement = false;
        }
        #endregion
        #region  图片显示数据类型转换
        /// <summary>
        /// Keeps the first byte of each pixel: the palette index for 8-bit images, and the blue
        /// byte for GDI+ 24- and 32-bit RGB formats, which store pixels as B, G, R. A null image
        /// gives null.
        /// </summary>
        public unsafe byte[,] ShowImageToDatas(Bitmap showImage)
        {
            byte[,] showDatas=null;
            if (showImage != null)
            {
                int picW = showImage.Width;
                int picH = showImage.Height;

                showDatas = new byte[picH, picW];


                int nAvgOnH = (byte) (Image.GetPixelFormatSize(showImage.PixelFormat)/8);
               

                BitmapData bitmapData = showImage.LockBits(new Rectangle(0, 0, picW, picH),
                                                       ImageLockMode.ReadOnly, showImage.PixelFormat);
                int stride = bitmapData.Stride;
                // Row padding skipped after each row of picW pixels.
                int pW = stride - picW*nAvgOnH;

                byte* pPixel = (byte*) bitmapData.Scan0;
                for (int y = 0; y < picH; y++)
                {
                    for (int x = 0; x < picW; x++)
                    {

                        showDatas[y, x] = *pPixel;
                        pPixel += nAvgOnH;
                    }
                    pPixel += pW;
                }
                showImage.UnlockBits(bitmapData);
            }
            return showDatas;
        }

        public unsafe Bitmap DatasToShowImage(byte[,] datas)
        {
            Bitmap showImage = null;
            if (datas != null)
            {
                int picW = datas.GetLength(1);
                int picH = datas.GetLength(0);

                showImage = new Bitmap(picW, picH, PixelFormat.Format8bppIndexed);
                // The Palette property returns a copy, so it is filled with grey i at index i and
                // then assigned back. Each byte then displays as that grey level.
                ColorPalette plette = showImage.Palette;
                for (int i = 0; i <= 255; i++)
                {
                    plette.Entries[i] = Color.FromArgb(i, i, i);
                }
                showImage.Palette = plette;

                BitmapData bitmapData = showImage.LockBits(new Rectangle(0, 0, picW, picH),
                                                           ImageLockMode.WriteOnly, showImage.PixelFormat);
                int stride = bitmapData.Stride;
                // At one byte per pixel, the row padding is the stride minus picW.
                int pW = stride - picW;

                byte* pPixel = (byte*)bitmapData.Scan0;

                for (int y = 0; y < picH; y++)
                {
                    for (int x = 0; x < picW; x++)
                    {


                        *pPixel = datas[y, x];
                        pPixel++;
                    }
                    pPixel += pW;
                }
                showImage.UnlockBits(bitmapData);
            }
            return showImage;
        }
        #endregion

    }
}
