using System;
using System.Drawing;
using System.Drawing.Imaging;
using GarnoTia.AutoDelect;

namespace GarnoTia.AutoDelect.Tests
{
    /// <summary>Synthetic grey images drawn with GDI+ on a dark ground.</summary>
    static class TestImages
    {
        public const byte Dark = 30;
        public const byte Bright = 220;
        public static readonly Brush BrightBrush = new SolidBrush(Color.FromArgb(Bright, Bright, Bright));

        public static Bitmap Bitmap(int w, int h, Action<Graphics> paint)
        {
            Bitmap bmp = new Bitmap(w, h, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.FromArgb(Dark, Dark, Dark));
                paint(g);
            }
            return bmp;
        }

        public static byte[,] Datas(int w, int h, Action<Graphics> paint)
        {
            byte[,] datas;
            using (Bitmap bmp = Bitmap(w, h, paint))
                new OutlineSearch().RamImageToDatas(bmp, out datas);
            return datas;
        }

        /// <summary>How many pixels are coloured (not grey), and the right-most of them.</summary>
        public static int Coloured(Bitmap bmp, out int right)
        {
            int n = 0;
            right = -1;
            for (int y = 0; y < bmp.Height; y++)
                for (int x = 0; x < bmp.Width; x++)
                {
                    Color c = bmp.GetPixel(x, y);
                    if (c.R != c.G || c.G != c.B) { n++; right = Math.Max(right, x); }
                }
            return n;
        }

        /// <summary>An L-shaped part whose corner is at (x, y), turned by angle degrees (clockwise on screen) about (cx, cy).</summary>
        public static void Part(Graphics g, float x, float y, float angle = 0, float cx = 0, float cy = 0)
        {
            var state = g.Save();
            g.TranslateTransform(cx, cy);
            g.RotateTransform(angle);
            g.TranslateTransform(-cx, -cy);
            g.FillRectangle(BrightBrush, x, y, 60, 20);
            g.FillRectangle(BrightBrush, x, y, 20, 50);
            g.Restore(state);
        }
    }
}
