using System;
using System.Windows.Forms;
using System.Drawing;
using System.Windows.Forms.VisualStyles;

namespace uicomp
{
    /// <summary>
    /// Combo box with its own border and drop arrow drawn over the native rendering. The extra
    /// drawing happens only when ComboBoxRenderer is supported.
    /// </summary>
    public class Win8ComboBox : ComboBox
    {
        float dpiX;
        float dpiY;
        private const int DPI_NORMAL = 96;

        bool hover = false;
        bool drophover = false;
        bool dropdown = false;

        public Win8ComboBox()
            : base()
        {
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

            Graphics g = this.CreateGraphics();

            this.dpiX = ((float)g.DpiX) / ((float)DPI_NORMAL);
            this.dpiY = ((float)g.DpiY) / ((float)DPI_NORMAL);
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            int msg = m.Msg;

            // Drawing runs after base.WndProc, so it lands on top of whatever the base handling of
            // this message painted.
            if (msg == 0x000F)
            {
                Graphics g = this.CreateGraphics();

                // Without visual style support nothing extra is drawn and the native look stays.
                if (ComboBoxRenderer.IsSupported)
                {
                    if (!this.hover)
                    {
                        g.DrawRectangle(new Pen(SystemBrushes.ControlDark), 0, 0, this.Width - 1, this.Height - 1);
                    }
                    else
                    {
                        g.DrawRectangle(new Pen(Brushes.SkyBlue), 0, 0, this.Width - 1, this.Height - 1);
                    }

                    if (!this.drophover)
                    {
                        // The idle arrow sits 1 px in from the right and top edges. The hover and
                        // pressed images sit flush with the top-right corner.
                        g.DrawImage(usblonstp.Properties.Resources.cba, this.Width - (usblonstp.Properties.Resources.cba.Width + 1) * dpiX, 1 * dpiY);
                    }
                    else
                    {
                        if (!this.dropdown)
                        {
                            g.DrawImage(usblonstp.Properties.Resources.cbhover, (this.Width) - usblonstp.Properties.Resources.cbhover.Width * dpiX, 0);
                        }
                        else
                        {
                            g.DrawImage(usblonstp.Properties.Resources.cbpressed, (this.Width) - usblonstp.Properties.Resources.cbpressed.Width * dpiX, 0);
                        }
                    }
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // The arrow zone is the cbhover image width, scaled, measured from the right edge.
            // OnMouseDown uses the same test, so hover and press always agree.
            if (e.X >= this.Width - usblonstp.Properties.Resources.cbhover.Width * dpiX)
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

            // Release or leave clears every flag, so the pressed image never outlasts the click.
            this.hover = this.drophover = this.dropdown = false;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (e.X >= this.Width - usblonstp.Properties.Resources.cbhover.Width * dpiX)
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
            this.hover = this.drophover = this.dropdown = false;
        }

        protected override void OnMouseEnter(EventArgs eventargs)
        {
            base.OnMouseEnter(eventargs);
            this.hover = true;
        }
    }
}
