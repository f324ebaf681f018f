/*
 * Builds a reduced copy of the part of a 2D byte grid that falls inside a drawing area, given a
 * pan offset (dx, dy) and a zoom ds. The zoom is turned into a power-of-two shrink factor, the
 * visible rows and columns are clipped to the grid, and every s-th cell from the first visible one
 * is copied. The out values report that copy, its starting cell and its factor.
 */
using System;
using GarnoTia.IElement;

namespace GarnoTia.AutoDelect
{
	public partial class AutoDelect:IAutoDelect
	{
        public void GetShowDatas(byte[,] sourceDatas, int dx, int dy, float ds, int mW, int mH, out byte[,] showDatas
                                 , out int dx1, out int dy1, out float ds1)
        {
			System.Diagnostics.Stopwatch st = new System.Diagnostics.Stopwatch();
			st.Start();
            // Out parameters need a value on every path, including when no copy is made.
            showDatas = null;
            ds1 = 1f;
            dx1 = 0;
            dy1 = 0;
            //资料阵列宽度
            int rWidth = sourceDatas.GetLength(1);
            //资料阵列高度
            int rHeight = sourceDatas.GetLength(0);
            //假设当前缩放比为0.4进行计算
            //缩放比可能性有 0.4 0.5 0.8 1 2 3 4 ...
            //把缩放比（比如0.4）转换为1，2，……（0.5，1，2，……的倍数）
            float maxS = ds;
            //目标缩小比，假设为1
            float ss = ds1;
            // Halves ss until the doubled zoom passes 0.5: ds 0.4 gives ss 0.5, ds 0.2 gives ss
            // 0.25, and ds 0.5 also gives 0.5.
            while (maxS <= 0.5)
            {
                ss /= 2;
                maxS *= 2;
            }


            //计算显示区域的宽高差用于与阵列对比
            //绘图区的宽，可显示的绘图区最大宽度
            float mrWidth = (mW - dx) / ds;
            //绘图区的高，可显示的绘图区最大高度
            float mrHeight = (mH - dy) / ds;
            //需要显示的阵列的宽，不可用于计算，因为绘制时要缩小
            int mrWidth1 = 0;
            //需要显示的阵列的高，不可用于计算，因为绘制时要缩小
            int mrHeight1 = 0;
            if (dx < 0)
            {
                // A negative offset hides leading columns, e.g. dx -100 at ds 0.4 makes column 250
                // the first; with mW 800 and 1000 columns, the width is min(2250, 750) * 0.5 =
                // 375.
                dx1 = (int)(-dx / ds);
                //绘图的宽度是与阵列的差值
                mrWidth1 = mrWidth < rWidth - dx1 ? (int)(mrWidth * ss) : (int)((rWidth - dx1) * ss);
            }
            else
            {
                dx1 = 0;
                ////绘图的宽度是与阵列的差值
                mrWidth1 = mrWidth < rWidth ? (int)(mrWidth * ss) : (int)(rWidth * ss);
            }
            if (dy < 0)
            {
                dy1 = (int)(-dy / ds);
                ////绘图的高度是与阵列的差值
                mrHeight1 = mrHeight < rHeight - dy1 ? (int)(mrHeight * ss) : (int)((rHeight - dy1) * ss);
            }
            else
            {
                dy1 = 0;
                ////绘图的高度是与阵列的差值
                mrHeight1 = mrHeight < rHeight ? (int)(mrHeight * ss) : (int)(rHeight * ss);
            }
            // If either size truncates to zero, showDatas stays null and ds1 stays 1.
            if (mrHeight1 > 0 && mrWidth1 > 0)
            {
                //缩放用来计算位移
                int s = (int)(1 / ss);
                //最小值为1
                s = s == 0 ? 1 : s;
                showDatas = new byte[mrHeight1, mrWidth1];
                // ds1 tells the caller how much smaller showDatas is than the source grid.
                ds1 = ss;
                int ii = dy1;
                // Step s is 1/ss, e.g. 2 for ss 0.5; the ii and jj bounds stop reads past the
                // grid, leaving any unfilled cells 0.
                for (int i = 0; ii < rHeight && i < mrHeight1; ii += s, i++)
                {
                    for (int jj = dx1, j = 0; jj < rWidth && j < mrWidth1; jj += s, j++)
                    {
                        showDatas[i, j] = sourceDatas[ii, jj];
                    }
                }
            }
            
			
			st.Stop();
			// Prints the elapsed milliseconds of the whole call to the console.
			Console.WriteLine("user :"+st.ElapsedMilliseconds.ToString());

        }
	}
}
