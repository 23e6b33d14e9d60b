/*
 * Fetches the version information from the address in GameEntry.BuiltinData and moves on to
 * ProcedureDownload once it has it. OnEnter subscribes to the web request success and failure
 * events and starts the request. In editor debug mode it instead fills in debug version data and
 * marks success at once. The two handlers only set the state field, and OnUpdate acts on it each
 * frame: on success it fires the Success event and changes procedure, and on failure it retries
 * after five seconds. OnLeave removes both subscriptions.
 */
using GameFramework.Event;
using GameFramework.Procedure;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace MILELOR
{
    public class ProcedureCheckVersion : ProcedureBase
    {
        private enum CheckVersionState
        {
            CheckVersion,
            Success,
            Failed
        }
        
        /// <summary>
        /// Written by the web request handlers and read by OnUpdate; RequestVersionInfo sets it
        /// back to CheckVersion, so OnUpdate does nothing while a request is pending.
        /// </summary>
        private CheckVersionState state;
        private float elapseTime;
        private int retryCount;
        
        protected override void OnEnter(GameFramework.Fsm.IFsm<IProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);
            elapseTime = 0;
            retryCount = 0;
            // Subscribed before RequestVersionInfo runs, so a reply cannot arrive before a handler
            // is listening for it.
            GameEntry.Event.Subscribe(UnityGameFramework.Runtime.WebRequestSuccessEventArgs.EventId, OnWebRequestSuccess);
            GameEntry.Event.Subscribe(UnityGameFramework.Runtime.WebRequestFailureEventArgs.EventId, OnWebRequestFailure);
            //如果是编辑器模式，则设置编辑器数据版本信息，直接发送版本检查完成事件；否则请求版本信息，等待成功事件
            if (GameEntry.BuiltinData.EditorDebugData)
            {
                GameEntry.BuiltinData.SetDebugVersionInfo();
                state = CheckVersionState.Success;
            }
            else
            {
                RequestVersionInfo();
            }
            GameEntry.Event.Fire(this, CheckVersionEvent.Create(CheckVersionEvent.EnCheckVersionState.Init));
        }

        protected override void OnLeave(GameFramework.Fsm.IFsm<IProcedureManager> procedureOwner, bool isShutdown)
        {
            GameEntry.Event.Unsubscribe(UnityGameFramework.Runtime.WebRequestSuccessEventArgs.EventId, OnWebRequestSuccess);
            GameEntry.Event.Unsubscribe(UnityGameFramework.Runtime.WebRequestFailureEventArgs.EventId, OnWebRequestFailure);
            base.OnLeave(procedureOwner, isShutdown);
        }

        protected override void OnUpdate(GameFramework.Fsm.IFsm<IProcedureManager> procedureOwner, float elapseSeconds,
            float realElapseSeconds)
        {
            base.OnUpdate(procedureOwner, elapseSeconds, realElapseSeconds);
            if (state == CheckVersionState.Failed)
            {
                elapseTime += elapseSeconds;
                // Time counts only while the state is Failed, so a retry comes just over five
                // seconds after a failure is seen. The Failure event is fired at each retry, not
                // when the failure arrives, and nothing here limits retryCount.
                if (elapseTime > 5)
                {
                    elapseTime = 0;
                    retryCount++;
                    Log.Info($"请求版本信息失败，重试次数:{retryCount}");
                    RequestVersionInfo();
                    GameEntry.Event.Fire(this, CheckVersionEvent.Create(CheckVersionEvent.EnCheckVersionState.Failure));
                }
            }
            else if (state == CheckVersionState.Success)
            {
                Log.Info("版本信息获取完成，进入下载流程");
                GameEntry.Event.Fire(this, CheckVersionEvent.Create(CheckVersionEvent.EnCheckVersionState.Success));
                ChangeState<ProcedureDownload>(procedureOwner);
            }
        }
        
        private void RequestVersionInfo()
        {
            state = CheckVersionState.CheckVersion;
            Log.Info("请求版本信息 地址:" + GameEntry.BuiltinData.VersionURL);
            GameEntry.WebRequest.AddWebRequest(GameEntry.BuiltinData.VersionURL, this);
        }
        private void OnWebRequestSuccess(object sender, GameEventArgs e)
        {
            UnityGameFramework.Runtime.WebRequestSuccessEventArgs ne = (UnityGameFramework.Runtime.WebRequestSuccessEventArgs)e;
            // Requests are added with this procedure as user data, so replies to requests from
            // other callers are ignored.
            if (ne.UserData != this)
            {
                return;
            }

            if (!string.Equals(ne.WebRequestUri, GameEntry.BuiltinData.VersionURL))
            {
                return;
            }

            GameEntry.BuiltinData.SetVersionInfo(ne.GetWebResponseBytes());
            state = CheckVersionState.Success;
        }

        private void OnWebRequestFailure(object sender, GameEventArgs e)
        {
            UnityGameFramework.Runtime.WebRequestFailureEventArgs ne = (UnityGameFramework.Runtime.WebRequestFailureEventArgs)e;
            if (ne.UserData != this)
            {
                return;
            }
            Log.Warning("Check version failure, error message is '{0}'.", ne.ErrorMessage);
            state = CheckVersionState.Failed;
        }
    }
}
