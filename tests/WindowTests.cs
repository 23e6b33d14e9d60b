/*
 * Runs the launcher as its own mono process, with a debug version file and HOME set to the test
 * folder. It waits for the output to report the first-download button state, then writes three
 * command names to standard input. It checks the captured log for the minimize, drag and quit
 * lines. Output arrives on another thread and is gathered under a lock.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

namespace MILELOR.Tests
{
    public class WindowTests : LauncherTest
    {
        /// <summary>
        /// Runs the start command and types the window's buttons once the main window is up.
        /// </summary>
        [Fact]
        public void CollapseMinimizesTheWindowTheDragAreaDragsItAndCloseQuits()
        {
            string versionInfo = Path.Combine(Root, "VersionInfo.json");
            File.WriteAllText(versionInfo, Newtonsoft.Json.JsonConvert.SerializeObject(Version()));
            ProcessStartInfo startInfo = new ProcessStartInfo("mono", "Launcher.exe \"" + versionInfo + "\"")
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            // The settings and the registry go to the test's own folder.
            startInfo.EnvironmentVariables["HOME"] = Root;
            StringBuilder output = new StringBuilder();
            using (Process launcher = Process.Start(startInfo))
            {
                launcher.OutputDataReceived += (sender, e) =>
                {
                    lock (output)
                    {
                        output.AppendLine(e.Data);
                    }
                };
                launcher.BeginOutputReadLine();
                // The commands are sent only after this state appears, or after 30 s regardless.
                for (Stopwatch watch = Stopwatch.StartNew(); !Output(output).Contains("SetButtonState GetGame") && watch.Elapsed.TotalSeconds < 30; Thread.Sleep(50))
                {
                }

                launcher.StandardInput.WriteLine("collapseButton");
                launcher.StandardInput.WriteLine("dragArea");
                // Close is sent last, since it ends the process, which the wait below expects.
                launcher.StandardInput.WriteLine("closeButton");
                launcher.StandardInput.Flush();
                // On timeout, the captured output becomes the failure message.
                Assert.True(launcher.WaitForExit(30000), Output(output));
            }

            string log = Output(output);
            Assert.Contains("user32: ShowWindow(0x10010, 2) -> 1, style 0x300b0000 minimized", log);
            Assert.Contains("user32: SendMessage(0x10010, 0x00a1, 2, 0) -> 0, window drag", log);
            Assert.Contains("Application.Quit", log);
        }

        private static string Output(StringBuilder output)
        {
            // The same lock as the output handler, which appends from another thread.
            lock (output)
            {
                return output.ToString();
            }
        }
    }
}
