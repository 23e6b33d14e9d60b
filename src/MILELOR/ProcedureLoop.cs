using GameFramework.Event;
using GameFramework.Procedure;
using System;
using System.Diagnostics;
using System.IO;
using UnityGameFramework.Runtime;

namespace MILELOR
{
    /// <summary>
    /// 游戏流程：游戏已准备好，点击功能按钮启动游戏。
    /// </summary>
    public class ProcedureLoop : ProcedureBase
    {
        protected override void OnEnter(GameFramework.Fsm.IFsm<IProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);
            GameEntry.Event.Subscribe(FuncButtonClickEvent.EventId, OnFuncButtonClick);
            GameEntry.Event.Fire(this, GameReadyEvent.Create());
        }

        protected override void OnLeave(GameFramework.Fsm.IFsm<IProcedureManager> procedureOwner, bool isShutdown)
        {
            GameEntry.Event.Unsubscribe(FuncButtonClickEvent.EventId, OnFuncButtonClick);
            base.OnLeave(procedureOwner, isShutdown);
        }

        private void OnFuncButtonClick(object sender, GameEventArgs e)
        {
            FuncButtonClickEvent ne = (FuncButtonClickEvent)e;
            if (ne == null)
            {
                return;
            }

            StartGame();
        }

        private void StartGame()
        {
            // ProcedureDecompress saved the path of the exe it unpacked.
            string exeFile = GameEntry.Setting.GetString(Constant.Setting.ExeFile, string.Empty);
            try
            {
                // The game runs in its own folder, so its relative paths resolve there and not in
                // the launcher's folder. Each click starts one more game process.
                ProcessStartInfo startInfo = new ProcessStartInfo(exeFile)
                {
                    UseShellExecute = false,
                    WorkingDirectory = Path.GetDirectoryName(exeFile)
                };
                using (Process.Start(startInfo))
                {
                }
                Log.Info("启动游戏 " + exeFile);
            }
            catch (Exception e)
            {
                // A missing or empty path and a file that cannot run all end here.
                Log.Error("启动游戏失败 " + exeFile + " " + e.Message);
            }
        }
    }
}
