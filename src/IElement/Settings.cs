/*
 * Groups the settings for measuring. ArcePointBase holds the edge-finding limits, DelectProject
 * the display and automatic-search values, SearchProject the template search values, and
 * Calibration a grid table that maps image points to true units. The two structs are copied on
 * assignment, so editing a copy leaves the original unchanged.
 */
using System.Collections.Generic;
using System.Drawing;

namespace GarnoTia.IElement
{
    /// <summary>寻边参数</summary>
    public class ArcePointBase
    {
        /// <summary>扫描线数量</summary>
        public int SumPoint { get; set; } = 10;
        /// <summary>每条扫描线的投影宽度（像素）</summary>
        public byte ProjectionWidth { get; set; } = 5;
        /// <summary>0 只找由暗到亮，1 只找由亮到暗，其他值两者都找</summary>
        public byte DirectionValue { get; set; } = 2;
        /// <summary>
        /// The gray limits default to the full byte range. Among the defaults, DirectionValue 2 is
        /// neither 0 nor 1, so both edge directions are sought, and FilterValue 0 is below 3, so
        /// nothing is smoothed. With Sensitivity 50 and a strongest gradient of 120, only edges of
        /// 60 or more count.
        /// </summary>
        public byte MaxGray { get; set; } = 255;
        public byte MinGray { get; set; } = 0;
        /// <summary>投影数据的平滑宽度，小于 3 时不平滑</summary>
        public byte FilterValue { get; set; } = 0;
        /// <summary>投影数据最小的灰度跨度</summary>
        public byte FilterHeight { get; set; } = 20;
        /// <summary>最小的边沿梯度</summary>
        public byte SharpValue { get; set; } = 10;
        /// <summary>灵敏度（百分比，相对于最大梯度）</summary>
        public int Sensitivity { get; set; } = 50;
    }

    /// <summary>寻边显示参数</summary>
    public struct DelectProject
    {
        /// <summary>自动寻边的搜索半宽，也是创建区域的半宽</summary>
        public byte AutoSearchWidth { get; set; }
        public Color ShowPen { get; set; }
        public Color Color1 { get; set; }
        public Color Color2 { get; set; }
        /// <summary>自动扩展时的最小梯度</summary>
        public float ContrastValue { get; set; }
    }

    /// <summary>模板搜索参数，创建 RectSearch 时拷贝</summary>
    public struct SearchProject
    {
        /// <summary>为 true 时在整幅图像中搜索</summary>
        public bool BMaxSearchArea { get; set; }
        /// <summary>
        /// This window is not used when BMaxSearchArea is true, since the whole image is searched
        /// instead.
        /// </summary>
        public int SearchStartX { get; set; }
        public int SearchStartY { get; set; }
        public int SearchWidth { get; set; }
        public int SearchHeight { get; set; }
        public float SimilarityValue { get; set; }
        public int MaxCount { get; set; }
        public int LimitValue { get; set; }
        public int LevelValue { get; set; }
        public byte FilterValue { get; set; }
        public bool BUseAngle { get; set; }
        public float StatAngle { get; set; }
        public float EndAngle { get; set; }
        public int SpacingValue { get; set; }
        public float StepAngle { get; set; }
        public bool BReverseData { get; set; }
        public bool BUseBinaryData { get; set; }
        public int UsedModeType { get; set; }
        public int UsedSpeed { get; set; }
        public bool BAreaFilter { get; set; }
    }

    /// <summary>
    /// 校正器：以 MidPoint 为原点分四个象限，每个象限的 areaValueX[行][列]、areaValueY[列][行]
    /// 为实测网格线位置，网格线实际间距为 spaceValue，输出除以 UntilValue
    /// </summary>
    public class Calibration
    {
        public PointF MidPoint { get; set; }
        /// <summary>
        /// With grid lines every 20 pixels and spaceValue 10, CorrectionTests expects an edge 100
        /// pixels from MidPoint to come out near 50 units; an UntilValue of 1 leaves that
        /// unchanged.
        /// </summary>
        public float spaceValue;
        public float startValue;
        public float UntilValue { get; set; } = 1f;
        public List<float[]> areaValueX1, areaValueX2, areaValueX3, areaValueX4;
        public List<float[]> areaValueY1, areaValueY2, areaValueY3, areaValueY4;
    }
}
