// Stand-in for the framework's web request component: a real HTTP GET on a worker thread, its result fired as an event.
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace UnityGameFramework.Runtime
{
    public sealed class WebRequestComponent : GameFrameworkComponent
    {
        private int m_Serial = 0;

        /// <summary>
        /// Returns the serial id at once. WebRequestSuccessEventArgs (with the body) or
        /// WebRequestFailureEventArgs (an error status counts as failure) is fired when the request
        /// ends.
        /// </summary>
        public int AddWebRequest(string webRequestUri, object userData)
        {
            int serialId = ++m_Serial;
            // Taken on the main thread; the worker only fires into it.
            EventComponent eventComponent = GameEntry.GetComponent<EventComponent>();
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    WebRequest request = WebRequest.Create(webRequestUri);
                    request.Method = "GET";
                    using (WebResponse response = request.GetResponse())
                    using (Stream stream = response.GetResponseStream())
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        stream.CopyTo(memoryStream);
                        eventComponent.Fire(this, WebRequestSuccessEventArgs.Create(webRequestUri, memoryStream.ToArray(), userData));
                    }
                }
                catch (Exception exception)
                {
                    eventComponent.Fire(this, WebRequestFailureEventArgs.Create(webRequestUri, exception.Message, userData));
                }
            });
            return serialId;
        }
    }
}
