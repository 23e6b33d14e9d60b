/*
 * First procedure entered: it adds every UI group listed in the data tables, opens the main menu
 * with itself as user data, and waits in OnUpdate until that open succeeds before changing to the
 * version check. The open handlers are subscribed in OnEnter and removed in OnLeave, and each acts
 * only on events whose user data is this procedure, so forms opened by others are ignored. A
 * failed open leaves the flag unset, so the procedure never leaves.
 */
using GameFramework.Event;
using GameFramework.Procedure;
using UnityGameFramework.Runtime;

namespace MILELOR
{
    /// <summary>
    /// 启动流程：创建界面组，打开主界面，主界面打开后进入版本检查。
    /// </summary>
    public class ProcedureLaunch : ProcedureBase
    {
        private bool mainMenuOpened;

        protected override void OnEnter(GameFramework.Fsm.IFsm<IProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);
            // Reset on every entry, so a value left from an earlier entry cannot skip the wait.
            mainMenuOpened = false;

            // The groups come from UIGroup.json, which DataComponent parses in its Start, before
            // the entrance procedure starts.
            UIGroupData[] uiGroups = GameEntry.Data.GetDatas<UIGroupData>();
            foreach (UIGroupData uiGroup in uiGroups)
            {
                // AddUIGroup gives false for a group that cannot be added, such as a name already
                // present; the loop only logs it and goes on with the rest.
                if (!GameEntry.UI.AddUIGroup(uiGroup.Name, uiGroup.Depth))
                {
                    Log.Warning("添加界面组失败 " + uiGroup.Name);
                }
            }

            GameEntry.Event.Subscribe(OpenUIFormSuccessEventArgs.EventId, OnOpenUIFormSuccess);
            GameEntry.Event.Subscribe(OpenUIFormFailureEventArgs.EventId, OnOpenUIFormFailure);

            //打开主界面
            UIExtension.OpenUIForm(GameEntry.UI, EnumUIForm.UIMainMenuForm, this);
        }

        protected override void OnLeave(GameFramework.Fsm.IFsm<IProcedureManager> procedureOwner, bool isShutdown)
        {
            GameEntry.Event.Unsubscribe(OpenUIFormSuccessEventArgs.EventId, OnOpenUIFormSuccess);
            GameEntry.Event.Unsubscribe(OpenUIFormFailureEventArgs.EventId, OnOpenUIFormFailure);
            base.OnLeave(procedureOwner, isShutdown);
        }

        protected override void OnUpdate(GameFramework.Fsm.IFsm<IProcedureManager> procedureOwner, float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(procedureOwner, elapseSeconds, realElapseSeconds);
            // The main menu must be listening before version check fires its first event.
            if (mainMenuOpened)
            {
                ChangeState<ProcedureCheckVersion>(procedureOwner);
            }
        }

        private void OnOpenUIFormSuccess(object sender, GameEventArgs e)
        {
            OpenUIFormSuccessEventArgs ne = (OpenUIFormSuccessEventArgs)e;
            // Forms opened by other callers raise the same event, so the user data tells this
            // procedure's own request apart.
            if (ne.UserData != this)
            {
                return;
            }

            mainMenuOpened = true;
        }

        private void OnOpenUIFormFailure(object sender, GameEventArgs e)
        {
            OpenUIFormFailureEventArgs ne = (OpenUIFormFailureEventArgs)e;
            if (ne.UserData != this)
            {
                return;
            }

            // Without the main menu nothing can be shown, so the launcher stays here.
            Log.Error("打开主界面失败 " + ne.UIFormAssetName + " " + ne.ErrorMessage);
        }
    }
}
