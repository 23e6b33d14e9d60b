/*
 * Sets up the shared fixture for the launcher tests. Each instance points the engine's data and
 * persistent paths at a fresh temporary folder and starts the launcher through Program, with
 * optional version info written as a JSON file. Tests drive it by running engine frames, issuing
 * named commands and reading labels by object name. The collection below runs its members one at a
 * time, since they share static engine state. PackageServer is the HTTP side: a loopback listener
 * that serves one byte array, honours an open-ended Range header, and can throttle, stop and
 * restart on one fixed port.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using Launcher;
using MILELOR;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using Xunit;

namespace MILELOR.Tests
{
    /// <summary>
    /// Each test gets its own data and settings folders and starts the launcher as the Program
    /// does; the engine is unloaded afterwards.
    /// </summary>
    [Collection("Launcher")]
    public abstract class LauncherTest : IDisposable
    {
        /// <summary>
        /// A new GUID per instance, so no test sees another's files.
        /// </summary>
        protected readonly string Root = Path.Combine(Path.GetTempPath(), "launcher-tests", Guid.NewGuid().ToString("N"));

        protected LauncherTest()
        {
            // Forward slashes, matching the "/" joins used for Store and the folders below.
            Application.dataPath = Path.Combine(Root, "data").Replace('\\', '/');
            Application.persistentDataPath = Path.Combine(Root, "persistent");
            Directory.CreateDirectory(Application.dataPath);
        }

        public virtual void Dispose()
        {
            EngineHost.Unload();
            Directory.Delete(Root, true);
        }

        protected string Store => Application.dataPath;

        protected string DownloadFolder => Store + "/OBSAVIA/OBSAVIA_Download";

        protected string InstallFolder => Store + "/OBSAVIA/OBSAVIA_Installation";

        protected static VersionInfo Version(int versionInternal = 107, string url = "http://127.0.0.1:1/OBSAVIA.zip", int length = 5000)
        {
            // The public version is "1.0." plus the internal number minus 100: 107 gives 1.0.7 and
            // 112 gives 1.0.12. The default length of 5000 bytes is shown as 4.88KB (5000 / 1024).
            return new VersionInfo { VersionPublic = "1.0." + (versionInternal - 100), VersionInternal = versionInternal, UpdateUrl = url, GamePackageLength = length, StartExe = "Game" };
        }

        /// <summary>
        /// Starts the launcher, with the version info as its debug data when given, and runs
        /// frames until the version check is over.
        /// </summary>
        protected void Start(VersionInfo versionInfo)
        {
            string path = null;
            // With null, no file is written and Program.Start gets null, so the launcher has no
            // debug data and checks its version over the network.
            if (versionInfo != null)
            {
                path = Path.Combine(Root, "VersionInfo.json");
                File.WriteAllText(path, JsonConvert.SerializeObject(versionInfo));
            }
            Program.Start(path);
            // Four frames of 0.05 s are what the launcher is given to finish the version check.
            Frames(4);
        }

        protected static void Frames(int count, float deltaTime = 0.05f)
        {
            for (int i = 0; i < count; i++)
            {
                // deltaTime is the frame time fed to the engine, so timed launcher logic advances
                // by it and not by the wall clock, as the retry test relies on.
                EngineHost.RunFrame(deltaTime);
            }
        }

        /// <summary>
        /// Runs frames that take no frame time, so that replies from other threads arrive.
        /// </summary>
        protected static void Wait(double seconds)
        {
            // Sleeping 10 ms between zero-time frames lets wall-clock time pass for other threads
            // while frame time stands still.
            for (Stopwatch watch = Stopwatch.StartNew(); watch.Elapsed.TotalSeconds < seconds; Thread.Sleep(10))
            {
                EngineHost.RunFrame(0f);
            }
        }

        protected static void RunUntil(Func<bool> done, int seconds = 30)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // done is checked before the first frame, so a condition that is already true runs no
            // frames; the limit is in wall-clock seconds.
            while (!done())
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                {
                    throw new TimeoutException(Program.Screen());
                }
                EngineHost.RunFrame(0.05f);
                Thread.Sleep(10);
            }
        }

        protected static string Text(string name)
        {
            return Program.Find(name).GetComponent<TMP_Text>().text;
        }

        protected static string Title => Text("funcButtonTitle");

        protected static void Click(string name)
        {
            // Two frames after the command let the click's handlers and UI updates run before
            // labels are read.
            Program.Command(name);
            Frames(2);
        }

        protected static object Procedure => GameEntry.Procedure.CurrentProcedure;

        /// <summary>
        /// Answers the next folder dialog with the given folder, as a user picking it would.
        /// </summary>
        protected static void PickFolderInNextDialog(string folder)
        {
            // A Windows Forms timer ticks on the UI thread's message loop, which the modal dialog
            // keeps pumping, so the handler runs while the dialog is open.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (sender, e) =>
            {
                System.Windows.Forms.Form form = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().LastOrDefault();
                // Until the last open form has an OK button, the tick returns and tries again 200
                // ms later.
                if (form?.AcceptButton == null)
                {
                    return;
                }
                // Disposed on the first tick that finds the dialog, so it acts only once.
                timer.Dispose();
                // Mono's dialog keeps the folder in a field until OK copies it out.
                object tree = form.Controls.OfType<System.Windows.Forms.TreeView>().First();
                object dialog = tree.GetType().GetField("parentDialog", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(tree);
                typeof(System.Windows.Forms.FolderBrowserDialog).GetField("selectedPath", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(dialog, folder);
                form.AcceptButton.PerformClick();
            };
            timer.Start();
        }
    }

    /// <summary>
    /// Classes in this collection run one at a time; they share the static GameEntry, Application
    /// paths and console.
    /// </summary>
    [CollectionDefinition("Launcher", DisableParallelization = true)]
    public class LauncherCollection
    {
    }

    /// <summary>
    /// Serves one package on 127.0.0.1 with Range requests, slowly when asked, so that a test can
    /// pause, stop and restart it midway.
    /// </summary>
    public sealed class PackageServer : IDisposable
    {
        /// <summary>
        /// Responses still being written, kept so that Stop can abort them; locked because serving
        /// threads add to the list.
        /// </summary>
        private readonly System.Collections.Generic.List<HttpListenerResponse> m_Responses = new System.Collections.Generic.List<HttpListenerResponse>();
        private HttpListener m_Listener;

        public PackageServer(byte[] package, int bytesPerTick = 0)
        {
            Package = package;
            BytesPerTick = bytesPerTick;
            // Picked once, so Start after Stop listens on the same URL again.
            Port = FreePort();
            Start();
        }

        public byte[] Package { get; set; }

        public int BytesPerTick { get; set; }

        public int Port { get; }

        public string Url => "http://127.0.0.1:" + Port + "/OBSAVIA.zip";

        public string LastRange { get; private set; }

        public void Start()
        {
            m_Listener = new HttpListener();
            m_Listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            m_Listener.Start();
            // The thread keeps its own listener, so after Stop and a new Start the old loop ends
            // on the aborted listener instead of serving from the new one.
            HttpListener listener = m_Listener;
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        // GetContext throws once the listener is aborted; the catch lets the loop
                        // read IsListening again and end.
                        Serve(listener.GetContext());
                    }
                    catch (Exception)
                    {
                    }
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Stops listening and drops the downloads in flight.
        /// </summary>
        public void Stop()
        {
            m_Listener.Abort();
            lock (m_Responses)
            {
                m_Responses.ForEach(response => response.Abort());
                m_Responses.Clear();
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void Serve(HttpListenerContext context)
        {
            string range = context.Request.Headers["Range"];
            LastRange = range;
            // Only the open-ended form is read: "bytes=16384-" loses the prefix and trailing dash
            // and becomes 16384; without a header the transfer starts at 0.
            int at = range == null ? 0 : int.Parse(range.Substring("bytes=".Length).TrimEnd('-'));
            context.Response.StatusCode = range == null ? 200 : 206;
            context.Response.ContentLength64 = Package.Length - at;
            lock (m_Responses)
            {
                m_Responses.Add(context.Response);
            }
            new Thread(() =>
            {
                try
                {
                    while (at < Package.Length)
                    {
                        // BytesPerTick and Package are read on every pass, so a test that sets the
                        // throttle to 0 midway gets the rest in one write.
                        int count = BytesPerTick > 0 ? Math.Min(BytesPerTick, Package.Length - at) : Package.Length - at;
                        context.Response.OutputStream.Write(Package, at, count);
                        context.Response.OutputStream.Flush();
                        at += count;
                        Thread.Sleep(BytesPerTick > 0 ? 50 : 0);
                    }
                    context.Response.Close();
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
        }

        private static int FreePort()
        {
            // Port 0 lets the OS pick a free loopback port, which is released at once for the
            // HttpListener to bind.
            System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
