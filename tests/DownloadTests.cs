/*
 * Tests the launcher's download flow end to end against a local HTTP server. The server sends one
 * zip built in memory from a freshly compiled game executable, a block of random data and an entry
 * whose name leads out of the game folder. Each test starts the launcher with version info
 * pointing at that server, clicks the function button and runs frames until a procedure or label
 * changes. It then checks files on disk, saved settings, button titles and the Range header the
 * server last received.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Launcher;
using UnityEngine.UI;
using Xunit;

namespace MILELOR.Tests
{
    public class DownloadTests : LauncherTest
    {
        /// <summary>
        /// Built on first use and shared by every test in the class, so the game is compiled once;
        /// the corrupt-archive test clones it before damaging bytes, leaving this copy intact.
        /// </summary>
        private static readonly Lazy<byte[]> s_Package = new Lazy<byte[]>(() => Zip(Game(), Data()));

        /// <summary>
        /// xUnit creates a new instance per test, so each test gets its own server on its own free
        /// port.
        /// </summary>
        private readonly PackageServer m_Server = new PackageServer(s_Package.Value);

        public override void Dispose()
        {
            base.Dispose();
            m_Server.Dispose();
        }

        /// <summary>
        /// Throws with the current screen dump in the message when the launcher is in any other
        /// procedure, so a mistimed check shows what was on screen.
        /// </summary>
        private ProcedureDownload Download => Procedure as ProcedureDownload ?? throw new Exception(Procedure + Program.Screen());

        private string PackagePath => DownloadFolder + "/OBSAVIA.zip";

        /// <summary>
        /// A small managed game that notes the folder it was started in.
        /// </summary>
        private static byte[] Game()
        {
            // The one-line program writes its working directory into started.txt relative to that
            // directory, which lets the first test see which folder the launcher started it in.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".exe");
            CompilerResults results = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(new CompilerParameters { GenerateExecutable = true, OutputAssembly = path },
                "class Game { static void Main() { System.IO.File.WriteAllText(\"started.txt\", System.IO.Directory.GetCurrentDirectory()); } }");
            Assert.False(results.Errors.HasErrors);
            return File.ReadAllBytes(path);
        }

        private static byte[] Data()
        {
            // The seed gives the same bytes on every run; random data hardly compresses, so at
            // 8192 bytes per 50 ms the server needs about 37 ticks for this part alone (300000 /
            // 8192 ≈ 36.6).
            byte[] data = new byte[300000];
            new Random(1).NextBytes(data);
            return data;
        }

        private static byte[] Zip(byte[] game, byte[] data)
        {
            MemoryStream memory = new MemoryStream();
            using (ZipOutputStream zip = new ZipOutputStream(memory))
            {
                // From the installation folder, the ../outside.txt entry would resolve to
                // Store/OBSAVIA/outside.txt, which the first test asserts is never written.
                zip.PutNextEntry(new ZipEntry("OBSAVIA/"));
                foreach (Tuple<string, byte[]> entry in new[] { Tuple.Create("OBSAVIA/Game.exe", game), Tuple.Create("OBSAVIA/Data/data.bin", data), Tuple.Create("../outside.txt", data) })
                {
                    zip.PutNextEntry(new ZipEntry(entry.Item1));
                    zip.Write(entry.Item2, 0, entry.Item2.Length);
                }
            }
            return memory.ToArray();
        }

        private void StartWithPackage(int versionInternal = 107)
        {
            // The advertised length equals the real package length, so the required-space label
            // and progress fractions match what the server sends.
            Start(Version(versionInternal, m_Server.Url, m_Server.Package.Length));
        }

        /// <summary>
        /// Stops the launcher and starts it again on the same folders and settings.
        /// </summary>
        private void Restart()
        {
            // Only the engine is unloaded; Root keeps its settings, folders and partial download,
            // so the next start sees what the last run left.
            UnityEngine.EngineHost.Unload();
            StartWithPackage();
        }

        private void RunUntilDownloaded()
        {
            // ProcedureLoop marks download and unpack as finished; the byte-for-byte compare also
            // proves that any older or partial file was replaced.
            RunUntil(() => Procedure is ProcedureLoop);
            Frames(2);
            Assert.Equal(m_Server.Package, File.ReadAllBytes(PackagePath));
        }

        [Fact]
        public void TheFunctionButtonDownloadsUnpacksAndStartsTheGame()
        {
            // The install analytics event is checked in console output; the finally block restores
            // the console even when a step fails.
            StringWriter log = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(log);
            try
            {
                StartWithPackage();
                Assert.Equal("所需空间：" + SystemUtility.GetByteLengthString(m_Server.Package.Length), Text("requireSpaceLabel"));

                Click("funcButton");
                RunUntilDownloaded();
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Equal(107, GameEntry.Setting.GetInt(Constant.Setting.DownloadVersion));
            Assert.Equal("1.0.7", GameEntry.Setting.GetString(Constant.Setting.DownloadVersionStr));
            // The in-progress download marker must be back to 0 once the download has finished.
            Assert.Equal(0, GameEntry.Setting.GetInt(Constant.Setting.DownloadingVersion));
            Assert.Contains("TDAnalytics.Track yxdl_install", log.ToString());
            string game = Path.Combine(InstallFolder, "OBSAVIA");
            Assert.Equal(300000, new FileInfo(Path.Combine(game, "Data", "data.bin")).Length);
            Assert.False(File.Exists(Path.Combine(Store, "OBSAVIA", "outside.txt")));
            Assert.Equal(107, GameEntry.Setting.GetInt(Constant.Setting.DecompressVersion));
            Assert.Equal(Path.Combine(game, "Game.exe"), GameEntry.Setting.GetString(Constant.Setting.ExeFile));
            Assert.Equal("开始游戏", Title);
            Assert.Contains("1.0.7", Text("tipText"));

            // The wait needs started.txt to have content, not merely exist; its text equal to the
            // game folder shows the game ran with that folder as working directory.
            Click("funcButton");
            RunUntil(() => File.Exists(Path.Combine(game, "started.txt")) && new FileInfo(Path.Combine(game, "started.txt")).Length > 0);
            Assert.Equal(game, File.ReadAllText(Path.Combine(game, "started.txt")));
        }

        [Fact]
        public void AClickPausesTheDownloadAndTheNextResumesItFromThePartialFile()
        {
            // 8192 bytes every 50 ms keeps the transfer slow enough for the pause click to land
            // before the end.
            m_Server.BytesPerTick = 8192;
            StartWithPackage();
            Click("funcButton");
            RunUntil(() => Download.DownloadSpeed > 0);
            Assert.Equal("暂停下载", Title);
            Assert.StartsWith("正在下载", Text("detailText"));

            Click("funcButton");
            Assert.Equal("继续下载", Title);
            // The title changes within the click's two frames, but the detail text is polled
            // because it may take more frames.
            RunUntil(() => Text("detailText").StartsWith("已暂停下载"));
            long partial = Download.CurrentContentLength;
            Assert.InRange(partial, 1, m_Server.Package.Length - 1);

            // Unthrottled, the server sends the rest in one write; a LastRange starting with
            // bytes= shows the resume asked for a range instead of starting over.
            m_Server.BytesPerTick = 0;
            Click("funcButton");
            RunUntilDownloaded();
            Assert.StartsWith("bytes=", m_Server.LastRange);
        }

        [Fact]
        public void AStartAfterAnUnfinishedDownloadResumesIt()
        {
            m_Server.BytesPerTick = 8192;
            StartWithPackage();
            Click("funcButton");
            RunUntil(() => Download.CurrentContentLength > 0);

            Restart();
            Assert.Equal(EnDownloadState.UnDone, Download.DownloadState);
            Assert.Equal("继续下载", Title);
            Assert.True(Program.Find("progressSlider").activeInHierarchy);
            // The slider shows what was found on disk over the full size; for example, 16384 bytes
            // of a 327680-byte package gives 0.05.
            Assert.Equal((float)GameEntry.BuiltinData.PreDownloadLength / m_Server.Package.Length, Program.Find("progressSlider").GetComponent<Slider>().value);

            m_Server.BytesPerTick = 0;
            Click("funcButton");
            RunUntilDownloaded();
            // The resume must ask from exactly the bytes already on disk, in the open-ended form
            // the server parses.
            Assert.Equal("bytes=" + GameEntry.BuiltinData.PreDownloadLength + "-", m_Server.LastRange);
        }

        [Fact]
        public void AFailedDownloadShowsReconnectAndResumesWhenTheServerIsBack()
        {
            m_Server.BytesPerTick = 8192;
            StartWithPackage();
            Click("funcButton");
            RunUntil(() => Download.CurrentContentLength > 0);

            // Stop aborts the listener and every open response, so the launcher's transfer fails
            // midway.
            m_Server.Stop();
            RunUntil(() => Title == "重新连接");
            Assert.False(Program.Find("progressSlider").activeInHierarchy);
            Assert.True(Program.Find("errorProgressSlider").activeInHierarchy);
            Assert.True(Program.Find("errorProgressSlider").GetComponent<Slider>().value > 0);

            m_Server.BytesPerTick = 0;
            // Start binds a new listener on the same port, so the retry reaches the same URL.
            m_Server.Start();
            Click("funcButton");
            RunUntilDownloaded();
            Assert.NotNull(m_Server.LastRange);
        }

        [Fact]
        public void ANewVersionShowsStartUpdateAndReplacesTheOldDownload()
        {
            StartWithPackage();
            Directory.CreateDirectory(DownloadFolder);
            File.WriteAllText(PackagePath, "old");
            GameEntry.Setting.SetInt(Constant.Setting.DownloadVersion, 106);
            GameEntry.Setting.SetString(Constant.Setting.DownloadVersionStr, "1.0.6");
            GameEntry.Setting.Save();

            Restart();
            Assert.Equal("开始更新", Title);
            Assert.Equal("当前版本:1.0.6", Text("versionText"));
            Assert.Contains("1.0.7", Text("tipText"));

            Click("funcButton");
            // The three-byte "old" file must have been replaced, because RunUntilDownloaded
            // compares the file with the new package.
            RunUntilDownloaded();
        }

        /// <summary>
        /// No archive at all fails while the entries are counted; an archive whose first file has
        /// a damaged block fails while that file is written.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ACorruptArchiveClearsBothStatesAndGoesBackToTheDownload(bool damagedFile)
        {
            m_Server.Package = damagedFile ? (byte[])s_Package.Value.Clone() : new byte[5000];
            if (damagedFile)
            {
                // The game's data starts after its local header's 30 bytes, name and extra field; a
                // first byte of 0xFF names a deflate block type that does not exist.
                int header = (int)new ZipFile(new MemoryStream(s_Package.Value)).GetEntry("OBSAVIA/Game.exe").Offset;
                // For the 16-character name OBSAVIA/Game.exe and an empty extra field, the damaged
                // byte is at header + 46.
                m_Server.Package[header + 30 + BitConverter.ToUInt16(m_Server.Package, header + 26) + BitConverter.ToUInt16(m_Server.Package, header + 28)] = 0xFF;
            }
            StartWithPackage();
            Click("funcButton");

            // Both version settings must be cleared as well, so nothing treats the broken package
            // as downloaded or unpacked.
            RunUntil(() => Procedure is ProcedureDownload && !File.Exists(PackagePath) && Title == "获取游戏");
            Assert.Equal(0, GameEntry.Setting.GetInt(Constant.Setting.DownloadVersion));
            Assert.Equal(0, GameEntry.Setting.GetInt(Constant.Setting.DecompressVersion));
        }

        [Fact]
        public void AnUnpackedVersionWhoseGameIsThereIsNotUnpackedAgain()
        {
            StartWithPackage();
            Click("funcButton");
            RunUntilDownloaded();
            string data = Path.Combine(InstallFolder, "OBSAVIA", "Data", "data.bin");
            File.Delete(data);

            Restart();
            // Even with a data file gone, the launcher goes straight to ProcedureLoop and does not
            // unpack again, because this version is already unpacked and Game.exe is present.
            Assert.IsType<ProcedureLoop>(Procedure);
            Assert.False(File.Exists(data));
            Assert.Equal("开始游戏", Title);
            Assert.Equal("所需空间：" + SystemUtility.GetByteLengthString(m_Server.Package.Length), Text("requireSpaceLabel"));
        }
    }
}
