/*
 * Holds the measuring regions that the tools create and edit: point pairs, four-corner strips,
 * concentric squares for circles and arcs, slot values, and template and ring search settings. The
 * circle-based elements keep a centre and radii derived from their rectangles, and Refactor
 * recomputes them; the other Refactor methods are empty.
 */
using System.Drawing;

namespace GarnoTia.IElement
{
    /// <summary>单点：沿 Pt1→Pt2 的扫描线寻边</summary>
    public class SinglePoint
    {
        public PointF Pt1 { get; set; }
        public PointF Pt2 { get; set; }

        /// <summary>单点没有派生数据</summary>
        public void Refactor()
        {
        }
    }

    /// <summary>多点（直线）：四个角点，0→1 为扫描方向，0→3 为分条方向</summary>
    public class MultiPoint
    {
        public MultiPoint(PointF[] pts4)
        {
            // The array is stored as given, not copied, so the caller's array and the element
            // change together.
            Pts4 = pts4;
        }

        /// <summary>角点数组，拖动时直接修改其中的点</summary>
        public PointF[] Pts4 { get; set; }

        /// <summary>角点没有派生数据</summary>
        public void Refactor()
        {
        }
    }

    /// <summary>间距：四个角点，中垂线上寻找两条边</summary>
    public class SpaceDelect
    {
        public SpaceDelect(PointF[] pts4)
        {
            Pts4 = pts4;
        }

        public PointF[] Pts4 { get; set; }

        public void Refactor()
        {
        }
    }

    /// <summary>圆：两个同心正方形，由 Rect1 向 Rect2 搜索</summary>
    public class CirclePoint
    {
        public CirclePoint(RectangleF rect1, RectangleF rect2)
        {
            Rect1 = rect1;
            Rect2 = rect2;
            // Running Refactor here makes MidPoint and the radii valid from construction; the Rect
            // setters do not recompute them, so Refactor must be called again after a rectangle
            // changes.
            Refactor();
        }

        public RectangleF Rect1 { get; set; }
        public RectangleF Rect2 { get; set; }
        public PointF MidPoint { get; private set; }
        public float Radius1 { get; private set; }
        public float Radius2 { get; private set; }

        /// <summary>根据 Rect1、Rect2 重新计算圆心和半径</summary>
        public void Refactor()
        {
            // The centre comes from Rect1 alone and each radius from a width, since both
            // rectangles are squares: Rect1 (60, 40, 80, 80) gives MidPoint (100, 80) and Radius1
            // 40, and a Rect2 100 wide gives Radius2 50.
            MidPoint = new PointF(Rect1.X + Rect1.Width / 2, Rect1.Y + Rect1.Height / 2);
            Radius1 = Rect1.Width / 2;
            Radius2 = Rect2.Width / 2;
        }
    }

    /// <summary>圆弧：同圆，另有起始角与扫过角（度，与 GDI+ 相同为顺时针）</summary>
    public class ArcPoint : CirclePoint
    {
        /// <summary>
        /// The base constructor calls Refactor before the angles are set, which is harmless because
        /// Refactor does not read them.
        /// </summary>
        public ArcPoint(RectangleF rect1, RectangleF rect2, float startAngle, float sweepAngle)
            : base(rect1, rect2)
        {
            StartAngle = startAngle;
            SweepAngle = sweepAngle;
        }

        /// <summary>
        /// An arc from -30 to 30 degrees through 0 is held as StartAngle 330 and SweepAngle 60,
        /// which is what FittingTests expects from MorePointToArc.
        /// </summary>
        public float StartAngle { get; set; }
        public float SweepAngle { get; set; }
    }

    /// <summary>长孔：中心、两端圆心距离 Axial1、宽度 Axial2/Axial3（宽度 ± h）、角度（度）</summary>
    public class LongHolePoint
    {
        /// <summary>
        /// A slot has no Refactor; all five values are set directly.
        /// </summary>
        public PointF MidPoint { get; set; }
        public float Axial1 { get; set; }
        public float Axial2 { get; set; }
        public float Axial3 { get; set; }
        public float Angle { get; set; }
    }

    /// <summary>模板搜索：模板矩形 RectSearchArce 与搜索区域 RectSearchArce2</summary>
    public class RectSearch
    {
        public RectSearch(RectangleF template, RectangleF searchArea)
        {
            RectSearchArce = template;
            RectSearchArce2 = searchArea;
        }

        public RectangleF RectSearchArce { get; set; }
        public RectangleF RectSearchArce2 { get; set; }
        public float SimilarityValue { get; set; }
        public float StatAngle { get; set; }
        public float EndAngle { get; set; }
        public float StepAngle { get; set; }
        public int MaxCount { get; set; }
        public int LimitValue { get; set; }
        public int LevelValue { get; set; }
        public int SpacingValue { get; set; }
        /// <summary>-1、0、1 分别使用 outlineSearch0、1、2</summary>
        public int UsedModeType { get; set; }
        public int UsedSpeed { get; set; }
        public byte FilterValue { get; set; }
        public bool BUseAngle { get; set; }
        public bool BReverseData { get; set; }
        public bool BUseBinaryData { get; set; }
        public bool BAreaFilter { get; set; }
        /// <summary>模板的层级边沿数据</summary>
        public LevelEdge[] AllLeveEdge { get; set; }
    }

    /// <summary>圆周搜索：圆环 Radius1..Radius2 上的灰度分布，用于求零件转角</summary>
    public class CircleSearch
    {
        public PointF Center { get; set; }
        public float Radius1 { get; set; }
        public float Radius2 { get; set; }
        public float StartAngle { get; set; }
        /// <summary>模板圆环的灰度分布</summary>
        public byte[] SourceBitmaps { get; set; }
        /// <summary>金字塔压缩层数</summary>
        public int LeveValue { get; set; }
        public byte WidthValue { get; set; }
        /// <summary>最大搜索角度（度）</summary>
        public int MaxAngleValue { get; set; }
    }
}
