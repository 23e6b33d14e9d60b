// Stand-in for the analytics SDK: no server; init and each tracked event are logged.
using UnityEngine;

namespace ThinkingData.Analytics
{
    public static class TDAnalytics
    {
        public static void Init(string appId, string serverUrl)
        {
            Debug.Log("TDAnalytics.Init " + appId + " " + serverUrl);
        }

        public static void Track(string eventName)
        {
            Debug.Log("TDAnalytics.Track " + eventName);
        }
    }
}
