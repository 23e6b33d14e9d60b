using GameFramework.Procedure;
using UnityGameFramework.Runtime;

namespace MILELOR
{
    /// <summary>
    /// 错误流程：目录出错后启动器停在这里。The main menu already shows the error state, which
    /// came with the DirectoryErrorEvent, so this procedure only logs and never leaves.
    /// </summary>
    public class ProcedureError : ProcedureBase
    {
        protected override void OnEnter(GameFramework.Fsm.IFsm<IProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);
            Log.Error("目录访问出错，请检查存储路径的权限");
        }
    }
}
