using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace usblonstp {
	public partial class frmMain : uicomp.Win8Form {

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern int ExpandEnvironmentStrings([MarshalAs(UnmanagedType.LPTStr)]string source, [Out] StringBuilder destination, int size);

		public frmMain(bool minimized) {
			InitializeComponent();
			if (minimized) {
				this.WindowState = FormWindowState.Minimized;
			}
		}

		/// <summary>
		/// Writes the stick's USBLOGON file with the fields usblondetect reads, split by "|": the
		/// user's name first, then the script file, its parameters and the remote service name.
		/// </summary>
		public static bool SetUpStick(string parameters, string scriptFile, string remoteServiceName, char drive) {
			try {
				File.WriteAllText(drive + ":\\USBLOGON", string.Join("|", SystemInformation.UserName, scriptFile, parameters, remoteServiceName));
				return true;
			} catch (Exception) {
				return false;
			}
		}
	}
}
