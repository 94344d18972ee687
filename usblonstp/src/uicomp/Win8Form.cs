/*
 * A borderless form that draws its own window frame. The frame has a title strip tinted from the
 * user's DWM colorisation value (light grey when inactive), minimise, maximise and close images,
 * the icon, a centred title, and thin lines around the content area. The mouse handlers hit-test
 * the strip against three button zones measured from its right edge and keep a ControlState, which
 * OnPaint turns into hover or pressed images. A press on the strip outside the buttons starts a
 * drag that moves the window. All coordinates are scaled by DPI factors read in the constructor.
 * Two static helpers put the UAC shield on a button and capture that shield as a cropped bitmap.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace uicomp
{
    public class Win8Form : Form
    {
        /// <summary>
        /// Holds the negated press position inside the form. Adding it to the screen cursor
        /// position gives the new Location, so the grabbed point stays under the cursor: with a
        /// press at (40, 10) and the cursor at (500, 300), the form moves to (460, 290).
        /// </summary>
        Point mouse_offset;
        /// <summary>
        /// Set only by press or release on the title strip while no button is hit. OnMouseMove
        /// drags the form only while this is true and the left button is held.
        /// </summary>
        bool moveForm;
        /// <summary>
        /// The button under the cursor and whether it is pressed. The move and press handlers reset
        /// it to None before hit-testing, and OnPaint draws the matching overlay image.
        /// </summary>
        ControlState controlState;

        float dpiX;
        float dpiY;

        private const int WS_CLIPCHILDREN = 0x02000000;
        private const int WS_MINIMIZEBOX = 0x00020000;     // Winuser.h
        private const int WS_MAXIMIZEBOX = 0x00010000;

        private const int WS_SYSMENU = 0x00080000;
        private const int CS_DBLCLKS = 0x8;

        private const int DPI_NORMAL = 96;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int SendMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);

        /// <summary>
        /// Adds the clip-children and system-menu window styles. It also adds the CS_DBLCLKS class
        /// style, without which the window gets no double-click messages and the title-strip
        /// double-click in OnDoubleClick would never fire.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                // Extend base style with WS_CLIPCHILDREN (for when we resize the window)
                CreateParams cp = base.CreateParams;
                cp.Style |= WS_CLIPCHILDREN | WS_SYSMENU;
                cp.ClassStyle |= CS_DBLCLKS;

                return cp;
            }
        }

        /// <summary>
        /// Cache filled by the first GetUacShieldImage call and returned unchanged by every later
        /// call.
        /// </summary>
        static Bitmap shield_bm = null;

        // Each read of a resource property loads a new bitmap, so the title strip images are read
        // once.
        static readonly Bitmap acontrols = usblonstp.Properties.Resources.acontrols;
        static readonly Bitmap acontrolsmini = usblonstp.Properties.Resources.acontrolsmini;
        static readonly Bitmap acontrolmaxi = usblonstp.Properties.Resources.acontrolmaxi;
        static readonly Bitmap anormal = usblonstp.Properties.Resources.anormal;
        static readonly Bitmap icontrols = usblonstp.Properties.Resources.icontrols;
        static readonly Bitmap icontrolsmini = usblonstp.Properties.Resources.icontrolsmini;
        static readonly Bitmap icontrolsmaxi = usblonstp.Properties.Resources.icontrolsmaxi;
        static readonly Bitmap minhover = usblonstp.Properties.Resources.minhover;
        static readonly Bitmap minactive = usblonstp.Properties.Resources.minactive;
        static readonly Bitmap normalhover = usblonstp.Properties.Resources.normalhover;
        static readonly Bitmap maxhover = usblonstp.Properties.Resources.maxhover;
        static readonly Bitmap normalactive = usblonstp.Properties.Resources.normalactive;
        static readonly Bitmap maxactive = usblonstp.Properties.Resources.maxactive;
        static readonly Bitmap closehover = usblonstp.Properties.Resources.closehover;
        static readonly Bitmap closeactive = usblonstp.Properties.Resources.closeactive;

        /// <summary>
        /// Uses the system flat style so the native button draws itself, then sends message 0x160C
        /// with lParam 1 to it. Reading btn.Handle creates the native window if it does not exist
        /// yet, so the message reaches a real control.
        /// </summary>
        public static void AddShieldToButton(Button btn)
        {
            btn.FlatStyle = FlatStyle.System;
            SendMessage(btn.Handle, 0x160C, 0, 0x1);
        }
     
        /// <summary>
        /// Renders a 50 by 50 button carrying the shield into a bitmap, then scans the inner square
        /// from 4 to 45 on both axes. In each row, the pixel at x 4 is taken as that row's
        /// background. Matching pixels are made transparent, and every other pixel widens the
        /// bounding box. The box is then copied into the cached bitmap. For example, if the
        /// shield's pixels span x 17 to 32 and y 15 to 32, the result is 16 by 18.
        /// </summary>
        public static Bitmap GetUacShieldImage()
        {
            if (shield_bm != null)
            {
                return shield_bm;
            }

            Button btn = new Button { Text = " ", Size = new Size(50, 50) };
            AddShieldToButton(btn);
            Bitmap screen = new Bitmap(50, 50);
            btn.Refresh();
            btn.DrawToBitmap(screen, new Rectangle(0, 0, 50, 50));
            int start_x = 50;
            int end_x = 0;
            int start_y = 50;
            int end_y = 0;

            // If every scanned pixel matches its row's background, the bounds keep their start
            // values and width becomes 0 - 50 + 1 = -49, which the Bitmap constructor rejects with
            // an ArgumentException.
            for (int y = 4; y < 46; y++)
            {
                Color color = screen.GetPixel(4, y);

                for (int x = 4; x < 46; x++)
                {
                    if (screen.GetPixel(x, y).Equals(color))
                    {
                        screen.SetPixel(x, y, Color.Transparent);
                    }
                    else
                    {
                        if (start_y > y)
                        {
                            start_y = y;
                        }
                        if (start_x > x)
                        {
                            start_x = x;
                        }
                        if (end_y < y)
                        {
                            end_y = y;
                        }
                        if (end_x < x)
                        {
                            end_x = x;
                        }
                    }
                }
            }

            int width = end_x - start_x + 1;
            int height = end_y - start_y + 1;

            shield_bm = new Bitmap(width, height);
            Graphics g = Graphics.FromImage(shield_bm);
            // Copies only the bounding box from the capture to the origin of the new bitmap,
            // cropping away the button face around the shield.
            g.DrawImage(screen, 0, 0, new Rectangle(start_x, start_y, width, height), GraphicsUnit.Pixel);

            return shield_bm;
        }

        public Win8Form()
            : base()
        {
            this.DoubleBuffered = true;
            
            // With user paint and all painting done in the paint message, OnPaint draws the whole
            // frame, and the double buffering set above avoids flicker on the frequent title-strip
            // repaints.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            // Activation and deactivation repaint the whole form, so the title strip switches
            // between the tinted and the grey look.
            this.Activated += new EventHandler(Win8Form_Activated);
            this.Deactivate += new EventHandler(Win8Form_Deactivate);
            this.FormBorderStyle = FormBorderStyle.None;

            Graphics g = this.CreateGraphics();

            this.dpiX = g.DpiX / DPI_NORMAL;
            this.dpiY = g.DpiY / DPI_NORMAL;
            g.Dispose();

            // With no border style, the client area and the window are the same size, so this
            // makes the window 15 px wider and 38 px taller to leave room for the drawn title
            // strip and edges.
            this.ClientSize = new Size(this.Width + 15, this.Height + 38);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            this.controlState = ControlState.None;
            // Clearing the state and repainting the 31-pixel title strip ensures no button stays
            // highlighted once the cursor leaves the form.
            this.Invalidate(new Rectangle(0, 0, this.Width, ((int)(31 * dpiY))));
        }

        /// <summary>
        /// Multiplies the form size by the DPI factors and scales each direct child with
        /// Control.Scale, which also scales that child's own children. Each direct child's font is
        /// shrunk to 95 percent. At factor 1.25, a 300 by 200 form becomes 375 by 200 * 1.25 = 250.
        /// Each call scales again, so two calls at 1.25 give 1.5625 times the size.
        /// </summary>
        public void AdjustSize()
        {
            this.Size = new Size((int)(dpiX * this.Width), (int)(dpiY * this.Height));

            foreach (Control c in this.Controls)
            {
                c.Scale(this.DpiFactor);
                c.Font = new Font(c.Font.FontFamily, c.Font.Size*0.95f, c.Font.Style, GraphicsUnit.Point);
            }
        }

        public SizeF DpiFactor
        {
            get
            {
                return new SizeF(this.dpiX, this.dpiY);
            }
        }

        private void Win8Form_Deactivate(object sender, EventArgs e)
        {
            this.Invalidate();
        }

        private void Win8Form_Activated(object sender, EventArgs e)
        {
            this.Invalidate();
        }

        enum ControlState
        {
            None,
            MinHover,
            MaxHover,
            CloseHover,
            MinActive,
            MaxActive,
            CloseActive
        }

        /// <summary>
        /// Reads the DWM ColorizationColor value, turns it into an int through Int64 parsing, and
        /// treats it as ARGB. It then rebuilds the colour without alpha so the result is opaque;
        /// for example, 0xC40078D7 gives red 0, green 120, blue 215. A missing value falls back to
        /// the string "00000000", which parses to 0 and gives black. A missing key makes GetValue
        /// return null, and the ToString call then throws.
        /// </summary>
        public static Color AeroColor
        {
            get
            {
                Color clr = Color.FromArgb(Convert.ToInt32(Int64.Parse(Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\DWM", "ColorizationColor", "00000000").ToString()).ToString()));
                clr = Color.FromArgb(clr.R, clr.G, clr.B);
                return clr;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Everything is drawn into an off-screen bitmap first and copied to the screen in a
            // single DrawImage at the end.
            Bitmap bm = new Bitmap(this.Width, this.Height);
            Graphics g = Graphics.FromImage(bm);
            Pen borderpen = new Pen(Color.FromArgb(101, 101, 101));
            SolidBrush aerocolor = new SolidBrush(ControlPaint.LightLight(Win8Form.AeroColor));
            SolidBrush backcolor = new SolidBrush(this.BackColor);
            SolidBrush inactivecolor = new SolidBrush(Color.FromArgb(237, 237, 237));

            if (this == Form.ActiveForm || this.DesignMode)
            {
                g.FillRectangle(aerocolor, 0, 0, this.Width, this.Height);

                if (this.ControlBox)
                {
                    // Picks the button strip image from the MinimizeBox and MaximizeBox flags.
                    // Every variant is placed so its right edge meets the form's right edge, using
                    // the width of acontrols.
                    if (this.MinimizeBox && this.MaximizeBox)
                    {
                        g.DrawImage(acontrols, this.Width - acontrols.Width * dpiX, 0 * dpiY);
                    }
                    else if (!this.MinimizeBox && this.MaximizeBox)
                    {
                        g.DrawImage(acontrolsmini, this.Width - acontrols.Width * dpiX, 0 * dpiY);
                    }
                    else if (!this.MaximizeBox && this.MinimizeBox) 
                    {
                        g.DrawImage(acontrolmaxi, this.Width - acontrols.Width * dpiX, 0 * dpiY);
                    }
                    else 
                    {
                        // With both boxes off, the full strip is drawn and its left 57 by 22 area
                        // is painted over with the title colour, leaving only the close part
                        // visible.
                        g.DrawImage(acontrols, this.Width - acontrols.Width * dpiX, 0 * dpiY);
                        g.FillRectangle(backcolor,this.Width - acontrols.Width * dpiX, 0 * dpiY, 57 * dpiX, 22 * dpiY);
                        g.FillRectangle(aerocolor, this.Width - acontrols.Width * dpiX, 0 * dpiY, 57 * dpiX, 22 * dpiY);
                    }                
                }

                // When maximised, the maximise button area is repainted with the title colour and
                // the anormal image is drawn there instead.
                if (this.WindowState == FormWindowState.Maximized)
                {
                    g.FillRectangle(aerocolor, this.Width - acontrols.Width * dpiX + 32, 1, 24 * dpiX, 19 * dpiY);
                    g.DrawImage(anormal, this.Width - acontrols.Width * dpiX + 32, 1 * dpiY);
                }
            }
            else
            {
                g.FillRectangle(inactivecolor, 0, 0, this.Width, this.Height);

                if (this.ControlBox)
                {
                    if (this.MinimizeBox && this.MaximizeBox)
                    {
                        g.DrawImage(icontrols, this.Width - acontrols.Width * dpiX, 0 * dpiY);
                    }
                    else if (!this.MinimizeBox && this.MaximizeBox)
                    {
                        g.DrawImage(icontrolsmini, this.Width - acontrols.Width * dpiX, 0 * dpiY);
                    }
                    else if (!this.MaximizeBox && this.MinimizeBox)
                    {
                        g.DrawImage(icontrolsmaxi, this.Width - acontrols.Width * dpiX, 0 * dpiY);
                    }
                    else
                    {
                        g.DrawImage(icontrols, this.Width - acontrols.Width * dpiX, 0 * dpiY);
                        g.FillRectangle(inactivecolor, this.Width - acontrols.Width * dpiX, 0 * dpiY, 57 * dpiX, 22 * dpiY);
                    }
                }
            }

            // The hover and pressed overlays sit 5, 32 and 58 scaled pixels in from the strip's
            // left edge, for minimise, maximise and close, in the same order as the hit zones used
            // by the mouse handlers.
            if (this.controlState == ControlState.MinHover)
            {
                g.DrawImage(minhover, this.Width - (acontrols.Width - 5) * dpiX, 1);
            }
            else if (this.controlState == ControlState.MinActive)
            {
                g.DrawImage(minactive, this.Width - (acontrols.Width - 5) * dpiX, 1);
            }
            else if (this.controlState == ControlState.MaxHover)
            {
                // When the form is already maximised, the maximise slot shows the normal images
                // instead of the maximise images.
                if(this.WindowState == FormWindowState.Maximized)
                {
                    g.DrawImage(normalhover, this.Width - (acontrols.Width - 32) * dpiX, 1);
                }
                else
                {
                    g.DrawImage(maxhover, this.Width - (acontrols.Width - 32) * dpiX, 1);
                }
            }
            else if (this.controlState == ControlState.MaxActive)
            {
                if(this.WindowState == FormWindowState.Maximized)
                {
                    g.DrawImage(normalactive, this.Width - (acontrols.Width - 32) * dpiX, 1);
                }
                else
                {
                    g.DrawImage(maxactive, this.Width - (acontrols.Width - 32) * dpiX, 1);
                }
            }
            else if (this.controlState == ControlState.CloseHover)
            {
                g.DrawImage(closehover, this.Width - (acontrols.Width - 32 - 26) * dpiX, 1);
            }
            else if (this.controlState == ControlState.CloseActive)
            {
                g.DrawImage(closeactive, this.Width - (acontrols.Width - 32 - 26) * dpiX, 1);
            }

            Font titlefont = new Font("Segoe UI", 15 * dpiX, GraphicsUnit.Pixel);

            if (this == Form.ActiveForm || this.DesignMode)
            {
                // Only the active frame gets this translucent inner line, inset 1 px from the
                // outer border.
                Pen p = new Pen(Color.FromArgb(50, 101, 101, 101));
                g.DrawLine(p, 1 * dpiX, 1 * dpiY, this.Width * dpiX, 1 * dpiY);
                g.DrawLine(p, 1 * dpiX, 1 * dpiY, 1 * dpiX, (this.Height - 1 * dpiY));
                g.DrawLine(p, 1 * dpiX, (this.Height - 2 * dpiY), this.Width - 1 * dpiX, (this.Height - 2 * dpiY));
                g.DrawLine(p, (this.Width - 2 * dpiX), (this.Height - 2 * dpiY), (this.Width - 2 * dpiX), 1 * dpiY);
                p.Dispose();
            }
            
            // Draws a translucent rectangle just outside the content area filled below. At factor
            // 1 on a 300 by 200 form, the lines run at x 7 and 292 and y 30 and 192, while the
            // content fill covers x 8 to 291 and y 31 to 191.
            Pen pp = new Pen(Color.FromArgb(50, 101, 101, 101));
            g.DrawLine(pp, 7 * dpiX, 30 * dpiY, this.Width - 8 * dpiX, 30 * dpiY);
            g.DrawLine(pp, 7 * dpiX, 30 * dpiY, 7 * dpiX, (this.Height - 8 * dpiY));
            g.DrawLine(pp, 7 * dpiX, (this.Height - 8 * dpiY), this.Width - 8 * dpiX, (this.Height - 8 * dpiY));
            g.DrawLine(pp, (this.Width - 8 * dpiX), (this.Height - 8 * dpiY), (this.Width - 8 * dpiX), 30 * dpiY);
            pp.Dispose();

            g.DrawLine(borderpen, 0, 0, this.Width, 0);
            g.DrawLine(borderpen, 0, 0, 0, this.Height);
            g.DrawLine(borderpen, 0, this.Height - 1 * dpiY, this.Width * dpiX, this.Height - 1 * dpiY);
            g.DrawLine(borderpen, this.Width - 1 * dpiX, this.Height - 1*dpiY, this.Width - 1 * dpiX, 0);

            if (this.ShowIcon)
            {
                // Builds a 16 by 16 copy of the form icon for the title strip, drawn at a scaled
                // (8, 8) and disposed right after.
                Icon icon = new Icon(this.Icon,new Size(16,16));
                g.DrawIcon(icon, new Rectangle(((int)(8 * dpiX)), ((int)(8 * dpiY)), ((int)(16 * dpiX)), ((int)(16 * dpiY))));
                icon.Dispose();
            }

            // Centres the title horizontally, 5 scaled pixels from the top, measured with a width
            // limit of 200 * dpiY. For example, on a 400 px wide form with a 120 px title, the
            // title starts at x = 200 - 60 = 140.
            g.DrawString(this.Text, titlefont, Brushes.Black, new PointF(this.Width / 2f - g.MeasureString(this.Text, titlefont, (int)(200 * dpiY), StringFormat.GenericDefault).Width*0.5f, 5 * dpiY));
            // The content fill comes after the frame lines and title, so it overwrites anything
            // drawn inside the content area and leaves only the strip and edges visible.
            g.FillRectangle(backcolor,8 * dpiX, 31 * dpiY, this.Width - 16 * dpiX, this.Height - 39 * dpiY);
            e.Graphics.DrawImage(bm, 0, 0);
            titlefont.Dispose();
            inactivecolor.Dispose();
            backcolor.Dispose();
            aerocolor.Dispose();
            borderpen.Dispose();
            g.Dispose();
            bm.Dispose();
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            
            // Only double-clicks on the title strip left of the button strip toggle the maximised
            // state, and only when MaximizeBox is on.
            if (this.PointToClient(Control.MousePosition).Y <= 30 * dpiY)
            {
                if (this.PointToClient(Control.MousePosition).X < this.Width - (acontrols.Width - 4) * dpiX)
                {
                    if(this.MaximizeBox)
                    {
                        if (this.WindowState == FormWindowState.Normal)
                        {
                            // The same cap as the maximise button's.
                            this.MaximumSize = Screen.PrimaryScreen.WorkingArea.Size;
                            this.WindowState = FormWindowState.Maximized;
                        }
                        else
                        {
                            this.WindowState = FormWindowState.Normal;
                        }
                    }
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // A press outside the title strip leaves the state None and starts no drag.
            this.controlState = ControlState.None;
            this.moveForm = false;

            // Presses within 30 scaled pixels of the top are on the title strip. modX is the x
            // position measured from 5 scaled pixels inside the button strip's left edge. The
            // zones are 0 to 27 for minimise, 28 to 53 for maximise and 54 to 98 for close. For
            // example, on a 400 px wide form with a 100 px strip at factor 1, the origin is 305,
            // so a press at 370 gives modX 65, the close zone.
            if (e.Y <= 30 * dpiY)
            {
                this.mouse_offset = new Point(-e.X, -e.Y);
                int modX = e.X - (int)(this.Width - (acontrols.Width - 5) * dpiX);

                if (this.ControlBox)
                {
                    if (e.Y <= 22 * dpiX)
                    {
                        if (modX >= 0 && modX <= 27 * dpiX)
                        {
                            if (MinimizeBox && e.Button == MouseButtons.Left)
                            {
                                this.controlState = ControlState.MinActive;
                            }
                        }
                        else if (modX >= 28 * dpiX && modX <= 53 * dpiX)
                        {
                            if (MaximizeBox && e.Button == MouseButtons.Left)
                            {
                                this.controlState = ControlState.MaxActive;
                            }
                        }
                        else if (modX >= 54 * dpiX && modX <= 98 * dpiX)
                        {
                            if (e.Button == MouseButtons.Left)
                            {
                                this.controlState = ControlState.CloseActive;
                            }
                        }
                    }
                }

                // A press on the strip that hits no button starts a window drag; a press on a
                // button does not.
                if (this.controlState == ControlState.None)
                {
                    this.moveForm = true;
                }
                else
                {
                    this.moveForm = false;
                }
            }

            this.Invalidate(new Rectangle(0, 0, this.Width, (int)(31 * dpiX)));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            this.moveForm = false;
            if (e.Y <= 30 * dpiY)
            {
                if (e.Button == MouseButtons.Left)
                {
                    this.mouse_offset = new Point(-e.X, -e.Y);
                    int modX = e.X - (int)(this.Width - (acontrols.Width - 5) * dpiX);

                    // A button acts only if controlState already holds the pressed state for the
                    // zone under the cursor. OnMouseDown sets that state, and OnMouseMove sets it
                    // again for the current zone while the left button is held. A press that ends
                    // outside its button does nothing.
                    if (this.ControlBox)
                    {
                        if (e.Y <= 22 * dpiX)
                        {
                            if (modX >= 0 && modX <= 27 * dpiX)
                            {
                                if (MinimizeBox && this.controlState == ControlState.MinActive)
                                {
                                    this.WindowState = FormWindowState.Minimized;
                                    this.controlState = ControlState.None;
                                }
                            }
                            else if (modX >= 28 * dpiX && modX <= 53 * dpiX)
                            {
                                if (MaximizeBox && this.controlState == ControlState.MaxActive)
                                {
                                    if (this.WindowState == FormWindowState.Maximized)
                                    {
                                        this.WindowState = FormWindowState.Normal;
                                    }
                                    else
                                    {
                                        // Limits the maximised size to the primary screen's
                                        // working area, which leaves out the taskbar.
                                        this.MaximumSize = Screen.PrimaryScreen.WorkingArea.Size;
                                        this.WindowState = FormWindowState.Maximized;
                                    }
                                    this.controlState = ControlState.None;
                                }
                            }
                            else if (modX >= 54 * dpiX && modX <= 98 * dpiX)
                            {
                                if (this.controlState == ControlState.CloseActive)
                                {
                                    Close();
                                }
                            }
                        }
                    }

                    if (this.controlState == ControlState.None)
                    {
                        this.moveForm = true;
                    }
                    else
                    {
                        this.moveForm = false;
                    }
                }
            }

            this.Invalidate(new Rectangle(0, 0, this.Width, (int)(31 * dpiX)));
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Win8Form
            // 
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Name = "Win8Form";
            this.ResumeLayout(false);

        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // The state is recomputed on every move: the zone under the cursor becomes a pressed
            // state while the left button is held and a hover state otherwise. It stays None off
            // the strip or when the matching box is turned off.
            this.controlState = ControlState.None;
            if (e.Y <= 30 * dpiY)
            {
                int modX = e.X - (int)(this.Width - (acontrols.Width - 5) * dpiX);

                if (this.ControlBox)
                {
                    if (e.Y <= 22 * dpiX)
                    {
                        if (modX >= 0 && modX <= 27 * dpiX)
                        {
                            if (MinimizeBox)
                            {
                                if (e.Button == MouseButtons.Left)
                                {
                                    this.controlState = ControlState.MinActive;
                                }
                                else
                                {
                                    this.controlState = ControlState.MinHover;
                                }
                            }
                        }
                        else if (modX >= 28 * dpiX && modX <= 53 * dpiX)
                        {
                            if (MaximizeBox)
                            {
                                if (e.Button == MouseButtons.Left)
                                {
                                    this.controlState = ControlState.MaxActive;
                                }
                                else
                                {
                                    this.controlState = ControlState.MaxHover;
                                }
                            }
                        }
                        else if (modX >= 54 * dpiX && modX <= 98 * dpiX)
                        {

                            if (e.Button == MouseButtons.Left)
                            {
                                this.controlState = ControlState.CloseActive;
                            }
                            else
                            {
                                this.controlState = ControlState.CloseHover;
                            }
                        }
                    }
                }
            }

            // Moves the window to keep the grabbed point under the cursor, as set up by
            // mouse_offset on the press.
            if (e.Button == MouseButtons.Left && this.moveForm)
            {
                Point tmp = Control.MousePosition;
                tmp.Offset(this.mouse_offset.X, this.mouse_offset.Y);
                this.Location = tmp;
            }

            // The title strip is repainted on every move, so the hover image follows the cursor.
            this.Invalidate(new Rectangle(0, 0, this.Width, (int)(31 * dpiX)));
        }
    }
}
