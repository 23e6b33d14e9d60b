/*
 * Shows decompression progress for a ProcedureDecompress passed in as the open user data. Each
 * update compares the procedure's file count and decompressed byte count with cached copies. It
 * redraws the slider, description and remaining-time labels only when one of them has changed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

namespace MILELOR
{
    public class UIDecompressForm : UGuiForm
    {
        [SerializeField]
        private TMP_Text descriptionText = null;

        [SerializeField]
        private TMP_Text timeText = null;

        [SerializeField]
        private Slider progressSlider = null;

        private string descriptionTextFormat = null;
        private string timeTextFormat = null;

        private ProcedureDecompress procedure = null;

        private long cachedDecompressFileNum = 0;
        private long cachedDecompressLength = 0;
        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            // The text typed into the labels is kept as a format string once, when the form is
            // created, so the labels must hold the placeholders used below.
            descriptionTextFormat = descriptionText.text;
            timeTextFormat = timeText.text;
        }

        protected override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // The user data must be a ProcedureDecompress, because OnUpdate reads it every frame.
            procedure = (ProcedureDecompress)userData;
            // Zeroing the caches makes the first update after a reopen redraw, unless the
            // procedure still reports zero for both values.
            cachedDecompressFileNum = 0;
            cachedDecompressLength = 0;
        }

        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);

            if (cachedDecompressFileNum != procedure.DecompressFileNum ||
                cachedDecompressLength != procedure.DecompressLength)
            {
                SetProgress(procedure.DecompressLength, procedure.TotalZipFileLength, procedure.DecompressFileNum, procedure.TotalZipFileNum);
            }
        }
     
        public void SetProgress(long contentLength, long totalContentLength, long decompressFileNum, long totalZipFileNum)
        {
            // The caches are filled from the procedure, not from the arguments, so the next
            // comparison in OnUpdate checks against the values drawn here.
            cachedDecompressFileNum = procedure.DecompressFileNum;
            cachedDecompressLength = procedure.DecompressLength;

         
            // A zero total gives 0 instead of a division by zero. 50 of 200 bytes gives 0.5, shown
            // as 50 in the first description placeholder. Files done, total files and the speed
            // text fill the next three placeholders.
            float progress = totalContentLength == 0 ? 0f : (float)contentLength / totalContentLength;
            progressSlider.value = progress;
            descriptionText.text = string.Format(descriptionTextFormat, (int)(progress * 100f),decompressFileNum, totalZipFileNum,  SystemUtility.GetByteLengthString((long)procedure.DecompressSpeed));

            if (procedure.DecompressSpeed > 0)
            {
                // Remaining seconds are the bytes left divided by the speed. For example, 300
                // bytes left at 10 per second gives 30, shown as 00:00:30.
                timeText.text = string.Format(timeTextFormat, new TimeSpan(0, 0, (int)((totalContentLength - contentLength) / (procedure.DecompressSpeed))).ToString(@"hh\:mm\:ss"));
            }
            else
            {
                timeText.text = string.Format(timeTextFormat, "XX:XX:XX");

            }
        }

    }
}
