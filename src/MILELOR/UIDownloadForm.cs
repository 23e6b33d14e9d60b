/*
 * Shows download progress for a ProcedureDownload given as the open user data. OnUpdate polls the
 * procedure's downloaded length, total length and speed, and redraws only when one of them
 * changed. Two sliders share the view: the normal one is shown while downloading. On a download
 * failure event the error slider is switched in, frozen at the last drawn progress. A resume event
 * switches it back out.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;
using GameFramework.Event;
using System;
using TMPro;

namespace MILELOR
{
    public class UIDownloadForm : UGuiForm
    {
        [SerializeField]
        private Slider progressSlider = null;

        [SerializeField]
        private Slider errorProgressSlider = null;

        [SerializeField]
        private TMP_Text detailText = null;

        [SerializeField]
        private TMP_Text leftTimeText = null;
        
        private string detailTextFormat = null;
        private string leftTimeTextFormat = null;

        private long cachedContentLength = 0;
        private long cachedTotalContentLength = 0;
        private float cachedDownloadSpeed = 0;

        private ProcedureDownload procedureDownload = null;

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            // The label texts are kept as format strings once, when the form is created.
            detailTextFormat = detailText.text;
            leftTimeTextFormat = leftTimeText.text;
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            cachedContentLength = 0;
            cachedTotalContentLength = 0;
            cachedDownloadSpeed = 0;
            // Opening shows the normal slider only when the procedure reports an unfinished
            // download, and the error slider always starts hidden.
            procedureDownload = (ProcedureDownload)userData;

            SetProgressVisible(procedureDownload.DownloadState==EnDownloadState.UnDone);
            SetErrorProgressVisible(false);

            // The remaining-time label starts at zero and is rewritten later only while the speed
            // is positive.
            leftTimeText.text = string.Format(leftTimeTextFormat, "00:00:00");

            Subscribe(DownloadFailureEvent.EventId, OnDownloadFailure);
            Subscribe(ResumeDownloadEvent.EventId, OnResumeDownloadEvent);
        }

        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);

            if (cachedContentLength != procedureDownload.CurrentContentLength ||
              cachedTotalContentLength != procedureDownload.TotalContentLength ||
              cachedDownloadSpeed != procedureDownload.DownloadSpeed)
            {
                SetProgress(procedureDownload.CurrentContentLength, procedureDownload.TotalContentLength, procedureDownload.DownloadSpeed);
            }
        }

        private void SetProgress(long contentLength, long totalContentLength, float downloadSpeed)
        {
            // The caches are refreshed from the procedure before drawing, so OnUpdate stays quiet
            // until one of the values moves again.
            cachedContentLength = procedureDownload.CurrentContentLength;
            cachedTotalContentLength = procedureDownload.TotalContentLength;
            cachedDownloadSpeed = procedureDownload.DownloadSpeed;

         
            float progress = totalContentLength == 0 ? 0f : (float)contentLength / totalContentLength;
            progressSlider.value = progress;

            // With no total or no positive speed, the detail shows the paused wording and a speed
            // of 0KB, and the remaining-time label keeps its last text. The detail placeholders
            // are state text, percent, downloaded size, total size and speed.
            if (totalContentLength == 0 || downloadSpeed <= 0)
            {
                detailText.text = string.Format(detailTextFormat, "已暂停下载", (int)(progress * 100f), SystemUtility.GetByteLengthString(contentLength), SystemUtility.GetByteLengthString(totalContentLength), "0KB");
            }
            else
            {
                detailText.text = string.Format(detailTextFormat, "正在下载", (int)(progress * 100f), SystemUtility.GetByteLengthString(contentLength), SystemUtility.GetByteLengthString(totalContentLength), SystemUtility.GetByteLengthString((long)downloadSpeed));
                // Bytes left divided by speed gives whole seconds. For example, 1000 bytes left at
                // 250 per second gives 4, shown as 00:00:04.
                leftTimeText.text = string.Format(leftTimeTextFormat, new TimeSpan(0, 0, (int)((totalContentLength - contentLength) / downloadSpeed)).ToString(@"hh\:mm\:ss"));
            }
        }

        private void SetProgressVisible(bool visible)
        {
            // The check reads the slider's own active state but toggles its parent, so the
            // slider's whole container is shown or hidden.
            if (progressSlider.gameObject.activeInHierarchy == visible)
            {
                return;
            }

            progressSlider.transform.parent.gameObject.SetActive(visible);
        }

        private void SetErrorProgressVisible(bool visible)
        {
            if (errorProgressSlider.gameObject.activeInHierarchy != visible)
            {
                errorProgressSlider.transform.parent.gameObject.SetActive(visible);
            }

            if (visible)
            {
                // The error slider shows the progress cached by the last SetProgress call, so it
                // holds where the download stopped. A zero cached total gives 0.
                errorProgressSlider.value = cachedTotalContentLength > 0 ? (float)cachedContentLength / cachedTotalContentLength : 0;
            }
        }

        private void OnDownloadFailure(object sender, GameEventArgs e)
        {
            DownloadFailureEvent ne = (DownloadFailureEvent)e;
            if (ne == null)
            {
                return;
            }

            SetProgressVisible(false);
            SetErrorProgressVisible(true);
        }

        private void OnResumeDownloadEvent(object sender, GameEventArgs e)
        {
            ResumeDownloadEvent ne = (ResumeDownloadEvent)e;
            if (ne == null)
            {
                return;
            }
            SetProgressVisible(true);
            SetErrorProgressVisible(false);
        }
    }
}
