/*
 * Holds one pyramid level's edge template with its current search state: the best angle, the match
 * centre, the strides and the best score. Levels are ordered by that score.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace GarnoTia.IElement
{
    /// <summary>
    /// 金字塔某一层级的边沿模板及其搜索状态；排序时匹配值大的在前
    /// </summary>
    public class LevelEdge : IComparable
    {
        /// <summary>边沿点（相对于 AreaEdgeRect）</summary>
        public List<Point> AreaEdgeLoction { get; set; }
        /// <summary>边沿数据的区域</summary>
        public Rectangle AreaEdgeRect { get; set; }
        public byte FilterValue { get; set; }
        public float RotationValue { get; set; }
        public float StartAngle { get; set; }
        public float EndAngle { get; set; }
        /// <summary>当前找到的最佳角度</summary>
        public float MidAngleValue { get; set; }
        public float StepAngle { get; set; }
        public float AngleStride { get; set; }
        public byte LevelNo { get; set; }
        /// <summary>匹配中心（行、列）</summary>
        public double MeatchMidI { get; set; }
        public double MeatchMidJ { get; set; }
        public int MeatchStrideI { get; set; }
        public int MeatchStrideJ { get; set; }
        public int StepMove { get; set; }
        public double MaxSeatchValue { get; set; }

        public int CompareTo(object obj)
        {
            // Sorting puts the highest MaxSeatchValue first because the operands are reversed:
            // with scores 0.9 and 0.5, 0.5.CompareTo(0.9) is -1, so 0.9 sorts ahead. Anything that
            // is not a LevelEdge, null included, gives -1.
            LevelEdge other = obj as LevelEdge;
            if (other == null) return -1;
            return other.MaxSeatchValue.CompareTo(MaxSeatchValue);
        }
    }
}
