/*
 * Repaints a check box in a flat style. After the base paint, it covers the box area with white
 * and draws a 12 by 12 border, grey normally and sky blue while the pointer is over the control.
 * It then overlays the check image or a filled square for the indeterminate state. Every size is
 * in 96-DPI pixels, scaled by factors read once in the constructor. The mouse and state handlers
 * set the hover flag and invalidate only the box region, so the next paint shows the change.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace uicomp
{
    public class Win8CheckBox : CheckBox
    {
        /// <summary>
        /// Scale factors for the 96-DPI coordinates below, set once in the constructor. At 120 DPI
        /// each is 1.25, so the 12 px box is drawn 15 px across.
        /// </summary>
        float dpiX;
        float dpiY;
        private const int DPI_NORMAL = 96;
        bool hover = false;

        // Each read of a resource property loads a new bitmap, so the check image is read once.
        static readonly Bitmap check = usblonstp.Properties.Resources.check;

        public Win8CheckBox() : base()
        {
            Graphics g = this.CreateGraphics();

            // DpiX is a float, so the division keeps the fraction instead of rounding to a whole
            // factor.
            this.dpiX = g.DpiX / DPI_NORMAL;
            this.dpiY = g.DpiY / DPI_NORMAL;
            g.Dispose();
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);

            Graphics g = pevent.Graphics;

            // Covers a 14 by 22 strip on the left with white, so the custom box is drawn on a
            // plain ground whatever the base paint left there.
            g.FillRectangle(Brushes.White, 0, 0, 14 * dpiX, 22 * dpiY);

            if (!hover)
            {
                g.DrawRectangle(SystemPens.ControlDark, 0, 1 * dpiY, 12 * dpiX, 12 * dpiY);
            }
            else
            {
                g.DrawRectangle(Pens.SkyBlue, 0, 1 * dpiY, 12 * dpiX, 12 * dpiY);
            }

            if (this.CheckState == CheckState.Checked)
            {
                g.DrawImage(check, 1 * dpiX, 2 * dpiY);
            }
            else if (this.CheckState == CheckState.Indeterminate)
            {
                // The indeterminate mark is a 5 by 5 square spanning x 4 to 9, inside the border
                // that runs from x 0 to 12.
                g.FillRectangle(Brushes.Black, 4 * dpiX, 5 * dpiY, 5 * dpiX, 5 * dpiY);
            }
        }

        protected override void OnMouseMove(MouseEventArgs mevent)
        {
            base.OnMouseMove(mevent);

            this.hover = true;
            // Only the box area is repainted on each hover or state change. A hover repaint is 14
            // high, as the border, drawn from 1 px down, ends on row 13.
            this.Invalidate(new Rectangle(0, 0, ((int)(13 * dpiX)), ((int)(14 * dpiY))));
        }

        protected override void OnMouseLeave(EventArgs eventargs)
        {
            base.OnMouseLeave(eventargs);
            this.hover = false;
            this.Invalidate(new Rectangle(0, 0, ((int)(13 * dpiX)), ((int)(14 * dpiY))));
        }

        protected override void OnMouseEnter(EventArgs eventargs)
        {
            base.OnMouseEnter(eventargs);
            this.hover = true;
            this.Invalidate(new Rectangle(0, 0, ((int)(13 * dpiX)), ((int)(14 * dpiY))));
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            base.OnCheckedChanged(e);

            this.Invalidate(new Rectangle(0, 0, ((int)(13 * dpiX)), ((int)(13 * dpiY))));
        }

        protected override void OnCheckStateChanged(EventArgs e)
        {
            base.OnCheckStateChanged(e);
            this.Invalidate(new Rectangle(0, 0, ((int)(13 * dpiX)), ((int)(13 * dpiY))));
        }
    }
}
