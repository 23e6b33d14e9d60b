/*
 * Tests how the launcher starts: which components and UI groups exist, and which folders it writes
 * to the registry. Further tests cover how a failed version check is shown and retried, and how
 * debug version info sets the first screen. Others check how picking a new store folder clears the
 * old one, and how an uncreatable download folder leads to the error procedure. Each test starts
 * through the base fixture and then reads labels, settings and registry values.
 */
using System.IO;
using System.Linq;
using System.Text;
using Launcher;
using Microsoft.Win32;
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;
using Xunit;

namespace MILELOR.Tests
{
    public class StartTests : LauncherTest
    {
        [Fact]
        public void StartSetsUpTheComponentsAndOpensTheMainWindowOnTheStoreFolder()
        {
            Start(Version());

            Assert.NotNull(GameEntry.WebRequest);
            Assert.NotNull(GameEntry.WindowsForm);
            Assert.NotNull(GameEntry.Data);
            // D: has no space here, so the store folder is the data folder.
            Assert.Equal(Store, GameEntry.BuiltinData.StoreDirectory);
            // Registry values use backslashes, so the slash-joined fixture paths are converted
            // before comparing.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\OBSAVIA\PCLauncherEXE"))
            {
                Assert.Equal(DownloadFolder.Replace('/', '\\'), key.GetValue("DownloadDirectory"));
                Assert.Equal(InstallFolder.Replace('/', '\\'), key.GetValue("InstallationDirectory"));
            }
            // There must be exactly two UI groups, with canvas sorting orders 100 and 200.
            Assert.Equal(new[] { 100, 200 }, EngineHost.AllObjects.Where(go => go.name.StartsWith("UI Group")).Select(go => go.GetComponent<Canvas>().sortingOrder).OrderBy(order => order));
            Assert.Equal(Store, Text("pathLabel"));
            Assert.Contains(SystemUtility.GetByteLengthString(SystemUtility.GetHardDiskFreeSpace(Store)), Text("emptySpaceLabel"));
        }

        [Fact]
        public void AFailedVersionCheckShowsTheNetworkErrorAndRetriesEveryFiveSeconds()
        {
            Start(null);
            // With no network the request fails at once; frames that take no time let it arrive.
            Wait(3);

            // The failure is shown when the retry goes out, after more than 5 seconds of frames.
            Frames(5, 1f);
            // After 5 s of frame time, a zero-time frame still shows the check in progress. One
            // more 1 s frame reaches 6 s, past the 5 s retry, and the next frame shows the network
            // error.
            Frames(1, 0f);
            Assert.Equal("检查更新中", Title);
            Frames(1, 1f);
            Frames(1, 0f);
            Assert.Equal("网络错误", Title);
            Assert.Contains("请检查网络链接！", Text("tipText"));
            Assert.IsType<ProcedureCheckVersion>(Procedure);

            // A reply for the release address, once the retry has failed too, is taken as the
            // version info.
            Wait(2);
            byte[] reply = Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(Version(108)));
            // The reply is fired as a success event for the release URL, with the current
            // procedure as user data; version 108 is then stored and the launcher moves on to
            // download.
            GameEntry.Event.Fire(this, WebRequestSuccessEventArgs.Create(GameEntry.BuiltinData.VersionURL, reply, Procedure));
            Frames(3);
            Assert.Equal(108, GameEntry.BuiltinData.VersionInfoData.VersionInternal);
            Assert.IsType<ProcedureDownload>(Procedure);
        }

        [Fact]
        public void DebugDataIsTheVersionInfoAndTheButtonReadsTheDownloadState()
        {
            Start(Version(112));

            Assert.Equal("1.0.12", GameEntry.BuiltinData.VersionInfoData.VersionPublic);
            Assert.Equal(112, GameEntry.BuiltinData.VersionInfoData.VersionInternal);
            Assert.IsType<ProcedureDownload>(Procedure);
            Assert.Equal("获取游戏", Title);
            // With no download state the title is the first-download text; the 5000-byte default
            // appears as 4.88KB.
            Assert.Equal("所需空间：4.88KB", Text("requireSpaceLabel"));
        }

        [Fact]
        public void ThePathButtonMovesTheStoreFolderAndClearsTheOldOne()
        {
            Start(Version());
            Directory.CreateDirectory(DownloadFolder);
            Directory.CreateDirectory(InstallFolder);
            // A nonzero decompress version and both folders stand for an earlier install that the
            // move must clear.
            GameEntry.Setting.SetInt(Constant.Setting.DecompressVersion, 107);
            string newStore = Path.Combine(Root, "games");
            Directory.CreateDirectory(newStore);
            // A package larger than the free space turns the label to the warning.
            GameEntry.BuiltinData.FileLength = long.MaxValue;

            // Armed before the click, because the click opens the modal dialog, which stays open
            // until the timer fills in the folder.
            PickFolderInNextDialog(newStore);
            Click("pathButton");

            Assert.Equal(newStore, GameEntry.Setting.GetString(Constant.Setting.StorePath));
            Assert.False(Directory.Exists(DownloadFolder));
            Assert.False(Directory.Exists(InstallFolder));
            Assert.Equal(0, GameEntry.Setting.GetInt(Constant.Setting.DecompressVersion));
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\OBSAVIA\PCLauncherEXE"))
            {
                Assert.Equal((newStore + "/OBSAVIA/OBSAVIA_Download").Replace('/', '\\'), key.GetValue("DownloadDirectory"));
            }
            Assert.Equal(newStore, Text("pathLabel"));
            // With the length at long.MaxValue, the free-space label carries F77272 and the
            // no-space label becomes active.
            Assert.Contains("F77272", Text("emptySpaceLabel"));
            Assert.True(Program.Find("noSpaceLabel").activeSelf);
        }

        [Fact]
        public void ADownloadFolderThatCannotBeCreatedShowsTheErrorState()
        {
            Start(Version());
            string blocker = Path.Combine(Root, "blocker");
            // A plain file sits where the store folder should be, so the download folder beneath
            // it cannot be created when the button is clicked.
            File.WriteAllText(blocker, string.Empty);
            GameEntry.Setting.SetString(Constant.Setting.StorePath, blocker);

            Click("funcButton");

            Assert.Equal("错误", Title);
            Assert.Contains("请尝试使用管理员权限打开软件", Text("tipText"));
            Assert.False(Program.Find("funcButton").GetComponent<Button>().interactable);
            Assert.IsType<ProcedureError>(Procedure);
        }
    }
}
