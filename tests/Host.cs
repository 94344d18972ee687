using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    /// <summary>
    /// Runs the built programs the way the README starts them: through stubs/run and mono, in a
    /// folder of their own whose ProgramData holds USBLogon\settings.dat and language.dat.
    /// </summary>
    static class Host
    {
        static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", ".."));

        public class Run
        {
            public int? ExitCode;
            public StringBuilder Output = new StringBuilder();
            public StringBuilder Errors = new StringBuilder();
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>%ALLUSERSPROFILE% of a folder; a path with no separator after it, as on Windows.</summary>
        public static string AllUsersProfile(string folder)
        {
            return Path.Combine(folder, "ProgramData");
        }

        public static string UsbLogonFile(string folder, string name)
        {
            return AllUsersProfile(folder) + "\\USBLogon\\" + name;
        }

        /// <summary>
        /// Starts program.exe in folder, writes input to it, and waits for its end, or, when until
        /// is given, until it has written that text and a second more, then ends it (ExitCode
        /// stays null).
        /// </summary>
        public static Run Start(string program, string folder, string until, string input, params string[] args)
        {
            var info = new ProcessStartInfo(Path.Combine(Root, "stubs", "run"))
            {
                Arguments = string.Join(" ", new[] { "mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, program + ".exe") }.Concat(args).Select(a => "\"" + a + "\"")),
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            info.EnvironmentVariables["ALLUSERSPROFILE"] = AllUsersProfile(folder);
            var run = new Run();
            using (var process = Process.Start(info))
            {
                var readers = new[] { Read(process.StandardOutput, run.Output, run), Read(process.StandardError, run.Errors, run) };
                if (input != null)
                {
                    process.StandardInput.WriteLine(input);
                }
                var watch = Stopwatch.StartNew();
                while (!process.HasExited && watch.ElapsedMilliseconds < 30000)
                {
                    lock (run)
                    {
                        if (until != null && (run.Output.ToString() + run.Errors).Contains(until)) break;
                    }
                    Thread.Sleep(100);
                }
                if (until != null && !process.HasExited) Thread.Sleep(1000);
                if (process.HasExited)
                {
                    process.WaitForExit();
                    run.ExitCode = process.ExitCode;
                }
                else
                {
                    process.Kill();
                    process.WaitForExit();
                }
                Task.WaitAll(readers);
            }
            return run;
        }

        static Task Read(StreamReader reader, StringBuilder text, Run run)
        {
            return Task.Run(() =>
            {
                int c;
                while ((c = reader.Read()) >= 0)
                {
                    lock (run) text.Append((char)c);
                }
            });
        }
    }
}
