/*
 * Restyles a combo box by drawing over the native control each time message 0x000F has been
 * handled by the base. The overlay is a one-pixel border, grey or sky blue with hover, and one of
 * three arrow bitmaps at the right edge. The mouse handlers only set the hover, drop-hover and
 * drop-down flags, and the overlay reads them when it is next drawn. The overlay is drawn only
 * when ComboBoxRenderer.IsSupported is true.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Windows.Forms.VisualStyles;

namespace uicomp
{
    public class Win8ComboBox : ComboBox
    {
        float dpiX;
        float dpiY;
        private const int DPI_NORMAL = 96;

        bool hover = false;
        bool drophover = false;
        bool dropdown = false;

        // Each read of a resource property loads a new bitmap, so the arrow images are read once.
        static readonly Bitmap cba = usblonstp.Properties.Resources.cba;
        static readonly Bitmap cbhover = usblonstp.Properties.Resources.cbhover;
        static readonly Bitmap cbpressed = usblonstp.Properties.Resources.cbpressed;

        public Win8ComboBox()
            : base()
        {
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

            Graphics g = this.CreateGraphics();

            this.dpiX = g.DpiX / DPI_NORMAL;
            this.dpiY = g.DpiY / DPI_NORMAL;
            g.Dispose();
        }

        protected override void WndProc(ref Message m)
        {
            // The base handles the message first, so the native drawing is already done and the
            // border and arrow land on top of it.
            base.WndProc(ref m);
            int msg = m.Msg;

            if (msg == 0x000F)
            {
                // This drawing happens outside OnPaint, so it needs its own Graphics from
                // CreateGraphics, which is disposed after the overlay.
                Graphics g = this.CreateGraphics();

                if (ComboBoxRenderer.IsSupported)
                {
                    if (!this.hover)
                    {
                        g.DrawRectangle(SystemPens.ControlDark, 0, 0, this.Width - 1, this.Height - 1);
                    }
                    else
                    {
                        g.DrawRectangle(Pens.SkyBlue, 0, 0, this.Width - 1, this.Height - 1);
                    }

                    if (!this.drophover)
                    {
                        // The resting arrow sits one scaled pixel in from the top and right edges,
                        // which leaves the border visible. The hover and pressed images below are
                        // placed flush against the top right corner.
                        g.DrawImage(cba, this.Width - (cba.Width + 1) * dpiX, 1 * dpiY);
                    }
                    else
                    {
                        if (!this.dropdown)
                        {
                            g.DrawImage(cbhover, (this.Width) - cbhover.Width * dpiX, 0);
                        }
                        else
                        {
                            g.DrawImage(cbpressed, (this.Width) - cbpressed.Width * dpiX, 0);
                        }
                    }
                }

                g.Dispose();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // The arrow zone is the rightmost cbhover.Width times dpiX pixels, the same test
            // OnMouseDown uses. For example, with a 20 px image at factor 1.25 on a 100 px wide
            // box, the zone starts at x 75.
            if (e.X >= this.Width - cbhover.Width * dpiX)
            {
                this.drophover = true;
            }
            else
            {
                this.drophover = false;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            // Release clears the arrow flags, so the pressed image never outlasts the click. Hover
            // stays until the pointer leaves.
            this.drophover = this.dropdown = false;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (e.X >= this.Width - cbhover.Width * dpiX)
            {
                this.dropdown = true;
            }
            else
            {
                this.dropdown = false;
            }
        }

        protected override void OnMouseLeave(EventArgs eventargs)
        {
            base.OnMouseLeave(eventargs);
            // Leaving clears all three flags, so no border or arrow highlight is drawn after the
            // pointer has gone.
            this.hover = this.drophover = this.dropdown = false;
        }

        protected override void OnMouseEnter(EventArgs eventargs)
        {
            base.OnMouseEnter(eventargs);
            this.hover = true;
        }
    }
}
