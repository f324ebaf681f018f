/*
 * Finds edge points on a grayscale byte image for measuring elements: single point, multi-point
 * line, arc, circle, long slot and gap. Each DelectArce overload first moves its element geometry
 * into the coordinates of usedSourceBitmap by subtracting the usedImageRect origin. It may then
 * prepare image pieces through ProcessUnusedPiece, and samples a strip or ring with a
 * DelectPointArea variant. That variant projects gray values into a profile, differentiates it and
 * picks edge positions. Found points are shifted back, passed through CalibrationLoction when
 * bCalibration is set, and then either raised through DelectOver with the three axis readings or
 * kept in listShowPoint for preview. Flags such as usedImageRect, bUsedAllPiece, bCalibration and
 * bDLineInterpolation are read during the searches, so they must be set before one runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;//Point、Pen要用到
using System.Diagnostics;
using GarnoTia.IElement;

namespace GarnoTia.AutoDelect
{
    public partial class AutoDelect : IAutoDelect
    {
        #region   属性成员定义，select于不同元素类型的成员变量
        SinglePoint meSinglePoint = null;
        MultiPoint meMultiPoint = null;
        CirclePoint meCirclePoint = null;
        RectSearch meRectSearch = null;
        ArcPoint meArcPoint = null;
        CircleSearch meCircleSearch = null;
        LongHolePoint meLongHolePoint = null;
        SpaceDelect meSpaceDelect = null;
        /// <summary>
        /// Only element field created up front; the other element fields above stay null until
        /// assigned.
        /// </summary>
        ArcePointBase meArcePointBase = new ArcePointBase();

        //图像变量
        List<PointF> lastMousePts = new List<PointF>();//拖动时上一次的鼠标位置
        Rectangle[] pieceRanges = null;
        Point[] pieceOffset = null;
        bool[] pieceUsed = null;//已经处理的pieceRange位置变量清除标记位
        /// <summary>
        /// While false, every DelectArce overload calls ProcessUnusedPiece with the rectangles or
        /// corner points of the area it is about to search, before sampling.
        /// </summary>
        bool bUsedAllPiece = false;
        //定义元素绘制的画笔
        Pen primaryPen = Pens.Black;
        Pen secondaryPen = Pens.Black;
        bool bSelectd = false;
        byte mouseCursor = 0;

        //记录现在执行到那个画弧阶段
        byte arceNo = 0;
        ArceType autoDelectType = ArceType.None;
        ArceType delectOverType = ArceType.None;

        //测量元素完成以后，动态显示可选画弧运行结果的坐标列表 ,改为3类 0,概貌，1为轮廓，2为内部 
        byte showDelectType = 0;

        /// <summary>
        /// Matches the shape of each DelectOver call below: element object, the three axis
        /// readings, result points, a count and the element type. The count is not always the array
        /// length: line results pass 2, and single point, long slot and gap results pass 1.
        /// </summary>
        public delegate void DelectOverHandler(object arceGroud, float axisX, float axisY, float axisZ, PointF[] pts, int ptsCount, DelectType type); //委托类型
        public event OutDatasHandler OutDatas;//事件成员
        
        bool bMouseDown = false;
        bool bAutoDelect = false;
        /// <summary>
        /// Preview buffer: each search that reaches DelectOver handling clears it, and when
        /// bDelectOver is false it is filled with the final points instead of raising DelectOver.
        /// </summary>
        List<PointF> listShowPoint = new List<PointF>();
        Pen showPen = Pens.Black;
        List<PointF> linePt = new List<PointF>();
        bool bCreatElement = false;

        //图像放大系数
        float magnification = 1.0f;
        //显示弧形展示模式的一些成员变量
        float showR;
        /// <summary>
        /// Together with showR, written as a side effect by the arc search for HP/LHP types; the
        /// circle search refreshes showR only.
        /// </summary>
        float showStartAngle;
        float showSweepAngle;

        //坐标及图像的旋转，坐标变换方法
        IOutLineSearch outlineSearch0 = null; IOutLineSearch outlineSearch1 = null;
        IOutLineSearch outlineSearch2 = null;

     

        //当前使用的元素类型
        DelectType nowUsedType;

        //三轴的坐标值
        float axisX; float axisY; float axisZ;

        //校正器
        Calibration calibrationValue = null;
        /// <summary>
        /// When true, result points go through CalibrationLoction after the image origin offset has
        /// been added back, so calibration always sees full-image coordinates.
        /// </summary>
        bool bCalibration = false;

        //坐标偏移值
        float positionOffsetValue = 0f;

        //增加一个标识位来区分是否 是重测
        bool bReDelect = false;
        public bool BReDelect
        {
            get
            {
                return bReDelect;
            }
            set
            {
                this.bReDelect = value;
            }
        }

        //为true时按插值方式取得浮点图像数据
        bool bDLineInterpolation = false;
        bool befferSelected = false;//是否为扩展功能弧，其图像搜索直接使用源图，而不使用平衡图像

        //扩展功能弧形搜索的位置偏移值
        Point temPoint;
        //扩展功能弧的选择标记位
        bool bAutoDelectMove = false;

        bool bMouseChanged = false;
        object mouseChangedSender = null;
        bool bSetDeletArce = false;

        #endregion
        //从这里开始完成几个主要成员变量的set，get方法

        public bool BDelectStart
        {
            set
            {
                bDelectStart = value;
            }
        }


        bool bDelectStart = false;
        bool bExtendImageProcess = false;
        public bool BExtendImageProcess
        {
            set
            {
                bExtendImageProcess = value;
            }
        }


        //设置前景图，背景图，一级图和二级图
        Rectangle usedImageRect = Rectangle.Empty;

        /// <summary>
        /// Every DelectArce overload searches usedSourceBitmap. Element coordinates are shifted by
        /// usedImageRect.X/Y before sampling so they index this array, and shifted back on output.
        /// A rectangle whose X and Y are both 0 skips both shifts.
        /// </summary>
        byte[,] usedSourceBitmap = null;
        byte[,] sourceBitmapBL = null;
        byte[,] sourceBitmap2 = null;

        #region 设置放大倍数
        public float Magnification
        {
            get
            {
                return magnification;
            }
            set
            {
                magnification = value;
            }
        }
#endregion

        #region 设置校正器，输出点根据校正器，先偏移，再旋转
        float scaleValue = 1.0f;

        //设置弧搜索增强模式
        bool bShowArce = false;
        bool bShowDelectElement = true;

        SearchProject meSearchProject = default(SearchProject);
        DelectProject meDelectProject = default(DelectProject);

        public float PositionOffsetValue
        {
            get
            {
                return positionOffsetValue;
            }
            set
            {
                positionOffsetValue = value;
            }
        }
#endregion

        #region 定义计时器成员类，记录执行消耗时间
        //定义计时器
        Stopwatch myTimer = new Stopwatch();
#endregion

        #region  类构造函数，做一些初始函数
        public AutoDelect()
        {
            // Slot 0 gets a default outline search; slots 1 and 2 stay null until
            // SetNewOutLineSearch fills them.
            outlineSearch0 = new OutlineSearch();
        }
        #endregion

        #region  //设置外部坐标变换方式
        /// <summary>
        /// Replaces one of the three outline-search slots chosen by modeType (0, 1 or 2); any other
        /// mode value leaves all three unchanged.
        /// </summary>
        public void SetNewOutLineSearch(IOutLineSearch newLineSearch, byte modeType)
        {
            switch (modeType)
            {
                case 0:
                    outlineSearch0 = newLineSearch;
                    break;
                case 1:
                    outlineSearch1 = newLineSearch;
                    break;
                case 2:
                    outlineSearch2 = newLineSearch;
                    break;
                default:
                    break;
            }

        }
        #endregion

        #region  Arce测量方法
        //Arce测量方法
        private bool DelectArce(DelectType type, ArcPoint arcPointArce, ArcePointBase arcePointBase, bool bDelectOver)
        {
            // Arc search: sweeps the ring between Radius1 and Radius2 from StartAngle over
            // SweepAngle. It returns false when fewer than three edge points are found, and true
            // otherwise, even if DelectOver is null and nothing is emitted.
            List<PointF> fLoction = null;

            PointF pt = arcPointArce.MidPoint;

            bool virtualOffset = false;
            // Only the local copy of the midpoint is shifted; the element itself keeps full-image
            // coordinates.
            if (usedImageRect.X != 0 || usedImageRect.Y != 0)
            {
                virtualOffset = true;
                pt.X = pt.X - usedImageRect.X;
                pt.Y = pt.Y - usedImageRect.Y;
            }
            // Passes the bounding squares of both radii. For example, a centre of (100,100) with
            // Radius1 20 gives the rectangle (80,80,40,40).
            if (!bUsedAllPiece)
                ProcessUnusedPiece(new Rectangle[] { new Rectangle((int)(pt.X - arcPointArce.Radius1), (int)(pt.Y - arcPointArce.Radius1), (int)(2.0f * arcPointArce.Radius1), (int)(2.0f * arcPointArce.Radius1)), new Rectangle((int)(pt.X - arcPointArce.Radius2), (int)(pt.Y - arcPointArce.Radius2), (int)(2.0f * arcPointArce.Radius2), (int)(2.0f * arcPointArce.Radius2)) });

            DelectPointArea(pt, arcPointArce.Radius1, arcPointArce.Radius2,
                               arcPointArce.StartAngle, arcPointArce.SweepAngle, arcePointBase.SumPoint, usedSourceBitmap, arcePointBase.ProjectionWidth, out fLoction, arcePointBase.DirectionValue, arcePointBase.Sensitivity / 100f, arcePointBase.MaxGray, arcePointBase.MinGray, arcePointBase.FilterValue, arcePointBase.FilterHeight, arcePointBase.SharpValue);

            // Three points are the minimum that fixes a circle, which the HP/LHP branch fits
            // below.
            if (fLoction.Count < 3) return false;//用于识别是否独立搜索出弧形的信息

            if (DelectOver != null)
            {
                switch (type)
                {
                    // For HP/LHP the points are fitted to a circle, giving centre pt1 and showR,
                    // and then to arc angles for display. Both fits use the calibrated points.
                    case DelectType.DelectTypeHP:
                    case DelectType.DelectTypeLHP:
                        PointF[] pts = fLoction.ToArray();
                        //恢复原点偏移
                        if (virtualOffset)
                        {
                            for (int i = 0; i < pts.Length; i++)
                            {
                                pts[i].X += usedImageRect.X;
                                pts[i].Y += usedImageRect.Y;
                            }
                        }
                        //Spoint坐标校正
                        if (bCalibration)
                        {
                            pts = CalibrationLoction(pts);
                        }
                        PointF pt1;
                        //先找到其圆心的位置信息
                        MorePointToSpoint(pts, out pt1, out showR);

                        //把坐标通过校正器转化为圆弧
                        MorePointToArc(pts, pt1, showR, out showStartAngle, out showSweepAngle);

                        listShowPoint.Clear();
                        if (bDelectOver) DelectOver(arcPointArce, axisX, axisY, axisZ, pts, pts.Length, type); else listShowPoint.AddRange(pts);
                        break;
                    // Other types pass the raw edge points on without any circle fit.
                    default:
                        PointF[] pts2 = fLoction.ToArray();
                        if (virtualOffset)
                        {
                            for (int i = 0; i < pts2.Length; i++)
                            {
                                pts2[i].X += usedImageRect.X;
                                pts2[i].Y += usedImageRect.Y;
                            }
                        }
                        if (bCalibration)
                        {
                            pts2 = CalibrationLoction(pts2);
                        }
                        listShowPoint.Clear();
                        if (bDelectOver) DelectOver(arcPointArce, axisX, axisY, axisZ, pts2, pts2.Length, type); else listShowPoint.AddRange(pts2);
                        break;
                }
            }
            return true;
        }

        //计算圆的
        private bool DelectArce(DelectType type, CirclePoint circlePointArce, ArcePointBase arcePointBase, bool bDelectOver)
        {
            // Circle search over the full ring between Radius1 and Radius2. It has the same
            // three-point minimum and offset handling as the arc search, but only the centre and
            // radius are fitted.
            List<PointF> fLoction = null;

            PointF pt = circlePointArce.MidPoint;

            bool virtualOffset = false;
            if (usedImageRect.X != 0 || usedImageRect.Y != 0)
            {
                virtualOffset = true;
                pt.X = pt.X - usedImageRect.X;
                pt.Y = pt.Y - usedImageRect.Y;
            }

            if (!bUsedAllPiece)
                ProcessUnusedPiece(new Rectangle[] { new Rectangle((int)(pt.X - circlePointArce.Radius1), (int)(pt.Y - circlePointArce.Radius1), (int)(2.0f * circlePointArce.Radius1), (int)(2.0f * circlePointArce.Radius1)), new Rectangle((int)(pt.X - circlePointArce.Radius2), (int)(pt.Y - circlePointArce.Radius2), (int)(2.0f * circlePointArce.Radius2), (int)(2.0f * circlePointArce.Radius2)) });

            DelectPointArea(pt, circlePointArce.Radius1, circlePointArce.Radius2, arcePointBase.SumPoint, usedSourceBitmap, arcePointBase.ProjectionWidth, out fLoction, arcePointBase.DirectionValue, arcePointBase.Sensitivity / 100f, arcePointBase.MaxGray, arcePointBase.MinGray, arcePointBase.FilterValue, arcePointBase.FilterHeight, arcePointBase.SharpValue);

            if (fLoction.Count < 3) return false;//用于识别是否独立搜索出弧形的信息

            if (DelectOver != null)
            {
                PointF[] pts = fLoction.ToArray();
                //恢复原点偏移
                if (virtualOffset)
                {
                    for (int i = 0; i < pts.Length; i++)
                    {
                        pts[i].X += usedImageRect.X;
                        pts[i].Y += usedImageRect.Y;
                    }
                }
                //Spoint坐标校正
                if (bCalibration)
                {
                    pts = CalibrationLoction(pts);
                }
                // pt1 receives the fitted centre but is not used further here; only showR is kept
                // in a field.
                PointF pt1;
                //先找到其圆心的位置信息
                MorePointToSpoint(pts, out pt1, out showR);

                listShowPoint.Clear();

                if (bDelectOver)
                {
                    // The count passed is the number of edge points found, taken from fLoction
                    // rather than from pts.
                    DelectOver(circlePointArce, axisX, axisY, axisZ, pts, fLoction.Count, type);
                }
                else
                {
                    listShowPoint.AddRange(pts);
                }
            }

            return true;
        }

        private bool DelectArce(DelectType type, MultiPoint multiPointArce, ArcePointBase arcePointBase, bool bDelectOver)
        {
            List<PointF> fLoction;
            // Multi-point search along the four-corner region Pts4. When an image origin offset
            // applies, the corners are shifted in place through this array reference.
            PointF[] pts = multiPointArce.Pts4;

            bool virtualOffset = false;
            if (usedImageRect.X != 0 || usedImageRect.Y != 0)
            {
                virtualOffset = true;
                for (int i = 0; i < pts.Length; i++)
                {
                    pts[i].X = pts[i].X - usedImageRect.X;
                    pts[i].Y = pts[i].Y - usedImageRect.Y;
                }
            }
            if (!bUsedAllPiece) ProcessUnusedPiece(pts);


            fLoction = null;
            DelectPointArea(pts, arcePointBase.ProjectionWidth, arcePointBase.SumPoint, usedSourceBitmap, out fLoction, arcePointBase.DirectionValue, arcePointBase.Sensitivity / 100f, arcePointBase.MaxGray, arcePointBase.MinGray, arcePointBase.FilterValue, arcePointBase.FilterHeight, arcePointBase.SharpValue);
            // Too few points fails only when there are at most 3 and also fewer than SumPoint.
            // With SumPoint 3, a count of 3 passes (3 < 3 is false); with SumPoint 10, a count of
            // 3 fails. Four or more points always pass.
            if (fLoction.Count <= 3 && fLoction.Count < arcePointBase.SumPoint) return false;
            if (DelectOver != null)
            {
                switch (type)
                {
                    // Line types: with more than three calibrated points, a line is fitted and
                    // DeleteDifferentPoint filters the points against it using 0.8 and 0.5 before
                    // output.
                    case DelectType.DelectTypeLP:
                    case DelectType.DelectTypeLLP:
                        PointF[] pt = fLoction.ToArray();
                        if (virtualOffset)
                        {
                            for (int i = 0; i < pt.Length; i++)
                            {
                                pt[i].X += usedImageRect.X;
                                pt[i].Y += usedImageRect.Y;
                            }
                        }
                        if (bCalibration)
                        { pt = CalibrationLoction(pt); }
                        if (pt != null && pt.Length > 3)
                        {
                            PointF[] tempLine = MorePointToLine(pt);
                            List<PointF> tempPoint;
                            DeleteDifferentPoint(tempLine, pt, 0.8f, 0.5f, out tempPoint);
                            pt = tempPoint.ToArray();
                        }
                        listShowPoint.Clear();
                        if (bDelectOver)
                        {
                            // Line results report a count of 2 whatever the length of pt.
                            DelectOver(multiPointArce, axisX, axisY, axisZ, pt, 2, type);
                        }
                        else
                        {
                            listShowPoint.AddRange(pt);
                        }

                        break;
                    default:
                        PointF[] pt1 = fLoction.ToArray();
                        if (virtualOffset)
                        {
                            for (int i = 0; i < pt1.Length; i++)
                            {
                                pt1[i].X += usedImageRect.X;
                                pt1[i].Y += usedImageRect.Y;
                            }
                        }
                        if (bCalibration)
                        { pt1 = CalibrationLoction(pt1); }
                        listShowPoint.Clear();
                        if (bDelectOver)
                        {
                            DelectOver(multiPointArce, axisX, axisY, axisZ, pt1, fLoction.Count, type);
                        }
                        else
                        {
                            listShowPoint.AddRange(pt1);
                        }
                        break;
                }
            }
            return true;
        }

        private bool DelectArce(DelectType type, SinglePoint singlePointArce, ArcePointBase arcePointBase, bool bDelectOver)
        {
            // Single-point search along the segment Pt1→Pt2. It returns true only when DelectOver
            // is set and at least one edge point was found.
            List<PointF> fLoction = null;
            PointF pt1 = singlePointArce.Pt1;
            PointF pt2 = singlePointArce.Pt2;
            bool bModeMove = false;

            if (usedImageRect.X != 0 || usedImageRect.Y != 0)
            {
                bModeMove = true;
                //修正一下点坐标的原点偏移位置
                pt1.X = pt1.X - usedImageRect.X;
                pt1.Y = pt1.Y - usedImageRect.Y;
                pt2.X = pt2.X - usedImageRect.X;
                pt2.Y = pt2.Y - usedImageRect.Y;
            }

            //局部图生成模式
            if (!bUsedAllPiece)
                ProcessUnusedPiece(new PointF[] { pt1, pt2 });

            DelectPointArea(new PointF[] { pt1, pt2 }, arcePointBase.ProjectionWidth, usedSourceBitmap, out fLoction, arcePointBase.DirectionValue, arcePointBase.Sensitivity / 100f, arcePointBase.MaxGray, arcePointBase.MinGray, arcePointBase.FilterValue, arcePointBase.FilterHeight, arcePointBase.SharpValue);
            // DelectPointArea keeps at most the first edge position, so pt normally holds one
            // point.
            if (DelectOver != null && fLoction != null && fLoction.Count != 0)
            {
                PointF[] pt = fLoction.ToArray();
                if (bModeMove)
                {
                    for (int i = 0; i < pt.Length; i++)
                    {
                        pt[i].X += usedImageRect.X;
                        pt[i].Y += usedImageRect.Y;
                    }
                }
                if (bCalibration)//坐标校正器
                { pt = CalibrationLoction(pt); }
                listShowPoint.Clear();
                if (bDelectOver)
                {
                    // Reported as DelectTypeSP regardless of the type argument.
                    DelectOver(singlePointArce, axisX, axisY, axisZ, pt, 1, DelectType.DelectTypeSP);
                }
                else
                {
                    listShowPoint.AddRange(pt);
                }
                return true;
            }
            return false;
        }

       
        private bool DelectArce(DelectType type, LongHolePoint longHoleArce, ArcePointBase arcePointBase, bool bDelectOver)
        {
            //偏移纠正量
            List<PointF> fLoction = null;

            // Long slot: MidPoint is the slot centre, Axial1 the distance between the two end-arc
            // centres, and Axial2/Axial3 the two ring diameters, of which half is used as the
            // radius. All geometry is built unrotated and then rotated about pt1 by -Angle
            // converted to radians.
            PointF pt1 = longHoleArce.MidPoint;

            //图像模式设定
            bool modeMove = false;

            if (usedImageRect.X != 0 || usedImageRect.Y != 0)
            {
                modeMove = true;
                pt1.X = pt1.X - usedImageRect.X;
                pt1.Y = pt1.Y - usedImageRect.Y;
            }
            PointF pt2 = new PointF();
            PointF pt3 = new PointF();

            float axis1 = longHoleArce.Axial1;
            float axis2 = longHoleArce.Axial2;
            float axis3 = longHoleArce.Axial3;
            float axisAngle = longHoleArce.Angle;

            List<PointF> fLoction1 = null;

            //1,获得指向大圆弧上的0、2两个位置坐标和两侧小圆弧1、3位置坐标；//左侧圆弧的2作为搜索区域的中心

            pt2 = new PointF(pt1.X + axis1 / 2, pt1.Y);
            // Unrotated example: a centre of (100,50) with Axial1 40 puts pt2 at (120,50) and pt3
            // at (80,50).
            pt3 = new PointF(pt1.X - axis1 / 2, pt1.Y);

            // Points on the upper (minus Y) and lower (plus Y) sides of each end centre, at half
            // of Axial2 and half of Axial3. With Axial2 10 and Axial3 20, pt21 is (120,45) and
            // pt22 is (120,40) before rotation.
            PointF pt21 = new PointF(pt2.X, pt2.Y - axis2 / 2);
            PointF pt22 = new PointF(pt2.X, pt2.Y - axis3 / 2);
            PointF pt23 = new PointF(pt2.X, pt2.Y + axis2 / 2);
            PointF pt24 = new PointF(pt2.X, pt2.Y + axis3 / 2);

            PointF pt31 = new PointF(pt3.X, pt3.Y - axis2 / 2);
            PointF pt32 = new PointF(pt3.X, pt3.Y - axis3 / 2);
            PointF pt33 = new PointF(pt3.X, pt3.Y + axis2 / 2);
            PointF pt34 = new PointF(pt3.X, pt3.Y + axis3 / 2);

            //对两个坐标进行旋转纠正
            pt2 = VectorRotate(pt1, pt2, (-(float)(axisAngle * Math.PI / 180)));
            // Every point is turned by the same angle about pt1, so the layout stays rigid.
            pt3 = VectorRotate(pt1, pt3, (-(float)(axisAngle * Math.PI / 180)));
            pt21 = VectorRotate(pt1, pt21, (-(float)(axisAngle * Math.PI / 180)));
            pt22 = VectorRotate(pt1, pt22, (-(float)(axisAngle * Math.PI / 180)));
            pt23 = VectorRotate(pt1, pt23, (-(float)(axisAngle * Math.PI / 180)));
            pt24 = VectorRotate(pt1, pt24, (-(float)(axisAngle * Math.PI / 180)));
            pt31 = VectorRotate(pt1, pt31, (-(float)(axisAngle * Math.PI / 180)));
            pt32 = VectorRotate(pt1, pt32, (-(float)(axisAngle * Math.PI / 180)));
            pt33 = VectorRotate(pt1, pt33, (-(float)(axisAngle * Math.PI / 180)));
            pt34 = VectorRotate(pt1, pt34, (-(float)(axisAngle * Math.PI / 180)));

            // The first band runs from the pt3 end to the pt2 end between the two minus-Y offsets,
            // and is searched for one straight side of the slot.
            PointF[] allPts = new PointF[] { pt31, pt32, pt22, pt21 };
            if (!bUsedAllPiece)
                ProcessUnusedPiece(allPts);
            DelectPointArea(allPts, arcePointBase.ProjectionWidth, arcePointBase.SumPoint, usedSourceBitmap, out fLoction, arcePointBase.DirectionValue, arcePointBase.Sensitivity / 100f, arcePointBase.MaxGray, arcePointBase.MinGray, arcePointBase.FilterValue, arcePointBase.FilterHeight, arcePointBase.SharpValue);

            //先获得结论直线
            PointF[] lineAL = null;
            // A line fit needs at least two points; with fewer, lineAL stays null and the method
            // returns false below.
            if (fLoction != null && fLoction.Count >= 2)
            {
                lineAL = MorePointToLine(fLoction.ToArray());
            }

            //2，分别求出圆侧小圆弧S形扫描检出的直线1和检测直线2；
            allPts = new PointF[] { pt23, pt24, pt34, pt33 };
            // The second band mirrors the first on the plus-Y side.
            if (!bUsedAllPiece)
                ProcessUnusedPiece(allPts);
            DelectPointArea(allPts, arcePointBase.ProjectionWidth, arcePointBase.SumPoint, usedSourceBitmap, out fLoction1, arcePointBase.DirectionValue, arcePointBase.Sensitivity / 100f, arcePointBase.MaxGray, arcePointBase.MinGray, arcePointBase.FilterValue, arcePointBase.FilterHeight, arcePointBase.SharpValue);
            //先获得结论直线
            PointF[] lineA2 = null;
            if (fLoction1 != null && fLoction1.Count >= 2)
            {
                lineA2 = MorePointToLine(fLoction1.ToArray());
            }

            // Both edge lines must have been found; if either search gives fewer than two points,
            // the slot is not measured.
            if (lineAL == null || lineA2 == null) return false;
            // The midpoint of the second side line, projected onto the first side line, gives a
            // segment across the slot's width. GetMaxPointOnLine then measures the end arcs
            // relative to that segment.
            PointF midPt2 = new PointF((lineA2[0].X + lineA2[1].X) / 2, (lineA2[0].Y + lineA2[1].Y) / 2);
            PointF midPt21 = ProjectPointOnLine(midPt2, lineAL[1], lineAL[0]);

            //测量左侧小圆弧
            if (!bUsedAllPiece)
                ProcessUnusedPiece(new Rectangle[] { new Rectangle((int)(pt2.X - axis3 / 2), (int)(pt2.Y - axis3 / 2), (int)(2.0f * axis3 / 2), (int)(2.0f * axis3 / 2)), new Rectangle((int)(pt2.X - axis2 / 2), (int)(pt2.Y - axis2 / 2), (int)(2.0f * axis2 / 2), (int)(2.0f * axis2 / 2)) });
            // The end arc around pt2 is searched over a 180-degree sweep starting at Angle-90,
            // within the ring between the two half diameters. The ProcessUnusedPiece squares just
            // above have side Axial3 and Axial2.
            List<PointF> fLoction3 = null;
            DelectPointArea(pt2, axis3 / 2, axis2 / 2, axisAngle - 90, 180,
                             arcePointBase.SumPoint, usedSourceBitmap, arcePointBase.ProjectionWidth, out fLoction3, arcePointBase.DirectionValue, arcePointBase.Sensitivity / 100f, arcePointBase.MaxGray, arcePointBase.MinGray, arcePointBase.FilterValue, arcePointBase.FilterHeight, arcePointBase.SharpValue);

            PointF outLinePt1 = new PointF();
            if (fLoction3 != null && fLoction3.Count >= 2)
            {
                outLinePt1 = GetMaxPointOnLine(new PointF[] { midPt21, midPt2 }, fLoction3.ToArray());
            }

            //测量右侧小圆弧
            if (!bUsedAllPiece)
                ProcessUnusedPiece(new Rectangle[] { new Rectangle((int)(pt3.X - axis3 / 2), (int)(pt3.Y - axis3 / 2), (int)(2.0f * axis3 / 2), (int)(2.0f * axis3 / 2)), new Rectangle((int)(pt3.X - axis2 / 2), (int)(pt3.Y - axis2 / 2), (int)(2.0f * axis2 / 2), (int)(2.0f * axis2 / 2)) });
            List<PointF> fLoction4 = null;
            // The opposite end arc around pt3 starts at Angle+90, so the two half-ring sweeps face
            // away from each other.
            DelectPointArea(pt3, axis3 / 2, axis2 / 2, axisAngle + 90, 180,
                             arcePointBase.SumPoint, usedSourceBitmap, arcePointBase.ProjectionWidth, out fLoction4, arcePointBase.DirectionValue, arcePointBase.Sensitivity / 100f, arcePointBase.MaxGray, arcePointBase.MinGray, arcePointBase.FilterValue, arcePointBase.FilterHeight, arcePointBase.SharpValue);

            PointF outLinePt2 = new PointF();
            if (fLoction4 != null && fLoction4.Count >= 2)
            {
                outLinePt2 = GetMaxPointOnLine(new PointF[] { midPt21, midPt2 }, fLoction4.ToArray());
            }

            // Output order: the points of the first side line, then the pt2-end arc point, the
            // midpoint of the second side line, and the pt3-end arc point.
            fLoction = new List<PointF>();
            fLoction.AddRange(lineAL);
            fLoction.Add(outLinePt1);
            fLoction.Add(midPt2);
            fLoction.Add(outLinePt2);
            //长孔已经测量完毕，输出结果坐标点
            if (DelectOver != null && fLoction != null && fLoction.Count != 0)
            {
                PointF[] pt = fLoction.ToArray();
                if (modeMove)
                {
                    for (int i = 0; i < pt.Length; i++)
                    {
                        pt[i].X += usedImageRect.X;
                        pt[i].Y += usedImageRect.Y;
                    }
                }
                if (bCalibration)//坐标校正器
                { pt = CalibrationLoction(pt); }
                listShowPoint.Clear();

                // Reported as DelectTypeLongHole with a count of 1.
                if (bDelectOver) DelectOver(longHoleArce, axisX, axisY, axisZ, pt, 1, DelectType.DelectTypeLongHole); else listShowPoint.AddRange(pt);

                return true;
            }


            return false;
        }

        //  搜索空间的中垂线上的点
        private bool DelectArce(DelectType type, SpaceDelect spaceArce, ArcePointBase arcePointBase, bool bDelectOver)
        {
            //偏移纠正量 
            List<PointF> fLoction = null;

            // Gap search: finds two edges along the centre line of the four-corner region Pts4,
            // which is shifted in place when an image origin offset applies.
            PointF[] ptF = spaceArce.Pts4;

            //图像模式设定
            bool modeMove = false;
            if (usedImageRect.X != 0 || usedImageRect.Y != 0)
            {
                modeMove = true;
                for (int i = 0; i < ptF.Length; i++)
                {
                    ptF[i].X = ptF[i].X - usedImageRect.X;
                    ptF[i].Y = ptF[i].Y - usedImageRect.Y;
                }

            }
            if (!bUsedAllPiece)
                ProcessUnusedPiece(ptF);

            //获得中垂线的长度
            float width = (float)Math.Sqrt((ptF[0].X - ptF[3].X) * (ptF[0].X - ptF[3].X) + (ptF[0].Y - ptF[3].Y) * (ptF[0].Y - ptF[3].Y));
            //中垂线的两端点坐标
            PointF pt1 = new PointF((ptF[0].X + ptF[3].X) / 2, (ptF[0].Y + ptF[3].Y) / 2);
            // The centre line joins the midpoint of side 0-3 to the midpoint of side 1-2, and the
            // band width is the length of side 0-3. Corners (0,0), (100,0), (100,20), (0,20) give
            // a width of 20 and a line from (0,10) to (100,10).
            PointF pt2 = new PointF((ptF[1].X + ptF[2].X) / 2, (ptF[1].Y + ptF[2].Y) / 2);

            DelectPointAreaTwo(new PointF[] { pt1, pt2 }, width, usedSourceBitmap, out fLoction, arcePointBase.DirectionValue, arcePointBase.Sensitivity / 100f, arcePointBase.MaxGray, arcePointBase.MinGray, arcePointBase.FilterValue, arcePointBase.FilterHeight, arcePointBase.SharpValue);
            // A gap needs both its sides, so fewer than two points is a failure.
            if (DelectOver != null && fLoction != null && fLoction.Count >= 2)
            {
                PointF[] pt = fLoction.ToArray();
                if (modeMove)
                {
                    for (int i = 0; i < pt.Length; i++)
                    {
                        pt[i].X += usedImageRect.X;
                        pt[i].Y += usedImageRect.Y;
                    }
                }
                if (bCalibration)//坐标校正器
                { pt = CalibrationLoction(pt); }
                listShowPoint.Clear();
                // Reported as DelectTypeSS with a count of 1.
                if (bDelectOver) DelectOver(spaceArce, axisX, axisY, axisZ, pt, 1, DelectType.DelectTypeSS); else listShowPoint.AddRange(pt);

                return true;
            }


            return false;
        }

        #endregion

        #region 检测点区域内像素花度值的方法，对每一个Pot的宽度内进行投影到高度上，形成分布数据，然后根据设定的敏感度进行数据判定
        //单点区域搜索方法一
        private void DelectPointArea(PointF[] pts2, byte dirWidth, byte[,] sourceBitmap, out List<PointF> fLoction, byte dirGray, float sensitivity, byte maxGray, byte minGray, byte filterWidth, byte filterHeight, byte sharpValue)
        {
            // Samples a band starting at pts2[0] along the segment to pts2[1], dirWidth wide
            // across it. The two points must be distinct, because their distance is the divisor
            // for the unit vectors.
            float widthPt2 = (float)Math.Sqrt((pts2[1].X - pts2[0].X) * (pts2[1].X - pts2[0].X) + (pts2[1].Y - pts2[0].Y) * (pts2[1].Y - pts2[0].Y));
            float heightLength = dirWidth;
            //求中间矩离的两个中点所在的直线的，局部单位向量
            PointF unitVtr2 = new PointF((pts2[1].X - pts2[0].X) / widthPt2, (pts2[1].Y - pts2[0].Y) / widthPt2);
            //求得单点投影搜索的方向,求投影向量
            PointF unitVtr = new PointF(unitVtr2.Y, -unitVtr2.X);
            // For (0,0)→(10,0), the length is 10, unitVtr2 is (1,0) and unitVtr is (0,-1), so the
            // profile runs along X and the band spreads across Y.
            byte[,] sourceDatas = null;
            float[,] sourceDatasF = null;
            float[,] sourceDatasF2 = null;
            float[,] sourceDatasF3 = null;
            float[] sourceDatasV = null;
            float[] sDatas = null;
            fLoction = new List<PointF>();
            float minGrayValue;
            float maxGrayValue;
            float FMaxDifVal;
            List<float> fLoction2 = null;
            PointF nowStartPt = pts2[0];
            // Byte sampling and interpolated float sampling feed the same projection.
            // ProjectionDatas reduces the band to the one-dimensional profile sourceDatasV and
            // reports its gray range.
            if (!bDLineInterpolation)
            {
                //形成垂直投影的显示
                GetByteSource(sourceBitmap, nowStartPt, unitVtr2, widthPt2, unitVtr, heightLength, out sourceDatas, out sourceDatasF2, out sourceDatasF3);
                ProjectionDatas(sourceDatas, filterWidth, minGray, maxGray, out sourceDatasV, out maxGrayValue, out minGrayValue);
            }
            else
            {
                GetByteSource(sourceBitmap, nowStartPt, unitVtr2, widthPt2, unitVtr, heightLength, out sourceDatasF);
                ProjectionDatas(sourceDatasF, filterWidth, minGray, maxGray, out sourceDatasV, out maxGrayValue, out minGrayValue);
            }

            float offsetValue = 0;

            //如果投影的数据分布宽度大于等于一个合理分布值
            if (maxGrayValue - minGrayValue >= filterHeight)
            {
                //对投影数据进行微分
                DifferentialDatas(sourceDatasV, dirGray, out sDatas, out FMaxDifVal);
                // No point is produced unless the profile spans at least filterHeight gray levels
                // and its strongest derivative exceeds sharpValue.
                if (FMaxDifVal > sharpValue)
                {
                    //按照分布的微分数据,选择与数据采样方向相反的微分数据，形成边界点的具体位置坐标
                    GetEdgeLocationSingle(sourceDatasV, sDatas, FMaxDifVal, sensitivity, out fLoction2);
                    // Only the first edge position is used. The point is start + unitVtr2 *
                    // position, and offsetValue is 0, so it does not move the result.
                    if (fLoction2 != null && fLoction2.Count != 0)
                    {
                        if (bDLineInterpolation)
                        {
                            // Interpolated mode keeps the fractional start. The other mode
                            // truncates it first: a start of (12.7,5.3) with unitVtr2 (1,0) and a
                            // position of 4.5 gives (16.5,5).
                            fLoction.Add(new PointF(nowStartPt.X + unitVtr2.X * (fLoction2[0] + offsetValue), nowStartPt.Y + unitVtr2.Y * (fLoction2[0] + offsetValue)));
                        }
                        else
                            fLoction.Add(new PointF((int)nowStartPt.X + unitVtr2.X * (fLoction2[0] + offsetValue), (int)nowStartPt.Y + unitVtr2.Y * (fLoction2[0] + offsetValue)));
                    }
                   
                }
            }
        }
        #endregion
        private void DelectPointAreaTwo(PointF[] pts2, float dirWidth, byte[,] sourceBitmap, out List<PointF> fLoction, byte dirGray, float sensitivity, byte maxGray, byte minGray, byte filterWidth, byte filterHeight, byte sharpValue)
        {
            // Two-edge version of the band search, used for gaps. It uses a signed derivative and
            // retries so that exactly two edges are found.
            float widthPt2 = (float)Math.Sqrt((pts2[1].X - pts2[0].X) * (pts2[1].X - pts2[0].X) + (pts2[1].Y - pts2[0].Y) * (pts2[1].Y - pts2[0].Y));
            float heightLength = dirWidth;
            //求中间矩离的两个中点所在的直线的，局部单位向量
            PointF unitVtr2 = new PointF((pts2[1].X - pts2[0].X) / widthPt2, (pts2[1].Y - pts2[0].Y) / widthPt2);
            //求得单点投影搜索的方向,求投影向量
            PointF unitVtr = new PointF(unitVtr2.Y, -unitVtr2.X);
            byte[,] sourceDatas = null;
            float[,] sourceDatasF = null;
            float[,] sourceDatasF2 = null;
            float[,] sourceDatasF3 = null;
            float[] sourceDatasV = null;
            float[] sDatas = null;
            fLoction = new List<PointF>();
            float minGrayValue;
            float maxGrayValue;
            float FMaxDifVal;
            List<float> fLoction2 = null;
            PointF nowStartPt = pts2[0];
            if (!bDLineInterpolation)
            {
                //形成垂直投影的显示
                GetByteSource(sourceBitmap, nowStartPt, unitVtr2, widthPt2, unitVtr, heightLength, out sourceDatas, out sourceDatasF2, out sourceDatasF3);
                ProjectionDatas(sourceDatas, filterWidth, minGray, maxGray, out sourceDatasV, out maxGrayValue, out minGrayValue);
            }
            else
            {
                GetByteSource(sourceBitmap, nowStartPt, unitVtr2, widthPt2, unitVtr, heightLength, out sourceDatasF);
                ProjectionDatas(sourceDatasF, filterWidth, minGray, maxGray, out sourceDatasV, out maxGrayValue, out minGrayValue);
            }

            float offsetValue = 0;
            //如果投影的数据分布宽度大于等于一个合理分布值
            if (maxGrayValue - minGrayValue >= filterHeight)
            {
                //对投影数据进行微分
                SignedDifferentialDatas(sourceDatasV, dirGray, out sDatas, out FMaxDifVal);
                // The same contrast and sharpness gates apply as in the single-edge search; if
                // either fails, fLoction stays empty.
                if (FMaxDifVal > sharpValue)
                {
                    //按照分布的微分数据,选择与数据采样方向相反的微分数据，形成边界点的具体位置坐标
                    float offset = 0.0f;
                    // Up to 10 passes: more than two edges raises the threshold by 0.05, and fewer
                    // than two lowers it. For example, 0.5 giving three edges is retried at 0.55.
                    // The loop stops at exactly two edges or at the pass limit.
                    int i = 0;
                    do
                    {
                        GetEdgeLocationTwo(sourceDatasV, sDatas, FMaxDifVal, sensitivity + offset, dirGray, out fLoction2);
                        if (fLoction2.Count > 2)
                            offset = offset + 0.05f;
                        if (fLoction2.Count < 2)
                            offset = offset - 0.05f;

                        i++;
                    }
                    while (fLoction2.Count != 2 && i < 10);
                    // Only an exact pair is accepted; any other count after 10 passes leaves
                    // fLoction empty.
                    if (fLoction2 != null && fLoction2.Count == 2)
                    {
                        // Unlike the single-edge search, the start is always truncated to whole
                        // pixels here, even in interpolated mode.
                        fLoction.Add(new PointF((int)nowStartPt.X + unitVtr2.X * (fLoction2[0] + offsetValue), (int)nowStartPt.Y + unitVtr2.Y * (fLoction2[0] + offsetValue)));
                        fLoction.Add(new PointF((int)nowStartPt.X + unitVtr2.X * (fLoction2[1] + offsetValue), (int)nowStartPt.Y + unitVtr2.Y * (fLoction2[1] + offsetValue)));
                    }
                }
            }
        }
        //图像分布微分数据处理
        private void SignedDifferentialDatas(float[] sourceDatas, byte dirType, out float[] datas, out float maxData)
        {
            // The result has one fewer entry than the profile: [10,12,30,28] gives [2,18,-2], and
            // maxData is 18.
            datas = new float[sourceDatas.Length - 1];
            // With a single sample the loop never runs and maxData stays float.MinValue, so the
            // sharpValue gate in the caller rejects it.
            maxData = float.MinValue;//初始为数据类型中能存储的最小实数数值
            for (int i = 0; i < sourceDatas.Length - 1; i++)
            {
                // Unlike DifferentialDatas, dirType is not used here; sign is kept so
                // GetEdgeLocationTwo can tell rising from falling edges for the two gap sides.
                datas[i] = sourceDatas[i + 1] - sourceDatas[i];
                // maxData tracks magnitude, so a strong falling edge counts as much as a rising
                // one, while datas keeps the sign.
                if (Math.Abs(datas[i]) > maxData)
                    maxData = Math.Abs(datas[i]);
            }
        }

    }
}
