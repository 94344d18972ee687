using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace usblonstp {
	public partial class frmMain : uicomp.Win8Form {

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern int ExpandEnvironmentStrings([MarshalAs(UnmanagedType.LPTStr)]string source, [Out] StringBuilder destination, int size);

		/// <summary>
		/// settings.dat's first line, which usblondetect skips; it is written back as it was read.
		/// </summary>
		private string firstSettingsLine = "0";

		public frmMain(bool minimized) {
			InitializeComponent();
			AdjustSize();

			// The drives are those usblondetect looks for a key on.
			foreach (DriveInfo drive in DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Removable && d.IsReady && d.TotalSize > 3328000)) {
				cbDrive.Items.Add(drive.Name);
			}
			if (cbDrive.Items.Count > 0) {
				cbDrive.SelectedIndex = 0;
			}
			btnSetUp.Enabled = cbDrive.Items.Count > 0;

			cbLanguage.Items.AddRange(Locales.VALID_LOCALES);
			cbLanguage.SelectedItem = Locales.Language;
			ShowTexts();

			// The second line of settings.dat is the removal action: 0 none, 1 to 6 in cbAction's order.
			cbAction.SelectedIndex = 0;
			string settingsPath = UsbLogonFolder() + "\\settings.dat";
			if (File.Exists(settingsPath)) {
				string[] lines = File.ReadAllLines(settingsPath);
				firstSettingsLine = lines[0];
				int action = Int32.Parse(lines[1]);
				chkRemoval.Checked = action > 0;
				if (action > 0) {
					cbAction.SelectedIndex = action - 1;
				}
			}

			if (minimized) {
				this.WindowState = FormWindowState.Minimized;
			}
		}

		private static string UsbLogonFolder() {
			StringBuilder the_ALLUSERSPROFILE = new StringBuilder(1000);
			ExpandEnvironmentStrings("%ALLUSERSPROFILE%", the_ALLUSERSPROFILE, 1000);
			return the_ALLUSERSPROFILE.ToString() + "\\USBLogon";
		}

		/// <summary>
		/// Sets every text in the current language, keeping the chosen action.
		/// </summary>
		private void ShowTexts() {
			Locales locales = new Locales(typeof(frmMain));
			this.Text = locales["title"];
			lblStick.Text = locales["stick"];
			btnSetUp.Text = locales["setUp"];
			chkRemoval.Text = locales["removal"];
			lblLanguage.Text = locales["language"];
			btnSave.Text = locales["save"];
			mnuSaveAndClose.Text = locales["saveAndClose"];

			int action = cbAction.SelectedIndex;
			cbAction.Items.Clear();
			foreach (string id in new[] { "lock", "logoff", "shutdown", "hibernate", "screensaver", "disconnect" }) {
				cbAction.Items.Add(locales["action_" + id]);
			}
			cbAction.SelectedIndex = action;
			this.Invalidate();
		}

		/// <summary>
		/// Writes the USBLOGON file to the chosen stick, as the console's "-s" does, with no script.
		/// </summary>
		private void btnSetUp_Click(object sender, EventArgs e) {
			Locales locales = new Locales(typeof(Program));
			char drive = ((string)cbDrive.SelectedItem)[0];

			pbSetUp.Value = 0;
			if (File.Exists(drive + ":\\USBLOGON")) {
				lblResult.Text = locales["alreadyConfigured"].Replace("\\t", " ");
			} else if (SetUpStick("", "", "", drive)) {
				pbSetUp.Value = pbSetUp.Maximum;
				lblResult.Text = string.Format(locales["successful"], drive);
			} else {
				lblResult.Text = locales["setupError"].Replace("\\t", " ");
			}
		}

		/// <summary>
		/// Writes settings.dat (its first line as read, then the removal action) and language.dat,
		/// then shows the texts in the chosen language.
		/// </summary>
		private void btnSave_Click(object sender, EventArgs e) {
			string folder = UsbLogonFolder();
			Directory.CreateDirectory(folder);
			int action = chkRemoval.Checked ? cbAction.SelectedIndex + 1 : 0;
			File.WriteAllLines(folder + "\\settings.dat", new[] { firstSettingsLine, action.ToString() });
			File.WriteAllText(folder + "\\language.dat", (string)cbLanguage.SelectedItem);
			Locales.Locale = (string)cbLanguage.SelectedItem;
			ShowTexts();
		}

		private void mnuSaveAndClose_Click(object sender, EventArgs e) {
			btnSave_Click(sender, e);
			Close();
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
