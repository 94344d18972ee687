/*
 * Starts the application either as a console tool or as the main window, chosen by the first
 * command-line argument. Any first argument other than -SaveConfig selects console mode, which
 * attaches to the parent's console or opens its own, redirects standard output through a code page
 * 437 writer, and then runs the -s setup command or prints help or a parameter error. With no
 * arguments, or with -SaveConfig, it shows frmMain instead. The enums hold only the single values
 * passed to CoInitializeSecurity.
 */
using System;
using Microsoft.Win32.SafeHandles;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.InteropServices;

namespace usblonstp {
	static class Program {
		
		private const int STD_OUTPUT_HANDLE = -11;
		private const int MY_CODE_PAGE = 437;
		private const int ATTACH_PARENT_PROCESS = -1;

		[DllImport("kernel32.dll", SetLastError=true)]
		private static extern IntPtr GetStdHandle(int nStdHandle);

		[DllImport("kernel32.dll", SetLastError=true)]
		private static extern int AllocConsole();
		
		[DllImport("kernel32.dll")]
		private static extern bool AttachConsole(int dwProcessId);
		
		[DllImport("kernel32.dll", SetLastError=true)]
		private static extern bool FreeConsole();
		
		[DllImport("ole32.dll")]
		public static extern int CoInitializeSecurity(IntPtr pVoid, int cAuthSvc, IntPtr asAuthSvc, IntPtr pReserved1, RpcAuthnLevel level, RpcImpLevel impers, IntPtr pAuthList, EoAuthnCap dwCapabilities , IntPtr pReserved3);
		

		/// <summary>
		/// Der Haupteinstiegspunkt für die Anwendung.
		/// </summary>
		[STAThread]
		static void Main(string[] args) {
			
			// workaround: some hours old win64-synaptics-driver-update breaks Windows Media Player's "sprint dvd"
			CoInitializeSecurity(IntPtr.Zero,
			                     -1,
			                     IntPtr.Zero,
			                     IntPtr.Zero,
			                     RpcAuthnLevel.Connect,
			                     RpcImpLevel.Impersonate,
			                     IntPtr.Zero,
			                     EoAuthnCap.None,
			                     IntPtr.Zero);
			
			if (args.Length > 0 && args[0] != "-SaveConfig") {

				Locales locales = new Locales(typeof(Program));
				
				bool freeConsole = false;
				// freeConsole records that a new console had to be allocated because there was no
				// parent console; it later decides whether to wait for a key or to send Enter back
				// to the caller.
				if (!AttachConsole(ATTACH_PARENT_PROCESS)){
					AllocConsole();
					freeConsole = true;
				}
				
				// Standard output is rebuilt from the console handle so that writes reach the
				// attached or newly allocated console, and AutoFlush makes each line appear at
				// once.
				var stream = new FileStream(new SafeFileHandle(GetStdHandle(STD_OUTPUT_HANDLE), true), FileAccess.Write);
				var encoding = System.Text.Encoding.GetEncoding(MY_CODE_PAGE);
				var writer = new StreamWriter(stream, encoding) { AutoFlush = true };
				Console.SetOut(writer);
				if (!freeConsole) { // binary called directly:
					Console.CursorTop-=1;
				}
				
				Console.WriteLine(string.Format("\n{0} v{1}", locales["title"], Assembly.GetExecutingAssembly().GetName().Version));
				Console.WriteLine();

				// Example: "-s logon.cmd /x E" gives four arguments and no remote service name,
				// while inserting a service name before the drive gives five; any other count ends
				// in the parameter error.
				if (args[0] == "-s" && (args.Length == 4 || args.Length == 5)) {
					String scriptFile = args[1];
					String parameters = args[2];
					String remoteServiceName = "";
					char drive = 'x';
					if (args.Length == 4) {
						remoteServiceName = "";
						// Only the first character of the drive argument is used, upper-cased, so
						// "e:" yields 'E'.
						drive = char.ToUpper(args[3][0]);
					} else if (args.Length == 5){
						remoteServiceName = args[3];
						drive = char.ToUpper(args[4][0]);
					}

					// A USBLOGON file in the drive root marks the stick as already set up, so
					// setup is skipped.
					if (File.Exists(drive + ":\\USBLOGON")) {
						// The resource strings contain literal backslash-t sequences, which are
						// turned into real tabs here before printing.
						Console.WriteLine(locales["alreadyConfigured"].Replace("\\t", "\t"));
					} else {
						if (frmMain.SetUpStick(parameters, scriptFile, remoteServiceName, drive)) {
							Console.WriteLine(string.Format(locales["successful"], drive));
						} else {
							Console.WriteLine(locales["setupError"].Replace("\\t", "\t"));
						}
					}

				} else if (args[0] == "/?" || args[0] == "-h" || args[0] == "--help") {
					Console.WriteLine(locales["help"].Replace("\\n", "\n"));
				} else {
					Console.WriteLine(locales["paramError"].Replace("\\t", "\t"));
				}
				if (freeConsole) { // called from explorer, "-SaveConfig" gets called on every usb device connect
					Console.Write("\n\n" + locales["pressKey"]);
					Console.ReadLine();
				} else { // send / simulate "enter" for calling process in another cmd launched by usblogon
					SendKeys.SendWait("{ENTER}");
					Application.Exit();
				}

			} else {
				// Reached with no arguments or with -SaveConfig, and only the latter starts the
				// window minimized.
				bool minimized = (args.Length > 0);
				Application.EnableVisualStyles();
				Application.SetCompatibleTextRenderingDefault(false);
				Application.Run(new frmMain(minimized));
			}
		}
	}

	enum RpcAuthnLevel {
		Connect = 2
	}

	enum RpcImpLevel {
		Impersonate = 3
	}

	enum EoAuthnCap {
		None = 0
	}
}
