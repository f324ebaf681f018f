/*
 * Shows a grey image, loaded from the path in the first argument or drawn by DrawImage, and lets
 * an AutoDelect measure on it. Main gives AutoDelect its settings and the image before any event
 * is wired. The picture box forwards each mouse event to AutoDelect and then repaints, and each
 * paint lets AutoDelect draw its overlay on the box's graphics. The drop-down sets the tool, Run
 * measures, New calls RestCreat, and every DelectOver result is printed to the console.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GarnoTia.AutoDelect;
using GarnoTia.IElement;

namespace Example
{
    /// <summary>
    /// The host's part: shows an image, hands it, the mouse and the paint graphics to AutoDelect,
    /// and prints what DelectOver reports.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Bitmap image = args.Length > 0 ? new Bitmap(args[0]) : DrawImage();
            AutoDelect delect = new AutoDelect();
            delect.MeDelectProject = new DelectProject { AutoSearchWidth = 10, ShowPen = Color.Lime, Color1 = Color.Red, Color2 = Color.Blue, ContrastValue = 60 };
            delect.MeArcePointBase = new ArcePointBase();
            delect.MeSearchProject = new SearchProject
            {
                BMaxSearchArea = true, SimilarityValue = 0.7f, MaxCount = 1, LimitValue = 1, LevelValue = 3, FilterValue = 40,
                StatAngle = -30, EndAngle = 30, StepAngle = 1, SpacingValue = 10, UsedModeType = -1,
            };
            delect.SetBitmap(image, null, null, 0, 0, 0);

            // The client area is 30 pixels taller than the image to leave a strip for the
            // controls; the picture box sits below that strip and is the image's size, so its
            // mouse coordinates are image coordinates.
            Form form = new Form { Text = "AutoDelect", ClientSize = new Size(image.Width, image.Height + 30) };
            PictureBox box = new PictureBox { Image = image, Location = new Point(0, 30), Size = image.Size };
            ComboBox tools = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(5, 4), Width = 150 };
            // Only values after None and before DelectTypeSP are offered, which by the enum's
            // order are the 18 manual and automatic tools; Cast to object is needed because
            // Items.AddRange takes an object array.
            tools.Items.AddRange(Enum.GetValues(typeof(DelectType)).Cast<object>()
                .Where(t => (DelectType)t > DelectType.None && (DelectType)t < DelectType.DelectTypeSP).ToArray());
            Button run = new Button { Text = "Run", Location = new Point(160, 3) };
            Button restart = new Button { Text = "New", Location = new Point(240, 3) };
            form.Controls.AddRange(new Control[] { tools, run, restart, box });

            box.MouseDown += (s, e) => { delect.MouseDown(s, e); box.Invalidate(); };
            box.MouseMove += (s, e) => { delect.MouseMove(s, e); box.Invalidate(); };
            box.MouseUp += (s, e) => { delect.MouseUp(s, e); box.Invalidate(); };
            box.Paint += (s, e) => delect.OverlayUpdate(s, e.Graphics);
            delect.SetCursor += (s, cursor) => box.Cursor = cursor;
            delect.ArceProjectChanged += element => box.Invalidate();
            delect.DelectOver += (element, x, y, z, pts, count, type) =>
                Console.WriteLine("{0} {1}: {2}", type, count,
                    pts == null ? element.GetType().Name : string.Join(" ", pts.Select(p => string.Format("({0:0.00}, {1:0.00})", p.X, p.Y))));
            tools.SelectedIndexChanged += (s, e) => { delect.NowUsedType = (DelectType)tools.SelectedItem; box.Invalidate(); };
            run.Click += (s, e) => { delect.RunDelectArea(); box.Invalidate(); };
            restart.Click += (s, e) => { delect.RestCreat(); box.Invalidate(); };
            // Setting the index raises SelectedIndexChanged, so NowUsedType starts as OnePoint;
            // this has to come after that handler is attached.
            tools.SelectedIndex = 0;

            Application.Run(form);
        }

        /// <summary>A bright disc and a bright bar on a dark ground.</summary>
        static Bitmap DrawImage()
        {
            Bitmap image = new Bitmap(400, 300);
            using (Graphics g = Graphics.FromImage(image))
            using (Brush bright = new SolidBrush(Color.FromArgb(220, 220, 220)))
            {
                // With grey 220 on 30, every edge is a step of 190, well above the ContrastValue
                // of 60.
                g.Clear(Color.FromArgb(30, 30, 30));
                g.FillEllipse(bright, 60, 80, 140, 140);
                g.FillRectangle(bright, 250, 40, 90, 220);
            }
            return image;
        }
    }
}
