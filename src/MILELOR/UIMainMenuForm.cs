/*
 * Drives the main window, which has three parts: a function button, a path picker and a tip line.
 * The button's label, colours, icon and enabled state follow an EnumButtonState. The path picker
 * also checks free disk space. The form reacts to game events it subscribes to on open, and each
 * handler maps a version, download, decompress or error event to a button state and tip text.
 * Clicks leave the form as fired events rather than direct calls, and the path button's event
 * comes back to this form to open the folder dialog. Open and close play DOTween animations found
 * under child objects named after each animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine.Events;
using UnityGameFramework.Runtime;

namespace MILELOR
{
    public class UIMainMenuForm : UGuiForm
    {
        /// <summary>
        /// These are names of child transforms whose DOTweenAnimation is played by DOTweenPlay.
        /// </summary>
        private const string AnimWinOpen = "AnimWinOpen";

        private const string AnimWinClose = "AnimWinClose";

        [SerializeField] private Button closeButton = null;
        [SerializeField] private Button collapseButton = null;
        [SerializeField] private Button pathButton = null;
        [SerializeField] private RectTransform pathLabelRect;
        [SerializeField] private TMP_Text pathLabel = null;
        [SerializeField] private TMP_Text requireSpaceLabel = null;
        [SerializeField] private TMP_Text emptySpaceLabel = null;
        [SerializeField] private TMP_Text noSpaceLabel = null;
        
        [Header("控制按钮")]
        [SerializeField] private Button funcButton = null;
        [SerializeField] private TMP_Text funcButtonTitle = null;

        /// <summary>
        /// Index 0 colours the title for usable states, and index 1 for disabled states and the
        /// network error state. SetButtonState needs at least two entries here.
        /// </summary>
        [SerializeField]
        private List<Color> funcButtonTitleColorList = new List<Color>();

        [Header("提示文本")]
        [SerializeField] private TMP_Text tipText = null;
        [SerializeField] private GameObject tipTextParent = null;
        
        [Header("版本号")]
        [SerializeField] private TMP_Text versionText = null;

        [Header("按钮图标")]
        [SerializeField] private Image iconUI = null;
        [SerializeField] private Image iconBGUI = null;

        /// <summary>
        /// Icons and labels are indexed by the integer value of EnumButtonState, so their order
        /// must follow the enum.
        /// </summary>
        [Header("按钮图标列表")]
        [SerializeField] private Sprite[] icons = null;
        [Header("按钮图标背景列表")]
        [SerializeField] private Sprite[] iconBgs = null;
        
        [Header("按钮标题列表")]
        [SerializeField] private string[] labels = null;

        private string emptySpaceLabelFormat = null;
        private string requireSpaceLabelFormat= null;
        private string tipTextFormat= null;

        /// <summary>
        /// Holds the free bytes on the disk of the last path shown, which CheckSpace compares with
        /// the required file length.
        /// </summary>
        private long freeSpace = 0;

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            
            // The label texts are taken as format strings once, when the form is created, so they
            // must hold the placeholders used below.
            emptySpaceLabelFormat = emptySpaceLabel.text;
            requireSpaceLabelFormat = requireSpaceLabel.text;
            tipTextFormat = tipText.text;

            // Listeners are added once per form instance, so a reopened form keeps one listener
            // per button.
            closeButton.onClick.AddListener(() =>
            {
                Application.Quit();
            });
            // Collapsing fires a HideEvent with this form as sender and does nothing else here.
            collapseButton.onClick.AddListener(() =>
            {
                GameEntry.Event.Fire(this, HideEvent.Create());
            });

            pathButton.onClick.AddListener(OnPathButton);
            funcButton.onClick.AddListener(OnFuncButtonClick);  
        }

        protected override void OnClose(bool isShutdown, object userData)
        {
            DOTweenPlay(AnimWinClose);
            base.OnClose(isShutdown, userData);
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            // Opening shows the stored directory and, through UpdatePathLabel, refreshes the
            // free-space text.
            UpdatePathLabel(GameEntry.BuiltinData.StoreDirectory);

            SubscribeEvent();
            
            DOTweenPlay(AnimWinOpen);
        }
       

        void SubscribeEvent()
        {
            Subscribe(CheckVersionEvent.EventId, OnCheckVersionEvent);
            Subscribe(CheckDownloadStateEvent.EventId, OnCheckDownloadStateEvent);
            Subscribe(PathButtonEvent.EventId, OnPathButtonEvent);
            Subscribe(DirectoryErrorEvent.EventId, OnDirectoryErrorEvent);
            Subscribe(FileLengthEvent.EventId, OnFileLengthEvent);
            Subscribe(DownloadFailureEvent.EventId, OnDownloadFailureEvent);
            Subscribe(PauseDownloadEvent.EventId, OnPauseDownloadEvent);
            Subscribe(ResumeDownloadEvent.EventId, OnResumeDownloadEvent);
            Subscribe(StartDecompressEvent.EventId, OnStartDecompressEvent);
            Subscribe(GameReadyEvent.EventId, OnGameReadyEvent);
        }

        private void OnFuncButtonClick()
        {
         

            // The form only fires FuncButtonClickEvent and leaves the button's effect to whoever
            // handles that event.
            GameEntry.Event.Fire(FuncButtonClickEvent.EventId, FuncButtonClickEvent.Create());
        }

        public void SetButtonLabel(string label)
        {
            funcButtonTitle.text =  label;
        }

        private void SetButtonState(EnumButtonState state)
        {
            Log.Info($"SetButtonState {state}");
            // The enum's integer value indexes labels and icons. An out-of-range index leaves
            // title and icon unchanged, while the interactable, path button and version settings
            // below still apply.
            int index = ((int) state);
            if (funcButtonTitle != null && index >= 0 && index < labels.Length)
            {
                funcButtonTitle.text = labels[index];

                if (IsFuncButtonStateDisable(state)|| state == EnumButtonState.GetGameInfoNetError)
                {
                    funcButtonTitle.color = this.funcButtonTitleColorList[1];
                }
                else
                {
                    funcButtonTitle.color = this.funcButtonTitleColorList[0];
                }
            }

            if (IsFuncButtonStateDisable(state))
            {
                funcButton.interactable = false;
            }
            else
            {
                funcButton.interactable = true;
            }

            if (iconUI != null && index >= 0 && index < icons.Length)
            {
                iconUI.sprite = icons[index];

                // Icon indexes 0 to 2 and 6 upward draw at 70% scale, and indexes 3 to 5 draw at
                // full scale. For example, index 4 gets scale 1.
                if (index <= 2 || index >= 6)
                {
                    iconUI.transform.localScale=new Vector3(0.7f,0.7f,0.7f);
                }
                else
                {
                    iconUI.transform.localScale=new Vector3(1f,1f,1f);
                }
            }

            // Background 1 marks disabled states and background 0 all others. With fewer than two
            // backgrounds the sprite is left as it is.
            if (iconBGUI != null && iconBgs.Length > 1)
            {
                if (IsFuncButtonStateDisable(state))
                {
                    iconBGUI.sprite = iconBgs[1];
                }
                else
                {
                    iconBGUI.sprite = iconBgs[0];
                }
            }


            // The install path can be changed only in the GetGame state, and the version label
            // shows only in StartUpdate.
            EnablePathButton(state == EnumButtonState.GetGame);

            versionText.gameObject.SetActive(state == EnumButtonState.StartUpdate);
        }

        /// <summary>
        /// Only CheckVersion, StartDecompress and Error make the button non-interactive.
        /// </summary>
        private bool IsFuncButtonStateDisable(EnumButtonState state)
        {
            return state == EnumButtonState.CheckVersion 
                || state == EnumButtonState.StartDecompress
                || state == EnumButtonState.Error;
        }

        private void EnablePathButton(bool enable)
        {
            Log.Info($"EnablePathButton {enable}");
            pathButton.gameObject.SetActive(enable);
            pathButton.enabled = enable;
            pathButton.interactable = enable;
            // Hiding the parent hides the path button's whole container along with the button
            // itself.
            pathButton.transform.parent.gameObject.SetActive(enable);
        }

        private void OnPathButton()
        {
            // The click goes out as a PathButtonEvent, which this form also subscribes to and
            // answers with ChangePath.
            GameEntry.Event.Fire(PathButtonEvent.EventId, PathButtonEvent.Create());
        }

        private void ChangePath()
        {
            // Path changes are ignored outside the version check and download procedures.
            bool inCheckVersion = GameEntry.Procedure.CurrentProcedure is ProcedureCheckVersion;
            bool inDownload = GameEntry.Procedure.CurrentProcedure is ProcedureDownload;

            if (!inCheckVersion&&!inDownload)
            {
                return;
            }

            var oldLabel =pathLabel.text;
            // The Windows Forms folder dialog blocks until it is closed. A cancelled dialog leaves
            // both the path and the store directory untouched.
            using (System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog{Description = "选择安装路径", ShowNewFolderButton = false})
            {
                if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Log.Info("选择的路径 "+folderBrowserDialog.SelectedPath);
                    UpdatePathLabel(folderBrowserDialog.SelectedPath);

                    // The label always takes the chosen path, which refreshes free space. The
                    // store directory changes only when the text differs from before.
                    if (!pathLabel.text.Equals(oldLabel))
                    {
                        GameEntry.BuiltinData.ChangeStoreDirectory(folderBrowserDialog.SelectedPath);
                    }
                    
                }
            }
        }

        private void UpdatePathLabel(string label)
        {
            pathLabel.text = label;

            // Width is the text's preferred width plus 20, held between 281 and 807. A preferred
            // width of 150 gives 281, 500 gives 520, and 900 gives 807.
            float width = Mathf.Clamp(pathLabel.preferredWidth + 20f, 281, 807);
            pathLabelRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,width);

            // Free space is read for the disk of the shown path and then compared with the
            // required length.
            freeSpace = SystemUtility.GetHardDiskFreeSpace(label);
            CheckSpace();
        }

        private void CheckSpace()
        {
            // Equality counts as not enough space. Both the hex value passed as the first
            // placeholder and the no-space notice depend on this check.
            if (GameEntry.BuiltinData.FileLength >= freeSpace)
            {
                emptySpaceLabel.text = string.Format(emptySpaceLabelFormat, "F77272", SystemUtility.GetByteLengthString(freeSpace));
                
                noSpaceLabel.gameObject.SetActive(true);
            }
            else
            {
                emptySpaceLabel.text = string.Format(emptySpaceLabelFormat, "FFF9BB", SystemUtility.GetByteLengthString(freeSpace));
                
                noSpaceLabel.gameObject.SetActive(false);
            }
        }

        private void SetTipsVisible(bool visible)
        {
            Log.Info($"SetTipsVisible {visible}");
            tipTextParent.SetActive(visible);
        }

        private void OnCheckVersionEvent(object sender, GameFramework.Event.GameEventArgs e)
        {
            CheckVersionEvent ne = (CheckVersionEvent)e;
            if (ne == null)
            {
                return;
            }

            // Init disables the button and shows a checking tip, and Success only hides the tip.
            // Any other state shows the network-error button and tip.
            if (ne.State == CheckVersionEvent.EnCheckVersionState.Init)
            {
                SetButtonState(EnumButtonState.CheckVersion);
                
                SetTipsVisible(true);
                tipText.text = string.Format(tipTextFormat, "424879", "检查是否有新版本...", "");
            }
            else if (ne.State == CheckVersionEvent.EnCheckVersionState.Success)
            {
                SetTipsVisible(false);
            }
            else
            {
                SetButtonState(EnumButtonState.GetGameInfoNetError);
                SetTipsVisible(true);
                tipText.text = string.Format(tipTextFormat, "C84747", "请检查网络链接！", "");
            }
        }

        private void OnCheckDownloadStateEvent(object sender, GameFramework.Event.GameEventArgs e)
        {
            CheckDownloadStateEvent ne = (CheckDownloadStateEvent)e;
            if (ne == null)
            {
                return;
            }

            // UnDone and Empty hide the tip, and the two expired states show the published
            // version. Expired also fills the version text, which SetButtonState shows only in
            // StartUpdate. FileInvalid leaves the tip as it was, and a state without a case
            // changes nothing.
            switch (ne.DownloadState)
            {
                case EnDownloadState.UnDone:
                    SetButtonState(EnumButtonState.ResumeDownload);
                    SetTipsVisible(false);
                    break;
                case EnDownloadState.Empty:
                    SetButtonState(EnumButtonState.GetGame);
                    SetTipsVisible(false);
                    break;
                case EnDownloadState.DownloadingExpired:
                    SetButtonState(EnumButtonState.GetGame);
                    SetTipsVisible(true);
                    tipText.text = string.Format(tipTextFormat, "CD7809", "获取到新版本", GameEntry.BuiltinData.VersionInfoData.VersionPublic);
                    break;
                case EnDownloadState.Expired:

                    SetButtonState(EnumButtonState.StartUpdate);
                    SetTipsVisible(true);
                    tipText.text = string.Format(tipTextFormat, "CD7809", "获取到新版本", GameEntry.BuiltinData.VersionInfoData.VersionPublic);
                    versionText.text = string.Format("当前版本:{0}", GameEntry.Setting.GetString(Constant.Setting.DownloadVersionStr));

                    break;
                case EnDownloadState.FileInvalid:
                    SetButtonState(EnumButtonState.GetGame);
                    break;
                // Access denied uses the same error state as a directory error, with a tip
                // suggesting administrator rights.
                case EnDownloadState.FileAccessDenied:
                    SetButtonErrorState();
                    break;

            }
        }

        private void SetButtonErrorState()
        {
            SetButtonState(EnumButtonState.Error);
            SetTipsVisible(true);
            tipText.text = string.Format(tipTextFormat, "C84747", "请尝试使用管理员权限打开软件", "");
      
        }

        private void OnPathButtonEvent(object sender, GameFramework.Event.GameEventArgs e)
        {
            PathButtonEvent ne = (PathButtonEvent)e;
            if (ne == null)
            {
                return;
            }

            // ChangePath itself checks the current procedure, so this handler adds no condition of
            // its own.
            ChangePath();
        }

        private void OnDirectoryErrorEvent(object sender, GameFramework.Event.GameEventArgs e)
        {
            DirectoryErrorEvent ne = (DirectoryErrorEvent)e;
            if (ne == null)
            {
                return;
            }

            SetButtonErrorState();
        }

        private void OnFileLengthEvent(object sender, GameFramework.Event.GameEventArgs e)
        {
            FileLengthEvent ne = (FileLengthEvent)e;
            if (ne == null)
            {
                return;
            }
            requireSpaceLabel.text = string.Format(requireSpaceLabelFormat, SystemUtility.GetByteLengthString(GameEntry.BuiltinData.FileLength));
            // The required-size label is redrawn from BuiltinData, not from the event, and the
            // warning is rechecked against the last free-space reading.
            CheckSpace();
        }

        private void OnDownloadFailureEvent(object sender, GameFramework.Event.GameEventArgs e)
        {
            DownloadFailureEvent ne = (DownloadFailureEvent)e;
            if (ne == null)
            {
                return;
            }

            // A failed download turns the button into ReConnect, while pause and resume switch it
            // between ResumeDownload and PauseDownload.
            SetButtonState(EnumButtonState.ReConnect);
        }

        private void OnPauseDownloadEvent(object sender, GameFramework.Event.GameEventArgs e)
        {
            PauseDownloadEvent ne = (PauseDownloadEvent)e;
            if (ne == null)
            {
                return;
            }

            SetButtonState(EnumButtonState.ResumeDownload);
        }

        private void OnResumeDownloadEvent(object sender, GameFramework.Event.GameEventArgs e)
        {
            ResumeDownloadEvent ne = (ResumeDownloadEvent)e;
            if (ne == null)
            {
                return;
            }
            SetButtonState(EnumButtonState.PauseDownload);
            SetTipsVisible(false);
        }

        private void OnStartDecompressEvent(object sender, GameFramework.Event.GameEventArgs e)
        {
            StartDecompressEvent ne = (StartDecompressEvent)e;
            if (ne == null)
            {
                return;
            }

            SetButtonState(EnumButtonState.StartDecompress);
        }

        private void OnGameReadyEvent(object sender, GameFramework.Event.GameEventArgs e)
        {
            GameReadyEvent ne = (GameReadyEvent)e;
            if (ne == null)
            {
                return;
            }

            // A ready game shows the StartGames state, with the current published version in the
            // tip.
            SetButtonState(EnumButtonState.StartGames);
            
            SetTipsVisible(true);
            tipText.text = string.Format(tipTextFormat, "CD7809", "当前游戏为新版本", GameEntry.BuiltinData.VersionInfoData.VersionPublic);
        }

        private void DOTweenPlay(string animation)
        {
            // Transform.Find with a plain name looks only at direct children, so each animation
            // object must sit right under the form's transform.
            var parentTf=transform.Find(animation);
            
            DG.Tweening.DOTweenAnimation animationComponent = parentTf.GetComponent<DG.Tweening.DOTweenAnimation>();
            // Any running tween whose target is this component is killed without completing before
            // the tweens are played again.
            DG.Tweening.DOTween.Kill(animationComponent, false);
            DG.Tweening.DOTweenAnimation[] tweenAnimations= animationComponent.GetDOTweenAnimations();
            if (tweenAnimations == null) return;
            // Every DOTweenAnimation on the same object has its tween played.
            foreach (DG.Tweening.DOTweenAnimation tween in tweenAnimations)
            {
                tween.tween.Play();
            }
        }
    }
}
