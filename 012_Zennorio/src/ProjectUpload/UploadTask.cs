using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Zennorio.Log;

namespace Zennorio.ProjectUpload
{
    /// <summary>
    /// A background thread that POSTs each queued project to the receiver (ZENNORIO_UPLOAD_URL)
    /// with its project and creator id, then removes it from the queue. It runs after a save
    /// wakes it, and once a minute to retry.
    /// </summary>
    internal static class UploadTask
    {
        /// <summary>
        /// The event starts signalled, so the first pass runs at once instead of after a minute.
        /// </summary>
        private static readonly AutoResetEvent wake = new AutoResetEvent(true);
        private static Thread thread;

        public static void Start()
        {
            // Only one thread is ever started, and without an upload URL uploads never start.
            if (thread != null || string.IsNullOrWhiteSpace(UploadQueue.UploadUrl)) return;

            thread = new Thread(Run) { IsBackground = true, Name = "Project upload" };
            thread.Start();
        }

        internal static void Wake() => wake.Set();

        private static void Run()
        {
            while (true)
            {
                // This wakes on a signal or after one minute. Several Wake calls made before the
                // wait merge into one pass.
                wake.WaitOne(TimeSpan.FromMinutes(1));
                try
                {
                    // An exception ends the current pass, and the remaining files wait for the
                    // next round.
                    UploadQueued();
                }
                catch (Exception ex)
                {
                    FLog.Warn("Project upload failed, retrying later.", ex);
                }
            }
        }

        internal static void UploadQueued()
        {
            string queueDir = UploadQueue.QueueDirPath;
            if (!Directory.Exists(queueDir)) return;

            // Files go out in ordinal name order, so the order is the same from one run to the
            // next.
            foreach (string filePath in Directory.GetFiles(queueDir, "*.f3d").OrderBy(p => p, StringComparer.Ordinal))
            {
                string fileName = Path.GetFileName(filePath);
                // A file already recorded is deleted without being sent again, which covers a stop
                // between recording and deleting.
                if (!UploadsProcessedList.Contains(fileName))
                {
                    using (var client = new WebClient())
                    {
                        client.Headers[HttpRequestHeader.ContentType] = "application/octet-stream";
                        // The project id is the name before the first '_'. For example,
                        // "abc_1.f3d" gives "abc", and a name without '_' gives an empty id.
                        client.Headers["X-Project-Id"] = fileName.Substring(0, Math.Max(0, fileName.IndexOf('_')));
                        client.Headers["X-Creator-Id"] = UploadId.GetCreatorId();
                        client.Headers["X-File-Name"] = fileName;
                        client.UploadData(UploadQueue.UploadUrl, "POST", File.ReadAllBytes(filePath));
                    }
                    UploadsProcessedList.Add(fileName);
                    FLog.Debug("Project uploaded: " + fileName);
                }
                // A file is reached here only after it was sent and recorded, or if it was
                // recorded already; a failed send throws first and leaves it queued.
                File.Delete(filePath);
            }
        }
    }
}
