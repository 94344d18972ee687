/*
 * Decides at startup whether to open Form1. It reads the second line of settings.dat under
 * %ALLUSERSPROFILE%\USBLogon and checks whether the registry's last logon provider equals a fixed
 * identifier. A first argument of -install or -setup overrides that check. The form opens only
 * when settings.dat exists, its value is at least 1 and the check holds.
 */
using System;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;

namespace usblondetect
{
    static class Program
    {

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int ExpandEnvironmentStrings([MarshalAs(UnmanagedType.LPTStr)]string source, [Out] StringBuilder destination, int size);

        [STAThread]
        static void Main(string[] args)
        {
            StringBuilder the_ALLUSERSPROFILE = new StringBuilder(1000);
            ExpandEnvironmentStrings("%ALLUSERSPROFILE%", the_ALLUSERSPROFILE, 1000);

            string settingsPath = the_ALLUSERSPROFILE.ToString() + "\\USBLogon\\settings.dat";
            if (File.Exists(settingsPath))
            {
                int valueRead = 0;
                using (StreamReader streamReader = new StreamReader(settingsPath))
                {
                    streamReader.ReadLine();
                    // The first line is skipped; this value is the removal action that frmMain
                    // saves, and 0 means none.
                    valueRead = Int32.Parse(streamReader.ReadLine());
                    streamReader.Close();
                }

                Boolean wasLogonByProvider = false;
                String lastLoggedOnProvider = (String)Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Authentication\\LogonUI", RegistryKeyPermissionCheck.ReadSubTree).GetValue("LastLoggedOnProvider", "");
                if (lastLoggedOnProvider.Equals("{53501AE1-BB3A-4EF2-8AEE-3E72F3A813B4}"))
                {
                    wasLogonByProvider = true;
                }

                // -install forces the check false, so the form stays closed; -setup forces it
                // true, so any value of at least 1 opens the form.
                if ((args.Length != 0) && (args[0].Equals("-install")))
                {
                    wasLogonByProvider = false;
                }

                if ((args.Length != 0) && (args[0].Equals("-setup")))
                {
                    wasLogonByProvider = true;
                }


                // Example: a value of 3 with -setup opens the form, while a value of 0 never does,
                // whatever the logon provider.
                if ((valueRead >= 1) && wasLogonByProvider)
                {                
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new Form1(wasLogonByProvider, args));
                }
            }

        }
    }
}
