/*
 * Tests of usblonstp's command line, where every run goes through Host and must exit with 0. Setup
 * takes -s, a script, its parameters, an optional service and a drive letter. It writes
 * user|script|parameters|service to USBLOGON on that drive, and a second setup of the same stick
 * is refused.
 */
using System;
using System.IO;
using Xunit;

namespace Security.Tests
{
    public class UsblonstpConsoleTests
    {
        static string Run(string folder, params string[] args)
        {
            var run = Host.Start("usblonstp", folder, null, "", args);
            Assert.Equal(0, run.ExitCode);
            return run.Output.ToString();
        }

        [Fact]
        public void SetsUpTheStickOnceWithOrWithoutService()
        {
            string folder = Host.NewFolder();

            // The lower-case e is accepted and reported as E:. Without a service the last field is
            // empty, while the F run writes Service there.
            string output = Run(folder, "-s", "script.cmd", "/a /b", "e");
            string withService = Run(folder, "-s", "script.cmd", "/a /b", "Service", "F");
            string again = Run(folder, "-s", "script.cmd", "/a /b", "E");

            Assert.Contains("USB Logon Setup v1.0.0.0", output);
            Assert.Contains("The USB stick in drive E: has been set up.", output);
            Assert.Equal(Environment.UserName + "|script.cmd|/a /b|", File.ReadAllText(Path.Combine(folder, "E:\\USBLOGON")));
            Assert.Contains("drive F: has been set up.", withService);
            Assert.Equal(Environment.UserName + "|script.cmd|/a /b|Service", File.ReadAllText(Path.Combine(folder, "F:\\USBLOGON")));
            Assert.Contains("Error:\tThe USB stick is already configured.", again);
        }

        [Fact]
        public void ReportsTheSetupErrorWhenTheStickCannotBeWritten()
        {
            string folder = Host.NewFolder();
            // A directory where USBLOGON would go makes the write fail. This must surface as the
            // setup error while the exit code stays 0.
            Directory.CreateDirectory(Path.Combine(folder, "E:\\USBLOGON"));

            Assert.Contains("Error:\tThe USB stick could not be set up.", Run(folder, "-s", "script.cmd", "", "E"));
        }

        [Fact]
        public void ShowsTheHelpForEachOfItsFormsAndTheParameterErrorOtherwise()
        {
            string folder = Host.NewFolder();

            foreach (string help in new[] { "/?", "-h", "--help" })
            {
                Assert.Contains("\n  usblonstp.exe -s script parameters service drive\n", Run(folder, help));
            }
            // The wrong forms are an unknown switch, -s with two values and -s with five. Only
            // three or four values after -s are valid.
            foreach (string[] args in new[] { new[] { "-x" }, new[] { "-s", "script.cmd", "E" }, new[] { "-s", "a", "b", "c", "d", "E" } })
            {
                Assert.Contains("Error:\tWrong parameters.", Run(folder, args));
            }
        }

        [Fact]
        public void SpeaksGermanAfterLanguageDatAndEnglishForAnythingElse()
        {
            string folder = Host.NewFolder();

            // Only the value de switches to German; fr falls back to English.
            File.WriteAllText(Host.UsbLogonFile(folder, "language.dat"), "de");
            Assert.Contains("Fehler:\tFalsche Parameter.", Run(folder, "-x"));
            File.WriteAllText(Host.UsbLogonFile(folder, "language.dat"), "fr");
            Assert.Contains("Error:\tWrong parameters.", Run(folder, "-x"));
        }

        [Fact]
        public void WithoutAConsoleWaitsForEnterAfterItsOutput()
        {
            // Without a console the program waits for Enter after the help text, so it is still
            // running and has no exit code.
            var run = Host.Start("usblonstp", Host.NewFolder(), "Press Enter to close.", null, "-h");

            Assert.Null(run.ExitCode);
        }
    }
}
