// Stand-in for the framework's download component: a real, resumable HTTP download on a worker thread, reported through events.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace UnityGameFramework.Runtime
{
    /// <summary>
    /// Bytes go to path + ".download", which is renamed to the path once complete. A download
    /// resumes from that file's length with a Range request: 206 appends, a plain 200 starts the
    /// file over. Events: DownloadUpdate about ten times a
    /// second while bytes come, then DownloadSuccess or DownloadFailure.
    /// </summary>
    public sealed class DownloadComponent : GameFrameworkComponent
    {
        private const double UpdateInterval = 0.1;

        private readonly Dictionary<int, DownloadTask> m_Tasks = new Dictionary<int, DownloadTask>();
        private readonly System.Diagnostics.Stopwatch m_SpeedWatch = System.Diagnostics.Stopwatch.StartNew();
        private long m_ReceivedBytes = 0;
        private long m_SampleBytes = 0;
        private int m_Serial = 0;

        /// <summary>
        /// Bytes per second received by all downloads, measured over the last second or so.
        /// </summary>
        public float CurrentSpeed { get; private set; }

        /// <summary>
        /// Starts at once and returns the serial id.
        /// </summary>
        public int AddDownload(string downloadPath, string downloadUri, object userData)
        {
            DownloadTask task = new DownloadTask
            {
                SerialId = ++m_Serial,
                DownloadPath = downloadPath,
                DownloadUri = downloadUri,
                UserData = userData,
                // Taken on the main thread; the worker only fires into it.
                EventComponent = GameEntry.GetComponent<EventComponent>(),
            };
            lock (m_Tasks)
            {
                if (m_Tasks.Count == 0)
                {
                    // The first measure comes a second after an idle component starts a download.
                    m_SampleBytes = 0;
                    m_SpeedWatch.Restart();
                }

                m_Tasks.Add(task.SerialId, task);
            }

            task.Thread = new Thread(() => Download(task));
            task.Thread.IsBackground = true;
            task.Thread.Start();
            return task.SerialId;
        }

        /// <summary>
        /// Stops the download and waits for its thread; the partial file stays for a later resume.
        /// No event follows. False when the download is not running.
        /// </summary>
        public bool RemoveDownload(int serialId)
        {
            DownloadTask task;
            lock (m_Tasks)
            {
                if (!m_Tasks.TryGetValue(serialId, out task))
                {
                    return false;
                }
            }

            Stop(task);
            return true;
        }

        private void Update()
        {
            m_SampleBytes += Interlocked.Exchange(ref m_ReceivedBytes, 0);
            double seconds = m_SpeedWatch.Elapsed.TotalSeconds;
            if (seconds >= 1.0)
            {
                CurrentSpeed = (float)(m_SampleBytes / seconds);
                m_SampleBytes = 0;
                m_SpeedWatch.Restart();
            }
        }

        protected override void OnDestroy()
        {
            // An unloaded scene leaves no thread writing files.
            DownloadTask[] tasks;
            lock (m_Tasks)
            {
                tasks = new DownloadTask[m_Tasks.Count];
                m_Tasks.Values.CopyTo(tasks, 0);
            }

            foreach (DownloadTask task in tasks)
            {
                Stop(task);
            }

            base.OnDestroy();
        }

        private static void Stop(DownloadTask task)
        {
            task.Stopped = true;
            // Abort wakes a thread that waits for the server; the worker checks Stopped after it
            // sets Request, so one of the two sees the other.
            HttpWebRequest request = task.Request;
            if (request != null)
            {
                request.Abort();
            }

            task.Thread.Join();
        }

        private void Download(DownloadTask task)
        {
            string tempPath = task.DownloadPath + ".download";
            try
            {
                using (FileStream fileStream = new FileStream(tempPath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read))
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(task.DownloadUri);
                    if (fileStream.Length > 0)
                    {
                        request.AddRange(fileStream.Length);
                    }

                    task.Request = request;
                    if (task.Stopped)
                    {
                        return;
                    }

                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    using (Stream stream = response.GetResponseStream())
                    {
                        if (response.StatusCode == HttpStatusCode.PartialContent)
                        {
                            fileStream.Seek(0, SeekOrigin.End);
                        }
                        else
                        {
                            // The server sent the whole file, so the part already here is dropped.
                            fileStream.SetLength(0);
                        }

                        long expectedLength = response.ContentLength >= 0 ? fileStream.Length + response.ContentLength : -1;

                        byte[] buffer = new byte[64 * 1024];
                        System.Diagnostics.Stopwatch updateWatch = System.Diagnostics.Stopwatch.StartNew();
                        int length;
                        while ((length = stream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            if (task.Stopped)
                            {
                                return;
                            }

                            fileStream.Write(buffer, 0, length);
                            Interlocked.Add(ref m_ReceivedBytes, length);
                            if (updateWatch.Elapsed.TotalSeconds >= UpdateInterval)
                            {
                                fileStream.Flush();
                                Fire(task, DownloadUpdateEventArgs.Create(task.SerialId, task.DownloadPath, task.DownloadUri, fileStream.Length, task.UserData));
                                updateWatch.Restart();
                            }
                        }

                        if (task.Stopped)
                        {
                            return;
                        }

                        // A connection that closes early must not pass for a whole file.
                        if (expectedLength >= 0 && fileStream.Length != expectedLength)
                        {
                            throw new IOException(string.Format("Download ended at {0} of {1} bytes.", fileStream.Length, expectedLength));
                        }

                        fileStream.Flush();
                        Fire(task, DownloadUpdateEventArgs.Create(task.SerialId, task.DownloadPath, task.DownloadUri, fileStream.Length, task.UserData));
                    }
                }

                if (File.Exists(task.DownloadPath))
                {
                    File.Delete(task.DownloadPath);
                }

                File.Move(tempPath, task.DownloadPath);
                Fire(task, DownloadSuccessEventArgs.Create(task.SerialId, task.DownloadPath, task.DownloadUri, new FileInfo(task.DownloadPath).Length, task.UserData));
            }
            catch (Exception exception)
            {
                // A stopped download ends without an event, whatever its thread ran into.
                if (!task.Stopped)
                {
                    Fire(task, DownloadFailureEventArgs.Create(task.SerialId, task.DownloadPath, task.DownloadUri, exception.Message, task.UserData));
                }
            }
            finally
            {
                lock (m_Tasks)
                {
                    m_Tasks.Remove(task.SerialId);
                }
            }
        }

        private void Fire(DownloadTask task, GameFramework.Event.GameEventArgs e)
        {
            if (task.EventComponent != null)
            {
                task.EventComponent.Fire(this, e);
            }
        }

        private sealed class DownloadTask
        {
            public int SerialId;
            public string DownloadPath;
            public string DownloadUri;
            public object UserData;
            public EventComponent EventComponent;
            public Thread Thread;
            public volatile HttpWebRequest Request;
            public volatile bool Stopped;
        }
    }
}
