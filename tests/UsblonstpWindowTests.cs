/*
 * Tests of usblonstp's settings window and its custom controls. The window runs with
 * ALLUSERSPROFILE pointed at a test folder, so loading and saving go through that folder's
 * settings.dat and language.dat. The title strip of uicomp.Win8Form and the MenuButton are reached
 * through small subclasses. These call the protected mouse handlers with chosen coordinates, so
 * hits can be tested without real input.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using usblonstp;
using Xunit;

namespace Security.Tests
{
    public class UsblonstpWindowTests
    {
        [Fact]
        public void SavesTheRemovalActionAndLanguageAndSwitchesTheTexts()
        {
            string folder = Host.NewFolder();
            Environment.SetEnvironmentVariable("ALLUSERSPROFILE", Host.AllUsersProfile(folder));
            // Line one is kept as it is on save. Line two holds the action, and 1 loads as Lock
            // with the removal box checked.
            File.WriteAllText(Host.UsbLogonFile(folder, "settings.dat"), "7\r\n1\r\n");
            Locales.Locale = "en";

            var form = new frmMain(false);
            form.Show();
            var removal = (CheckBox)form.Controls["chkRemoval"];
            var action = (ComboBox)form.Controls["cbAction"];
            var language = (ComboBox)form.Controls["cbLanguage"];
            var save = (MenuButton)form.Controls["btnSave"];

            Assert.True(removal.Checked);
            Assert.Equal("Lock", action.Text);
            Assert.Equal("en", language.Text);
            // With no stick present the drive list is empty and set-up stays disabled.
            Assert.Empty(((ComboBox)form.Controls["cbDrive"]).Items);
            Assert.False(form.Controls["btnSetUp"].Enabled);

            // Index 3 saves as 4, one more than the index. Choosing de and saving also switches
            // every text to German at once.
            action.SelectedIndex = 3;
            language.SelectedItem = "de";
            save.PerformClick();

            Assert.Equal(new[] { "7", "4" }, File.ReadAllLines(Host.UsbLogonFile(folder, "settings.dat")));
            Assert.Equal("de", File.ReadAllText(Host.UsbLogonFile(folder, "language.dat")));
            Assert.Equal("Speichern", save.Text);
            Assert.Equal("Ruhezustand", action.Text);

            // An unchecked removal box saves the action as 0 whatever is selected. The menu's
            // first item saves and then closes the form.
            removal.Checked = false;
            save.Menu.Items[0].PerformClick();

            Assert.Equal(new[] { "7", "0" }, File.ReadAllLines(Host.UsbLogonFile(folder, "settings.dat")));
            Assert.True(form.IsDisposed);
            // Locales.Locale is static, so it is set back to en for the tests that follow.
            Locales.Locale = "en";
        }

        [Fact]
        public void SaveConfigStartsMinimized()
        {
            Assert.Equal(FormWindowState.Minimized, new frmMain(true).WindowState);
        }

        class TitleStrip : uicomp.Win8Form
        {
            public void Press(int x, int y = 10) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
            public void Release(int x) { OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x, 10, 0)); }
            public void Drag() { OnMouseMove(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)); }
            public void PressAndRelease(int x) { Press(x); Release(x); }
            public void DoubleClickAt(int x, int y) { Cursor.Position = PointToScreen(new Point(x, y)); OnDoubleClick(EventArgs.Empty); }
        }

        [Fact]
        public void TitleStripButtonsActOnPressAndReleaseOverTheSameButton()
        {
            // The 104 px wide strip ends at the right edge: minimise from 5 px into it, maximise from
            // 33, close from 59.
            var form = new TitleStrip();
            // Width minus the 104 px strip gives the strip's left edge. From there, strip + 40
            // hits maximise, + 80 close and + 10 minimise.
            int strip = form.Width - 104;
            bool closed = false;
            form.FormClosed += (s, e) => closed = true;

            form.PressAndRelease(strip + 40);
            Assert.Equal(FormWindowState.Maximized, form.WindowState);
            form.PressAndRelease(strip + 40);
            Assert.Equal(FormWindowState.Normal, form.WindowState);
            // Pressed over close and released over maximise: a button acts only when press and
            // release land on the same one, so nothing changes.
            form.Press(strip + 80);
            form.Release(strip + 40);
            Assert.Equal(FormWindowState.Normal, form.WindowState);
            Assert.False(closed);
            form.PressAndRelease(strip + 10);
            Assert.Equal(FormWindowState.Minimized, form.WindowState);
            form.PressAndRelease(strip + 80);
            Assert.True(closed);
        }

        [Fact]
        public void TitleStripDragsTheWindowAndItsDoubleClickMaximizes()
        {
            var form = new TitleStrip();
            int pressed = 0;
            form.MouseDown += (s, e) => pressed++;

            form.Press(20);
            // The drag keeps the grab point under the mouse, so the window's location is the
            // cursor position minus the pressed point (20, 10). The base MouseDown event still
            // fires once.
            form.Drag();
            Point expected = Control.MousePosition;
            expected.Offset(-20, -10);
            Assert.Equal(expected, form.Location);
            Assert.Equal(1, pressed);

            // A press below the strip, after the drag has ended, moves nothing.
            form.Release(20);
            // The cursor is moved away so that a wrongly started drag would show as a change of
            // location.
            Cursor.Position = new Point(Cursor.Position.X + 50, Cursor.Position.Y + 50);
            form.Press(20, 100);
            form.Drag();
            Assert.Equal(expected, form.Location);

            form.DoubleClickAt(20, 10);
            Assert.Equal(FormWindowState.Maximized, form.WindowState);
            // The double click at y 10 toggled the window, but one at y 40 lies below the strip
            // and leaves it maximised.
            form.DoubleClickAt(20, 40);
            Assert.Equal(FormWindowState.Maximized, form.WindowState);
        }

        class PressableMenuButton : MenuButton
        {
            /// <summary>
            /// Raises the protected mouse-down at x, 5 px from the top.
            /// </summary>
            public void Press(int x) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, 5, 0)); }
        }

        [Fact]
        public void MenuButtonOpensItsMenuFromItsRightStripOnly()
        {
            var button = new PressableMenuButton { Width = 100, Menu = new ContextMenuStrip() };
            button.Menu.Items.Add("item");

            // On a 100 px button only x from 76 on opens the menu. So 75 is a plain press and 76
            // is the first pixel of the menu strip.
            button.Press(75);
            Assert.False(button.Menu.Visible);
            button.Press(76);
            Assert.True(button.Menu.Visible);
            button.Menu.Close();
        }
    }
}
