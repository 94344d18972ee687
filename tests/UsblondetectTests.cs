/*
 * Tests for the usblondetect watchdog. Most of them start the program through Host with a
 * settings.dat whose second line picks the removal action. They then check its exit code, its
 * error output and whether it leaves the logoff hint file. Others drive the classes in process:
 * the device detector through its window procedure by reflection, and Form1 on its own
 * message-loop thread, with ALLUSERSPROFILE pointed at the test folder so it reads that folder's
 * settings. No test has a USB key present, so every run takes the no-key path.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using usblondetect;
using Xunit;

namespace Security.Tests
{
    public class UsblondetectTests
    {
        /// <summary>
        /// Returns a fresh folder. A null value leaves settings.dat absent, which is one of the two
        /// cases where the program ends at once.
        /// </summary>
        static string FolderWithSettings(string settings)
        {
            string folder = Host.NewFolder();
            if (settings != null)
            {
                File.WriteAllText(Host.UsbLogonFile(folder, "settings.dat"), settings);
            }
            return folder;
        }

        [Theory]
        [InlineData(null)]
        [InlineData("1\n0\n")]
        public void EndsAtOnceWithoutSettingsOrWithActionZero(string settings)
        {
            var run = Host.Start("usblondetect", FolderWithSettings(settings), null, null);

            Assert.Equal(0, run.ExitCode);
            Assert.Equal("", run.Errors.ToString().Trim());
        }

        [Fact]
        public void InstallEndsAtOnceAndSetupWithoutKeyExitsMinusOne()
        {
            string folder = FolderWithSettings("0\n1\n");

            // Both switches run on the same settings with action 1. The -install run must end with
            // 0 without locking, while -setup without a key ends with exit code 255.
            var install = Host.Start("usblondetect", folder, null, null, "-install");
            var setup = Host.Start("usblondetect", folder, null, null, "-setup");

            Assert.Equal(0, install.ExitCode);
            Assert.DoesNotContain("LockWorkStation", install.Errors.ToString());
            Assert.Equal(255, setup.ExitCode);
        }

        [Theory]
        [InlineData(1, "LockWorkStation()")]
        [InlineData(2, "ExitWindowsEx(0, 0)")]
        [InlineData(5, ", 0x112, 0xf140, 0x0)")]
        [InlineData(6, "WTSDisconnectSession((nil), -1, 0)")]
        public void ActsAtStartWithoutKeyAndKeepsWatching(int action, string call)
        {
            string folder = FolderWithSettings("0\n" + action + "\n");

            var run = Host.Start("usblondetect", folder, call, null);

            Assert.Contains(call, run.Errors.ToString());
            // A null exit code means the program is still running after it acted, so it keeps
            // watching. Of these actions only 2 also leaves the logoff file.
            Assert.Null(run.ExitCode);
            Assert.Equal(action == 2, File.Exists(Host.UsbLogonFile(folder, "logoff")));
        }

        [Fact]
        public void ShutdownWritesTheHintFileAndReachesWmi()
        {
            string folder = FolderWithSettings("0\n3\n");

            var run = Host.Start("usblondetect", folder, null, null);

            // Action 3 also leaves the logoff hint, and error output naming System.Management
            // shows the run went on to a WMI call.
            Assert.True(File.Exists(Host.UsbLogonFile(folder, "logoff")));
            Assert.Contains("System.Management", run.Errors.ToString());
        }

        /// <summary>Hands a window message to the detector's window procedure.</summary>
        static void Send(USBLogon.RemovableDeviceDetector detector, int msg, int wParam)
        {
            // Wraps msg and wParam in a Message for the detector's own handle. WndProc is
            // protected, so reflection is the only way in from here.
            var message = Message.Create(detector.Handle, msg, (IntPtr)wParam, IntPtr.Zero);
            typeof(USBLogon.RemovableDeviceDetector).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(detector, new object[] { message });
        }

        [Fact]
        public void DetectorRaisesItsEventOnlyWhenADeviceIsRemoved()
        {
            var detector = new USBLogon.RemovableDeviceDetector();
            int raised = 0;
            detector.RemovableDeviceEventRequested += (s, e) => raised++;

            // 0x8000 is another wParam for 0x0219, and 0x0001 is another message carrying the
            // removal wParam. Neither may raise the event; only 0x0219 with 0x8004 does.
            Send(detector, 0x0219, 0x8000);
            Send(detector, 0x0001, 0x8004);
            Assert.Equal(0, raised);
            Send(detector, 0x0219, 0x8004);
            Assert.Equal(1, raised);
        }

        /// <summary>
        /// Runs Form1 as Program does, but without the provider's logon so that it doesn't act at
        /// once, and calls whenLoaded from its message loop. True when the loop ended.
        /// </summary>
        static bool RunWatchdog(string folder, Action<Form1> whenLoaded)
        {
            Environment.SetEnvironmentVariable("ALLUSERSPROFILE", Host.AllUsersProfile(folder));
            // Form1 needs a message loop, so it runs on its own thread. As a background thread it
            // cannot keep the test process alive if the loop never ends, and Join returns false
            // after 20 s.
            var thread = new Thread(() =>
            {
                var form = new Form1(false, new string[0]);
                form.Load += (s, e) => whenLoaded(form);
                Application.Run(form);
            });
            thread.IsBackground = true;
            thread.Start();
            return thread.Join(20000);
        }

        [Fact]
        public void DeviceRemovalWithoutKeyMakesTheWatchdogAct()
        {
            string folder = FolderWithSettings("0\n2\n");

            RunWatchdog(folder, form =>
            {
                // The detector field is private, so the form's own instance is fetched by
                // reflection. A removal sent to it makes the form act with action 2, leaving the
                // logoff file, and Application.Exit then ends the loop so the thread joins.
                var detector = typeof(Form1).GetField("detector", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                Send((USBLogon.RemovableDeviceDetector)detector, 0x0219, 0x8004);
                Application.Exit();
            });

            Assert.True(File.Exists(Host.UsbLogonFile(folder, "logoff")));
        }

        [Fact]
        public void SessionUnlockWithoutKeyEndsTheWatchdog()
        {
            bool exited = RunWatchdog(FolderWithSettings("0\n2\n"), form =>
                typeof(Form1).GetMethod("SystemEvents_SessionSwitch", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(form, new object[] { null, new SessionSwitchEventArgs(SessionSwitchReason.SessionUnlock) }));

            Assert.True(exited);
        }

        [Fact]
        public void KeyCheckFindsNoKeyHereAndWaitsOnlyOnLockedFiles()
        {
            string file = Path.Combine(Host.NewFolder(), "USBLOGON");
            // Holds the user name followed by empty fields, in the layout usblonstp writes to a
            // stick.
            File.WriteAllText(file, Environment.UserName + "|||");

            Assert.False(Form1.IsFileLocked(new FileInfo(file)));
            // FileShare.None shuts out every other open, so IsFileLocked must report true while
            // this handle lives. A missing file counts as not locked.
            using (File.Open(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                Assert.True(Form1.IsFileLocked(new FileInfo(file)));
            }
            Assert.False(Form1.IsFileLocked(new FileInfo(file + "2")));
            // No drive here carries a key, so the search must come back false.
            Assert.False(Form1.isDriveFound());
        }
    }
}
