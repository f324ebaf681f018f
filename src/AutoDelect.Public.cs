/*
 * Drives an interactive deletion overlay on a grayscale image. It commits mouse drags, draws the
 * current deletion shape or its click markers, switches modes, loads the image and runs the
 * deletion for the chosen mode. NowUsedType, bCreatElement, bAutoDelect, autoDelectType, linePt
 * and listShowPoint are shared by MouseUp, OverlayUpdate, RunDelectArea and RestCreat, and setting
 * NowUsedType resets them, so the mode is set before points are collected or a deletion is run.
 * SetBitmap stores the pixels as a [row, column] byte grid split into tiles. It runs
 * ImagePreparatoryProcessing on the first tile straight away, while ProcessUnusedPiece handles the
 * rest when a region or point later needs them, tracked through pieceUsed and bUsedAllPiece.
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
        #region 鼠标事件
        /// <summary>
        /// Commits a finished left-button drag: the element changed during the drag is refactored,
        /// DelectArce is rerun for it with its last argument false (RunDelectArea passes true), and
        /// the main UI is told through ArceProjectChanged.
        /// </summary>
        public void MouseUp(object sender, MouseEventArgs e)
        {
            // A release belonging to a double click (Clicks == 2) is ignored, so bMouseDown and
            // bMouseChanged stay as they were until a normal left release arrives.
            if (bMouseDown && e.Button == MouseButtons.Left && e.Clicks !=2)
            {
                // Cleared first so a second release without a new press does nothing.
                bMouseDown = false;

                // Work is only done when the drag really changed something, a listener is attached
                // and the changed object was recorded; otherwise only the flags are reset.
                if (bMouseChanged && ArceProjectChanged != null && mouseChangedSender != null)
                {
                    // Dispatch is on the runtime type name as a string, so a class whose Name
                    // matches none of these cases gets no refactor or rerun but still triggers the
                    // notification below.
                    switch (mouseChangedSender.GetType().Name)
                    {
                        case "SinglePoint":
                            SinglePoint newSinglePoint = (SinglePoint)mouseChangedSender;
                            // Refactor is called on the dragged object itself before DelectArce
                            // reruns with the matching stored element, so the recalculation sees
                            // the object's updated state.
                            newSinglePoint.Refactor();
                            DelectArce(nowUsedType, meSinglePoint, meArcePointBase, false);
                            break;
                        case "MultiPoint":
                            MultiPoint newMultiPoint = (MultiPoint)mouseChangedSender;
                            newMultiPoint.Refactor();
                            DelectArce(nowUsedType, meMultiPoint, meArcePointBase, false);
                            break;
                        case "CirclePoint":
                            CirclePoint newCirclePoint = (CirclePoint)mouseChangedSender;
                            newCirclePoint.Refactor();
                            DelectArce(nowUsedType, meCirclePoint, meArcePointBase, false);
                            break;
                        case "ArcPoint":
                            ArcPoint newArcPoint = (ArcPoint)mouseChangedSender;
                            newArcPoint.Refactor();
                            DelectArce(nowUsedType, meArcPoint, meArcePointBase, false);
                            break;
                        // RectSearch and CircleSearch get no recalculation on release; they still
                        // reach the ArceProjectChanged call.
                        case "RectSearch":
                            break;
                        case "CircleSearch":
                            break;
                        case "SpaceDelect":
                            SpaceDelect newSpaceDelect = (SpaceDelect)mouseChangedSender;
                            newSpaceDelect.Refactor();
                            DelectArce(nowUsedType, meSpaceDelect, meArcePointBase, false);
                            break;
                        // LongHolePoint is the one handled type that is not cast or refactored;
                        // only DelectArce is rerun.
                        case "LongHolePoint":
                            DelectArce(nowUsedType, meLongHolePoint, meArcePointBase, false);
                            break;
                    }

                    // Raised for every recorded sender whenever the condition above holds,
                    // including the search types that did no work in the switch.
                    ArceProjectChanged(mouseChangedSender);//通知主UI更新显示
                }

                // Reset on every completed left release, whether or not a notification was sent,
                // so the next drag starts clean.
                bMouseChanged = false;
            }
        }

        /// <summary>
        /// 绘制叠加显示内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="graphics"></param>
        public void OverlayUpdate( object sender, Graphics graphics)
        {
            //自动删弧
            if (bAutoDelect && !bSelectd && !bAutoDelectMove && bShowArce)
            {
                // Search circle around temPoint with radius AutoSearchWidth, both scaled. Example:
                // temPoint (100,50), AutoSearchWidth 10, magnification 2 gives the rectangle (180,
                // 80, 40, 40), centred on (200,100).
                graphics.DrawEllipse(Pens.Red,
                    new RectangleF(temPoint.X * magnification - meDelectProject.AutoSearchWidth * magnification,
                                                             temPoint.Y * magnification - meDelectProject.AutoSearchWidth * magnification,
                                                             2 * (float)meDelectProject.AutoSearchWidth * magnification,
                                                             2 * (float)meDelectProject.AutoSearchWidth * magnification));
            }

            //绘制虚设的删除区域
            switch (nowUsedType)
            {
                //单点虚设
                case DelectType.OnePoint:
                    // While bCreatElement is true the element is still being built from clicks, so
                    // only the clicked points are marked; once built, the element itself is drawn
                    // with the selection state.
                    if (!bCreatElement)
                        DrawDelectArea(meSinglePoint, graphics, bSelectd, magnification);
                    else
                    {
                        if (linePt.Count != 0)
                        {
                            // A cross 12 image units wide and high, centred on the point, is
                            // scaled with the image. Example: point (10,20) at magnification 2
                            // gives a horizontal line from (8,40) to (32,40).
                            graphics.DrawLine(Pens.Red,
                                    new PointF((linePt[0].X - 6) * magnification, linePt[0].Y * magnification),
                                    new PointF((linePt[0].X + 6) * magnification, linePt[0].Y * magnification));

                            graphics.DrawLine(Pens.Red,
                                    new PointF(linePt[0].X * magnification, (linePt[0].Y - 6) * magnification),
                                    new PointF(linePt[0].X * magnification, (linePt[0].Y + 6) * magnification));
                        }
                    }
                    break;
                //直线，水平垂直
                case DelectType.MultiPoint:
                // All straight-line modes share the meMultiPoint element for drawing.
                case DelectType.Horzion:
                case DelectType.Vertical:
                case DelectType.RightSkew:
                    if (!bCreatElement)
                    {
                        DrawDelectArea(meMultiPoint, graphics, bSelectd, magnification);
                    }
                    else
                    {

                        // As with OnePoint, only the first collected point is marked here, even if
                        // linePt holds more.
                        if (linePt.Count != 0)
                        {
                            graphics.DrawLine(Pens.Red,
                                    new PointF((linePt[0].X - 6) * magnification, linePt[0].Y * magnification),
                                    new PointF((linePt[0].X + 6) * magnification, linePt[0].Y * magnification));

                            graphics.DrawLine(Pens.Red,
                                    new PointF(linePt[0].X * magnification, (linePt[0].Y - 6) * magnification),
                                    new PointF(linePt[0].X * magnification, (linePt[0].Y + 6) * magnification));
                        }
                    }
                    break;
                //圆
                case DelectType.Circle:
                    if (!bCreatElement)
                        DrawDelectArea(meCirclePoint, graphics, bSelectd, magnification);
                    else
                    {
                        // Circle mode marks every collected point, not just the first.
                        for (int i = 0; i < linePt.Count; i++)
                        {
                            graphics.DrawLine(Pens.Red,
                                    new PointF((linePt[i].X - 6) * magnification, linePt[i].Y * magnification),
                                    new PointF((linePt[i].X + 6) * magnification, linePt[i].Y * magnification));

                            graphics.DrawLine(Pens.Red,
                                    new PointF(linePt[i].X * magnification, (linePt[i].Y - 6) * magnification),
                                    new PointF(linePt[i].X * magnification, (linePt[i].Y + 6) * magnification));
                        }
                    }
                    break;
                //圆弧
                case DelectType.Arc:
                    if (!bCreatElement)
                        DrawDelectArea(meArcPoint, graphics, bSelectd, magnification);
                    else
                    {
                        // Every clicked point of the arc gets the same 12-unit cross.
                        for (int i = 0; i < linePt.Count; i++)
                        {
                            graphics.DrawLine(Pens.Red,
                                    new PointF((linePt[i].X - 6) * magnification, linePt[i].Y * magnification),
                                    new PointF((linePt[i].X + 6) * magnification, linePt[i].Y * magnification));

                            graphics.DrawLine(Pens.Red,
                                    new PointF(linePt[i].X * magnification, (linePt[i].Y - 6) * magnification),
                                    new PointF(linePt[i].X * magnification, (linePt[i].Y + 6) * magnification));
                        }
                    }
                    break;
                //自动弧
                case DelectType.AutoDelect:
                case DelectType.HorsionAuto:
                case DelectType.VerticalAuto:
                case DelectType.AutoDelect2:
                case DelectType.RightSkewAuto:
                case DelectType.CircleAuto:
                case DelectType.ArcAuto:
                    // In the auto modes the shape drawn follows the detected autoDelectType, not
                    // nowUsedType, so one auto mode can show a line, circle or arc element.
                    switch (autoDelectType)
                    {
                        case ArceType.Line:
                            DrawDelectArea(meMultiPoint, graphics, bSelectd, magnification);
                            break;
                        case ArceType.Circle:
                            DrawDelectArea(meCirclePoint, graphics, bSelectd, magnification);
                            break;
                        case ArceType.Arc:
                            DrawDelectArea(meArcPoint, graphics, bSelectd, magnification);
                            break;
                    }

                    // After a successful auto deletion RunDelectArea moves the detected type into
                    // delectOverType and sets autoDelectType to None, so this branch keeps drawing
                    // the element that was just deleted.
                    if (autoDelectType == ArceType.None && delectOverType != ArceType.None)
                    {
                        switch (delectOverType)
                        {
                            case ArceType.Line:
                                DrawDelectArea(meMultiPoint, graphics, bSelectd, magnification);
                                break;
                            case ArceType.Circle:
                                DrawDelectArea(meCirclePoint, graphics, bSelectd, magnification);
                                break;
                            case ArceType.Arc:
                                DrawDelectArea(meArcPoint, graphics, bSelectd, magnification);
                                break;
                        }
                    }
                    break;
                //矩形区域
                case DelectType.RectSearch:
                    // The search shapes are drawn by their own helpers, which take no
                    // magnification argument.
                    if (!bCreatElement)
                        DrawRectSearch(meRectSearch, graphics, bSelectd);
                    else
                    {
                        for (int i = 0; i < linePt.Count; i++)
                        {
                            graphics.DrawLine(Pens.Red,
                                    new PointF((linePt[i].X - 6) * magnification, linePt[i].Y * magnification),
                                    new PointF((linePt[i].X + 6) * magnification, linePt[i].Y * magnification));

                            graphics.DrawLine(Pens.Red,
                                    new PointF(linePt[i].X * magnification, (linePt[i].Y - 6) * magnification),
                                    new PointF(linePt[i].X * magnification, (linePt[i].Y + 6) * magnification));
                        }
                    }
                    break;
                //关联圆
                case DelectType.CircleSearch:
                    // Circle search uses the same pattern: the finished shape when built,
                    // otherwise crosses on each click.
                    if (!bCreatElement)
                        DrawCircleSearch(meCircleSearch, graphics, bSelectd);
                    else
                    {
                        for (int i = 0; i < linePt.Count; i++)
                        {
                            graphics.DrawLine(Pens.Red,
                                    new PointF((linePt[i].X - 6) * magnification, linePt[i].Y * magnification),
                                    new PointF((linePt[i].X + 6) * magnification, linePt[i].Y * magnification));

                            graphics.DrawLine(Pens.Red,
                                    new PointF(linePt[i].X * magnification, (linePt[i].Y - 6) * magnification),
                                    new PointF(linePt[i].X * magnification, (linePt[i].Y + 6) * magnification));
                        }
                    }
                    break;
                //长圆弧
                case DelectType.LongHole:
                    // Long-hole mode draws the meLongHolePoint element once built and crosses on
                    // every collected point before that.
                    if (!bCreatElement)
                        DrawDelectArea(meLongHolePoint, graphics, bSelectd, magnification);
                    else
                    {
                        for (int i = 0; i < linePt.Count; i++)
                        {
                            graphics.DrawLine(Pens.Red,
                                    new PointF((linePt[i].X - 6) * magnification, linePt[i].Y * magnification),
                                    new PointF((linePt[i].X + 6) * magnification, linePt[i].Y * magnification));

                            graphics.DrawLine(Pens.Red,
                                    new PointF(linePt[i].X * magnification, (linePt[i].Y - 6) * magnification),
                                    new PointF(linePt[i].X * magnification, (linePt[i].Y + 6) * magnification));
                        }
                    }
                    break;
                //空间圆
                case DelectType.SpaceDelect:
                    // Space mode, like OnePoint and the line modes, marks only the first collected
                    // point while creating.
                    if (!bCreatElement)
                    {
                        DrawDelectArea(meSpaceDelect, graphics, bSelectd, magnification);
                    }
                    else
                    {

                        if (linePt.Count != 0)
                        {
                            graphics.DrawLine(Pens.Red,
                                    new PointF((linePt[0].X - 6) * magnification, linePt[0].Y * magnification),
                                    new PointF((linePt[0].X + 6) * magnification, linePt[0].Y * magnification));

                            graphics.DrawLine(Pens.Red,
                                    new PointF(linePt[0].X * magnification, (linePt[0].Y - 6) * magnification),
                                    new PointF(linePt[0].X * magnification, (linePt[0].Y + 6) * magnification));
                        }
                    }
                    break;
            }

            //显示缺陷面积过滤的删弧
            if (!bShowDelectElement && listShowPoint != null)
            {
                for (int i = 0; i < listShowPoint.Count; i++)
                {
                    PointF the = listShowPoint[i];

                    // The 8-unit offset is added after scaling, so these crosses stay 16 pixels
                    // wide at any magnification, unlike the click markers above which grow with
                    // it.
                    graphics.DrawLine(showPen,
                                    new PointF(the.X * magnification - 8, the.Y * magnification),
                                    new PointF(the.X * magnification + 8, the.Y * magnification));

                    graphics.DrawLine(showPen,
                                    new PointF(the.X * magnification, the.Y * magnification - 8),
                                    new PointF(the.X * magnification, the.Y * magnification + 8));
                }
            }
        }

        /// <summary>
        /// Maps a direction in degrees to a cursor code for GetCursorType: 3 for near-horizontal, 4
        /// for near-vertical, 5 and 6 for the two diagonals. Example: 45 matches none of the first
        /// three ranges and returns 6; 330 returns 5.
        /// </summary>
        private byte GetSelectType(float angle)
        {
            byte type = 0;

            // One turn is added or removed, so inputs from -360 to 720 end up in 0..360. Example:
            // -30 becomes 330.
            angle = angle < 0 ? (angle + 360) : angle;
            angle = angle > 360 ? (angle - 360) : angle;

            // Boundaries are uneven by design of the comparisons: 22.5 counts as horizontal and
            // 337.5 counts as a diagonal (type 5).
            if (angle > 337.5f || angle <= 22.5f || angle >= 157.5f && angle < 202.5f)
            {
                type = 3;
            }
            else if (angle >= 67.5f && angle < 112.5f || angle >= 247.5f && angle < 292.5f)
            {
                type = 4;
            }
            else if (angle > 292.5f && angle <= 337.5f || angle >= 112.5f && angle < 157.5f)
            {
                type = 5;
            }
            else
            {
                // Whatever is left, roughly 22.5..67.5 and 202.5..247.5, is the other diagonal.
                type = 6;
            }

            return type;
        }

        /// <summary>
        /// Translates a cursor code into a WinForms cursor; 0 and any code outside 1..6 give the
        /// default cursor, which RunDelectArea relies on to reset the cursor after a deletion.
        /// </summary>
        private Cursor GetCursorType(byte n)
        {
            Cursor temCursor = Cursors.Default;

            switch (n)
            {
                case 1:
                    temCursor = Cursors.Cross;
                    break;
                case 2:
                    temCursor = Cursors.SizeAll;
                    break;
                case 3:
                    temCursor = Cursors.SizeWE;
                    break;
                case 4:
                    temCursor = Cursors.SizeNS;
                    break;
                case 5:
                    temCursor = Cursors.SizeNESW;
                    break;
                case 6:
                    temCursor = Cursors.SizeNWSE;
                    break;
            }

            return temCursor;
        }
        #endregion

        #region 属性

        public DelectType NowUsedType
        {
            get { return nowUsedType; }
            // Switching mode always drops the current selection first, before any other state is
            // touched.
            set 
            {
                //鼠标再次选择某些virtual二次划线时要的功能区按钮重选，要取消选定的virtual
                bSelectd = false;

                // Manual modes restart click collection; auto modes reset detection; any other
                // value only turns auto mode off.
                switch (value)
                {
                    //虚设1
                    case DelectType.OnePoint:
                    case DelectType.MultiPoint:
                    case DelectType.Horzion:
                    case DelectType.Vertical:
                    case DelectType.RightSkew:
                    case DelectType.Circle:
                    case DelectType.Arc:
                    case DelectType.RectSearch:
                    case DelectType.CircleSearch:
                    case DelectType.LongHole:
                    case DelectType.SpaceDelect:
                        bAutoDelect = false;
                        bCreatElement = true;
                        // linePt and listShowPoint are cleared without a null check, so both must
                        // exist before a manual mode is chosen.
                        linePt.Clear();//清空鼠标点
                        listShowPoint.Clear();
                        break;
                    //虚设2
                    case DelectType.AutoDelect:
                    case DelectType.HorsionAuto:
                    case DelectType.VerticalAuto:
                    case DelectType.AutoDelect2:
                    case DelectType.RightSkewAuto:
                    case DelectType.CircleAuto:
                    case DelectType.ArcAuto:
                        // Auto modes leave bCreatElement and linePt untouched; only the detection
                        // state is reset.
                        bAutoDelect = true;
                        autoDelectType = ArceType.None;
                        bAutoDelectMove = false;
                        bSelectd = false;

                        if (SetCursor != null)
                        {
                            // SetCursor is raised before nowUsedType changes, so a handler reading
                            // NowUsedType still sees the old mode.
                            SetCursor(null, Cursors.Default);
                        }
                        break;
                    default:
                        bAutoDelect = false;
                        break;
                }

                // Stored last, after every flag for the new mode is in place.
                nowUsedType = value; 
            }
        }
        #endregion

        #region 公共方法
        /// <summary>
        ///设置Bitmap:不能带线扫图片，不能压缩图片
        /// </summary>
        /// <param name="sourceByte"></param>
        public void SetBitmap(byte[,] sourceByte,
                               List<Rectangle> imagePieces, List<Point> imageOffset,
                               float axisX, float axisY, float axisZ)
        {
            // Same tiling and preprocessing flow as the Bitmap overload, but takes grayscale bytes
            // that are already in [row, column] order.
            try
            {
                this.axisX = axisX; this.axisY = axisY; this.axisZ = axisZ;
                // GetLength(1) is the width and GetLength(0) the height, because the array is
                // indexed [row, column]; imageOffset must be non-null whenever tiles are given.
                if (imagePieces != null && imagePieces.Count != 0)
                {
                    this.pieceRanges = imagePieces.ToArray();
                    this.pieceOffset = imageOffset.ToArray();
                    // Every tile starts unprocessed; only tile 0 may be marked done below.
                    this.pieceUsed = new bool[this.pieceRanges.Length];
                    this.usedImageRect = new Rectangle(0, 0, sourceByte.GetLength(1), sourceByte.GetLength(0));
                }
                else
                {
                    // Without tiles, a single tile covers the whole image and its offset is the
                    // default (0,0).
                    this.pieceRanges = new Rectangle[] { new Rectangle(0, 0, sourceByte.GetLength(1), sourceByte.GetLength(0)) };
                    this.pieceUsed = new bool[1];
                    this.usedImageRect = this.pieceRanges[0];
                    this.pieceOffset = new Point[1];
                }

                int width = sourceByte.GetLength(1);
                int height = sourceByte.GetLength(0);

                this.usedSourceBitmap = new byte[height, width];
                // The caller's array is copied element by element (height × width values in
                // row-major order), so later in-place tile processing does not write into the
                // caller's data.
                Array.Copy(sourceByte, usedSourceBitmap, height * width);

                // Any scaled image from an earlier SetScaleBitmap is discarded with the new image.
                this.sourceBitmap2 = null;

                // Only tile 0 is pre-processed up front. Other tiles are processed on demand by
                // ProcessUnusedPiece, and bUsedAllPiece stays false until all are done.
                if (bExtendImageProcess && ImagePreparatoryProcessing != null)
                {
                    // A single tile is the whole image, so processing it once finishes all tiles.
                    if (pieceRanges.Length == 1)
                    {
                        usedSourceBitmap = ImagePreparatoryProcessing(this, usedSourceBitmap, 0);
                        this.bUsedAllPiece = true;
                    }
                    else
                    {
                        Rectangle rectOne = pieceRanges[0];
                        // Tile 0 is cut out, processed and pasted back into usedSourceBitmap at
                        // the same rectangle.
                        byte[,] temByte = GetDatasByRectangle(usedSourceBitmap, rectOne);
                        temByte = ImagePreparatoryProcessing(this, temByte, 0);
                        SetDatasByRectangle(ref usedSourceBitmap, temByte, rectOne);

                        this.bUsedAllPiece = false;
                    }
                    // Marks tile 0 as done in both branches, so ProcessUnusedPiece never processes
                    // it twice.
                    this.pieceUsed[0] = true;
                }
                else
                {
                    // With no preprocessing configured, nothing is pending, so tile processing is
                    // reported complete.
                    bUsedAllPiece = true;
                }
                //自动寻边使用的图像
                this.sourceBitmapBL = usedSourceBitmap;
            }
            catch (Exception ex)
            {
                // Logs the message and rethrows, keeping the original stack trace.
                Console.WriteLine("SetBitmap:"+ex.Message);
                throw;
            }
        }

        /// <summary>
        /// 输入参数：图片
        /// 重设图片时，需要设置图片分片的数组，不需要重设图片的偏移量
        /// </summary>
        /// <param name="sourceBitmap"></param>
        public unsafe void SetBitmap(Bitmap sourceBitmap,
                                    List<Rectangle> imagePieces, List<Point> imageOffset,
                                    float axisX, float axisY, float axisZ)
        {
            // Converts a Bitmap of any pixel size to an 8-bit [row, column] grid, then follows the
            // same tiling and preprocessing flow as the byte overload.
            try
            {
                this.axisX = axisX; this.axisY = axisY; this.axisZ = axisZ;
                //分片
                if (imagePieces != null && imagePieces.Count != 0)
                {
                    this.pieceRanges = imagePieces.ToArray();
                    this.pieceOffset = imageOffset.ToArray();
                    this.pieceUsed = new bool[this.pieceRanges.Length];
                    // Tiles are given in image coordinates; imageOffset must be supplied along
                    // with them.
                    this.usedImageRect = new Rectangle(0, 0, sourceBitmap.Width, sourceBitmap.Height);
                }
                else
                {
                    this.pieceRanges = new Rectangle[] { new Rectangle(0, 0, sourceBitmap.Width, sourceBitmap.Height) };
                    this.pieceUsed = new bool[1];
                    this.usedImageRect = this.pieceRanges[0];
                    this.pieceOffset = new Point[1];
                }

                //*******图像转为8为灰度图
                byte bytesPerPixel = (byte)(Image.GetPixelFormatSize(sourceBitmap.PixelFormat) / 8);//Bitmap图像每个像素的字节数
                Rectangle sourceRect = new Rectangle(0, 0, sourceBitmap.Width, sourceBitmap.Height);
                int ren = sourceRect.Width;
                int ren2 = sourceRect.Height;
                // Locked read-only in the bitmap's own pixel format, so no format conversion
                // happens here and the loops below must handle the raw layout.
                BitmapData sourceData = sourceBitmap.LockBits(sourceRect,
                                                                ImageLockMode.ReadOnly,
                                                                sourceBitmap.PixelFormat);
                int sourceStride = sourceData.Stride;
                // Stride can include padding at the end of each row; sourceOffset is that padding.
                // Example: width 3 at 3 bytes per pixel uses 9 bytes, and with a stride of 12 the
                // loop skips 3 bytes after each row.
                int sourceOffset = sourceStride - bytesPerPixel * ren;

                byte[,] source = new byte[ren2, ren];
                // 24bpp and 32bpp pixels are converted to luma; for 32bpp the fourth (alpha) byte
                // is skipped by the pointer step.
                if (bytesPerPixel == 3 || bytesPerPixel == 4)
                {
                    byte* srcp = (byte*)(void*)sourceData.Scan0;
                    for (int y = 0; y < ren2; y++)
                    {
                        for (int x = 0; x < ren; x++)
                        {
                            // Integer luma: weights 19661/38666/7209 sum to 65536, so the >>16
                            // keeps the result in 0..255. The channels are read as srcp[2]=R,
                            // srcp[1]=G, srcp[0]=B because 24bpp and 32bpp GDI+ rows store pixels
                            // as B,G,R(,A).
                            // Example: R=G=B=200 gives (65536*200)>>16 = 200.
                            source[y, x] = (byte)((19661 * srcp[2] + 38666 * srcp[1] + 7209 * srcp[0]) >> 16);//24位转8位
                            srcp += bytesPerPixel;
                        }
                        // Jumps over the row padding so the next row starts at the right byte.
                        srcp += sourceOffset;
                    }
                }
                else
                {
                    byte* srcp = (byte*)(void*)sourceData.Scan0;
                    for (int y = 0; y < ren2; y++)
                    {
                        for (int x = 0; x < ren; x++)
                        {
                            // For any format other than 3 or 4 bytes per pixel, only the first
                            // byte of each pixel is kept. Each step still advances by the full
                            // pixel size.
                            source[y, x] = *srcp;
                            srcp += bytesPerPixel;
                        }
                        srcp += sourceOffset;
                    }
                }
                // Unlocked once the grid is filled; the grid is independent of the bitmap
                // afterwards.
                sourceBitmap.UnlockBits(sourceData);
                
                //数据拷贝
                this.usedSourceBitmap = source;
                // Any scaled image from an earlier SetScaleBitmap is discarded with the new image.
                this.sourceBitmap2 = null;
                // Same tile 0 preprocessing as the byte overload, applied to the converted grid.
                if (bExtendImageProcess && ImagePreparatoryProcessing!=null)
                {
                    if (pieceRanges.Length == 1)
                    {
                        usedSourceBitmap = ImagePreparatoryProcessing(this, usedSourceBitmap, 0);
                        this.bUsedAllPiece = true;
                    }
                    else
                    {
                        Rectangle rectOne = pieceRanges[0];
                        byte[,] temByte = GetDatasByRectangle(usedSourceBitmap, rectOne);
                        temByte = ImagePreparatoryProcessing(this, temByte, 0);
                        SetDatasByRectangle(ref usedSourceBitmap, temByte, rectOne);

                        this.bUsedAllPiece = false;
                    }
                    // Tile 0 is marked done in both branches, so it is never processed again on
                    // demand.
                    this.pieceUsed[0] = true;
                }
                else
                {
                    bUsedAllPiece = true;
                }
                //自动寻边使用的图像
                this.sourceBitmapBL = usedSourceBitmap;
            }
            catch (Exception ex)
            {
                // Logs the message and rethrows, keeping the original stack trace.
                Console.WriteLine(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Processes on demand every unprocessed tile that overlaps any of the given rectangles,
        /// writing results back into usedSourceBitmap, and sets bUsedAllPiece once no tile is
        /// pending. Example: 3 tiles with pieceUsed {true,false,false} and a rectangle over tile 2
        /// give {true,false,true}, and bUsedAllPiece stays false.
        /// </summary>
        private void ProcessUnusedPiece(Rectangle[] rects)
        {
            // With preprocessing off there is nothing to do, so all tiles count as finished.
            if (!bExtendImageProcess)
            {
                this.bUsedAllPiece = true;
                return;
            }
            List<Rectangle> usedRects = new List<Rectangle>();
            List<int> numbs = new List<int>();

            foreach (Rectangle rect in rects)
            {
                // i runs in step with pieceRanges so that it also indexes pieceUsed.
                int i = 0;
                foreach(Rectangle pieceRect in this.pieceRanges)
                {
                    if (Rectangle.Intersect(pieceRect, rect) != Rectangle.Empty
                        && !this.pieceUsed[i])
                    {
                        // numbs stops a tile hit by several rectangles from being queued twice.
                        if (!numbs.Contains(i))
                        {
                            usedRects.Add(pieceRect);
                            numbs.Add(i);
                        }
                    }
                    i++;
                }
            }
            // usedRects is never null here; an empty list means every overlapping tile was already
            // processed and the flags stay as they are.
            if (usedRects != null && usedRects.Count != 0)
            {
                for (int i = 0; i < usedRects.Count; i++)
                {
                    Rectangle temRect = usedRects[i];
                    byte[,] temByte=GetDatasByRectangle(this.usedSourceBitmap, temRect);
                    // Each tile is processed separately with the same last argument 0 used for
                    // tile 0 in SetBitmap.
                    temByte = this.ImagePreparatoryProcessing(this, temByte, 0);
                    SetDatasByRectangle(ref usedSourceBitmap, temByte, temRect);
                    this.pieceUsed[numbs[i]] = true;
                }

                // temBool becomes true as soon as any tile is still unprocessed, so bUsedAllPiece
                // is only set when none are left.
                bool temBool = false;
                foreach (bool bb in this.pieceUsed)
                {
                    if (!bb)
                    {
                        temBool = true;
                        break;
                    }
                }

                if (!temBool)
                    this.bUsedAllPiece = true;
            }

        }

        /// <summary>
        /// Like the rectangle overload, but picks the unprocessed tiles that contain any of the
        /// given points.
        /// </summary>
        private void ProcessUnusedPiece(PointF[] pts)
        {
            if (!bExtendImageProcess)
            {
                this.bUsedAllPiece = true;
                return;
            }

            List<Rectangle> usedRects = new List<Rectangle>();
            List<int> numbs = new List<int>();
            foreach (PointF pt in pts)
            {
                int i = 0;
                foreach (Rectangle pieceRect in this.pieceRanges)
                {
                    // Points are truncated to integers, e.g. (10.9, 4.2) tests (10, 4), and
                    // Contains excludes the right and bottom edges, so a point on a shared border
                    // belongs to the tile that starts there.
                    if (pieceRect.Contains((int)pt.X, (int)pt.Y) && !this.pieceUsed[i])
                    {
                        if (!numbs.Contains(i))
                        {
                            usedRects.Add(pieceRect);
                            numbs.Add(i);
                        }
                    }
                    i++;
                }
            }
            // An empty list means all tiles containing the points were already processed.
            if (usedRects != null && usedRects.Count != 0)
            {
                for (int i = 0; i < usedRects.Count; i++)
                {
                    Rectangle temRect = usedRects[i];
                    byte[,] temByte = GetDatasByRectangle(this.usedSourceBitmap, temRect);
                    temByte = this.ImagePreparatoryProcessing(this, temByte, 0);
                    SetDatasByRectangle(ref usedSourceBitmap, temByte, temRect);
                    this.pieceUsed[numbs[i]] = true;
                }

                // Only when no pieceUsed entry is still false does bUsedAllPiece become true.
                bool temBool = false;
                foreach (bool bb in this.pieceUsed)
                {
                    if (!bb)
                    {
                        temBool = true;
                        break;
                    }
                }

                if (!temBool)
                    this.bUsedAllPiece = true;
            }
        }

        /// <summary>
        /// Converts a scaled copy of the image to an 8-bit grid in sourceBitmap2 and stores the
        /// scale factor that goes with it.
        /// </summary>
        private unsafe void SetScaleBitmap(Bitmap bitmap, double scaleValue)
        {
            //图像转为8为灰度图，Bitmap图像每个像素的字节数
            byte bytesPerPixel = (byte)(Image.GetPixelFormatSize(bitmap.PixelFormat) / 8);
            int indexW = bitmap.Width;
            int indexH = bitmap.Height;
            BitmapData sourceData = bitmap.LockBits(new Rectangle(0, 0, indexW, indexH),
                                                                ImageLockMode.ReadOnly,
                                                                bitmap.PixelFormat);
            int sourceStride = sourceData.Stride;
            // Padding bytes after each row, skipped at the end of every row as in SetBitmap.
            int sourceOffset = sourceStride - bytesPerPixel * indexW;

            byte[,] source = new byte[indexH, indexW];
            // Only 3-byte pixels get the luma conversion here; every other size, including 32bpp,
            // keeps the first byte of each pixel, which for B,G,R,A order is the blue channel.
            if (bytesPerPixel == 3)
            {
                byte* srcp = (byte*)(void*)sourceData.Scan0;
                for (int y = 0; y < indexH; y++)
                {
                    for (int x = 0; x < indexW; x++)
                    {
                        source[y, x] = (byte)((19661 * srcp[2] + 38666 * srcp[1] + 7209 * srcp[0]) >> 16);//24位转8位
                        srcp += bytesPerPixel;
                    }
                    srcp += sourceOffset;
                }
            }
            else
            {
                byte* srcp = (byte*)(void*)sourceData.Scan0;
                for (int y = 0; y < indexH; y++)
                {
                    for (int x = 0; x < indexW; x++)
                    {
                        source[y, x] = *srcp;
                        srcp += bytesPerPixel;
                    }
                    srcp += sourceOffset;
                }
            }
            bitmap.UnlockBits(sourceData);

            //数据拷贝
            this.sourceBitmap2 = source;
            // Stored as float next to the grid so both describe the same scaled image.
            this.scaleValue = (float)scaleValue;
        }

       

        /// <summary>
        /// 运行删除面积
        /// </summary>
        public void RunDelectArea()
        {
            // Runs the deletion for the current mode. Manual modes act only once their element is
            // built (bCreatElement false), auto modes only when the detected type fits and
            // bAutoDelectMove is set, and a success resets the cursor through GetCursorType(0).
            // Exceptions are logged and swallowed, unlike SetBitmap, which rethrows.
            try
            {
                bool bSelect = false;

                switch (nowUsedType)
                {
                    case DelectType.OnePoint:
                        if (!bCreatElement)
                        {
                            if (DelectArce(nowUsedType, meSinglePoint, meArcePointBase, true) && SetCursor != null)
                            {
                                SetCursor(null, GetCursorType(0));
                            }
                        }
                        break;
                    case DelectType.MultiPoint:
                    case DelectType.Horzion:
                    case DelectType.Vertical:
                    case DelectType.RightSkew:
                        if (!bCreatElement)
                        {
                            if (DelectArce(nowUsedType, meMultiPoint, meArcePointBase, true) && SetCursor != null)
                            {
                                SetCursor(null, GetCursorType(0));
                            }
                        }
                        break;
                    case DelectType.AutoDelect:
                    case DelectType.HorsionAuto:
                        // Both line auto modes need a detected line while moving; otherwise
                        // nothing runs.
                        if (autoDelectType == ArceType.Line && bAutoDelectMove)
                        {
                            bSelect = DelectArce(nowUsedType, meMultiPoint, meArcePointBase, true);
                            // When bSetDeletArce is set, a success keeps autoDelectType active
                            // instead of moving it into delectOverType.
                            if (bSelect && !bSetDeletArce)
                            {
                                delectOverType = autoDelectType;
                                autoDelectType = ArceType.None;
                            }
                            // bSetDeletArce is a one-shot flag: it is cleared after a single run,
                            // whatever the result.
                            if (bSetDeletArce)
                                bSetDeletArce = false;

                            if (bSelect && SetCursor != null)
                            {
                                SetCursor(null, GetCursorType(0));
                            }
                        }
                        break;
                    case DelectType.Circle:
                        if (!bCreatElement)
                        {
                            if (DelectArce(nowUsedType, meCirclePoint, meArcePointBase, true) && SetCursor != null)
                            {
                                SetCursor(null, GetCursorType(0));
                            }
                        }
                        break;
                    // Circle auto mode hands its element over to delectOverType on success but
                    // neither checks bSetDeletArce nor resets the cursor.
                    case DelectType.CircleAuto:
                        if (autoDelectType == ArceType.Circle && bAutoDelectMove)
                        {
                            bSelect = DelectArce(nowUsedType, meCirclePoint, meArcePointBase, true);
                            if (bSelect)
                                { delectOverType = autoDelectType; autoDelectType = ArceType.None; }
                        }
                        break;
                    case DelectType.Arc:
                        // Arc mode ignores DelectArce's result and leaves the cursor as it is.
                        if (!bCreatElement)
                            DelectArce(nowUsedType, meArcPoint, meArcePointBase, true);
                        break;
                    case DelectType.ArcAuto:
                    // VerticalAuto and RightSkewAuto share this branch and need autoDelectType
                    // Arc; they use the arc element.
                    case DelectType.VerticalAuto:
                    case DelectType.RightSkewAuto:
                        if (autoDelectType == ArceType.Arc && bAutoDelectMove)
                        {
                            bSelect = DelectArce(nowUsedType, meArcPoint, meArcePointBase, true);
                            if (bSelect && !bSetDeletArce)
                                { delectOverType = autoDelectType; autoDelectType = ArceType.None; }
                            if (bSetDeletArce)
                                bSetDeletArce = false;


                            if (bSelect && SetCursor != null)
                            {
                                SetCursor(null, GetCursorType(0));
                            }
                        }
                        break;
                    // AutoDelect2 follows whichever shape was detected and passes the matching
                    // manual mode to DelectArce in place of nowUsedType.
                    case DelectType.AutoDelect2:
                        if (bAutoDelectMove)
                        {
                            switch (this.autoDelectType)
                            {
                                case ArceType.Arc:
                                    bSelect = DelectArce(DelectType.Arc, meArcPoint, meArcePointBase, true);
                                    if (bSelect)
                                        { delectOverType = autoDelectType; autoDelectType = ArceType.None; }
                                    break;
                                case ArceType.Circle:
                                    bSelect = DelectArce(DelectType.Circle, meCirclePoint, meArcePointBase, true);
                                    if (bSelect)
                                        { delectOverType = autoDelectType; autoDelectType = ArceType.None; }
                                    break;
                                case ArceType.Line:
                                    bSelect = DelectArce(DelectType.MultiPoint, meMultiPoint, meArcePointBase, true);
                                    if (bSelect)
                                        { delectOverType = autoDelectType; autoDelectType = ArceType.None; }
                                    break;
                            }
                        }
                        break;
                    // The search modes build their elements through their own routines rather than
                    // DelectArce, but reset the cursor the same way on success.
                    case DelectType.RectSearch:
                        if (!bCreatElement)
                        {
                            if (CreatDelectArceLevelEdge(nowUsedType, meRectSearch) && SetCursor != null)
                            {
                                SetCursor(null, GetCursorType(0));
                            }
                        }
                        break;
                    case DelectType.CircleSearch:
                        if (!bCreatElement)
                        {
                            if (CreatDelectArceCircleSearch(nowUsedType, meCircleSearch) && SetCursor != null)
                            {
                                SetCursor(null, GetCursorType(0));
                            }
                        }
                        break;
                    case DelectType.LongHole:
                        if (!bCreatElement)
                            DelectArce(nowUsedType, meLongHolePoint, meArcePointBase, true);
                        break;
                    case DelectType.SpaceDelect:
                        if (!bCreatElement)
                            DelectArce(nowUsedType, meSpaceDelect, meArcePointBase, true);
                        break;
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine("RunDelectArea Exception:"+ex.Message);
            }
        }

        /// <summary>
        /// Cancels the current drag or selection and, in manual modes, restarts element creation.
        /// It returns true when an element had already been completed (bCreatElement false) before
        /// the call.
        /// </summary>
        public bool RestCreat()
        {
            // Captured before the switch below sets bCreatElement back to true.
            bool temBool = !bCreatElement;

            if (bAutoDelectMove)
            {
                // Any auto-mode move ends, and the cursor is reset only if something was selected.
                bAutoDelectMove = false;
                if (bSelectd)
                {
                    bSelectd = false;
                    if (SetCursor != null)
                    {
                        SetCursor(null, Cursors.Default);
                    }
                }
            }

            switch (nowUsedType)
            {
                case DelectType.OnePoint:
                case DelectType.MultiPoint:
                case DelectType.Horzion:
                case DelectType.Vertical:
                case DelectType.RightSkew:
                case DelectType.Circle:
                case DelectType.Arc:
                case DelectType.RectSearch:
                case DelectType.CircleSearch:
                case DelectType.LongHole:
                case DelectType.SpaceDelect:
                    // Manual modes drop the selection and clear the collected clicks and shown
                    // points so the next click starts a new element; auto modes keep bAutoDelect
                    // and autoDelectType.
                    bSelectd = false;
                    if (SetCursor != null)
                    {
                        SetCursor(null, Cursors.Default);
                    }

                    bAutoDelect = false;
                    bCreatElement = true;
                    listShowPoint.Clear();
                    linePt.Clear();
                    break;
            }

            return temBool;
        }

        public void SetTempPoint(Point p)
        {
            // Centre of the auto search circle drawn by OverlayUpdate, in image coordinates since
            // it is scaled there.
            temPoint = p;
        }
        #endregion

        /// <summary>
        /// Together with the auto-mode flags, decides whether OverlayUpdate draws the search
        /// circle.
        /// </summary>
        public bool BShowArce
        {
            get { return bShowArce; }
            set { bShowArce = value; }
        }

        /// <summary>
        /// One-shot flag read and cleared by RunDelectArea in the line and arc auto branches.
        /// </summary>
        public bool BSetDeletArce
        {
            get { return bSetDeletArce; }
            set { bSetDeletArce = value; }
        }

        /// <summary>
        /// While false, OverlayUpdate marks every point in listShowPoint.
        /// </summary>
        public bool BShowDelectElement
        {
            get { return bShowDelectElement; }
            set { bShowDelectElement = value; }
        }

        public bool BCalibration
        {
            get { return bCalibration; }
            set { bCalibration = value; }
        }

        public SearchProject MeSearchProject
        {
            get { return meSearchProject; }
            set { meSearchProject = value; }
        }

        public DelectProject MeDelectProject
        {
            get { return meDelectProject; }
            // The comparison reads the current value, so meDelectProject must already be set
            // before the first assignment through this property.
            set
            {
                // Pens are rebuilt only for colors that changed.
                if (meDelectProject.ShowPen != value.ShowPen)
                {
                    this.showPen = new Pen(value.ShowPen);
                }

                if (meDelectProject.Color1 != value.Color1)
                {
                    this.primaryPen = new Pen(value.Color1);
                }
                if (meDelectProject.Color2 != value.Color2)
                {
                    this.secondaryPen = new Pen(value.Color2);
                }

                // Assigned only after the pens, so the comparisons above still see the old colors.
                this.meDelectProject = value;
            }
        }

        /// <summary>
        /// Passed as the third argument to every DelectArce call in MouseUp and RunDelectArea.
        /// </summary>
        public ArcePointBase MeArcePointBase
        {
            get { return meArcePointBase; }
            set { meArcePointBase = value; }
        }

    }
}
