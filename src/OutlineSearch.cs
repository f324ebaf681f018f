/*
 * Locates a template in a grayscale image by matching edge points over an image pyramid,
 * optionally over a range of rotation angles, and also provides helpers for bitmap access,
 * thresholding, cropping, correlation and ring sampling. InitializationLevelEdge turns the
 * template image into per-level lists of strong Sobel-gradient points by repeated 2×2 averaging.
 * TemplateSearchLeveEdge builds the same pyramid for the search image, so it must receive a
 * levelEdges array filled for the levels it uses. At the coarsest level every offset is scored as
 * the fraction of edge points that land on strong gradients. Good regions become candidates, and
 * SearchAreaEdge refines each one level by level in a small window around its doubled position,
 * with centres scaled back to full resolution at the end.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using GarnoTia.IElement;

namespace GarnoTia.AutoDelect
{
    /// <summary>
    /// Instances carry state across calls in MaxMatchRect, MaxMatchLoction and the pinned-handle
    /// list. The result of the most recent rotating search can be read from the two public fields
    /// after the call.
    /// </summary>
    public class OutlineSearch : GarnoTia.IElement.IOutLineSearch
    {
        #region IAlgorithmic

        #region "接口方法"
        #region  新侧边框查找
        /// <summary>
        /// 图像下采样 //1200*900
        /// </summary>
        /// <param name="sourceDatas">源数据</param>
        /// <param name="scalingValue">缩放倍数</param>
        public virtual void PyramidCompress(byte[,] sourceDatas, out byte[,] scalingValue)
        {
            // Halves both dimensions by averaging each non-overlapping 2×2 block into one output
            // pixel; the pyramid builders call it once per level, so every level is half the size
            // of the one below it.
            int Col = sourceDatas.GetLength(1);
            int Row = sourceDatas.GetLength(0);
            int NewCol = Col / 2;
            int NewRow = Row / 2;
            scalingValue = new byte[NewRow, NewCol];
            byte vs = 0;
            // Both loops stop before the last index, so with an odd size the last row or column
            // has no partner and is dropped; a 7-row by 5-column input gives a 3 by 2 output.
            for (int i = 0, r = 0; i < Row - 1; i += 2, r++)
            {
                for (int j = 0, c = 0; j < Col - 1; j += 2, c++)
                {
                    // The sum of four bytes fits in an int, and the cast truncates the average
                    // instead of rounding it: 10, 20, 30 and 41 sum to 101, which gives 25.25 and
                    // then 25.
                    vs = (byte)((sourceDatas[i, j] + sourceDatas[i, j + 1] + sourceDatas[i + 1, j] + sourceDatas[i + 1, j + 1]) / 4f);
                    scalingValue[r, c] = vs;
                }
            }
        }

        /// <summary>
        /// 获取位图的数据
        /// </summary>
        /// <param name="sourceBit">位图</param>
        /// <param name="sourceBl">数据</param>
        public virtual unsafe void RamImageToDatas(Bitmap sourceBit, out byte[,] sourceBl)
        {
            // Copies one byte per pixel into a [row, column] matrix, reading the bitmap through
            // LockBits in its own pixel format and stepping by the whole pixel size each time.
            // Only the first byte of each pixel is kept, so for a 24-bit BGR image that is the
            // blue channel, and for an 8-bit indexed image it is the palette index.
            int w = sourceBit.Width;
            int h = sourceBit.Height;
            System.Drawing.Imaging.BitmapData rawBmpData = sourceBit.LockBits(new Rectangle(0, 0, w, h), System.Drawing.Imaging.ImageLockMode.ReadOnly, sourceBit.PixelFormat);
            int bytesPerPixel = System.Drawing.Image.GetPixelFormatSize(sourceBit.PixelFormat) / 8;
            int heightInPixels = rawBmpData.Stride;
            // Stride is the number of bytes per scan line and can be larger than width times pixel
            // size; this difference is the row padding skipped after each row, so the pointer
            // starts the next row at its first pixel.
            int bytePercent = heightInPixels - w * bytesPerPixel;
            sourceBl = new byte[h, w];
            byte* ptrFirstPixel = (byte*)rawBmpData.Scan0;
            for (int y = 0; y < h; ++y)
            {
                for (int x = 0; x < w; ++x)
                {
                    sourceBl[y, x] = *ptrFirstPixel;
                    ptrFirstPixel += bytesPerPixel;
                }
                ptrFirstPixel += bytePercent;
            }
            // The pointer into Scan0 is valid only while the bits are locked, so all reads finish
            // before UnlockBits.
            sourceBit.UnlockBits(rawBmpData);
        }

        /// <summary>
        /// 将图像矩阵根据用户指定的角度逆时针旋转，为保证旋转的正确性在矩阵中补充-1
        /// </summary>
        /// <param name="sourceDatas">慧源图像矩阵</param>
        /// <param name="angleValue">旋转角度</param>
        /// <param name="newDatas">旋转后的矩阵</param>
        private void RotateDatas(byte[,] sourceDatas, float angleValue, out int[,] newDatas)
        {
            #region 旋转补正算法

            // Rotates the matrix by angleValue degrees about its centre into a new matrix sized to
            // the rotated bounding box, filling each destination pixel by mapping it back into the
            // source with bilinear interpolation. Destination pixels that map outside the source
            // get -1, a value a byte cannot hold, hence the int output. Sin holds the cosine and
            // Cos the sine, so at 0 degrees Sin is 1, Cos is 0 and every mapping below is the
            // identity.
            float Sin = (float)Math.Cos(angleValue * Math.PI / 180);   //写为cos是为了逆时针旋转对应的矩阵
            float Cos = (float)Math.Sin(angleValue * Math.PI / 180);
            int Width = sourceDatas.GetLength(1);                              //图像宽度
            int Height = sourceDatas.GetLength(0);                             //图像高度

            //旋转中心
            PointF Center = new PointF(Width / 2f, Height / 2f);
            //根据图像大小比例生成虚拟图像中的图像四角坐标
            float W = Width / 2f;
            float H = Height / 2f;
            PointF[] pts = {
            new PointF(-W,-H),      //坐上
            new PointF(W,-H),      //右上
            new PointF(W,H),      //右下
            new PointF(-W,H),     //左下
             };
            float left = 0;
            float top = 0;
            float right = 0;
            float bottom = 0;
            // Rotates the four corners about the centre and keeps the extreme coordinates, giving
            // the bounding box of the rotated image; at 90 degrees a 100-wide, 50-high matrix
            // gives a box 50 wide and 100 high.
            for (int i = 0; i < 4; i++)
            {
                //按照旋转执行顺序的变换矩阵
                pts[i] = new PointF(pts[i].X * Sin - pts[i].Y * Cos, //横坐标值
                pts[i].Y * Sin + pts[i].X * Cos);                    //纵坐标值
                if (i == 0)
                {
                    left = pts[i].X;
                    top = pts[i].Y;
                    right = pts[i].X;
                    bottom = pts[i].Y;
                }
                else
                {
                    if (pts[i].X < left)
                        left = pts[i].X;
                    if (pts[i].X > right)
                        right = pts[i].X;
                    if (pts[i].Y < top)
                        top = pts[i].Y;
                    if (pts[i].Y > bottom)
                        bottom = pts[i].Y;
                }

            }
            // The float size is truncated, not rounded, so a box computed as 70.9 wide becomes 70
            // columns.
            int NewWidth = (int)(right - left);     //求得新图像的宽度
            int NewHeight = (int)(bottom - top); //求的新图像的高度
            newDatas = new int[NewHeight, NewWidth];
            //坐标变换
            float sx;
            float sy;
            float w = NewWidth / 2f;
            float h = NewHeight / 2f;
            for (int i = 0; i < NewHeight; i++)
            {
                for (int j = 0; j < NewWidth; j++)
                {
                    // Maps destination pixel (j, i), taken relative to the new centre, back into
                    // the source frame with the transposed rotation and then shifts it by the
                    // source half-size W, H; x and y are the truncated source column and row.
                    sx = ((j - w) * Sin + (i - h) * Cos);         //计算变换后的纵坐标
                    sy = ((i - h) * Sin - (j - w) * Cos);         //计算变换后的横坐标
                    sx += W;                                      //计算该点在原图中的坐标
                    sy += H;
                    int x = (int)sx;
                    int y = (int)sy;
                    float tt = 0f;
                    float ttt = 0f;
                    // Positions whose truncated value falls outside the source are marked -1;
                    // since the cast truncates toward zero, a position such as -0.4 still becomes
                    // 0 and counts as inside.
                    if (x >= 0 && y >= 0 && x < Width && y < Height)
                    {
                        ttt = sx - x;
                        tt = sy - y;
                        // When both fractional parts are exactly zero the source pixel is copied
                        // directly; otherwise the four neighbours are blended.
                        if ((!(ttt == 0 && (tt == 0))))
                        {
                            // Clamping x and y to Width-2 and Height-2 keeps the x+1 and y+1
                            // neighbour reads inside the matrix for positions in the last row or
                            // column.
                            x = x > Width - 2 ? Width - 2 : x;
                            y = y > Height - 2 ? Height - 2 : y;
                            byte v1 = sourceDatas[y, x];
                            byte v2 = sourceDatas[y + 1, x];
                            byte v3 = sourceDatas[y, x + 1];
                            byte v4 = sourceDatas[y + 1, x + 1];
                            // Bilinear blend: v1 is the top-left, v3 top-right, v2 bottom-left and
                            // v4 bottom-right neighbour, weighted by the fractional offsets ttt
                            // (horizontal) and tt (vertical). With ttt 0.25, tt 0.5 and values 0,
                            // 100, 0, 100 for v1, v3, v2, v4 the result is 12.5 + 12.5 = 25.
                            float i5 = (1 - ttt) * (1 - tt) * v1 + ttt * (1 - tt) * v3 + (1 - ttt) * tt * v2 + ttt * tt * v4;
                            newDatas[i, j] = (byte)Math.Round(i5);
                        }
                        else
                        {
                            newDatas[i, j] = sourceDatas[y, x];
                        }
                    }
                    else
                    {
                        newDatas[i, j] = -1;
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// 将边沿数据根据旋转的角度获取旋转后的边沿数据，正确的边沿像素坐标。
        /// </summary>
        /// <param name="levelEdgeLoction">当前层级图像的边沿数据点</param>
        /// <param name="arceRect">边沿数据的区域</param>
        /// <param name="angleValue">旋转角度</param>
        /// <param name="newAreaRect">返回的轮廓切图区域</param>
        /// <param name="newEdgeLoction">返回当前层级旋转后的轮廓数据</param>
        public virtual void RotateEdgeDatas(List<Point> levelEdgeLoction, Rectangle arceRect, float angleValue, out Rectangle newAreaRect, out List<Point> newEdgeLoction)
        {
            // Rotates a template's edge points instead of its pixels: computes the rotated
            // bounding box of the arceRect size the same way as RotateDatas, then maps each point
            // about the old centre (W, H) and re-centres it on the new box centre (w, h). Only the
            // rectangle's Width and Height are used, so points are expected relative to its
            // top-left corner. The angle searches call this once per tried angle and score the
            // returned points against the image.
            newAreaRect = new Rectangle();
            newEdgeLoction = new List<Point>();
            float Sin = (float)Math.Cos(angleValue * Math.PI / 180);   //写为cos是为了逆时针旋转对应的矩阵
            float Cos = (float)Math.Sin(angleValue * Math.PI / 180);

            int Width = arceRect.Width;                                   //图像宽度
            int Height = arceRect.Height;                                  //图像高度

            //根据图像大小比例生成虚拟图像中的图像四角坐标
            float W = Width / 2f;
            float H = Height / 2f;
            PointF[] pts = {
               new PointF(-W, -H),      //左上
               new PointF( W,-H),      //右上
                new PointF(W, H),      //右下
                new PointF(-W, H),     //左下
             };

            float left = 0;
            float top = 0;
            float right = 0;
            float bottom = 0;
            for (int i = 0; i < 4; i++)
            {
                //按照旋转执行顺序的变换矩阵
                pts[i] = new PointF(pts[i].X * Sin - pts[i].Y * Cos, //横坐标值
                    pts[i].Y * Sin + pts[i].X * Cos);                //纵坐标值
                if (i == 0)
                {
                    left = pts[i].X;
                    top = pts[i].Y;
                    right = pts[i].X;
                    bottom = pts[i].Y;
                }
                else
                {
                    if (pts[i].X < left)
                        left = pts[i].X;
                    if (pts[i].X > right)
                        right = pts[i].X;
                    if (pts[i].Y < top)
                        top = pts[i].Y;
                    if (pts[i].Y > bottom)
                        bottom = pts[i].Y;
                }
            }
            int NewWidth = (int)(right - left);     //求得新图像的宽度
            int NewHeight = (int)(bottom - top); //求的新图像的高度
            // X and Y give the new box's offset that centres it on the original rectangle,
            // negative when the box grows: a 40 by 20 rectangle at 90 degrees gives a 20 by 40
            // box, X of 10 and Y of -10. The searches here read only Width and Height.
            newAreaRect.X = (arceRect.Width - NewWidth) / 2;
            newAreaRect.Y = (arceRect.Height - NewHeight) / 2;
            newAreaRect.Width = NewWidth;
            newAreaRect.Height = NewHeight;
            //坐标变换
            float sx = 0;
            float sy = 0;
            float w = NewWidth / 2f;
            float h = NewHeight / 2f;
            foreach (Point temp in levelEdgeLoction)
            {
                // At 0 degrees Sin is 1, Cos is 0 and the box keeps the original size, so w equals
                // W, h equals H and each point comes back unchanged.
                sx = (temp.X - W) * Sin + (temp.Y - H) * Cos;         //计算变换后的纵坐标
                sy = (temp.Y - H) * Sin - (temp.X - W) * Cos;         //计算变换后的横坐标
                sx += w;                                      //计算该点在原图中的坐标
                sy += h;

                // Adding 0.5 before the int cast rounds non-negative coordinates to the nearest
                // pixel, so 12.5 becomes 13 and 12.4 becomes 12.
                newEdgeLoction.Add(new Point((int)(sx + 0.5), (int)(sy + 0.5)));
            }
        }

        /// <summary>
        /// 显示边沿点，在新的标记图
        /// </summary>
        /// <param name="areaRect"></param>
        /// <param name="markPoints"></param>
        /// <returns></returns>
        public virtual unsafe Bitmap ShowMarkImage(Rectangle areaRect, List<Point> markPoints)
        {
            // Marks the points on a new 24-bit image of the area's size by setting the first byte
            // of each listed pixel to 255, which in GDI+'s BGR byte order is the blue channel.
            // Each point's X must be below areaRect.Width and its Y below areaRect.Height, because
            // the pointer write has no bounds check.
            Bitmap markBmp = new Bitmap(areaRect.Width, areaRect.Height, PixelFormat.Format24bppRgb);
            #region 设置新的标志
            int w = markBmp.Width;
            int h = markBmp.Height;
            int bytesPerPixelD = System.Drawing.Image.GetPixelFormatSize(markBmp.PixelFormat) / 8;
            System.Drawing.Imaging.BitmapData rawBmpDataD = markBmp.LockBits(new Rectangle(0, 0, w, h),
                System.Drawing.Imaging.ImageLockMode.ReadWrite, markBmp.PixelFormat);
            int outStride = rawBmpDataD.Stride;
            int bytePercent1 = outStride - bytesPerPixelD * w;
            {//设置地址
                byte* ptrFirstPixelD = (byte*)rawBmpDataD.Scan0;
                foreach (Point ptr in markPoints)
                {
                    // The byte address is row times Stride plus column times bytes per pixel, so
                    // point (3, 2) in a 100-pixel-wide image with a 300-byte stride lands 2*300 +
                    // 3*3 = 609 bytes after Scan0.
                    byte* tempValue = ptrFirstPixelD + ptr.X * bytesPerPixelD + ptr.Y * outStride;
                    *tempValue = 255;
                }
            }
            markBmp.UnlockBits(rawBmpDataD);
            #endregion
            return markBmp;
        }

        /// <summary>
        /// //设置源位图的数据
        /// </summary>
        /// <param name="sourceBitmap"></param>
        /// <param name="sourceDatas"></param>
        /// <returns>返回最新数据显示图</returns>
        public virtual unsafe System.Drawing.Bitmap SetBitmapDatas(System.Drawing.Bitmap sourceBitmap, byte[,] sourceDatas)
        {
            // Writes a gray matrix into an existing bitmap by giving the first three bytes of each
            // pixel the same value, then returns that same bitmap instance. The lock rectangle
            // comes from the matrix size, so the bitmap must be at least that large and its format
            // must have three or more bytes per pixel.
            int w = sourceDatas.GetLength(1);
            int h = sourceDatas.GetLength(0);
            int bytesPerPixelD = System.Drawing.Image.GetPixelFormatSize(sourceBitmap.PixelFormat) / 8;
            System.Drawing.Imaging.BitmapData rawBmpDataD = sourceBitmap.LockBits(new Rectangle(0, 0, w, h),
                System.Drawing.Imaging.ImageLockMode.WriteOnly, sourceBitmap.PixelFormat);
            int heightInPixelsD = rawBmpDataD.Stride;
            int bytePercent = heightInPixelsD - bytesPerPixelD * w;
            byte vs = 0;
            byte* ptrFirstPixelD = (byte*)rawBmpDataD.Scan0;
            for (int r = 0; r < h; r++)
            {
                // Each of the first three bytes of the pixel receives the gray value, and the
                // pointer then advances by the full pixel size.
                for (int c = 0; c < w; c++)
                {
                    *ptrFirstPixelD = *(ptrFirstPixelD + 1) = *(ptrFirstPixelD + 2) = vs = sourceDatas[r, c];
                    ptrFirstPixelD += bytesPerPixelD;
                }
                ptrFirstPixelD += bytePercent;
            }
            sourceBitmap.UnlockBits(rawBmpDataD);
            return sourceBitmap;
        }

        /// <summary>
        /// 按照矩形裁剪源图像
        /// </summary>
        /// <param name="sourceBit">源图像</param>
        /// <param name="ix">裁剪的坐标</param>
        /// <param name="iy">裁剪的坐标</param>
        /// <param name="iw">宽度</param>
        /// <param name="ih">高度</param>
        /// <returns>新的图像矩阵</returns>
        public virtual byte[,] CutImageBit(byte[,] sourceBit, int ix, int iy, int iw, int ih)
        {
            // Copies the ih-row by iw-column block whose top-left corner is column ix, row iy into
            // a new matrix; the block must lie inside the source, as reads are not clamped and an
            // out-of-range index throws.
            int Width = sourceBit.GetLength(1);                               //获得图像的宽度
            int Height = sourceBit.GetLength(0);                              //获得图像的高度
            byte[,] returnBits = new byte[ih, iw];
            for (int i = iy, k = 0; i < iy + ih; i++, k++)
            {
                for (int j = ix, m = 0; j < ix + iw; j++, m++)
                {
                    returnBits[k, m] = sourceBit[i, j];
                }
            }

            return returnBits;
        }

        /// <summary>
        /// 向矩阵中添加数据
        /// </summary>
        /// <param name="sourceBit"></param>
        /// <param name="sendBit"></param>
        /// <param name="ix"></param>
        /// <param name="iy"></param>
        /// <param name="iw"></param>
        /// <param name="ih"></param>
        private byte[,] InsertImageBit(byte[,] sourceBit, byte[,] sendBit, int ix, int iy, int iw, int ih)
        {
            // Overwrites the ih by iw block at column ix, row iy of sourceBit with sendBit and
            // returns the same array, so the caller's matrix is changed in place.
            int Width = sourceBit.GetLength(0);                               //获得图像的宽度
            int Height = sourceBit.GetLength(1);                              //获得图像的高度
            for (int i = iy, k = 0; i < iy + ih; i++, k++)
            {
                for (int j = ix, m = 0; j < ix + iw; j++, m++)
                {
                    sourceBit[i, j] = sendBit[k, m];
                }
            }

            return sourceBit;
        }

        /// <summary>
        /// 对数据进行laplace锐化
        /// </summary>
        /// <param name="sourceDatas"></param>
        /// <returns></returns>
        public virtual byte[,] DatasLaplace(byte[,] sourceDatas)
        {
            // Applies the 4-neighbour Laplacian to a copy and clamps the result to 0..255. The
            // loops run from 1 to Row-3 and Col-3, so the first row and column and the last two
            // rows and columns keep their original values from the clone.
            int Row = sourceDatas.GetLength(0);
            int Col = sourceDatas.GetLength(1);
            byte[,] reDatas = (byte[,])sourceDatas.Clone();  //参数克隆
            int val = 0;           //锐化产生的像素
            for (int r = 1; r < Row - 2; r++)
            {
                for (int c = 1; c < Col - 2; c++)         //拉普拉斯过滤  可以对比较大的像素做掩膜,两倍的像素为最小有效值
                {
                    // The four neighbours minus four times the centre is positive where the centre
                    // is darker than its neighbours: a centre of 100 with neighbours 120, 120, 100
                    // and 100 gives 440 - 400 = 40, while a brighter centre gives a negative value
                    // that clamps to 0.
                    val = sourceDatas[r - 1, c] + sourceDatas[r, c - 1] + sourceDatas[r, c + 1] + sourceDatas[r + 1, c] - 4 * sourceDatas[r, c];
                    val = val < 0 ? 0 : val;
                    val = val > 255 ? 255 : val;
                    reDatas[r, c] = (byte)val;
                }
            }

            return reDatas;
        }

        /// <summary>
        /// 对数据进行集体进行梯度锐化
        /// </summary>
        /// <param name="sourceDatas"></param>
        /// <returns></returns>
        public virtual byte[,] DatasSolbleXY(byte[,] sourceDatas)
        {
            // Computes the Sobel gradient magnitude into a copy. Both pyramid builders run it on
            // every used level, so template edge points and the search image are compared in the
            // same gradient space. As in DatasLaplace, the border pixels skipped by the loops keep
            // their original gray values.
            int Row = sourceDatas.GetLength(0);
            int Col = sourceDatas.GetLength(1);
            byte[,] reDatas = (byte[,])sourceDatas.Clone();  //参数克隆
            float valX = 0;           //锐化产生的像素
            float valY = 0;
            for (int r = 1; r < Row - 2; r++)
            {
                for (int c = 1; c < Col - 2; c++)
                {
                    // valX is the horizontal Sobel response divided by 4 and valY the vertical
                    // one. Across a vertical step from 0 on the left to 100 on the right, valX is
                    // (100 + 2*100 + 100)/4 = 100 and valY is 0, so the pixel becomes 100.
                    valX = (sourceDatas[r - 1, c + 1] - sourceDatas[r - 1, c - 1]
                        + 2 * (sourceDatas[r, c + 1] - sourceDatas[r, c - 1])
                        + sourceDatas[r + 1, c + 1] - sourceDatas[r + 1, c - 1]) / 4f;
                    valY = (sourceDatas[r - 1, c - 1] - sourceDatas[r + 1, c - 1] + 2 * (sourceDatas[r - 1, c] - sourceDatas[r + 1, c])
                        + sourceDatas[r - 1, c + 1] - sourceDatas[r + 1, c + 1]) / 4f;

                    // This is the gradient magnitude, clamped to 255. A flat area gives 0, and a
                    // step from 0 to 255 across the kernel gives about 255 on one axis.
                    reDatas[r, c] = (byte)Math.Min(255, Math.Sqrt((valX * valX + valY * valY)));
                }
            }

            return reDatas;
        }


        /// <summary>
        /// 按照给定的参数序列二值分割1
        /// </summary>
        /// <param name="sourceDatas"></param>
        /// <param name="MaxGray"></param>
        /// <param name="MinGray"></param>
        public virtual byte[,] DatasBinarizationW(byte[,] sourceDatas, byte MaxGray, byte MinGray)
        {
            // Maps gray values in the inclusive range MinGray..MaxGray to 255 and all others to 0.
            // The input array itself is overwritten and returned; if MinGray is above MaxGray
            // every pixel becomes 0.
            int Row = sourceDatas.GetLength(0);
            int Col = sourceDatas.GetLength(1);
            for (int r = 0; r < Row; r++)
            {
                for (int c = 0; c < Col; c++)
                {
                    if (sourceDatas[r, c] <= MaxGray && sourceDatas[r, c] >= MinGray)
                    {
                        sourceDatas[r, c] = 255;
                    }
                    else
                    {
                        sourceDatas[r, c] = 0;
                    }
                }
            }
            return sourceDatas;
        }

        /// <summary>
        /// 将数据和给的数据进行二值化变成白底
        /// </summary>
        /// <param name="sourceDatas">数据</param>
        /// <param name="GrayValue">阈值</param>
        public virtual byte[,] DatasBinarizationW(byte[,] sourceDatas, byte GrayValue)
        {
            // Thresholds in place: values at or above GrayValue become 255 and the rest 0, so with
            // a threshold of 128 a 128 turns white and a 127 turns black. The returned array is
            // the input array.
            int Row = sourceDatas.GetLength(0);
            int Col = sourceDatas.GetLength(1);
            for (int r = 0; r < Row; r++)
            {
                for (int c = 0; c < Col; c++)
                {
                    //大于等于
                    if (sourceDatas[r, c] >= GrayValue)
                    {
                        sourceDatas[r, c] = 255;
                    }
                    else
                    {
                        sourceDatas[r, c] = 0;
                    }

                }
            }
            return sourceDatas;
        }

        /// <summary>
        /// 将数据和给的数据进行二值化变成黑底
        /// </summary>
        /// <param name="sourceDatas"></param>
        /// <param name="GrayValue"></param>
        public virtual byte[,] DatasBinarizationB(byte[,] sourceDatas, byte GrayValue)
        {
            // The inverse of the threshold overload above, also in place: values at or above
            // GrayValue become 0 and lower values become 255.
            int Row = sourceDatas.GetLength(0);
            int Col = sourceDatas.GetLength(1);
            for (int r = 0; r < Row; r++)
            {
                for (int c = 0; c < Col; c++)
                {
                    if (sourceDatas[r, c] >= GrayValue)
                    {
                        sourceDatas[r, c] = 0;
                    }
                    else
                    {
                        sourceDatas[r, c] = 255;
                    }

                }
            }
            return sourceDatas;
        }

        /// <summary>
        /// 查找
        /// </summary>
        /// <param name="sourceDatas"></param>
        /// <param name="compareAimsDatas"></param>
        /// <param name="correlationValue"></param>
        private void Get_NNPROD_Value(byte[,] sourceDatas, int stratI, int stratJ, byte[,] compareAimsDatas, out double correlationValue)
        {
            // Scores the template against the equally sized window whose top-left is row stratI,
            // column stratJ, as the uncentred normalised cross-correlation sum(a*b) /
            // sqrt(sum(a*a) * sum(b*b)). Bytes are never negative, so the result lies between 0
            // and 1 and reaches 1 when the window is a positive multiple of the template; a
            // brightness scale does not change it but an added offset does.
            int aimsWidth = compareAimsDatas.GetLength(1);
            int aimsHeight = compareAimsDatas.GetLength(0);
            correlationValue = 0;
            double totalCount = 0;
            double prodCount = 0;
            double totalValue = 0.0;
            double prodValue = 0.0;
            double compareValue = 0.0;
            for (int r = 0; r < aimsHeight; r++)
            {
                for (int c = 0; c < aimsWidth; c++)
                {
                    totalValue = sourceDatas[r + stratI, c + stratJ];
                    compareValue = compareAimsDatas[r, c];
                    prodCount += totalValue * compareValue;
                    totalCount += totalValue * totalValue;
                    prodValue += compareValue * compareValue;
                }
            }
            // If the window or the template is all zeros the product under the root is 0 and the
            // double division gives NaN rather than throwing.
            correlationValue = prodCount / (Math.Sqrt(totalCount * prodValue));
            if (correlationValue < 0) correlationValue = (correlationValue * -1);
        }

        private void Get_NNPROD_Value2(byte[,] sourceDatas, int stratI, int stratJ, byte[,] compareAimsDatas
            , out double correlationValue)
        {
            // Scores a binary template: among the template pixels equal to 255 it counts how many
            // have 255 in the source window, so 40 matches out of 50 white template pixels give
            // 0.8. A template with no white pixel gives 0.0/0, which is NaN.
            int aimsWidth = compareAimsDatas.GetLength(0);
            int aimsHeight = compareAimsDatas.GetLength(1);
            correlationValue = 0;
            int prodCount = 0;
            int aimsPrintCount = 0;
            for (int r = 0; r < aimsWidth; r++)
            {
                for (int c = 0; c < aimsHeight; c++)
                {
                    if (compareAimsDatas[r, c] == 255)
                    {
                        aimsPrintCount++;
                        if (compareAimsDatas[r, c] == sourceDatas[r + stratI, c + stratJ])
                        {
                            prodCount++;
                        }
                    }
                }
            }
            correlationValue = (double)prodCount / aimsPrintCount;
        }

        private void SearchAims(byte[,] sourceDatas, byte[,] compareAimsDatas, int filtration, out double[,] searchValue)
        {
            // Builds a score map with Get_NNPROD_Value at top-left offsets where the template
            // fits; entry [i, j] is the score of the window starting at row i, column j.
            int aimsWidth = compareAimsDatas.GetLength(1);                               //对比图的宽度
            int aimsHeight = compareAimsDatas.GetLength(0);                              //对比图的高度
            int sourceWidth = sourceDatas.GetLength(1);                                  //源数据的宽度
            int sourceHeight = sourceDatas.GetLength(0);                                 //源数据的高度
            // The map has sourceHeight - aimsHeight rows and sourceWidth - aimsWidth columns, so
            // the offset that places the template flush against the bottom or right edge is not
            // scored; a 100-wide source and a 30-wide template give columns 0 to 69.
            int enWidth = sourceWidth - aimsWidth;                                      //搜索的迭代宽度
            int enHeight = sourceHeight - aimsHeight;                                  //搜索的迭代高度
            searchValue = new double[enHeight, enWidth];                              //搜索的返回结果
            double tempValue = 0.0;
            for (int i = 0; i < enHeight; i++)
            {
                for (int j = 0; j < enWidth; j++)
                {
                    Get_NNPROD_Value(sourceDatas, i, j, compareAimsDatas, out tempValue);
                    searchValue[i, j] = tempValue;
                }
            }
        }

        public void SearchAims2(byte[,] sourceDatas, byte[,] compareAimsDatas, int filtration, out double[,] searchValue)
        {
            int aimsWidth = compareAimsDatas.GetLength(1);                               //对比图的宽度 30
            int aimsHeight = compareAimsDatas.GetLength(0);                              //对比图的高度 23
            int sourceWidth = sourceDatas.GetLength(1);                                  //源数据的宽度 106
            int sourceHeight = sourceDatas.GetLength(0);                                 //源数据的高度 77

            int enWidth = sourceWidth - aimsWidth;                                      //搜索的迭代宽度  76 
            int enHeight = sourceHeight - aimsHeight;                                  //搜索的迭代高度   54     4104
            searchValue = new double[enHeight, enWidth];                              //搜索的返回结果    2376
            double tempValue = 0.0;

            // Only even rows and columns are scored, with the binary match fraction from
            // Get_NNPROD_Value2; the odd entries stay 0, which quarters the work.
            for (int i = 0; i < enHeight; i += 2)
            {
                for (int j = 0; j < enWidth; j += 2)
                {
                    Get_NNPROD_Value2(sourceDatas, i, j, compareAimsDatas, out tempValue);
                    searchValue[i, j] = tempValue;
                }
            }
        }
        #endregion


        /// <summary>
        /// 轨迹区域采样
        /// </summary>
        /// <param name="sourceDatas"></param>
        /// <param name="filtValue"></param>
        /// <param name="markList"></param>
        public virtual void TrunToList(byte[,] sourceDatas, byte filtValue, Rectangle[] rects, out List<Point> markList)
        {
            // Collects as (x = column, y = row) every pixel brighter than filtValue that lies
            // inside one of the rectangles; InitializationLevelEdge runs it on the Sobel image to
            // get the edge points of each template level.
            markList = new List<Point>();
            int Row = sourceDatas.GetLength(0);                             //源数据的宽度
            int Col = sourceDatas.GetLength(1);                             //源数据的宽度
            // The loops skip the first row and column and the last two of each, the same cells
            // that DatasSolbleXY does not process.
            for (int r = 1; r < Row - 2; r++)
            {
                for (int c = 1; c < Col - 2; c++)
                {
                    if (sourceDatas[r, c] > filtValue)
                    {
                        // A point is added once for every rectangle containing it, so where
                        // rectangles overlap it appears, and later counts in Get_NNPROD_Value3,
                        // more than once. Rectangle.Contains includes the left and top edges and
                        // excludes the right and bottom ones.
                        foreach (var rect in rects)
                        {
                            if (rect.Contains(c, r)) // 达到区域要求
                                markList.Add(new Point(c, r));
                        }
                    }
                }
            }
        }
        /// <summary>
        ///  轨迹匹配搜索图像
        /// </summary>
        /// <param name="sourceDatas"></param>
        /// <param name="filtration"></param>
        /// <param name="searchValue"></param>
        public virtual void SearchAims3(byte[,] sourceDatas,int minW,int minH, List<Point> markList, byte filtration, float minValue, out double[,] searchValue)
        {
            // Scores every placement of the point set markList against sourceDatas with
            // Get_NNPROD_Value3 and returns the map indexed by the placement's top-left row and
            // column. minW and minH are the size of the box the points lie in, and they fix the
            // map size at sourceHeight - minH by sourceWidth - minW.
            int sourceWidth = sourceDatas.GetLength(1);                                  //源数据的宽度 106
            int sourceHeight = sourceDatas.GetLength(0);                                 //源数据的高度 77

            int enWidth = sourceWidth - minW;                                      //搜索的迭代宽度  76 
            int enHeight = sourceHeight - minH;                                  //搜索的迭代高度   54     4104
            searchValue = new double[enHeight, enWidth];                              //搜索的返回结果    2376
            double tempValue = 0.0;
            // Offsets run from 1 to size-3, leaving the outer ring and the last two rows and
            // columns at 0. With i at most enHeight-3, a point whose Y equals minH + 2 still reads
            // row sourceHeight - 1, so rounded points from RotateEdgeDatas that land just past the
            // box stay inside the image.
            for (int i = 1; i < enHeight - 2; i++)
            {
                for (int j = 1; j < enWidth - 2; j++)
                {
                    Get_NNPROD_Value3(sourceDatas, i, j, filtration, markList, minValue, out tempValue);
                    searchValue[i, j] = tempValue;
                }
            }
        }

        /// <summary>
        /// 位置查找最大匹配度
        /// </summary>
        /// <param name="sourceDatas">笑源图像</param>
        /// <param name="markList">对比点集</param>
        /// <param name="minW">点集包围矩形的宽度</param>
        /// <param name="minH">点集包围矩形的高度</param>
        /// <param name="filtration">像素的滤波值</param>
        /// <param name="stratI">查找开始的行号</param>
        /// <param name="stratJ">查找开始的列号</param>
        /// <param name="endI">查找结束的行号</param>
        /// <param name="endJ">查找结束的列号</param>
        /// <param name="stepValue">查找的步距</param>
        /// <param name="aimsI">返回最大匹配点的行号</param>
        /// <param name="aimsJ">返回最大匹配点的列号</param>
        /// <param name="searchValue">返回的最大匹配值</param>
        private void SearchAims4(byte[,] sourceDatas, int minW, int minH, List<Point> markList, byte filtration, int stratI, int stratJ, int endI, int endJ,
            int stepValue, float minValue, out double aimsI, out double aimsJ, out double searchValue)
        {
            // Grid search over top-left offsets from stratI and stratJ up to but not including
            // endI and endJ, in steps of stepValue, returning the best score and its row and
            // column. If no offset scores above 0, including when the range is empty, the result
            // is the integer midpoint of the range with score 0.
            aimsI = (stratI + endI) / 2;
            aimsJ = (stratJ + endJ) / 2;
            searchValue = 0;
            double tempValue = 0.0;
            for (int i = stratI; i < endI; i += stepValue)
            {
                for (int j = stratJ; j < endJ; j += stepValue)
                {
                    Get_NNPROD_Value3(sourceDatas, i, j, filtration, markList, minValue, out tempValue);
                    // The strict comparison keeps the first offset in row-major order when several
                    // scores tie.
                    if (searchValue < tempValue)   //如果当前的相关值大于以前的相关值则进行赋值
                    {
                        searchValue = tempValue;     //重新赋值 
                        aimsI = i;                   //赋值竖轴坐标
                        aimsJ = j;                   //赋值横轴坐标
                    }
                }
            }
        }

        /// <summary>
        /// 计算指定点的匹配度
        /// </summary>
        /// <param name="sourceDatas">源图像数据</param>
        /// <param name="markList">轨迹数据</param>
        /// <param name="stratI">区域起始行高</param>
        /// <param name="stratJ">区域起始列宽</param>
        /// <param name="filtration">滤波卡控值</param>
        /// <param name="correlationValue">返回的滤波值</param>
        private void Get_NNPROD_Value3(byte[,] sourceDatas, int stratI, int stratJ, byte filtration, List<Point> markList, float minValue, out double correlationValue)
        {
            // Returns the fraction of mark points, shifted down by stratI rows and right by stratJ
            // columns, whose pixel in sourceDatas is at least filtration: 80 points on strong
            // gradients out of 100 gives 0.8. The points must stay inside the image after the
            // shift, and an empty list gives 0.0/0, which is NaN.
            correlationValue = 0;
            int prodCount = 0;
            int totalAngle = 0;
            int diss = 0;
            // diss and bBreak do not affect the result, because bBreak is never set to true.
            diss = (int)(markList.Count * (1f - minValue));
            bool bBreak = false;
            foreach (Point tempPT in markList)
            {
                if (sourceDatas[tempPT.Y + stratI, tempPT.X + stratJ] >= filtration) // 达到灰度志愿
                    prodCount++;
            }
            #region 获取变换角度

            if (bBreak) correlationValue = 0;
            else correlationValue = prodCount * 1.0 / markList.Count;
            #endregion
        }


        private void Amplification(List<Point> markList, out List<Point> newMarkList)
        {
            // Doubles each point's coordinates, mapping points from one pyramid level to the next
            // finer one.
            newMarkList = new List<Point>();
            foreach (Point tempPT in markList)
            {
                newMarkList.Add(new Point(tempPT.X * 2, tempPT.Y * 2));
            }
        }


        /// <summary>
        /// 初始边沿层级数据
        /// </summary>
        /// <param name="sourceData">源图像</param>
        /// <param name="levelValue">缩放层级</param>
        /// <param name="bUseAngle">是否使用角度匹配</param>
        /// <param name="stratAngle">边沿歪斜角度</param>
        /// <param name="endAngle">边沿角度偏离结束值</param>
        /// <param name="rotationValue">旋转放大系数</param>
        /// <param name="filterValue">滤波值</param>
        /// <param name="levelEdges">处理后的层级图像数据,0x0width=30,23</param>
        public virtual void InitializationLevelEdge(byte[,] sourceData, int levelValue, int limitLevel, bool bUseAngle, float stratAngle, float endAngle, float rotationValue, byte filterValue
            , bool bUseBinaryData, bool bBReverseData, Rectangle[] rects, out LevelEdge[] levelEdges)
        {
            // Builds the template pyramid: level 0 is sourceData, each higher level is the
            // previous one halved by PyramidCompress, and levels at or above limitLevel get a
            // LevelEdge with the Sobel edge points that pass filterValue inside the filter
            // rectangles. Entries below limitLevel stay null. The angle limits, rotation factor
            // and filter value are copied into every filled level for TemplateSearchLeveEdge to
            // read back.
            levelEdges = null;
            levelEdges = new LevelEdge[levelValue];           //申请层级
            byte[,] tempSourceData = sourceData;              // 迭代源图像
            byte[,] tempSolbleData = null;                    // 锐化后的图像
            List<System.Drawing.Point> markList = null;
            Rectangle[] filtRect = rects;
            for (int i = 0; i < levelValue; i++)
            {
                if (i >= limitLevel)
                {
                    LevelEdge tempLevelEdge = null;
                    if (tempLevelEdge == null)
                    {
                        tempLevelEdge = new LevelEdge();
                        levelEdges[i] = tempLevelEdge;
                    }
                    // Edge points are taken from this level's gradient image, so they describe the
                    // outline at this level's resolution.
                    tempSolbleData = DatasSolbleXY(tempSourceData);
                    TrunToList(tempSolbleData, filterValue, filtRect, out markList);
                    tempLevelEdge.AreaEdgeLoction = markList;
                    // AreaEdgeRect spans the whole level image, not just the filter rectangles, so
                    // the points are in level-image coordinates and the search moves a box of this
                    // full size.
                    tempLevelEdge.AreaEdgeRect = new Rectangle(0, 0, tempSolbleData.GetLength(1), tempSolbleData.GetLength(0));
                    tempLevelEdge.FilterValue = filterValue;
                    tempLevelEdge.RotationValue = rotationValue;
                    tempLevelEdge.StartAngle = stratAngle;
                    tempLevelEdge.EndAngle = endAngle;
                    tempLevelEdge.LevelNo = (byte)i;
                }
                if (i + 1 < levelValue)
                {
                    // Halving happens after the level is processed and is skipped after the last
                    // level. The filter rectangles are halved in the caller's own array, so after
                    // the call rects holds the rectangles at the scale of the top level.
                    PyramidCompress(tempSourceData, out tempSourceData);
                    //降低切图区域的比例
                    for (int count = 0; count < rects.Length; count++)
                    {
                        Rectangle reg = rects[count];
                        // Math.Round rounds halves to even here, so X of 5 gives 2.5 and then 2,
                        // while a width of 7 gives 3.5 and then 4.
                        reg.X = (int)Math.Round(reg.X / 2f);
                        reg.Y = (int)Math.Round(reg.Y / 2f);
                        reg.Width = (int)Math.Round(reg.Width / 2f);
                        reg.Height = (int)Math.Round(reg.Height / 2f);
                        rects[count] = reg;
                    }
                }
            }
        }

        /// <summary>
        /// 查找数据的具体位置，参数为轮廓模板数据
        /// </summary>
        /// <param name="inPutSourceData">源数据</param>
        /// <param name="maxCount">最大搜索的数量</param>
        /// <param name="similarityValue">匹配的相似度</param>
        /// <param name="lSeatchValue">返回结果</param>
        /// <returns></returns>
        public virtual void TemplateSearchLeveEdge(byte[,] inPutSourceData, int levelValue, int limitLevel, int maxCount, float similarityValue, int spacingValue
            , bool bUseBinaryData, bool bBReverseData, byte filterValue, LevelEdge[] levelEdges, bool bUseAngle, bool bAreaFilter, out SeatchValue[] lSeatchValue)
        {
            // Builds the search pyramid, scores the coarsest level and refines candidates level by
            // level with SearchAreaEdge. With maxCount of 1 or less one track starts at the image
            // centre with a window covering the whole top level; otherwise the top level is scored
            // exhaustively, split into regions above similarityValue, merged within spacingValue
            // and capped at maxCount. levelEdges needs entries from limitLevel to levelValue - 1.
            // lSeatchValue stays null when levelEdges is null or no candidate is found.
            lSeatchValue = null;
            if (levelEdges == null) return;     //检测边沿不能为空
            byte[][,] matchImages = new byte[levelValue][,];            //保存目标图像,由源数据2分

            byte[,] tempSourceData = inPutSourceData;              // 迭代源图像
            // matchImages[i] holds the Sobel image of search level i, built like the template
            // levels; levels below limitLevel stay null because no search runs there.
            for (int i = 0; i < levelValue; i++)
            {
                if (i >= limitLevel)
                {
                    matchImages[i] = DatasSolbleXY(tempSourceData);
                }
                else matchImages[i] = null;

                // The compress runs after every level, including the last, and the parameter
                // itself is reassigned so the next pass halves the newly made level; the caller's
                // array is not modified.
                PyramidCompress(inPutSourceData, out tempSourceData);  //向下采样
                inPutSourceData = tempSourceData;
            }

            // The angle step comes from the top-level template size: singleAngle is the rotation
            // that moves a point at half the diagonal by about one pixel. For a 60 by 80 template
            // the diagonal is 100, atan(1/50) is about 1.15 degrees and stepAngle is about 2.29
            // degrees.
            Rectangle reg = levelEdges[levelEdges.Length - 1].AreaEdgeRect;
            float diagonal = (float)Math.Sqrt(reg.Width * reg.Width + reg.Height * reg.Height);
            float singleAngle = (float)(Math.Atan2(1, diagonal / 2) * 180 / Math.PI);
            int stepMove = 1;   //搜索位置迭代步距
            float stepAngle = singleAngle * 2;  //搜索角度迭代
            if (maxCount <= 1)  //二分查找定位
            {
                int levelCount = levelValue - 1;              // 取出顶层图像
                LevelEdge selectLeveImage = null;
                LevelEdge nextLeveImage = null;
                bool bCycle = true;
                do
                {
                    //1.选择当前筛选图像
                    LevelEdge tempLevImage = levelEdges[levelCount];
                    byte[,] matchImage = matchImages[levelCount];   //输入目标图像
                    //2.输入当前选择图像，查找匹配值最大的map中所有图片都要匹配，取出最大值

                    if (selectLeveImage == null)
                    {
                        selectLeveImage = new LevelEdge();     //当前选择的匹配图像
                        int imgHeight = matchImage.GetLength(0);       //目标图像的高度
                        int imgWidth = matchImage.GetLength(1);        //目标图像的宽度
                        selectLeveImage.RotationValue = tempLevImage.RotationValue;    //设置角度变化参数
                        selectLeveImage.MidAngleValue = tempLevImage.MidAngleValue;    //搜索中值角度
                        selectLeveImage.StartAngle = tempLevImage.StartAngle;            //初始角度
                        selectLeveImage.EndAngle = tempLevImage.EndAngle;                //终止角度
                        selectLeveImage.StepAngle = stepAngle;
                        selectLeveImage.StepMove = stepMove;                            //搜索位置迭代步距
                        // A stride of half the image and a centre in the middle make the first
                        // window cover every offset: the start row imgHeight/2 - halfHeight -
                        // imgHeight/2 clamps to 0 and the end row imgHeight - halfHeight clamps to
                        // imgHeight - aimsHeight.
                        selectLeveImage.MeatchStrideI = (int)(imgHeight / 2f);
                        selectLeveImage.MeatchStrideJ = (int)(imgWidth / 2f);
                        //设置定位的起始中心点
                        selectLeveImage.MeatchMidI = (int)(imgHeight / 2f);
                        selectLeveImage.MeatchMidJ = (int)(imgWidth / 2f);
                    }

                    // SearchAreaEdge returns the best match at this level with its centre already
                    // doubled for the next finer level, plus a narrower window and a smaller angle
                    // step for that level.
                    SearchAreaEdge(matchImage, tempLevImage, bUseAngle, selectLeveImage, similarityValue, out nextLeveImage);

                    //3.如果数据还小于最小值层级则减小范围，进行下一层的查找，直到完成查找
                    levelCount--;
                    // While another level at or above limitLevel remains, this result becomes the
                    // starting guess for it; otherwise the loop ends holding the last result.
                    if (levelCount >= 0 && levelCount >= limitLevel) selectLeveImage = nextLeveImage;
                    else
                    {
                        bCycle = false;
                        if (levelCount < 0)
                        {
                            // At level 0 there is no finer level, so the doubling done by
                            // SearchAreaEdge is undone here.
                            nextLeveImage.MeatchMidI = nextLeveImage.MeatchMidI / 2f;
                            nextLeveImage.MeatchMidJ = nextLeveImage.MeatchMidJ / 2f;
                        }
                    }
                } while (bCycle);

                lSeatchValue = new SeatchValue[1];
                var temp = new SeatchValue();
                // The last refined level is limitLevel and its centre was doubled into level
                // limitLevel - 1 coordinates, so multiplying by 2^(limitLevel - 1) gives
                // full-resolution coordinates: with limitLevel 2, a centre row of 30 found at
                // level 2 is stored as 60 and reported as 120. The zero offsets leave the position
                // unchanged.
                if (limitLevel != 0)
                {
                    double offSetX1 = 0;
                    double offSetY1 = 0;
                    temp.AbsoluteY = (float)((nextLeveImage.MeatchMidI + offSetY1) * Math.Pow(2, limitLevel - 1));
                    temp.AbsoluteX = (float)((nextLeveImage.MeatchMidJ + offSetX1) * Math.Pow(2, limitLevel - 1));
                    temp.MatchValue = (float)nextLeveImage.MaxSeatchValue;
                    if (bUseAngle)
                    {
                        // The reported angle is the negative of the best angle found. It
                        // follows the sign convention of the counter-clockwise template rotation.
                        temp.RelativeA = -nextLeveImage.MidAngleValue;
                    }
                }
                else
                {
                    // With limitLevel 0 the refinement ends at level 0, where the doubling was
                    // already undone, so the centre is reported as found.
                    temp.AbsoluteY = (float)nextLeveImage.MeatchMidI;
                    temp.AbsoluteX = (float)nextLeveImage.MeatchMidJ;
                    temp.MatchValue = (float)nextLeveImage.MaxSeatchValue;
                    if (bUseAngle)
                    {
                        temp.RelativeA = -nextLeveImage.MidAngleValue;
                    }
                }
                lSeatchValue[0] = temp;
            }
            else  //maxCount > 1
            {
                // Multi-candidate search with rotation: every angle from the top template's
                // StartAngle to EndAngle is tried at the coarsest level, and each connected region
                // of scores at or above similarityValue contributes its best point as a candidate.
                if (bUseAngle)  //按照角度查找
                {
                    int levelCount = levelValue - 1;              // 取出顶层图像
                    LevelEdge tempLevImage = levelEdges[levelCount];
                    byte[,] matchImage = matchImages[levelCount];
                    List<LevelEdge> markLevelEdges = new List<LevelEdge>();
                    List<LevelEdge> seatchLevelEdges = new List<LevelEdge>();
                    float angleStart = tempLevImage.StartAngle;
                    float angleEnd = tempLevImage.EndAngle;
                    float angleStep = tempLevImage.RotationValue;
                    int matchWidth = matchImage.GetLength(1);
                    int matchHeight = matchImage.GetLength(0);
                    // The sweep step is stepAngle scaled by the template's RotationValue, so a
                    // RotationValue of 2 with a 2.29-degree stepAngle tries every 4.58 degrees;
                    // the per-candidate angle window set below uses stepAngle without that factor.
                    for (float angle = angleStart; angle <= angleEnd; angle += stepAngle * angleStep)
                    {
                        Rectangle newAreaRect = new Rectangle();
                        List<System.Drawing.Point> newEdgeLoction = null;
                        RotateEdgeDatas(tempLevImage.AreaEdgeLoction, tempLevImage.AreaEdgeRect, angle, out newAreaRect, out newEdgeLoction);
                        // Angles whose rotated box no longer fits inside the level image are
                        // skipped, because SearchAims3 sizes its score map from image size minus
                        // box size.
                        if (newAreaRect.Width > matchWidth || newAreaRect.Height > matchHeight)
                            continue;
                        int aimsHeight = newAreaRect.Height;
                        int aimsWidth = newAreaRect.Width;
                        double aidH = aimsHeight / 2f;
                        double aidW = aimsWidth / 2f;
                        double[,] tempSearchValue = null; //匹配数值
                        #region 计算标记点对应的匹配值

                        // 轨迹区域，次数边沿扩大一个像素，为了能更好的排除匹配去
                        SearchAims3(matchImage, aimsWidth, aimsHeight, newEdgeLoction, tempLevImage.FilterValue, similarityValue, out tempSearchValue);

                        bool[,] bomSearch = null;  //匹配数值
                        // The score map is thresholded at similarityValue, the same value
                        // SearchAims3 received as minValue; NaN scores compare false and drop out.
                        BinarizationSearchValue(tempSearchValue, similarityValue, out bomSearch);
                        // 去除噪声点  // 将噪声点去除  5个像素以下的矩形区域删掉
                        List<List<System.Drawing.Point>> newArea = null;
                        // GetAreas splits the thresholded map into regions that also join
                        // diagonally, so a cluster of neighbouring good offsets yields one
                        // candidate rather than many.
                        GetAreas(bomSearch, out newArea);
                        if (newArea != null && newArea.Count > 0)
                        {
                            List<System.Drawing.Point> ptCollections = new List<System.Drawing.Point>();
                            List<double> ptValues = new List<double>();
                            foreach (List<System.Drawing.Point> tempList in newArea) //将面积最大的区域保留下来
                            {
                                if (tempList == null || tempList.Count == 0) continue;
                                double max = 0;           //获取
                                Point maxPoint = new Point();
                                foreach (System.Drawing.Point pt in tempList) //获取最大值
                                {
                                    if (tempSearchValue[pt.Y, pt.X] > max)
                                    {
                                        maxPoint = pt;
                                        max = tempSearchValue[pt.Y, pt.X];
                                    }
                                }
                                // A region is skipped if none of its scores is above 0; otherwise
                                // its highest-scoring offset, the first one in row order on ties,
                                // becomes the candidate.
                                if (max == 0) continue;
                                ptCollections.Add(maxPoint);
                                ptValues.Add(max);
                            }
                            if (ptCollections.Count > 0)
                            {
                                for (int j = ptCollections.Count, k = 0; k < j; k++)
                                {
                                    LevelEdge tempSeatchImage = new LevelEdge();
                                    System.Drawing.Point pt = ptCollections[k];
                                    // The map is indexed by the top-left of the rotated box, so
                                    // half the box size is added to get the centre, which is then
                                    // doubled into the coordinates of the next finer level. Row
                                    // 10, column 20 with a box 30 high and 40 wide gives centre
                                    // row 25, column 40, stored as 50 and 80.
                                    tempSeatchImage.MeatchMidI = (pt.Y + aidH) * 2.0f;
                                    tempSeatchImage.MeatchMidJ = (pt.X + aidW) * 2.0f;
                                    tempSeatchImage.LevelNo = (byte)(levelCount - 1);//下一层图像
                                    tempSeatchImage.MaxSeatchValue = ptValues[k];
                                    // stepMove is 1, so the next level searches ±3 pixels around
                                    // the doubled centre at step 1 and re-tests angles within one
                                    // stepAngle of this angle at half that step.
                                    tempSeatchImage.MeatchStrideI = stepMove * 2 + 1;
                                    tempSeatchImage.MeatchStrideJ = stepMove * 2 + 1;
                                    tempSeatchImage.StepMove = stepMove / 2 + 1;
                                    tempSeatchImage.StartAngle = angle - stepAngle;
                                    tempSeatchImage.MidAngleValue = angle;
                                    tempSeatchImage.EndAngle = angle + stepAngle;
                                    tempSeatchImage.StepAngle = stepAngle / 2;
                                    tempSeatchImage.RotationValue = tempLevImage.RotationValue;
                                    markLevelEdges.Add(tempSeatchImage);
                                }
                            }
                        }
                        #endregion
                    }
                    levelCount--;
                    if (markLevelEdges.Count != 0)
                    {
                        // ClassificationLevelEdge merges candidates from all angles whose centres
                        // are closer than spacingValue in city-block distance to a group's first
                        // member, keeping the best of each group, so one object seen at several
                        // angles yields one candidate.
                        ClassificationLevelEdge(markLevelEdges, spacingValue, out markLevelEdges);  //分类层级数据
                        if (markLevelEdges.Count > maxCount)
                        {
                            // Sort uses LevelEdge's own ordering; after it only the first maxCount
                            // candidates are kept.
                            markLevelEdges.Sort();                          //20161103 快速传送带带屏 智能选弹搜索的匹配图像过多采用
                            markLevelEdges.RemoveRange(maxCount, markLevelEdges.Count - maxCount);
                        }
                        seatchLevelEdges.AddRange(markLevelEdges.ToArray());  //List数据拷贝到层级集合
                        // 对区域进行匹配
                        int markLevelCoun = seatchLevelEdges.Count; // 图像像敌区块数量
                        // Each candidate is refined independently down to limitLevel.
                        // markLevelEdges[i] is the input guess and seatchLevelEdges[i] the latest
                        // result; the guess is replaced only while a lower level remains to be
                        // searched.
                        while (levelCount >= 0 && levelCount >= limitLevel)
                        {
                            tempLevImage = levelEdges[levelCount];
                            tempSourceData = matchImages[levelCount];
                            //1.选择当前筛选图像
                            if (tempLevImage != null)
                            {
                                for (int i = 0; i < markLevelCoun; i++)
                                {
                                    LevelEdge selectLeveImage = markLevelEdges[i];
                                    LevelEdge nextLeveImage = seatchLevelEdges[i];
                                    SearchAreaEdge(tempSourceData, tempLevImage, bUseAngle, selectLeveImage, similarityValue, out nextLeveImage);
                                    seatchLevelEdges[i] = nextLeveImage;
                                    if (levelCount > 0 && levelCount > limitLevel)
                                    {
                                        markLevelEdges[i] = nextLeveImage;
                                    }
                                    else if (levelCount == 0)
                                    {
                                        // At level 0 the doubling from SearchAreaEdge is reversed,
                                        // because there is no finer level to map to.
                                        nextLeveImage.MeatchMidI = nextLeveImage.MeatchMidI / 2f;
                                        nextLeveImage.MeatchMidJ = nextLeveImage.MeatchMidJ / 2f;
                                    }
                                }
                            }
                            levelCount--;
                        }
                        //3.如果数据还小于最小值层级则减小范围，进行下一层的查找，直到完成查找
                        lSeatchValue = new SeatchValue[markLevelCoun];
                        // One result per candidate, scaled by the same rule as the single-track
                        // case: level limitLevel - 1 coordinates multiplied by 2^(limitLevel - 1),
                        // or used as they are when limitLevel is 0.
                        if (limitLevel != 0)
                        {
                            for (int i = 0; i < markLevelCoun; i++)
                            {
                                var temp = new SeatchValue();
                                double offSetX1 = 0;
                                double offSetY1 = 0;
                                temp.AbsoluteY = (float)((seatchLevelEdges[i].MeatchMidI + offSetY1) * Math.Pow(2, limitLevel - 1));
                                temp.AbsoluteX = (float)((seatchLevelEdges[i].MeatchMidJ + offSetX1) * Math.Pow(2, limitLevel - 1));
                                temp.MatchValue = (float)seatchLevelEdges[i].MaxSeatchValue;
                                if (bUseAngle)
                                {
                                    temp.RelativeA = -seatchLevelEdges[i].MidAngleValue;
                                }
                                lSeatchValue[i] = temp;
                            }
                        }
                        else
                        {
                            for (int i = 0; i < markLevelCoun; i++)
                            {
                                var temp = new SeatchValue();
                                temp.AbsoluteY = (float)seatchLevelEdges[i].MeatchMidI;
                                temp.AbsoluteX = (float)seatchLevelEdges[i].MeatchMidJ;
                                temp.MatchValue = (float)seatchLevelEdges[i].MaxSeatchValue;
                                if (bUseAngle)
                                {
                                    temp.RelativeA = -seatchLevelEdges[i].MidAngleValue;
                                }
                                lSeatchValue[i] = temp;
                            }
                        }
                    }
                }

                else//不带边沿的匹配
                {
                    //查找不带旋转角度的匹配的图像
                    int levelCount = levelValue - 1;              // 取出顶层图像
                    // Multi-candidate search without rotation: the unrotated top-level edge points
                    // are scored over the whole top-level image, and each region at or above
                    // similarityValue gives one candidate.
                    LevelEdge tempLevImage = levelEdges[levelCount];
                    byte[,] matchImage = matchImages[levelCount];
                    Rectangle newAreaRect = new Rectangle();
                    {
                        // The search box is the full top-level template image, so the score map
                        // has image size minus template size entries per axis, as sized in
                        // SearchAims3.
                        newAreaRect = tempLevImage.AreaEdgeRect;
                        int aimsHeight = newAreaRect.Height;
                        int aimsWidth = newAreaRect.Width;
                        double[,] tempSearchValue = null; //匹配数值
                        #region 计算标记点对应的匹配值
                        // 轨迹区域，次数边沿扩大一个像素，为了能更好的排除匹配去
                        SearchAims3(matchImage, aimsWidth, aimsHeight, tempLevImage.AreaEdgeLoction, tempLevImage.FilterValue, similarityValue, out tempSearchValue);

                        bool[,] bomSearch = null;  //匹配数值
                        BinarizationSearchValue(tempSearchValue, similarityValue, out bomSearch);

                        //得到数据集合
                        //tempSrarchValue中是几个block的最大值
                        List<List<System.Drawing.Point>> newArea = null;
                        GetAreas(bomSearch, out newArea);
                        if (newArea != null && newArea.Count > 0)
                        {
                            List<System.Drawing.Point> ptCollections = new List<System.Drawing.Point>();
                            List<double> ptValues = new List<double>();
                            foreach (List<System.Drawing.Point> tempList in newArea) //将面积最大的区域保留下来
                            {
                                if (tempList == null || tempList.Count == 0) continue;
                                double max = 0;           //获取
                                Point maxPoint = new Point();
                                foreach (System.Drawing.Point pt in tempList) //获取最大值
                                {
                                    if (tempSearchValue[pt.Y, pt.X] > max)
                                    {
                                        maxPoint = pt;
                                        max = tempSearchValue[pt.Y, pt.X];
                                    }
                                }
                                if (max == 0) continue;
                                ptCollections.Add(maxPoint);
                                ptValues.Add(max);
                            }
                            if (ptCollections.Count > 0)
                            {
                                int newCount = ptCollections.Count;
                                LevelEdge[] markLevelEdges = new LevelEdge[newCount];
                                LevelEdge[] seatchLevelEdges = new LevelEdge[newCount];

                                // h and w are half the template size, turning each region's best
                                // top-left into a centre before it is doubled for the next level,
                                // as in the angle branch.
                                double h = aimsHeight / 2f;
                                double w = aimsWidth / 2f;
                                for (int i = 0; i < markLevelEdges.Length; i++)
                                {
                                    markLevelEdges[i] = new LevelEdge();
                                    LevelEdge tempSeatchImage = markLevelEdges[i];
                                    System.Drawing.Point pt = ptCollections[i];
                                    tempSeatchImage.MeatchMidI = (pt.Y + h) * 2.0f;
                                    tempSeatchImage.MeatchMidJ = (pt.X + w) * 2.0f;
                                    tempSeatchImage.LevelNo = (byte)(levelCount - 1);//下一层图像
                                    tempSeatchImage.MaxSeatchValue = ptValues[i];
                                    tempSeatchImage.MeatchStrideI = stepMove * 2 + 1;
                                    tempSeatchImage.MeatchStrideJ = stepMove * 2 + 1;
                                    tempSeatchImage.StepMove = stepMove;
                                    tempSeatchImage.StartAngle = tempLevImage.StartAngle;
                                    tempSeatchImage.EndAngle = tempLevImage.EndAngle;
                                    tempSeatchImage.MidAngleValue = 0;
                                    // StepAngle 1 and AngleStride are carried along for
                                    // consistency only. With bUseAngle false, SearchAreaEdge never
                                    // reads an angle step.
                                    tempSeatchImage.AngleStride = stepMove * 2 + 1;
                                    tempSeatchImage.StepAngle = 1.0f;
                                    tempSeatchImage.RotationValue = tempLevImage.RotationValue;
                                    // Two LevelEdge objects with the same values are made per
                                    // candidate: one as the guess passed down and one as the
                                    // current result, so the result array is filled even when no
                                    // refinement level runs.
                                    seatchLevelEdges[i] = new LevelEdge();
                                    LevelEdge finalLevelImage = seatchLevelEdges[i];
                                    finalLevelImage.MeatchMidI = (pt.Y + h) * 2.0f;
                                    finalLevelImage.MeatchMidJ = (pt.X + w) * 2.0f;
                                    finalLevelImage.LevelNo = (byte)(levelCount - 1);
                                    finalLevelImage.MaxSeatchValue = ptValues[i];
                                    finalLevelImage.MeatchStrideI = stepMove * 2 + 1;
                                    finalLevelImage.MeatchStrideJ = stepMove * 2 + 1;
                                    finalLevelImage.StepMove = stepMove;
                                    finalLevelImage.StartAngle = tempLevImage.StartAngle;
                                    finalLevelImage.EndAngle = tempLevImage.EndAngle;
                                    finalLevelImage.MidAngleValue = 0;
                                    finalLevelImage.AngleStride = stepMove * 2 + 1;
                                    finalLevelImage.StepAngle = 1.0f;
                                    finalLevelImage.RotationValue = tempLevImage.RotationValue;
                                }

                                levelCount--;
                                // Refinement and output mirror the angle branch; with bUseAngle
                                // false, SearchAreaEdge keeps MidAngleValue at 0 and no angle is
                                // reported.
                                while (levelCount >= 0 && levelCount >= limitLevel)
                                {
                                    tempLevImage = levelEdges[levelCount];
                                    tempSourceData = matchImages[levelCount];
                                    //1.选择当前筛选图像
                                    if (tempLevImage != null)
                                    {
                                        for (int i = 0; i < newCount; i++)
                                        {
                                            LevelEdge selectLeveImage = markLevelEdges[i];
                                            LevelEdge nextLeveImage = seatchLevelEdges[i];
                                            SearchAreaEdge(tempSourceData, tempLevImage, bUseAngle, selectLeveImage, similarityValue, out nextLeveImage);
                                            seatchLevelEdges[i] = nextLeveImage;
                                            if (levelCount > 0 && levelCount > limitLevel)
                                            {
                                                markLevelEdges[i] = nextLeveImage;
                                            }
                                            else if (levelCount == 0)
                                            {
                                                nextLeveImage.MeatchMidI = nextLeveImage.MeatchMidI / 2f;
                                                nextLeveImage.MeatchMidJ = nextLeveImage.MeatchMidJ / 2f;
                                            }
                                        }
                                    }
                                    levelCount--;
                                }
                                //3.如果数据还小于最小值层级则减小范围，进行下一层的查找，直到完成查找
                                lSeatchValue = new SeatchValue[newCount];
                                if (limitLevel != 0)
                                {
                                    for (int i = 0; i < newCount; i++)
                                    {
                                        var temp = new SeatchValue();
                                        double offSetX1 = 0;
                                        double offSetY1 = 0;
                                        temp.AbsoluteY = (float)((seatchLevelEdges[i].MeatchMidI + offSetY1) * Math.Pow(2, limitLevel - 1));
                                        temp.AbsoluteX = (float)((seatchLevelEdges[i].MeatchMidJ + offSetX1) * Math.Pow(2, limitLevel - 1));
                                        temp.MatchValue = (float)seatchLevelEdges[i].MaxSeatchValue;
                                        lSeatchValue[i] = temp;
                                    }
                                }
                                else
                                {
                                    for (int i = 0; i < newCount; i++)
                                    {
                                        var temp = new SeatchValue();
                                        temp.AbsoluteY = (float)seatchLevelEdges[i].MeatchMidI;
                                        temp.AbsoluteX = (float)seatchLevelEdges[i].MeatchMidJ;
                                        temp.MatchValue = (float)seatchLevelEdges[i].MaxSeatchValue;
                                        lSeatchValue[i] = temp;
                                    }
                                }
                            }
                        }
                        #endregion
                    }
                }
            }
        }
        /// <summary>
        /// 从根据层级数据中搜索目标区域
        /// </summary>
        /// <param name="sourceDatas">源数据</param>
        /// <param name="selectLeveImage">当前层级数据</param>
        /// <param name="beforeLeveImage">上一层的查找出的数据</param>
        /// <param name="nextLeveImage">在当前层级查找出的数据</param>
        private void SearchAreaEdge(byte[,] sourceDatas, LevelEdge selectLeveImage, bool bUseAngle, LevelEdge beforeLeveImage, float similarityValue
            , out LevelEdge nextLeveImage)
        {
            // Runs one refinement step on a level: reads the window size, move step and angle
            // range from the previous result beforeLeveImage, searches with or without rotation
            // using the template of selectLeveImage, and packs the best centre into a new
            // LevelEdge prepared for the next finer level.
            nextLeveImage = new LevelEdge(); //为迭代器赋值
            double matchValue = 0;
            float angle = 0;
            double midI = 0;
            double midJ = 0;
            //得到处理的角度大小
            float angleStart = selectLeveImage.StartAngle;
            float angleEnd = selectLeveImage.EndAngle;
            int matchWidth = sourceDatas.GetLength(1);
            int matchHeight = sourceDatas.GetLength(0);
            int mStep = beforeLeveImage.StepMove;
            float mAngle = beforeLeveImage.StepAngle;
            angleStart = beforeLeveImage.StartAngle;
            angleEnd = beforeLeveImage.EndAngle;
            if (bUseAngle)
            {
                SearchAreaEdge(sourceDatas, selectLeveImage, beforeLeveImage, angleStart, angleEnd, mAngle,
                    mStep, similarityValue, out midI, out midJ, out angle, out matchValue);
            }
            else
            {
                SearchAreaEdge(sourceDatas, selectLeveImage, beforeLeveImage,
                    mStep, similarityValue, out midI, out midJ, out matchValue);
            }
            nextLeveImage.StartAngle = beforeLeveImage.StartAngle;
            nextLeveImage.RotationValue = beforeLeveImage.RotationValue;
            // The centre is doubled for the next finer level; the callers halve it back after
            // level 0.
            nextLeveImage.MeatchMidI = midI * 2f;
            nextLeveImage.MeatchMidJ = midJ * 2f;
            // Window and steps shrink for the next level: a move step of 1 gives a ±3 window
            // (2*1+1) and stays 1, and an angle step of 2.29 degrees gives a window from angle -
            // 2.29 to angle + 2.29 searched every 1.15 degrees. The angle step never drops below
            // 0.01 degrees and the move step never below 1.
            nextLeveImage.MeatchStrideI = mStep * 2 + 1;
            nextLeveImage.MeatchStrideJ = mStep * 2 + 1;
            nextLeveImage.MidAngleValue = angle;
            nextLeveImage.AngleStride = mAngle * 2;
            nextLeveImage.StartAngle = angle - mAngle;
            nextLeveImage.EndAngle = angle + mAngle;
            nextLeveImage.StepAngle = (mAngle / 2.0f) < 0.01f ? 0.01f : (mAngle / 2);
            nextLeveImage.StepMove = (mStep / 2) < 1 ? 1 : (mStep / 2);
            nextLeveImage.MaxSeatchValue = matchValue;
        }

        /// <summary>
        /// 保留角度信息
        /// </summary>
        /// <param name="sourceDatas">图像矩阵数据</param>
        /// <param name="selectLeveImage">待查找的数据</param>
        /// <param name="beforeLeveImage">上一层查找的数据</param>
        /// <param name="stepMove">迭代的步长</param>
        /// <param name="minValue">定位区域最小的相似度</param>
        /// <param name="midI">定位的行坐标</param>
        /// <param name="midJ">定位的列坐标</param>
        /// <param name="seatchValue">匹配值信息</param>
        private void SearchAreaEdge(byte[,] sourceDatas, LevelEdge selectLeveImage, LevelEdge beforeLeveImage, int stepMove, float minValue
            , out double midI, out double midJ, out double seatchValue)
        {
            // Searches one level without rotation: turns the expected centre into a window of
            // top-left offsets, clamps it to offsets where the full template fits, runs
            // SearchAims4 and converts the best top-left back into a centre.
            Rectangle temp = selectLeveImage.AreaEdgeRect;//原始图像矩形
            int aimsHeight = temp.Height;
            int aimsWidth = temp.Width;
            double halfHeight = aimsHeight / 2f;
            double halfWidth = aimsWidth / 2f;
            int sourceHeight = sourceDatas.GetLength(0);
            int sourceWidth = sourceDatas.GetLength(1);
            // 寻找的相对应的区域
            midI = beforeLeveImage.MeatchMidI;
            midJ = beforeLeveImage.MeatchMidJ;
            seatchValue = 0;
            // For centre row 100, template height 30 and stride 3 the rows tried are 82 to 87,
            // since endI of 88 is exclusive. If nothing scores above 0, SearchAims4 returns the
            // midpoint 85, which becomes centre row 100 again.
            int stratI = (int)(midI - halfHeight - beforeLeveImage.MeatchStrideI);
            int stratJ = (int)(midJ - halfWidth - beforeLeveImage.MeatchStrideJ);
            int endI = (int)(midI - halfHeight + beforeLeveImage.MeatchStrideI);
            int endJ = (int)(midJ - halfWidth + beforeLeveImage.MeatchStrideJ);
            stratI = stratI < 0 ? 0 : stratI;
            stratJ = stratJ < 0 ? 0 : stratJ;
            endI = endI > sourceHeight - aimsHeight ? sourceHeight - aimsHeight : endI;
            endJ = endJ > sourceWidth - aimsWidth ? sourceWidth - aimsWidth : endJ;

            SearchAims4(sourceDatas, aimsWidth, aimsHeight, selectLeveImage.AreaEdgeLoction, selectLeveImage.FilterValue, stratI, stratJ, endI, endJ,
                stepMove, minValue, out midI, out midJ, out seatchValue);
            midI = midI + halfHeight;
            midJ = midJ + halfWidth;
        }

        /// <summary>
        /// 保留角度信息
        /// </summary>
        /// <param name="sourceDatas">图像矩阵数据</param>
        /// <param name="selectLeveImage">待查找的数据</param>
        /// <param name="beforeLeveImage">上一层查找的数据</param>
        /// <param name="startAngle">匹配角度的起始位置</param>
        /// <param name="endAngle">匹配角度的起始位置</param>
        /// <param name="stepAngle">角度迭代的步长</param>
        /// <param name="stepMove">迭代的步长</param>
        /// <param name="matchMidI">最大匹配处匹配中心的横坐标</param>
        /// <param name="matchMidJ">最大匹配处匹配中心的纵坐标</param>
        /// <param name="matchAngle">匹配的角度</param>
        /// <param name="matchValue">匹配的相似度</param>
        /// <param name="similarityValue">最小。。。</param>
        private void SearchAreaEdge(byte[,] sourceDatas, LevelEdge selectLeveImage, LevelEdge beforeLeveImage, float startAngle, float endAngle, float stepAngle, int stepMove
            , float similarityValue, out double matchMidI, out double matchMidJ, out float matchAngle, out double matchValue)
        {
            // Searches one level with rotation: for each angle from startAngle to endAngle it
            // rotates the template points, searches the window around the expected centre and
            // keeps the angle, centre and score of the best result. With no score above 0, the
            // centre and angle from beforeLeveImage come back with a score of 0.
            matchValue = 0;
            matchAngle = beforeLeveImage.MidAngleValue;
            matchMidI = beforeLeveImage.MeatchMidI;
            matchMidJ = beforeLeveImage.MeatchMidJ;
            int sourceHeight = sourceDatas.GetLength(0);          //源图像的高度
            int sourceWidth = sourceDatas.GetLength(1);           //源图像的宽度
            for (float angle = startAngle; angle <= endAngle; angle += stepAngle)
            {
                Rectangle newAreaRect = new Rectangle();
                List<System.Drawing.Point> newEdgeLoction = null;
                RotateEdgeDatas(selectLeveImage.AreaEdgeLoction, selectLeveImage.AreaEdgeRect, angle, out newAreaRect, out newEdgeLoction);
                if (newAreaRect.Width > sourceWidth || newAreaRect.Height > sourceHeight)
                    continue;
                int aimsHeight = newAreaRect.Height;
                int aimsWidth = newAreaRect.Width;
                double halfHeight = aimsHeight / 2f;
                double halfWidth = aimsWidth / 2f;
                double aimsMidI = beforeLeveImage.MeatchMidI;
                double aimsMidJ = beforeLeveImage.MeatchMidJ;
                double maxMatchValue = 0;            //匹配的最大值
                #region 寻找的相对应的区域

                // The window is recomputed per angle because the rotated box, and so its
                // half-size, changes with the angle, while the expected centre stays the one from
                // the previous level.
                int stratI = (int)(aimsMidI - halfHeight - beforeLeveImage.MeatchStrideI);
                int stratJ = (int)(aimsMidJ - halfWidth - beforeLeveImage.MeatchStrideJ);
                int endI = (int)(aimsMidI - halfHeight + beforeLeveImage.MeatchStrideI);
                int endJ = (int)(aimsMidJ - halfWidth + beforeLeveImage.MeatchStrideJ);
                stratI = stratI < 0 ? 0 : stratI;
                stratJ = stratJ < 0 ? 0 : stratJ;
                endI = endI > sourceHeight - aimsHeight ? sourceHeight - aimsHeight : endI;
                endJ = endJ > sourceWidth - aimsWidth ? sourceWidth - aimsWidth : endJ;

                SearchAims4(sourceDatas, aimsWidth, aimsHeight, newEdgeLoction, selectLeveImage.FilterValue, stratI, stratJ, endI, endJ,
                    stepMove, similarityValue, out aimsMidI, out aimsMidJ, out maxMatchValue);

                aimsMidI += halfHeight;  //得到定位中点，匹配值
                aimsMidJ += halfWidth;
                #endregion
                #region 查找最大匹配值
                // Only a strictly better score replaces the best, so the earliest angle wins ties.
                // Each improvement also stores its rotated box and points in MaxMatchRect and
                // MaxMatchLoction, so after the call they describe this search's best angle, or
                // still hold values from an earlier call if no angle scored above 0.
                if (maxMatchValue > matchValue)
                {
                    matchValue = maxMatchValue;
                    matchAngle = angle;
                    matchMidI = aimsMidI;
                    matchMidJ = aimsMidJ;
                    MaxMatchRect = newAreaRect;   //赋值
                    MaxMatchLoction = newEdgeLoction;
                }
                #endregion
            }
            if (matchMidI == 0 && matchMidJ == 0)
            {
                Console.WriteLine("");
            }
        }


        /// <summary>
        /// 层级分类方法
        /// </summary>
        /// <param name="levelImages">图像数据</param>
        /// <param name="coefficient">缩放的倍数</param>
        /// <param name="sourceDataHeight">源图像的高度</param>
        /// <param name="sourceDataWidth">源图像的宽度</param>
        /// <param name="maxLong">最大分类可以间隔的距离</param>
        /// <param name="newLevelImages"></param>
        public void ClassificationLevelEdge2(List<LevelEdge> levelImages, int coefficient, int sourceDataHeight, int sourceDataWidth, double maxLong
            , out List<LevelEdge> newLevelImages)
        {
            // Grid-based merge of candidates: each centre is bucketed into a cell of size
            // 2*coefficient, each cell keeps its highest-scoring candidate, and 4-connected groups
            // of occupied cells are reduced to their best candidate by GetAreaMaxValue. The grid
            // is sourceDataHeight/coefficient by sourceDataWidth/coefficient cells, so every
            // centre divided by 2*coefficient must fall inside it.
            newLevelImages = new List<LevelEdge>();
            bool[,] levUsed = new bool[sourceDataHeight / coefficient, sourceDataWidth / coefficient];   //检索缓存
            byte[,] levImage = new byte[sourceDataHeight / coefficient, sourceDataWidth / coefficient];
            int[,] levSerial = new int[sourceDataHeight / coefficient, sourceDataWidth / coefficient];
            int Serial = 0;
            int itemRow = 0;
            int itemCol = 0;
            foreach (LevelEdge temp in levelImages)
            {
                itemRow = (int)(temp.MeatchMidI / (2 * coefficient));   //获取当前横坐标
                itemCol = (int)(temp.MeatchMidJ / (2 * coefficient));   //获取当前纵坐标
                if (levUsed[itemRow, itemCol] == false)
                {
                    levUsed[itemRow, itemCol] = true;                   //是否被使用过
                    // Scores are stored as whole percentages truncated to a byte, so 0.857 becomes
                    // 85 and candidates differing by less than one percent count as equal, in
                    // which case the first one seen keeps the cell.
                    levImage[itemRow, itemCol] = (byte)(temp.MaxSeatchValue * 100);//记录最大值
                    levSerial[itemRow, itemCol] = Serial;               //当前key（像素位置）点的value值
                }
                else          //如果当前点已经被使用过，则按照最大值进行选择
                {
                    if (((byte)(temp.MaxSeatchValue * 100)) > levImage[itemRow, itemCol])
                    {
                        levImage[itemRow, itemCol] = (byte)(temp.MaxSeatchValue * 100);
                        levSerial[itemRow, itemCol] = Serial;
                    }
                }
                Serial++;
            }
            // Scanning cells row by row, each still-marked cell starts a flood over its group;
            // GetAreaMaxValue clears the group's marks, so each group adds exactly one candidate.
            for (int r = 0; r < levUsed.GetLength(0); r++)
            {
                for (int c = 0; c < levUsed.GetLength(1); c++)
                {
                    if (levUsed[r, c])   //范围搜索
                    {
                        int selectSerial = levSerial[r, c];
                        byte maxValue = levImage[r, c];
                        levUsed[r, c] = false;
                        GetAreaMaxValue(r, c, sourceDataWidth / coefficient, sourceDataHeight / coefficient, ref levUsed, levImage, levSerial, ref maxValue, ref selectSerial);
                        newLevelImages.Add(levelImages[selectSerial]);
                    }
                }
            }
        }

        /// <summary>
        /// 按照递归规则搜索目标点周围的最大值
        /// </summary>
        /// <param name="i">当前行位置</param>
        /// <param name="j">当前列位置</param>
        /// <param name="w">有效摄影区域的宽度</param>
        /// <param name="h">有效摄影区域的高度</param>
        /// <param name="leveUsed">搜索的缓存</param>
        /// <param name="leveImage">数据保存</param>
        /// <param name="leveSerial">序列缓存</param>
        /// <param name="maxValue">最大值</param>
        /// <param name="selectSerial">最大值的序列</param>
        public void GetAreaMaxValue(int i, int j, int w, int h, ref bool[,] leveUsed, byte[,] leveImage, int[,] leveSerial, ref byte maxValue, ref int selectSerial)
        {
            // Depth-first flood fill over the four neighbours left, up, right and down: each
            // marked neighbour is cleared, compared with the running maximum and then recursed
            // into. Recursion depth grows with the size of the group, and a neighbour with an
            // equal value does not replace the current choice.
            if (i >= 0 && j - 1 >= 0 && i < h && j - 1 < w && leveUsed[i, j - 1])
            {
                if (leveImage[i, j - 1] > maxValue)
                {
                    maxValue = leveImage[i, j - 1];
                    selectSerial = leveSerial[i, j - 1];
                }
                leveUsed[i, j - 1] = false;
                GetAreaMaxValue(i, j - 1, w, h, ref leveUsed, leveImage, leveSerial, ref maxValue, ref selectSerial);
            }
            if (i - 1 >= 0 && j >= 0 && i - 1 < h && j < w && leveUsed[i - 1, j])
            {
                if (leveImage[i - 1, j] > maxValue)
                {
                    maxValue = leveImage[i - 1, j];
                    selectSerial = leveSerial[i - 1, j];
                }
                leveUsed[i - 1, j] = false;
                GetAreaMaxValue(i - 1, j, w, h, ref leveUsed, leveImage, leveSerial, ref maxValue, ref selectSerial);
            }
            if (i >= 0 && j + 1 >= 0 && i < h && j + 1 < w && leveUsed[i, j + 1])
            {
                if (leveImage[i, j + 1] > maxValue)
                {
                    maxValue = leveImage[i, j + 1];
                    selectSerial = leveSerial[i, j + 1];
                }
                leveUsed[i, j + 1] = false;
                GetAreaMaxValue(i, j + 1, w, h, ref leveUsed, leveImage, leveSerial, ref maxValue, ref selectSerial);
            }
            if (i + 1 >= 0 && j >= 0 && i + 1 < h && j < w && leveUsed[i + 1, j])
            {
                if (leveImage[i + 1, j] > maxValue)
                {
                    maxValue = leveImage[i + 1, j];
                    selectSerial = leveSerial[i + 1, j];
                }
                leveUsed[i + 1, j] = false;
                GetAreaMaxValue(i + 1, j, w, h, ref leveUsed, leveImage, leveSerial, ref maxValue, ref selectSerial);
            }
        }

        /// <summary>
        /// 层级分类方法
        /// </summary>
        private void ClassificationLevelEdge(List<LevelEdge> levelImages, double maxLong, out List<LevelEdge> newLevelImages)
        {
            // Greedy merge of nearby candidates: each candidate joins the first group whose first
            // member is closer than maxLong in city-block distance, otherwise it starts a new
            // group; each group then contributes its highest-scoring member. Since members are
            // compared only with the first one, two members can be nearly twice maxLong apart. An
            // empty input leaves newLevelImages null.
            newLevelImages = null;
            int count = levelImages.Count;
            List<List<int>> allSerial = new List<List<int>>();
            List<PointF> allSerialUp = new List<PointF>();
            for (int i = 0; i < count; i++)
            {
                LevelEdge tempImage = levelImages[i];
                if (allSerialUp.Count == 0)
                {
                    allSerialUp.Add(new PointF((float)tempImage.MeatchMidI, (float)tempImage.MeatchMidJ));
                    List<int> jk = new List<int>();
                    jk.Add(i);
                    allSerial.Add(jk);
                }
                else
                {
                    bool added = false;
                    for (int j = 0; j < allSerialUp.Count; j++)
                    {
                        PointF old = allSerialUp[j];
                        // The PointF stores the row centre in X and the column centre in Y. With
                        // maxLong 10 and a seed at (100, 100), a candidate at (104, 103) is 7 away
                        // and joins, while one at (110, 100) is exactly 10 away and starts a new
                        // group.
                        double dist = Math.Abs(tempImage.MeatchMidI - old.X) + Math.Abs(tempImage.MeatchMidJ - old.Y);
                        if (dist < maxLong)
                        {
                            List<int> jk = allSerial[j];
                            jk.Add(i);
                            added = true;
                            break;
                        }
                    }
                    if (added == false)
                    {
                        List<int> jk = new List<int>();
                        allSerialUp.Add(new PointF((float)tempImage.MeatchMidI, (float)tempImage.MeatchMidJ));
                        jk.Add(i);
                        allSerial.Add(jk);
                    }
                }
            }
            if (allSerialUp.Count > 0)
            {
                newLevelImages = new List<LevelEdge>();
                for (int i = 0; i < allSerialUp.Count; i++)
                {
                    List<int> jk = allSerial[i];
                    if (jk.Count == 1)
                    {
                        LevelEdge tt1 = levelImages[jk[0]];
                        newLevelImages.Add(tt1);
                    }
                    else
                    {
                        double max1 = 0;
                        LevelEdge old = null;
                        for (int j = 0; j < jk.Count; j++)
                        {
                            LevelEdge tt1 = levelImages[jk[j]];
                            if (tt1.MaxSeatchValue > max1)
                            {
                                max1 = tt1.MaxSeatchValue;
                                old = tt1;
                            }
                        }
                        newLevelImages.Add(old);
                    }
                }
            }
        }

        /// <summary>
        /// 从bool矩阵中获取区域矩阵
        /// </summary>
        /// <param name="sourceBl">源bool矩阵</param>
        private void GetAreas(bool[,] sourceBl, out List<List<System.Drawing.Point>> areas)
        {
            //源算法实现依据,以最内部循环进行扫描，以为null分割为右子矩阵为判断条件
            //output：，发现可能的为记录将即为单一空隙，添加新的可能列表
            //      2.第一个tempValue为2 . serial=serial+tempValue,tempValue=serial
            int width = sourceBl.GetLength(1);  //图像矩阵宽度
            // Labels the true cells into connected regions, with diagonal neighbours counted as
            // connected, and returns each region as a list of points with X as column and Y as
            // row. Regions come out in the order their first cell is met in a row-by-row scan.
            int height = sourceBl.GetLength(0); //图像矩阵高度
            int[,] areaSerial = new int[height, width];  //区域矩阵
            int serial = 1;   //记录区域序列号
            areas = new List<List<System.Drawing.Point>>();  //region的数量
            List<int> indexs = new List<int>();
            //以最小的匹配单位对应的滤波值FiltratedValue进行可选区域的抽取，类似于直方图匹配
            //算法思想为　对比共轭矩阵规则 矩阵获取滤波矩阵bl[i,j] flase or true,获取到选取的可能目标的矩阵
            //此处的赋值为找出中心坐标的值
            for (int i = 0; i < height; i++)
            {
                // First pass: a true cell copies the label of its first labelled neighbour among
                // up-left, up, up-right and left, in that order, or takes a new label; one region
                // can end up with several labels where separate branches meet lower down.
                for (int j = 0; j < width; j++)
                {
                    //此处扫描过程中以bool类型的true为判断条件
                    if (sourceBl[i, j])
                    {
                        //如果上面的坐标有布尔值， 则将上层区域赋值给当前区域
                        if (i - 1 >= 0 && j - 1 >= 0 && sourceBl[i - 1, j - 1])
                            areaSerial[i, j] = areaSerial[i - 1, j - 1];
                        else if (i - 1 >= 0 && sourceBl[i - 1, j])
                            areaSerial[i, j] = areaSerial[i - 1, j];
                        else if (i - 1 >= 0 && j + 1 < width && sourceBl[i - 1, j + 1])
                            areaSerial[i, j] = areaSerial[i - 1, j + 1];
                        else if (j - 1 >= 0 && sourceBl[i, j - 1])
                            areaSerial[i, j] = areaSerial[i, j - 1];
                        else                   //否则当前上一层度非噪点，则就为可能的匹配区域，区域的序列号加1
                            areaSerial[i, j] = serial++;
                    }
                }
            }

            //获取分裂的点进行定位
            bool active = true;
            serial = 0;
            // Merge passes: each pass gathers pairs of adjacent cells with different labels into
            // groups and rewrites every label in a group to the smallest one. Passes repeat until
            // one finds no conflict, up to 100 passes; if the limit is reached, a region can still
            // carry more than one label and be returned as separate lists.
            do
            {
                serial++;

                List<List<int>> tempList = new List<List<int>>();  //需要替换的list
                //发现噪点，将当前噪点赋值与上层噪点的同源数据
                for (int i = 1; i < height; i++)
                {
                    for (int j = 0; j < width; j++)
                    {
                        if (areaSerial[i, j] != 0 && i - 1 >= 0 && j - 1 >= 0 && areaSerial[i - 1, j - 1] != 0 && areaSerial[i - 1, j - 1] != areaSerial[i, j])
                        {
                            //当前位置和左上与斜对角的情况；
                            bool finded = false;
                            if (tempList.Count != 0)
                            {
                                for (int k = 0; k < tempList.Count; k++)
                                {
                                    List<int> jk = tempList[k];
                                    if (jk.Contains(areaSerial[i - 1, j - 1])) { jk.Add(areaSerial[i, j]); finded = true; }
                                    else if (jk.Contains(areaSerial[i, j])) { jk.Add(areaSerial[i - 1, j - 1]); finded = true; }
                                    if (finded) { break; }
                                }
                            }
                            if (!finded)
                            {
                                List<int> temp = new List<int>();
                                temp.Add(areaSerial[i, j]);
                                temp.Add(areaSerial[i - 1, j - 1]);
                                tempList.Add(temp);
                            }
                        }

                        else if (areaSerial[i, j] != 0 && i - 1 >= 0 && areaSerial[i - 1, j] != 0 && areaSerial[i - 1, j] != areaSerial[i, j])
                        {
                            //当前位置和左上与斜对角的情况；
                            bool finded = false;
                            if (tempList.Count != 0)
                            {
                                for (int k = 0; k < tempList.Count; k++)
                                {
                                    List<int> jk = tempList[k];
                                    if (jk.Contains(areaSerial[i - 1, j])) { jk.Add(areaSerial[i, j]); finded = true; }
                                    else if (jk.Contains(areaSerial[i, j])) { jk.Add(areaSerial[i - 1, j]); finded = true; }
                                    if (finded) { break; }
                                }
                            }
                            if (!finded)
                            {
                                List<int> temp = new List<int>();
                                temp.Add(areaSerial[i, j]);
                                temp.Add(areaSerial[i - 1, j]);
                                tempList.Add(temp);
                            }
                        }

                        else if (areaSerial[i, j] != 0 && i - 1 >= 0 && j + 1 < width && areaSerial[i - 1, j + 1] != 0 && areaSerial[i - 1, j + 1] != areaSerial[i, j])
                        {
                            bool finded = false;
                            if (tempList.Count != 0)
                            {
                                for (int k = 0; k < tempList.Count; k++)
                                {
                                    List<int> jk = tempList[k];
                                    if (jk.Contains(areaSerial[i - 1, j + 1])) { jk.Add(areaSerial[i, j]); finded = true; }
                                    else if (jk.Contains(areaSerial[i, j + 1])) { jk.Add(areaSerial[i - 1, j + 1]); finded = true; }
                                    if (finded) { break; }
                                }
                            }
                            if (!finded)
                            {
                                List<int> temp = new List<int>();
                                temp.Add(areaSerial[i, j]);
                                temp.Add(areaSerial[i - 1, j + 1]);
                                tempList.Add(temp);
                            }
                        }
                        else if (areaSerial[i, j] != 0 && j - 1 >= 0 && areaSerial[i, j - 1] != 0 && areaSerial[i, j - 1] != areaSerial[i, j])
                        {
                            bool finded = false;
                            if (tempList.Count != 0)
                            {
                                for (int k = 0; k < tempList.Count; k++)
                                {
                                    List<int> jk = tempList[k];
                                    if (jk.Contains(areaSerial[i, j - 1])) { jk.Add(areaSerial[i, j]); finded = true; }
                                    else if (jk.Contains(areaSerial[i, j - 1])) { jk.Add(areaSerial[i, j - 1]); finded = true; }
                                    if (finded) { break; }
                                }
                            }
                            if (!finded)
                            {
                                List<int> temp = new List<int>();
                                temp.Add(areaSerial[i, j]);
                                temp.Add(areaSerial[i, j - 1]);
                                tempList.Add(temp);
                            }
                        }
                    }
                }

                // Sorting puts the smallest label first, so temp[0] is the label all others in the
                // group are rewritten to.
                if (tempList.Count != 0)
                {
                    foreach (List<int> temp in tempList)
                    {
                        if (temp == null || temp.Count == 0)
                            continue;
                        temp.Sort();
                        for (int i = 0; i < height; i++)
                        {
                            for (int j = 0; j < width; j++)
                            {
                                if (temp[0] != areaSerial[i, j] && temp.Contains(areaSerial[i, j]))
                                {
                                    areaSerial[i, j] = temp[0];
                                }
                            }
                        }
                    }
                }
                else active = false;

            } while (active && serial < 100);
            //生成最终的区域矩阵
            for (int i = 0; i < height; i++)
            {
                // Final pass: indexs lists labels in order of first appearance and areas holds the
                // matching point lists at the same positions.
                for (int j = 0; j < width; j++)
                {
                    if (areaSerial[i, j] != 0)
                    {
                        if (indexs.Contains(areaSerial[i, j]))
                        {
                            for (int index = 0; index < indexs.Count; index++)
                            {
                                if (indexs[index] == areaSerial[i, j])
                                {
                                    List<System.Drawing.Point> tempList = areas[index];
                                    tempList.Add(new System.Drawing.Point(j, i));
                                }
                            }
                        }
                        else
                        {
                            indexs.Add(areaSerial[i, j]);
                            List<System.Drawing.Point> tempList = new List<System.Drawing.Point>();
                            tempList.Add(new System.Drawing.Point(j, i));
                            areas.Add(tempList);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// //二值化收缩数据
        /// </summary>
        /// <param name="seatchValue">输入的收索结果</param>
        /// <param name="threshold">设定的二值阈值</param>
        /// <param name="bSeatchValue">返回的二值矩阵</param>
        private void BinarizationSearchValue(double[,] seatchValue, double threshold, out bool[,] bSeatchValue)
        {
            // Marks map entries at or above threshold as true; everything else, including NaN
            // entries, stays false.
            int aimsWidth = seatchValue.GetLength(1);           //收索区域的宽度
            int aimsHeight = seatchValue.GetLength(0);          //收索矩阵的高度
            bSeatchValue = new bool[aimsHeight, aimsWidth];     //二值后图像矩阵
            for (int i = 0; i < aimsHeight; i++)               //二值化搜索矩阵
            {
                for (int j = 0; j < aimsWidth; j++)
                {
                    if (seatchValue[i, j] >= threshold)
                    {
                        bSeatchValue[i, j] = true;
                    }
                }
            }
        }

        /// <summary>
        /// 矩阵旋转算法
        /// </summary>
        /// <param name="p">参考点</param>
        /// <param name="t">图像矩阵</param>
        /// <param name="a">旋转的角度</param>
        /// <returns>旋转后的结果</returns>
        public PointF VectorRotate(PointF p, PointF t, float a)
        {
            // Rotates point t about point p by a radians, applying the matrix [[cos a, sin a],
            // [-sin a, cos a]] to the offset from p, so a of π/2 turns an offset of (1, 0) into
            // (0, -1). The third row of the 3×3 matrix only carries the homogeneous 1 and does not
            // affect X or Y.
            PointF v = new PointF();
            v.X = t.X - p.X;
            v.Y = t.Y - p.Y;   //求得图像的中心
            //新的矩阵
            float[,] matrix = new float[3, 3];
            matrix[0, 0] = (float)Math.Cos(a);
            matrix[0, 1] = (float)Math.Sin(a);
            matrix[0, 2] = 0;
            matrix[1, 0] = -(float)Math.Sin(a);
            matrix[1, 1] = (float)Math.Cos(a);
            matrix[1, 2] = 0;
            matrix[2, 0] = 0;
            matrix[2, 1] = 0;
            matrix[2, 2] = 1;
            float[,] vv = new float[3, 1];
            vv[0, 0] = v.X;
            vv[1, 0] = v.Y;
            vv[2, 0] = 1;
            float[,] re = new float[3, 1];
            float temp = 0;
            for (int i = 0; i < 3; i++)                 //矩阵相乘
            {
                for (int j = 0; j < 3; j++)
                {
                    temp += matrix[i, j] * vv[j, 0];
                }
                re[i, 0] = temp;
                temp = 0;
            }
            return new PointF { X = re[0, 0] + p.X, Y = re[1, 0] + p.Y };
        }

        /// <summary>
        /// list转存为矩阵
        /// </summary>
        /// <param name="listPt">需要转化的数据</param>
        /// <param name="w">返回矩阵的宽度</param>
        /// <param name="h">返回矩阵的高度</param>
        /// <returns>位图矩阵</returns>
        public virtual byte[,] ListTrunArray(List<System.Drawing.Point> listPt, int w, int h)
        {
            // Renders points into a new h-row by w-column matrix with 255 at each point and 0
            // elsewhere; every point must lie inside those bounds.
            byte[,] tempBitmap = new byte[h, w];
            foreach (System.Drawing.Point temp in listPt)
            {
                tempBitmap[temp.Y, temp.X] = 255;
            }
            return tempBitmap;
        }

        // 获取是数据的平均值
        private void GetByteSourceAverage(byte[,] sourceBitmap, PointF pt0, PointF pk1, float w, PointF pk2, float h, out float newGray)
        {
            // Averages a width-by-height grid of samples: starting at pt0, each column steps by
            // pk1 and each sample within a column by pk2, with coordinates truncated to whole
            // pixels, so a rotated box can be read without interpolation. Every sample must fall
            // inside the image.
            newGray = 0;
            int width = (int)w;
            int height = (int)h;
            int sourceWidth = sourceBitmap.GetLength(1);
            int sourceHeight = sourceBitmap.GetLength(0);

            PointF temp = new PointF();
            //获取的旋转点
            for (int j = 0; j < width; j++)        //宽度
            {
                temp.X = pt0.X + j * pk1.X;
                temp.Y = pt0.Y + j * pk1.Y;
                //去除高度方向的灰度值
                for (int i = 0; i < height; i++)     //框的像素高度
                {
                    newGray += sourceBitmap[(int)temp.Y, (int)temp.X];
                    temp.X += pk2.X;                            //进行偏移并迭代获取数据
                    temp.Y += pk2.Y;                            //得到新的像素灰度值
                }
            }
            // The divisor is the number of samples; a zero width or height gives 0/0 in float,
            // which is NaN.
            newGray = newGray / (width * height);
        }

        /// <summary>
        /// 获取圆上的每一点灰度
        /// </summary>
        public virtual void DelectCircleSreach(PointF midPoint, float radius1, float radius2, byte widthValue, byte[,] sourceBitmap, out List<byte> newLineByte)
        {
            // Samples the ring between radius1 and radius2 around midPoint as a sequence of boxes,
            // each boxLength pixels deep along the radius and widthValue pixels wide along the
            // circle, and returns the rounded average gray of each box. It starts at the point
            // radius1 to the right of the centre and moves around by rotating the start point and
            // both step vectors each time.
            newLineByte = new List<byte>();
            PointF pt = new PointF(midPoint.X + radius1, midPoint.Y);  //计算圆上面的点1
            PointF pk = new PointF(midPoint.X + radius2, midPoint.Y);  //计算圆上的点2
            float boxLength = Math.Abs(radius1 - radius2);
            float circle = 0;
            float newGray = 0;  //新的灰度值矩阵
            // pt1 is the radial unit step from radius1 toward radius2 and pt2 is perpendicular to
            // it. With radius1 50 and radius2 70, boxLength is 20, pt1 is (1, 0) and pt2 is (0,
            // -1).
            PointF pt1 = new PointF((pk.X - pt.X) / boxLength, (pk.Y - pt.Y) / boxLength);  //(x,y)方向上的单位
            PointF pt2 = new PointF(pt1.Y, -pt1.X);  //(x,y)方向上的单位 方向垂直

            PointF ptM1 = pt1;
            PointF ptM2 = pt2;

            // The box count is the mean circumference π(radius1 + radius2) divided by the box
            // width and truncated: radii 50 and 70 with width 4 give 376.99 / 4, so 94 boxes, and
            // dfi is 360/94 degrees, about 3.83, expressed in radians.
            float circumference = (float)((radius1 + radius2) * Math.PI);

            circle = (int)(circumference / widthValue);
            float dfi = (float)(360f / circle * Math.PI / 180);  //角度变换

            PointF ptS = new PointF(pt.X, pt.Y); //当前起始坐标相对于中点位置的横坐标

            for (int i = 0; i < circle; i++)
            {
                GetByteSourceAverage(sourceBitmap, ptS, ptM1, boxLength, ptM2, widthValue, out newGray);
                newLineByte.Add((byte)(newGray + 0.5f));  //四舍五入

                // All three vectors turn by -dfi, so each box keeps the same orientation relative
                // to the radius; with VectorRotate's convention a negative angle turns an offset
                // of (1, 0) toward positive Y.
                ptS = VectorRotate(midPoint, ptS, -dfi);  //坐标的旋转
                ptM1 = VectorRotate(new PointF(), ptM1, -dfi); //坐标的旋转
                ptM2 = VectorRotate(new PointF(), ptM2, -dfi); //坐标的旋转
            }
        }

        #endregion
        #endregion

        #region 计算原图的灰度值
        /// <summary>
        /// //特征矩阵和模板的计算方法
        /// </summary>
        /// <param name="sourceDatas"></param>
        /// <param name="compareAimsDatas"></param>
        /// <param name="correlationValue"></param>
        public virtual void Get_NNPROD_Value(byte[] sourceDatas, int stratI,  byte[] compareAimsDatas, out double correlationValue)
        {
            // Uncentred normalised cross-correlation of a 1-D template against sourceDatas
            // starting at stratI, in the same form as the 2-D overload. The source index wraps
            // modulo its length, so the source is treated as cyclic; zero data on either side
            // gives NaN.
            int sourceWidth = sourceDatas.Length;
            int aimsWidth = compareAimsDatas.Length;
            correlationValue = 0;
            double totalCount = 0;
            double prodCount = 0;
            double totalValue = 0.0;
            double prodValue = 0.0;
            double compareValue = 0.0;
            for (int r = 0; r < aimsWidth; r++)
            {
                // With a source of length 10, stratI 8 and a 4-value template, the source indices
                // read are 8, 9, 0 and 1.
                totalValue = sourceDatas[(r + stratI) % sourceWidth];
                compareValue =  compareAimsDatas[r];
                prodCount += totalValue * compareValue;
                totalCount += totalValue * totalValue;
                prodValue += compareValue * compareValue;
            }

            correlationValue = prodCount / (Math.Sqrt(totalCount * prodValue));
            if (correlationValue < 0) correlationValue = (correlationValue * -1);
        }
        #endregion

        #region byte字节集一堆工具类
        // The arrays stay pinned while this object lives, so the addresses stay valid after the
        // return.
        public virtual unsafe IntPtr GetIntPtrOnBytes(byte[,] sourceDatas)
        {
            // Each call adds a new handle, even for an array pinned before, so repeated calls grow
            // pinnedDatas; the returned pointer addresses element [0, 0], with the rows stored one
            // after another.
            GCHandle pin = GCHandle.Alloc(sourceDatas, GCHandleType.Pinned);
            pinnedDatas.Add(pin);
            return pin.AddrOfPinnedObject();
        }

        public virtual unsafe IntPtr GetIntPtrOnBytes(byte[] sourceDatas)
        {
            // Same as the 2-D overload; the pointer addresses element 0.
            GCHandle pin = GCHandle.Alloc(sourceDatas, GCHandleType.Pinned);
            pinnedDatas.Add(pin);
            return pin.AddrOfPinnedObject();
        }

        /// <summary>
        /// Every handle created by GetIntPtrOnBytes, kept so the finalizer can free them.
        /// </summary>
        List<GCHandle> pinnedDatas = new List<GCHandle>();
        /// <summary>
        /// Freeing the handles lets the arrays move and be collected again, so a pointer returned
        /// earlier must not be used once the object has been finalized.
        /// </summary>
        ~OutlineSearch()
        {
            foreach (GCHandle pin in pinnedDatas) pin.Free();
        }
        #endregion
        #region Member
        /// <summary>
        /// Written by the rotating SearchAreaEdge whenever an angle beats the best score so far:
        /// the rotated box of that angle here, and its rotated edge points in box coordinates in
        /// MaxMatchLoction below. Neither is reset between calls.
        /// </summary>
        public Rectangle MaxMatchRect = new Rectangle();             //匹配的最大值矩形区域
        public List<System.Drawing.Point> MaxMatchLoction = new List<System.Drawing.Point>();  //区域匹配对应的轮廓数据
        #endregion
    }
}
