/*
 * Adds an optional drop-down menu to a button. When Menu is set, a small down-pointing triangle is
 * painted 14 px in from the right edge, and a left press within 25 px of that edge opens the menu
 * just below the button.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

public class MenuButton : Button
{
    [DefaultValue(null)]
    public ContextMenuStrip Menu
    {
        get;
        set;
    }

    protected override void OnMouseDown(MouseEventArgs mevent)
    {
        if (Menu != null && mevent.Button == MouseButtons.Left &&
            this.Width - mevent.X < 25)
        {
            Menu.Show(this, new Point(0, this.Height));
            // Returning here skips base.OnMouseDown, so the base mouse-down handling never sees a
            // press that opened the menu.
            return;
        }

        base.OnMouseDown(mevent);
    }

    protected override void OnPaint(PaintEventArgs pevent)
    {
        base.OnPaint(pevent);

        if (Menu != null)
        {
            int x = this.ClientRectangle.Width - 14;
            int y = this.ClientRectangle.Height / 2 - 1;

            Brush arrowBrush = this.Enabled ? SystemBrushes.ControlText : SystemBrushes.ButtonShadow;
        
            Point[] arrow = { 
                    new Point(x, y), new Point(x + 7, y), new Point(x + 3, y + 4) 
                };
            
            pevent.Graphics.FillPolygon(arrowBrush, arrow);                           
        }
    }
}
