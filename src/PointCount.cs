/*
 * Holds four independent integer tallies in a mutable value type; the constructor fills all four
 * at once, and each property reads or replaces one with no range checks.
 */
namespace GarnoTia.AutoDelect
{
    public struct PointCount
    {
        private int lineCount;
        private int circleCount;
        private int arcCount;
        private int mulCount;

        /// <summary>
        /// Arguments come in line, circle, arc, mul order, unlike the Line, Arc, Circle order of
        /// ArceType, so positional calls must not swap circle and arc.
        /// </summary>
        public PointCount(int line, int circle, int arc, int mul)
        {
            lineCount = line;
            circleCount = circle;
            arcCount = arc;
            mulCount = mul;
        }

        public int LineCount
        {
            get
            {
                return lineCount;
            }
            set
            {
                lineCount = value;
            }
        }

        public int CircleCount
        {
            get
            {
                return circleCount;
            }
            set
            {
                circleCount = value;
            }
        }

        public int ArcCount
        {
            get
            {
                return arcCount;
            }
            set
            {
                arcCount = value;
            }
        }

        public int MulCount
        {
            get
            {
                return mulCount;
            }
            set
            {
                mulCount = value;
            }
        }
    }
}
