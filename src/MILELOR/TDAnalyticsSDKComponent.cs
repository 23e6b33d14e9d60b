using ThinkingData.Analytics;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace MILELOR
{
    /// <summary>
    /// 数据统计组件。The app id and server url are set in the inspector.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Game Framework/TDAnalyticsSDK")]
    public sealed class TDAnalyticsSDKComponent : GameFrameworkComponent
    {
        [SerializeField]
        private string m_AppId = null;

        [SerializeField]
        private string m_ServerUrl = null;

        /// <summary>
        /// Must run before TrackStr; GameEntry calls it first of the project's own components.
        /// </summary>
        public void Init()
        {
            TDAnalytics.Init(m_AppId, m_ServerUrl);
        }

        /// <summary>
        /// 上报事件
        /// </summary>
        public void TrackStr(string eventName)
        {
            TDAnalytics.Track(eventName);
        }
    }
}
