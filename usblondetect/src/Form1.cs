/*
 * Keeps a hidden form running that watches for removable-drive events and session unlocks, and
 * checks whether a key drive for the current user is still present. When no key is found, it runs
 * the action named in a shared settings file: lock, log off, shut down, hibernate, screensaver or
 * disconnect. isDriveFound is the common test used at startup, on every device event and on
 * unlock. The constructor needs the detector and the SessionSwitch handler wired before its first
 * manual check.
 */
using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace usblondetect
{
    public partial class Form1 : Form
    {
        const int WM_SYSCOMMAND = 0x112;
        const int SC_SCREENSAVE = 0xF140;

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int ExpandEnvironmentStrings([MarshalAs(UnmanagedType.LPTStr)]string source, [Out] StringBuilder destination, int size);
        [DllImport("user32.dll")]
        public static extern bool LockWorkStation();
        [DllImport("user32.dll")]
        public static extern int ExitWindowsEx(int uFlags, int dwReason);

        [DllImport("User32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint msg, UIntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Its RemovableDeviceEventRequested event drives detector_RemovableDeviceEventRequested;
        /// the field keeps the detector alive for the life of the form.
        /// </summary>
        USBLogon.RemovableDeviceDetector detector;

        [DllImport("wtsapi32.dll", SetLastError = true)]
        static extern bool WTSDisconnectSession(
            IntPtr hServer,
            int sessionId,
            bool bWait);

        public Form1(bool wasLogonByProvider, string[] args)
        {
            // With "-setup" as the first argument and no matching key present, the process exits
            // with code -1 before any window or handler is created.
            if ((args.Length != 0) && (args[0].Equals("-setup")) && !isDriveFound())
            {
                Environment.Exit(-1);
            }

            InitializeComponent();
            detector = new USBLogon.RemovableDeviceDetector();
            detector.RemovableDeviceEventRequested += new USBLogon.RemovableDeviceDetector.RemovableDeviceEventHandler(detector_RemovableDeviceEventRequested);
            SystemEvents.SessionSwitch += new SessionSwitchEventHandler(SystemEvents_SessionSwitch);  

            this.ShowInTaskbar = false; 
            this.Visible = false;
            this.WindowState = FormWindowState.Minimized;
            this.Hide();

            // The removal handler is run once right away, so a session started without the key
            // gets the configured action without waiting for a device event.
            if ((wasLogonByProvider) && !isDriveFound())
            {
                detector_RemovableDeviceEventRequested(null, null);
            }
             
        }

        void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            // Only unlock events are acted on; an unlock without the key ends the application
            // rather than running the configured action.
            if (e.Reason == SessionSwitchReason.SessionUnlock)
            {
                if (!isDriveFound())
                {
                    Application.Exit();
                }
            }
        }

        /// <summary>
        /// Returns true if any qualifying drive holds a USBLOGON file whose first '|'-separated
        /// field equals the current user name. Any exception while reading drives or the file
        /// yields false, so an error counts as "no key".
        /// </summary>
        public static bool isDriveFound()
        {
            try
            {
                Boolean foundKey = false;
                // Qualifying drives are removable, ready, larger than 3328000 bytes, and have
                // USBLOGON at their root.
                foreach (var usbDrive in DriveInfo.GetDrives().Where(
                d => d. DriveType == DriveType.Removable && d.IsReady && d.TotalSize > 3328000 && File.Exists(d.Name + "USBLOGON")))
                {

                    // Polls every 200 ms until the file can be opened exclusively. If the drive is
                    // pulled, IsFileLocked returns false and the following open throws, which
                    // makes the result false.
                    while (IsFileLocked(new FileInfo(usbDrive.Name + "USBLOGON")))
                    {
                        Thread.Sleep(200);
                    }
                    string fileString;
                    using (StreamReader streamReader = new StreamReader(File.Open(usbDrive.Name + "USBLOGON", FileMode.Open)))
                    {
                        fileString = streamReader.ReadToEnd();
                        streamReader.Close();
                    }

                    // A file with no '|' still works: Split returns the whole text as element 0,
                    // so "alice" and "alice|x" both match user alice.
                    if (fileString.Split(new Char[] { '|' })[0] == SystemInformation.UserName)
                    {
                        foundKey = true;
                    }
                }
                return foundKey;
            }
            catch (Exception)
            {
                return false;
            }
            
        }

        /// <summary>
        /// Tries an exclusive read/write open. An IOException means locked only while the file
        /// still exists; any other exception type is not caught here and reaches the caller.
        /// </summary>
        public static bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;

            try
            {
                stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //a file that does not exist (the stick is gone) is not locked
                return file.Exists;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            //file is not locked
            return false;
        }

        private void CreateHintFile()
        {
            StringBuilder the_ALLUSERSPROFILE = new StringBuilder(1000);
            ExpandEnvironmentStrings("%ALLUSERSPROFILE%", the_ALLUSERSPROFILE, 1000);
            // Creates an empty logoff file under %ALLUSERSPROFILE%\USBLogon before a log off or
            // shutdown; Close releases the handle File.Create returns. The USBLogon directory must
            // already exist or this throws.
            File.Create(the_ALLUSERSPROFILE.ToString() + "\\USBLogon\\logoff").Close();
        }

        void detector_RemovableDeviceEventRequested(object sender, EventArgs e)
        {
            if (!isDriveFound())
            {
                StringBuilder the_ALLUSERSPROFILE = new StringBuilder(1000);
                ExpandEnvironmentStrings("%ALLUSERSPROFILE%", the_ALLUSERSPROFILE, 1000);
                string settingsPath = the_ALLUSERSPROFILE.ToString() + "\\USBLogon\\settings.dat";

                // Without settings.dat nothing happens. The first line is parsed and discarded, so
                // it must still be an integer; the second line selects the action, and values of 0
                // or less do nothing.
                if (File.Exists(settingsPath))
                {
                    using (StreamReader streamReader = new StreamReader(settingsPath))
                    {
                        int valueRead = Int32.Parse(streamReader.ReadLine());
                        valueRead = Int32.Parse(streamReader.ReadLine());
                        if (valueRead > 0)
                        {
                            switch (valueRead)
                            {
                                case 1:
                                    LockWorkStation();
                                    break;
                                case 2:
                                    // The hint file is written before ExitWindowsEx is called with
                                    // flags 0 and reason 0.
                                    CreateHintFile();
                                    ExitWindowsEx(0, 0);
                                    break;
                                case 3:
                                    CreateHintFile();
                                    ManagementClass managementClass = new ManagementClass("Win32_OperatingSystem");
                                    managementClass.Get();
                                    // Privileges are enabled on the scope before Win32Shutdown is
                                    // invoked with Flags "1" on every Win32_OperatingSystem
                                    // instance.
                                    managementClass.Scope.Options.EnablePrivileges = true;
                                    ManagementBaseObject inputParameters = managementClass.GetMethodParameters("Win32Shutdown");
                                    inputParameters["Flags"] = "1";
                                    inputParameters["Reserved"] = "0";
                                    foreach (ManagementObject managementObject in managementClass.GetInstances())
                                    {
                                        managementObject.InvokeMethod("Win32Shutdown", inputParameters, null);
                                    }
                                    break;
                                case 4:
                                    Application.SetSuspendState(PowerState.Hibernate, true, false);
                                    break;
                                case 5:
                                    // Sends the screensaver system command to this form's own
                                    // window handle.
                                    SendMessage(this.Handle, WM_SYSCOMMAND, (UIntPtr)SC_SCREENSAVE, IntPtr.Zero);
                                    break;
                                case 6:
                                    // Session id -1 with a null server handle targets the current
                                    // session on the local server.
                                    WTSDisconnectSession(IntPtr.Zero, -1, false);
                                    break;
                            }
                        }
                    }
                }
            }
            
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // Hides the form again on load, so it never appears on screen.
            this.Hide();
        }

    }
}
