using GameFramework.Event;
using GameFramework.Procedure;
using UnityGameFramework.Runtime;

namespace MILELOR
{
    /// <summary>
    /// 下载流程：下载安装包，可暂停、继续和断线重连，下载完成后进入解压流程。
    /// </summary>
    public class ProcedureDownload : ProcedureBase
    {
        /// <summary>
        /// Continue means the package still has to be downloaded; Done means the download was
        /// already complete and the procedure left at once.
        /// </summary>
        private enum DownloadCheckState
        {
            //继续下载
            Continue,
            //下载完成
            Done
        }

        private DownloadCheckState checkState;
        private UIForm uiForm;
        /// <summary>
        /// Serial id of the running download; only meaningful while isDownloading is set.
        /// </summary>
        private int downloadSerialId;
        private bool isDownloading;
        private bool complete;
        private bool directoryError;

        /// <summary>
        /// UnDone once a download has been started in this procedure, paused or not.
        /// </summary>
        public EnDownloadState DownloadState
        {
            get; private set;
        }

        /// <summary>
        /// 已下载大小，包括前次未完成的部分
        /// </summary>
        public long CurrentContentLength
        {
            get; private set;
        }

        /// <summary>
        /// 安装包大小
        /// </summary>
        public long TotalContentLength
        {
            get; private set;
        }

        /// <summary>
        /// 下载速度（字节/秒），未在下载时为 0
        /// </summary>
        public float DownloadSpeed
        {
            get; private set;
        }

        protected override void OnEnter(GameFramework.Fsm.IFsm<IProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);
            DownloadState = GameEntry.BuiltinData.RefreshDownloadState();
            checkState = DownloadCheckState.Continue;
            GameEntry.BuiltinData.FileLength = GameEntry.BuiltinData.VersionInfoData.GamePackageLength;
            GameEntry.Event.Fire(this, FileLengthEvent.Create());
            if (DownloadState == EnDownloadState.Done)
            {
                checkState = DownloadCheckState.Done;
                //进入解压流程
                ChangeState<ProcedureDecompress>(procedureOwner);
                return;
            }

            uiForm = null;
            downloadSerialId = 0;
            isDownloading = false;
            complete = false;
            directoryError = false;
            TotalContentLength = GameEntry.BuiltinData.FileLength;
            // An unfinished download shows the part already on disk until it is resumed.
            CurrentContentLength = DownloadState == EnDownloadState.UnDone ? GameEntry.BuiltinData.PreDownloadLength : 0;
            DownloadSpeed = 0f;

            GameEntry.Event.Fire(this, CheckDownloadStateEvent.Create(DownloadState));

            GameEntry.Event.Subscribe(OpenUIFormSuccessEventArgs.EventId, OnOpenUIFormSuccess);
            GameEntry.Event.Subscribe(OpenUIFormFailureEventArgs.EventId, OnOpenUIFormFailure);
            //打开界面
            UIExtension.OpenUIForm(GameEntry.UI, EnumUIForm.UIDownloadForm, this);

            GameEntry.Event.Subscribe(FuncButtonClickEvent.EventId, OnFuncButtonClick);
            GameEntry.Event.Subscribe(DownloadUpdateEventArgs.EventId, OnDownloadUpdate);
            GameEntry.Event.Subscribe(DownloadSuccessEventArgs.EventId, OnDownloadSuccess);
            GameEntry.Event.Subscribe(DownloadFailureEventArgs.EventId, OnDownloadFailure);
        }

        protected override void OnUpdate(GameFramework.Fsm.IFsm<IProcedureManager> procedureOwner, float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(procedureOwner, elapseSeconds, realElapseSeconds);
            if (isDownloading)
            {
                DownloadSpeed = GameEntry.Download.CurrentSpeed;
            }

            // The flags are set by event handlers, which have no procedure owner to change state
            // with.
            if (directoryError)
            {
                ChangeState<ProcedureError>(procedureOwner);
                return;
            }

            if (complete)
            {
                Log.Info("下载完成，进入解压流程");
                ChangeState<ProcedureDecompress>(procedureOwner);
            }
        }

        protected override void OnLeave(GameFramework.Fsm.IFsm<IProcedureManager> procedureOwner, bool isShutdown)
        {
            // On the early Done path nothing was subscribed and no form was opened.
            if (checkState != DownloadCheckState.Done)
            {
                // Only a shutdown can leave while the download runs; the partial file is kept
                // for the next start.
                if (isDownloading)
                {
                    GameEntry.Download.RemoveDownload(downloadSerialId);
                    isDownloading = false;
                }

                GameEntry.Event.Unsubscribe(OpenUIFormSuccessEventArgs.EventId, OnOpenUIFormSuccess);
                GameEntry.Event.Unsubscribe(OpenUIFormFailureEventArgs.EventId, OnOpenUIFormFailure);
                GameEntry.Event.Unsubscribe(FuncButtonClickEvent.EventId, OnFuncButtonClick);
                GameEntry.Event.Unsubscribe(DownloadUpdateEventArgs.EventId, OnDownloadUpdate);
                GameEntry.Event.Unsubscribe(DownloadSuccessEventArgs.EventId, OnDownloadSuccess);
                GameEntry.Event.Unsubscribe(DownloadFailureEventArgs.EventId, OnDownloadFailure);
                if (uiForm != null)
                {
                    GameEntry.UI.CloseUIForm(uiForm);
                    uiForm = null;
                }
            }
            base.OnLeave(procedureOwner, isShutdown);
        }

        private void OnFuncButtonClick(object sender, GameEventArgs e)
        {
            FuncButtonClickEvent ne = (FuncButtonClickEvent)e;
            if (ne == null || complete || directoryError)
            {
                return;
            }

            if (isDownloading)
            {
                PauseDownload();
                return;
            }

            // A locked file is shown as an error and the button is disabled; it is never
            // downloaded over.
            if (DownloadState == EnDownloadState.FileAccessDenied)
            {
                return;
            }

            // 需要重新下载时先清除前次的下载文件及记录
            if (DownloadStateUtility.NeedReDownload(DownloadState))
            {
                if (!GameEntry.BuiltinData.ClearDownloadState())
                {
                    directoryError = true;
                    return;
                }
                CurrentContentLength = 0;
            }

            StartDownload();
        }

        /// <summary>
        /// Starts a new download or resumes one: the download component goes on from the
        /// partial ".download" file that a pause, a failure or an earlier run left.
        /// </summary>
        private void StartDownload()
        {
            if (!GameEntry.BuiltinData.CheckDownloadDirectory())
            {
                directoryError = true;
                return;
            }

            VersionInfo versionInfo = GameEntry.BuiltinData.VersionInfoData;
            // Saved before the download starts, so a launcher closed midway finds the partial
            // file on its next start and resumes it.
            GameEntry.Setting.SetInt(Constant.Setting.DownloadingVersion, versionInfo.VersionInternal);
            GameEntry.Setting.Save();

            string downloadFilePath = GameEntry.BuiltinData.DownloadFilePath;
            Log.Info("开始下载 {0} -> {1}", versionInfo.UpdateUrl, downloadFilePath);
            downloadSerialId = GameEntry.Download.AddDownload(downloadFilePath, versionInfo.UpdateUrl, this);
            isDownloading = true;
            DownloadState = EnDownloadState.UnDone;
            GameEntry.Event.Fire(this, ResumeDownloadEvent.Create(downloadSerialId));
        }

        private void PauseDownload()
        {
            Log.Info("暂停下载");
            // The partial file stays on disk; the next click resumes from it.
            GameEntry.Download.RemoveDownload(downloadSerialId);
            isDownloading = false;
            DownloadSpeed = 0f;
            GameEntry.Event.Fire(this, PauseDownloadEvent.Create(downloadSerialId));
        }

        private bool IsCurrentDownload(int serialId, object userData)
        {
            // Events of a paused download can still be queued; only the running one counts.
            return isDownloading && userData == this && serialId == downloadSerialId;
        }

        private void OnDownloadUpdate(object sender, GameEventArgs e)
        {
            DownloadUpdateEventArgs ne = (DownloadUpdateEventArgs)e;
            if (!IsCurrentDownload(ne.SerialId, ne.UserData))
            {
                return;
            }

            CurrentContentLength = ne.CurrentLength;
        }

        private void OnDownloadSuccess(object sender, GameEventArgs e)
        {
            DownloadSuccessEventArgs ne = (DownloadSuccessEventArgs)e;
            if (!IsCurrentDownload(ne.SerialId, ne.UserData))
            {
                return;
            }

            isDownloading = false;
            CurrentContentLength = ne.CurrentLength;
            DownloadSpeed = 0f;

            // The finished version is recorded and the unfinished record cleared, so the next
            // start finds the state Done.
            VersionInfo versionInfo = GameEntry.BuiltinData.VersionInfoData;
            GameEntry.Setting.SetInt(Constant.Setting.DownloadVersion, versionInfo.VersionInternal);
            GameEntry.Setting.SetString(Constant.Setting.DownloadVersionStr, versionInfo.VersionPublic);
            GameEntry.Setting.SetInt(Constant.Setting.DownloadingVersion, 0);
            GameEntry.Setting.Save();
            complete = true;
        }

        private void OnDownloadFailure(object sender, GameEventArgs e)
        {
            DownloadFailureEventArgs ne = (DownloadFailureEventArgs)e;
            if (!IsCurrentDownload(ne.SerialId, ne.UserData))
            {
                return;
            }

            // The next click reconnects and resumes from the partial file.
            Log.Warning("下载失败 " + ne.ErrorMessage);
            isDownloading = false;
            DownloadSpeed = 0f;
            GameEntry.Event.Fire(this, DownloadFailureEvent.Create());
        }

        private void OnOpenUIFormSuccess(object sender, GameEventArgs e)
        {
            OpenUIFormSuccessEventArgs ne = (OpenUIFormSuccessEventArgs)e;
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
    }
}
