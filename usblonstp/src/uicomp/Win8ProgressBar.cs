/*
 * Paints a progress bar itself, with user paint and double buffering. It draws a light grey
 * background, a grey one-pixel border, then a green fill and the bar image stretched over the same
 * width. That width is proportional to where Value lies between Minimum and Maximum.
 */
using System.Windows.Forms;
using System.Drawing;

namespace uicomp
{
    public class Win8ProgressBar : ProgressBar
    {
        // Each read of a resource property loads a new bitmap, so the bar image is read once.
        static readonly Bitmap pbar = usblonstp.Properties.Resources.pbar;

        public Win8ProgressBar()
        {
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            SolidBrush background = new SolidBrush(System.Drawing.Color.FromArgb(230, 230, 230));
            Pen border = new Pen(System.Drawing.Color.FromArgb(188, 188, 188));
            SolidBrush fill = new SolidBrush(System.Drawing.Color.FromArgb(6, 176, 37));
            e.Graphics.FillRectangle(background, 0, 0, this.Width, this.Height);
            e.Graphics.DrawRectangle(border, 0, 0, this.Width - 1, this.Height - 1);
            // Casting to double before dividing keeps the fraction. With Minimum 0, Maximum 100,
            // Value 40 and Width 200, the fill is 200 * 0.4 = 80 px wide, where integer division
            // would give 0.
            e.Graphics.FillRectangle(fill, 1, 1, (int)(this.Width * (((double)this.Value - this.Minimum) / (this.Maximum - this.Minimum))), this.Height - 2);
            // The bar image is stretched over exactly the rectangle of the green fill, so it lies
            // on top of the fill.
            e.Graphics.DrawImage(pbar, 1, 1, (int)(this.Width * (((double)this.Value - this.Minimum) / (this.Maximum - this.Minimum))),this.Height-2);
            fill.Dispose();
            border.Dispose();
            background.Dispose();
        }
    }
}
