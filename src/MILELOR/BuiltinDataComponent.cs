/*
 * Keeps the version description parsed from downloaded JSON bytes or a debug text asset, builds
 * the download and installation folder paths from the saved store-path setting, and classifies
 * what an earlier download left on disk. RefreshDownloadState compares the current VersionInternal
 * with the saved DownloadingVersion and DownloadVersion settings and inspects the files. The Clear
 * methods delete folders and reset those settings. Init reads GameEntry.Setting through
 * WriteRegistry, so that component must be assigned first. DownloadFilePath and
 * RefreshDownloadState dereference VersionInfoData, so SetVersionInfo or SetDebugVersionInfo must
 * have succeeded before they are called. Setting changes reach storage only through SaveState or
 * ChangeStoreDirectory.
 */
using GameFramework;
using GameFramework.Event;
using Microsoft.Win32;
using System;
using System.IO;
using System.Text;
using UnityEngine;
using UnityGameFramework.Runtime;
using Utility = GameFramework.Utility;

namespace MILELOR
{
    /// <summary>
    /// Holds the loaded version info and works out the download state. The download and install
    /// folders live under {store path}/OBSAVIA, and their paths are mirrored to HKCU.
    /// </summary>
    public class BuiltinDataComponent : GameFrameworkComponent
    {
        /// <summary>
        /// Path segments joined under StoreDirectory: the prefix folder holds the download folder
        /// and the installation folder side by side.
        /// </summary>
        private readonly string _prefixFolder = "OBSAVIA";
        private readonly string _downloadFolder = "OBSAVIA_Download";
        private readonly string _installationFolder = "OBSAVIA_Installation";
        /// <summary>
        /// Fallback page address that H5URL returns when the loaded version info has none.
        /// </summary>
        public readonly string H5LinkURL = "https://portal.launcher.example/";
        /// <summary>
        /// Subkey under the current user's registry hive where WriteRegistry stores the two folder
        /// paths.
        /// </summary>
        private readonly string _registryKey = @"Software\OBSAVIA\PCLauncherEXE";

        /// <summary>
        /// JSON text that SetDebugVersionInfo parses in place of downloaded version data.
        /// </summary>
        [SerializeField]
        private TextAsset DebugTextAsset;
        /// <summary>
        /// When true, VersionURL returns the debug endpoint.
        /// </summary>
        private readonly bool _debugData;
        public bool EditorDebugData;
        private const string VersionURLRelease1 = "https://cdn.launcher.example/game/download_file/Release/PCLauncherJson/VersionInfo.json";
        private const string VersionURLRelease2 = "https://cdn.launcher.example/game/download_file/Release/PCLauncherJson_ChannelB/VersionInfo.json";
        private const string VersionURLRelease3 = "https://cdn.launcher.example/game/download_file/Release/PCLauncherJson_CPS/VersionInfo.json";
        private const string VersionURLRelease4 = "https://cdn.launcher.example/game/download_file/Release/PCLauncherJson_4399/VersionInfo.json";
        private const string VersionURLRelease5 = "https://cdn.launcher.example/game/download_file/Release/PCLauncherJson_gc/VersionInfo.json";
        private const string VersionURLDebug = "http://192.168.2.157/VersionInfo.json";

        private const string Prefix = "OBSAVIA";

        /// <summary>
        /// Returns VersionURLDebug when _debugData is set, otherwise VersionURLRelease4.
        /// </summary>
        public string VersionURL
        {
            get
            {
                if (_debugData)
                {
                    return VersionURLDebug;
                }
                return VersionURLRelease4;
            }
        }
        /// <summary>
        /// A null VersionInfoData and a null or empty H5URL both fall back to H5LinkURL.
        /// </summary>
        public string H5URL
        {
            get
            {
                if (VersionInfoData != null && !string.IsNullOrEmpty(VersionInfoData.H5URL))
                {
                    return VersionInfoData.H5URL;
                }
                return H5LinkURL;
            }
        }
        public VersionInfo VersionInfoData { get; private set; }

        /// <summary>
        /// Used by StoreDirectory when no StorePath setting is saved; only Init assigns it.
        /// </summary>
        private string _defaultStoreDirectory;
        // 安装包大小
        public long FileLength { get; set; }
        // 已下载大小
        public long PreDownloadLength { get; private set; }

        public void Init()
        {
            // Starts from a fixed drive folder and falls back to the application's data folder
            // when that drive has too little free space.
            _defaultStoreDirectory = "D:/Games";
            long freeSpace = SystemUtility.GetHardDiskFreeSpace(_defaultStoreDirectory);
            Log.Info("Free Space: " + freeSpace + " " + SystemUtility.GetByteLengthString(freeSpace));
            // 3 * 1024 * 1024 is computed as int (3,145,728); the long literal makes the last
            // multiplication long, giving 3,221,225,472 bytes (3 GiB) without int overflow. For
            // example, 2,147,483,648 free bytes falls below it and selects Application.dataPath.
            if (freeSpace < 3 * 1024 * 1024 * 1024L)
            {
                _defaultStoreDirectory = Application.dataPath;
            }
            Log.Info("默认存储路径 " + _defaultStoreDirectory);
            // Both lengths start at zero; RefreshDownloadState later sets PreDownloadLength when
            // it finds a partial file.
            FileLength = 0;
            PreDownloadLength = 0;

            // Writes the folder paths derived from the current StoreDirectory, which may be a
            // saved StorePath rather than the default just chosen.
            WriteRegistry();
        }

        public string StoreDirectory
        {
            get
            {
                // A saved StorePath setting wins over the default chosen in Init;
                // ChangeStoreDirectory is what writes it.
                return GameEntry.Setting.GetString(Constant.Setting.StorePath, _defaultStoreDirectory);
            }
        }

        /// <summary>
        /// GetRegularPath turns backslashes into forward slashes, so this and the other path
        /// properties use '/' separators; WriteRegistry converts them back.
        /// </summary>
        private string DownloadDirectory
        {
            get
            {
                //{存储路径}/OBSAVIA/OBSAVIA_Download
                return Utility.Path.GetRegularPath(Path.Combine(StoreDirectory, _prefixFolder, _downloadFolder));
            }
        }
        /// <summary>
        /// Appends the file name part of VersionInfoData.UpdateUrl to DownloadDirectory, so it
        /// fails with a null reference if no version info has been set.
        /// </summary>
        public string DownloadFilePath
        {
            get
            {
                //{存储路径}/OBSAVIA/OBSAVIA_Download/OBSAVIA.1.0.7-1.exe
                return Utility.Path.GetRegularPath(Path.Combine(DownloadDirectory, Path.GetFileName(VersionInfoData.UpdateUrl)));
            }
        }

        /// <summary>
        /// Recomputed from StoreDirectory on every read, so it follows a store path change at once.
        /// </summary>
        public string InstallationDirectory
        {
            get
            {
                //{存储路径}/OBSAVIA/OBSAVIA_Installation
                return Utility.Path.GetRegularPath(Path.Combine(StoreDirectory, _prefixFolder, _installationFolder));
            }
        }

        /// <summary>
        /// A failed parse logs an error and keeps the previous VersionInfoData.
        /// </summary>
        public void SetDebugVersionInfo()
        {
            VersionInfo versionInfoData = Utility.Json.ToObject<VersionInfo>(DebugTextAsset.text);
            if (versionInfoData == null)
            {
                Log.Error("解析 EditorDebugData VersionInfo 失败");
                return;
            }
            Log.Info(versionInfoData);
            VersionInfoData = versionInfoData;
        }

        public void SetVersionInfo(byte[] versionInfoBytes)
        {
            // The JSON is read as UTF-8 on every machine, with a leading byte-order mark dropped.
            // If parsing fails, the previous VersionInfoData is kept.
            VersionInfo versionInfoData = Utility.Json.ToObject<VersionInfo>(Encoding.UTF8.GetString(versionInfoBytes).TrimStart('\uFEFF'));
            if (versionInfoData == null)
            {
                Log.Error("Parse VersionInfo failure.");
                return;
            }

            Log.Info(versionInfoData);
            VersionInfoData = versionInfoData;
        }

        /// <summary>
        /// Checks run in a fixed order: an in-progress download recorded in DownloadingVersion
        /// takes precedence, then the completed DownloadVersion, then the file on disk. With
        /// VersionInternal 107, for example: DownloadingVersion 107 with an existing partial file
        /// gives UnDone, and DownloadingVersion 105 gives DownloadingExpired. With
        /// DownloadingVersion 0: DownloadVersion 0 gives Empty, 105 gives Expired, and 107 with an
        /// openable file gives Done.
        /// </summary>
        public EnDownloadState RefreshDownloadState()
        {
            EnDownloadState downloadState;
            int curVersion = VersionInfoData.VersionInternal;
            // A value of 0 means nothing is recorded, which the branches below test with > 0 and
            // == 0.
            int downloadingStateVersion = GameEntry.Setting.GetInt(Constant.Setting.DownloadingVersion);

            int downloadStateVersion = GameEntry.Setting.GetInt(Constant.Setting.DownloadVersion);
            string filePath = DownloadFilePath;
            if (downloadingStateVersion > 0)
            {
                if (downloadingStateVersion == curVersion)
                {
                    // A partial download sits next to the final path with '.download' appended.
                    string tempFilePath = Utility.Text.Format("{0}.download", filePath);
                    if (File.Exists(tempFilePath))
                    {
                        try
                        {
                            // File.Open with only a mode asks for read-write access and no
                            // sharing. A file held by another process or not writable therefore
                            // throws and is reported as FileAccessDenied rather than UnDone.
                            using (FileStream fs = File.Open(tempFilePath, FileMode.Open))
                            {
                                Log.Info("下载未完成 " + tempFilePath);
                                downloadState = EnDownloadState.UnDone;
                                // Only this branch updates PreDownloadLength; every other outcome
                                // leaves the earlier value in place.
                                PreDownloadLength = fs.Length;
                            }
                        }
                        catch (Exception e)
                        {
                            Log.Error("读取文件出错 " + e.Message);
                            downloadState = EnDownloadState.FileAccessDenied;
                        }
                    }
                    else
                    {
                        Log.Info("下载文件失效，重新下载 " + tempFilePath);
                        downloadState = EnDownloadState.FileInvalid;
                    }
                }
                else
                {
                    Log.Info(Utility.Text.Format("下载中文件版本过期，需重新下载 {0}->{1}", downloadingStateVersion, curVersion));
                    downloadState = EnDownloadState.DownloadingExpired;
                }
            }
            else if (downloadStateVersion == 0)
            {
                Log.Info("未记录已下载版本，重新下载 DownloadVersion=0");
                downloadState = EnDownloadState.Empty;
            }
            else if (downloadStateVersion != curVersion)
            {
                Log.Info(Utility.Text.Format("下载版本已过期，重新下载 {0}->{1}", downloadStateVersion, curVersion));
                downloadState = EnDownloadState.Expired;
            }
            else if (!File.Exists(filePath))
            {
                Log.Info("下载文件失效，重新下载");
                downloadState = EnDownloadState.FileInvalid;
            }
            else
            {
                try
                {
                    // Uses the same exclusive open as the partial-file check; success means the
                    // finished file is usable.
                    using (FileStream fs = File.Open(filePath, FileMode.Open))
                    {
                        Log.Info("下载文件有效，进入解压流程 " + filePath);
                        downloadState = EnDownloadState.Done;
                    }
                }
                catch (Exception e)
                {
                    Log.Error("读取文件出错 " + e.Message);
                    downloadState = EnDownloadState.FileAccessDenied;
                }
            }
            Log.Info(Utility.Text.Format("下载状态 {0}", downloadState));
            return downloadState;
        }

        /// <summary>
        /// 清除下载文件及下载状态
        /// </summary>
        /// <returns></returns>
        public bool ClearDownloadState()
        {
            // The settings are reset even when deleting the folder fails; the failure shows only
            // in the false result and a DirectoryErrorEvent. Nothing is saved here, so the reset
            // is lost unless SaveState or another Save follows.
            Log.Info("清除下载文件及状态");
            bool result = true;

            string downloadDirectory = DownloadDirectory;
            if (Directory.Exists(downloadDirectory))
            {
                Log.Info("删除前次下载目录 " + downloadDirectory);
                try
                {
                    // The recursive delete removes the partial file and the finished file
                    // together.
                    Directory.Delete(downloadDirectory, true);
                }
                catch (Exception e) 
                {
                    result = false;
                    Log.Warning("删除下载文件异常 " + e.Message);
                    GameEntry.Event.Fire(this, DirectoryErrorEvent.Create());
                }
            }
            GameEntry.Setting.SetInt(Constant.Setting.DownloadVersion, 0);
            GameEntry.Setting.SetString(Constant.Setting.DownloadVersionStr, string.Empty);
            GameEntry.Setting.SetInt(Constant.Setting.DownloadingVersion, 0);
            return result;
        }

        public void ChangeStoreDirectory(string path)
        {
            // Both clears run while StorePath still holds the old location, so they remove the old
            // folders; their results are ignored.
            ClearDownloadState();
            ClearDecompressState();

            // Must be set before WriteRegistry, which builds its paths from StoreDirectory.
            GameEntry.Setting.SetString(Constant.Setting.StorePath, path);
            WriteRegistry();
            // Persists the new path together with the version resets made by the two clears.
            GameEntry.Setting.Save();
        }

        /// <summary>
        /// 创建下载目录
        /// </summary>
        /// <returns></returns>
        public bool CheckDownloadDirectory()
        {
            // Directory.CreateDirectory also creates any missing prefix folder and store path
            // above it; a failure returns false and fires DirectoryErrorEvent.
            bool result = true;
            string downloadDirectory = DownloadDirectory;
            if (!Directory.Exists(downloadDirectory))
            {
                try
                {
                    Log.Info("创建下载目录 " + downloadDirectory);
                    Directory.CreateDirectory(downloadDirectory);
                }
                catch (Exception e)
                {
                    result = false;
                    Log.Warning("创建下载目录异常 " + e.Message);
                    GameEntry.Event.Fire(this, DirectoryErrorEvent.Create());
                }
            }
            return result;
        }

        /// <summary>
        /// 清除解压目列表
        /// </summary>
        /// <returns></returns>
        public bool ClearDecompressState()
        {
            bool result = true;
            var decompressDirectory = InstallationDirectory;
            if (Directory.Exists(decompressDirectory))
            {
                Log.Info("删除前次解压目录 " + decompressDirectory);
                try
                {
                    Directory.Delete(decompressDirectory, true);
                }
                catch (Exception e)
                {
                    result = false;
                    Log.Info("删除解压目录异常 " + e.Message);
                    GameEntry.Event.Fire(this, DirectoryErrorEvent.Create());
                }
            }
            // DecompressVersion is reset even if the delete failed, as in ClearDownloadState.
            GameEntry.Setting.SetInt(Constant.Setting.DecompressVersion, 0);
            return result;
        }

        /// <summary>
        /// Writes pending setting changes, such as the resets from the Clear methods, to storage.
        /// </summary>
        public void SaveState()
        {
            GameEntry.Setting.Save();
        }

        #region 注册表
        /// <summary>
        /// Called from Init and ChangeStoreDirectory; an exception is logged and rethrown, so it
        /// reaches those callers.
        /// </summary>
        private void WriteRegistry()
        {
            RegistryKey currentUser = Registry.CurrentUser;
            RegistryKey software = null;
            try
            {
                // OpenSubKey with writable set to true returns null when the key is absent, which
                // leads to CreateSubKey.
                software = currentUser.OpenSubKey(_registryKey, true);//获得目标软件节点
                if (software == null)
                {
                    software = currentUser.CreateSubKey(_registryKey);      //否则，创建该节点
                    if (software == null)
                    {
                        Log.Error("创建注册表失败");
                        return;
                    }
                }
                // For example, "D:/Games/OBSAVIA/OBSAVIA_Download" is stored as
                // "D:\Games\OBSAVIA\OBSAVIA_Download".
                var value = DownloadDirectory.Replace('/', '\\');
                software.SetValue("DownloadDirectory", value);
                value = InstallationDirectory.Replace('/', '\\');
                software.SetValue("InstallationDirectory", value);
                return;
            }
            catch(Exception e)
            {
                Log.Error("写入注册文件异常 " + e.Message);
                throw;
            }
            finally
            {
                //关闭节点
                currentUser.Close();
                // software is still null if an exception came before it was assigned or if
                // creation returned null, hence the null-conditional close.
                software?.Close();
            }
        }
        #endregion
    }
}
