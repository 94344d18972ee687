/*
 * Only a completed device removal reaches subscribers. Every message, that one included, still
 * goes on to the default window procedure.
 */
using System;
using System.Windows.Forms;

namespace USBLogon
{
    /// <summary>
    /// Hidden window that listens for Windows' device broadcast and raises
    /// RemovableDeviceEventRequested when a device has been removed.
    /// </summary>
    public class RemovableDeviceDetector : NativeWindow
    {
        const int WM_DEVICECHANGE = 0x0219;
        const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        public delegate void RemovableDeviceEventHandler(object sender, EventArgs e);

        public event RemovableDeviceEventHandler RemovableDeviceEventRequested;

        public RemovableDeviceDetector()
        {
            // The handle must exist before any broadcast can arrive, so it is created at once; the
            // tests also send to it through Handle.
            this.CreateHandle(new CreateParams { Caption = "" });
        }

        protected override void WndProc(ref Message m)
        {
            // Other device-change codes and all other messages raise nothing.
            if (m.Msg == WM_DEVICECHANGE && m.WParam.ToInt32() == DBT_DEVICEREMOVECOMPLETE)
            {
                if (RemovableDeviceEventRequested != null)
                {
                    RemovableDeviceEventRequested(this, EventArgs.Empty);
                }
            }

            // Default handling still runs for every message, the removal included.
            base.WndProc(ref m);
        }
    }
}
