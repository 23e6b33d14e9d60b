/*
 * Unpacks the downloaded archive into the installation directory on a worker thread and shows
 * progress in an interface form, unless the saved decompress record shows that this version is
 * already unpacked and its executable is still on disk. OnEnter checks that record, clears old
 * state, resets the counters, starts the thread and opens the form. The worker thread writes the
 * counters, the executable path and the complete and _isDecompressError flags. OnUpdate polls
 * these each frame and works out the speed every two seconds. It then either saves the record and
 * moves to ProcedureLoop, or clears both states and goes back to ProcedureDownload.
 */
using GameFramework.Event;
using GameFramework.Procedure;
using UnityEngine;
using UnityGameFramework.Runtime;
using GameFramework;
using System;
using System.IO;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using System.Text;
namespace MILELOR
{
    /// <summary>
    /// 解压流程：将下载的压缩包解压到安装目录
    /// </summary>
    public class ProcedureDecompress : ProcedureBase
    {
        private enum DecompressCheckState
        {
            //继续检查
            Continue,
            //解压完成
            Done
        }



        /// <summary>
        /// Done only when OnEnter skips unpacking; OnLeave then leaves the subscriptions and the
        /// form alone, since none were set up.
        /// </summary>
        private DecompressCheckState checkState;
        /// <summary>
        /// 解压是否完成
        /// </summary>
        private bool complete;
        private UIForm uiForm;
        private int currentVersion;
        private string downloadFilePath;
        private string installationDirectory;
        private string exeFilePath;
        /// <summary>
        /// Totals from the first pass over the archive in CountDecompressLength. The count covers
        /// file entries only, while TotalZipFileLength adds up the size of every entry.
        /// </summary>
        public long TotalZipFileNum
        {
            get; private set;
        }
        public long TotalZipFileLength
        {
            get; private set;
        }

        /// <summary>
        /// Advanced by WriteFile on the worker thread: the file count after each whole file, the
        /// byte count after each block.
        /// </summary>
        public long DecompressFileNum
        {
            get; private set;
        }

        public long DecompressLength
        {
            get; private set;
        }

        public float DecompressSpeed
        {
            get;
            private set;
        }

        private const float checkInterval = 2f;
        private float elapseTime;
        // The part of elapseTime that the head start in OnEnter adds and that did not pass.
        private float elapseHeadStart;
        /// <summary>
        /// DecompressLength at the previous speed check, so each check measures only the bytes
        /// written since then.
        /// </summary>
        private long checkLength;
        private bool _isDecompressError;

        protected override void OnEnter(GameFramework.Fsm.IFsm<IProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);
            //检查是否已经解压过，需要在ClearDownloadState和ClearDecompressState函数之前
            currentVersion = GameEntry.BuiltinData.VersionInfoData.VersionInternal;
            downloadFilePath = GameEntry.BuiltinData.DownloadFilePath;

            int decompressVersion = GameEntry.Setting.GetInt(Constant.Setting.DecompressVersion, 0);
            string exeFile = GameEntry.Setting.GetString(Constant.Setting.ExeFile, String.Empty);
            checkState = DecompressCheckState.Continue;

            // Unpacking is skipped only when a record exists, matches the current internal
            // version, and its saved executable still exists. An empty saved path fails
            // File.Exists, so a record without an executable is unpacked again.
            if (decompressVersion > 0)
            {
                if (decompressVersion == currentVersion)
                {
                    if (File.Exists(exeFile))
                    {
                        Log.Info("解压已完成，无需重复解压");
                        // checkState is set before the change of procedure so that OnLeave, which
                        // checks it, skips the unsubscribes and form close for things this path
                        // never set up.
                        checkState = DecompressCheckState.Done;
                        //进入游戏逻辑处理流程
                        ChangeState<ProcedureLoop>(procedureOwner);
                        return;
                    }
                    else
                    {
                        Log.Info("解压文件丢失，重新解压");
                    }
                }
                else
                {
                    Log.Info("解压文件版本过期，重新解压");
                }
            }
            else
            {
                Log.Info("无解压记录");
            }

            // When ClearDecompressState returns false, the procedure goes to ProcedureError before
            // any thread starts.
            if (!GameEntry.BuiltinData.ClearDecompressState())
            {
                ChangeState<ProcedureError>(procedureOwner);
                return;
            }

            //重置用户设置 解压状态，为解压没有记录
            GameEntry.BuiltinData.SaveState();

            //设置状态 开始解压
            Log.Info("开始解压文件 " + downloadFilePath);
            complete = false;
            uiForm = null;
            TotalZipFileNum = 0;
            TotalZipFileLength = 0;
            DecompressFileNum = 0;
            DecompressLength = 0;
            exeFilePath = string.Empty;
            // Gives the first speed check a head start: with a 2 s interval, elapseTime starts at
            // 1.5, so the first check comes after about 0.5 s. Subtracting elapseHeadStart keeps
            // that first divisor to the time that really passed.
            elapseTime = checkInterval - 0.5f;
            elapseHeadStart = elapseTime;
            checkLength = 0;
            DecompressSpeed = 0f;
            _isDecompressError = false;
            installationDirectory = GameEntry.BuiltinData.InstallationDirectory;

            //开启解压线程
            Thread decompressThread = new Thread(Decompress);
            // Decompress runs off the main thread and shares only the fields above with OnUpdate;
            // the procedure never waits for the thread to end.
            decompressThread.Start();
            //弹出解压界面
            GameEntry.Event.Subscribe(OpenUIFormSuccessEventArgs.EventId, OnOpenUIFormSuccess);
            GameEntry.Event.Subscribe(OpenUIFormFailureEventArgs.EventId, OnOpenUIFormFailure);

            //打开界面
            UIExtension.OpenUIForm(GameEntry.UI, EnumUIForm.UIDecompressForm, this);

            GameEntry.Event.Fire(this, StartDecompressEvent.Create());

            GameEntry.TDAnalyticsSDK.TrackStr("yxdl_install");
        }

        protected override void OnUpdate(GameFramework.Fsm.IFsm<IProcedureManager> procedureOwner, float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(procedureOwner, elapseSeconds, realElapseSeconds);
            elapseTime += elapseSeconds;
            if (elapseTime >= checkInterval)
            {
                // Example: 4,000,000 bytes written since the last check, with elapseTime 2.02 and
                // head start 1.5, give 4,000,000 / 0.52, about 7.7 million bytes per second. Later
                // checks divide by the whole interval, since both timers are reset here.
                DecompressSpeed = (DecompressLength - checkLength) / (elapseTime - elapseHeadStart);
                elapseTime = 0f;
                elapseHeadStart = 0f;
                checkLength = DecompressLength;
            }

            // When both flags are set, the error path wins and no decompress record is saved.
            if (_isDecompressError)
            {
                Log.Info("解压文件异常，重新下载");
                GameEntry.BuiltinData.ClearDecompressState();
                GameEntry.BuiltinData.ClearDownloadState();
                ChangeState<ProcedureDownload>(procedureOwner);
                return;
            }

            if (complete)
            {
                Log.Info("全部解压完成");
                // This record is what the check in OnEnter reads on the next entry. An empty
                // exeFilePath is saved as it is, so that check unpacks again next time.
                GameEntry.Setting.SetInt(Constant.Setting.DecompressVersion, currentVersion);
                GameEntry.Setting.SetString(Constant.Setting.ExeFile, exeFilePath);
                GameEntry.Setting.Save();

                ChangeState<ProcedureLoop>(procedureOwner);
            }
        }

        protected override void OnLeave(GameFramework.Fsm.IFsm<IProcedureManager> procedureOwner, bool isShutdown)
        {
            if (checkState != DecompressCheckState.Done)
            {
                GameEntry.Event.Unsubscribe(OpenUIFormSuccessEventArgs.EventId, OnOpenUIFormSuccess);
                GameEntry.Event.Unsubscribe(OpenUIFormFailureEventArgs.EventId, OnOpenUIFormFailure);
                GameEntry.UI.CloseUIForm(uiForm);
            }
            base.OnLeave(procedureOwner, isShutdown);
        }

        private void OnOpenUIFormSuccess(object sender, GameEventArgs e)
        {
            OpenUIFormSuccessEventArgs ne = (OpenUIFormSuccessEventArgs)e;
            // The form is opened with this procedure as user data, so only its own form is kept
            // for closing in OnLeave.
            if (ne.UserData != this)
            {
                return;
            }

            uiForm = ne.UIForm;
        }

        private void OnOpenUIFormFailure(object sender, GameEventArgs e)
        {
            OpenUIFormFailureEventArgs ne = (OpenUIFormFailureEventArgs)e;
            if (ne.UserData != this)
            {
                return;
            }

            Log.Info("打开UI失败 " + ne.UIFormAssetName + " " + ne.ErrorMessage);
        }

        private void Decompress()
        {
            // Sets the code page SharpZipLib uses to decode entry names; it is a static setting
            // shared by every zip stream in the process.
            ZipConstants.DefaultCodePage = Encoding.GetEncoding("GB2312").CodePage;
            try
            {
                // A first full pass over the archive sets the totals before any file is written,
                // so progress has a denominator from the start. The archive is then opened a
                // second time to extract.
                CountDecompressLength();
                try
                {
                    using (FileStream fileStream = new FileStream(downloadFilePath, FileMode.Open))
                    {
                        try
                        {
                            if (!Directory.Exists(installationDirectory))
                            {
                                Log.Info("创建解压目录 " + installationDirectory);
                                Directory.CreateDirectory(installationDirectory);
                            }
                        }
                        catch (Exception e)
                        {
                            Log.Warning("创建解压目录异常 " + e.Message);
                            throw;
                        }

                        // Resolved once with a trailing separator, so the prefix check below
                        // cannot match a sibling folder whose name merely starts the same way.
                        string installationFullPath = GetFullDirectoryPath(installationDirectory);
                        using (ZipInputStream zipInputStream = new ZipInputStream(fileStream))
                        {
                            ZipEntry zipEntry = null;
                            while ((zipEntry = zipInputStream.GetNextEntry()) != null)
                            {
                                string filePath = Path.Combine(installationDirectory, zipEntry.Name);
                                if (!GetFullDirectoryPath(filePath).StartsWith(installationFullPath, StringComparison.OrdinalIgnoreCase))
                                {
                                    Log.Warning("压缩包条目路径超出解压目录，已跳过 " + zipEntry.Name);
                                    continue;
                                }
                                //创建文件目录
                                if (zipEntry.IsDirectory)
                                {
                                    try
                                    {
                                        if (!Directory.Exists(filePath))
                                        {
                                            Directory.CreateDirectory(filePath);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        Log.Error("创建目录异常 " + filePath + " " + e.Message);
                                        throw;
                                    }

                                    continue;
                                }

                                if (zipEntry.IsFile)
                                {
                                    // An archive need not list a file's folders as entries of
                                    // their own.
                                    Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                                    if (File.Exists(filePath))
                                    {
                                        try
                                        {
                                            File.Delete(filePath);
                                        }
                                        catch (Exception e)
                                        {
                                            Log.Error("删除目标路径上的旧文件异常 " + filePath + " " + e.Message);
                                            throw;
                                        }
                                    }

                                    WriteFile(filePath, zipInputStream, zipEntry);
                                }
                            }
                        }
                    }
                }
                catch (ZipException exception)
                {
                    Log.Error("解压异常 " + exception.Message);
                    throw;
                }
                // Set once every entry is handled. A missing executable is only logged, so
                // OnUpdate still saves the record with an empty path.
                complete = true;

                if (string.IsNullOrEmpty(exeFilePath))
                {
                    Log.Error("未找到执行文件路径 " + GameEntry.BuiltinData.VersionInfoData.StartExe);
                }
            }
            catch (Exception ex)
            {
                Log.Error("解压文件异常 " + ex.Message);
                // Any failure, not only an archive format error, clears both states and starts a
                // new download, so OnUpdate never waits for an unpack that has stopped.
                _isDecompressError = true;
            }
        }

        /// <summary>
        /// Returns the absolute form of a path with exactly one trailing separator; for example,
        /// both C:\Game and C:\Game\ become C:\Game\. File paths get one too, which keeps the
        /// prefix test uniform.
        /// </summary>
        private static string GetFullDirectoryPath(string path)
        {
            string fullPath = Path.GetFullPath(path);
            return fullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        }

        private void CountDecompressLength()
        {
            TotalZipFileNum = 0;
            DecompressFileNum = 0;
            FileStream fileStream = null;
            ZipInputStream zipInputStream = null;
            try
            {
                fileStream = new FileStream(downloadFilePath, FileMode.Open);
                zipInputStream = new ZipInputStream(fileStream);
                // Reads entries until GetNextEntry returns null; only the entry headers are used
                // here.
                while (zipInputStream.GetNextEntry() is{} zipEntry)
                {
                    if (zipEntry.IsFile)
                    {
                        TotalZipFileNum++;
                    }

                    TotalZipFileLength += zipEntry.Size;
                }
                Log.Info($"文件数量:{TotalZipFileNum} 解压后总大小:{TotalZipFileLength}");

            }
            catch (ZipException e)
            {
                Log.Error("解压校验异常 " + e.Message);
                throw;
            }
            catch (Exception e)
            {
                Log.Error("统计压缩文件异常 " + e.Message);
                throw;
            }
            finally
            {
                fileStream?.Dispose();
                zipInputStream?.Dispose();
            }
        }

        private void WriteFile(string filePath, ZipInputStream zipInputStream, ZipEntry zipEntry)
        {
            FileStream fileStream = null;
            try
            {
                fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                //每次读取不超过2048字节
                int length = 0;
                long unflushedLength = 0;
                byte[] bytes = new byte[2048];
                // Copies in blocks of 2048 bytes. DecompressLength grows with each block, so the
                // speed shown by OnUpdate keeps moving while a large file is written.
                while ((length = zipInputStream.Read(bytes, 0, bytes.Length)) > 0)
                {
                    fileStream.Write(bytes, 0, length);

                    unflushedLength += length;
                    DecompressLength += length;
                    // Flushes at a short read or after 1048576 unflushed bytes, which is every 512
                    // full blocks of 2048.
                    if (length < bytes.Length || unflushedLength >= 1048576)
                    {
                        fileStream.Flush();
                        unflushedLength = 0;
                    }
                }

                // A file counts as the executable when its entry name ends in .exe (case compared
                // exactly) and contains StartExe. If several files match, the last one written is
                // kept.
                if (zipEntry.Name.EndsWith(".exe") && zipEntry.Name.Contains(GameEntry.BuiltinData.VersionInfoData.StartExe))
                {
                    exeFilePath = filePath;
                    Log.Info("执行文件路径 " + filePath);
                }

                // Counted only after the whole file is written, so a file that fails is never
                // counted.
                DecompressFileNum++;
            }
            catch (Exception e)
            {
                Log.Info("读文件异常 " + filePath);
                Log.Error(e.Message);
                throw;
            }
            finally
            {
                fileStream?.Dispose();
            }

        }


    }
}
