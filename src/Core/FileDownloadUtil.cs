using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Core
{
    /// <summary>
    /// Downloads one file in Settings.GetDownloadThread() byte ranges at once, or in one request
    /// when its size is unknown. It writes a temporary file, which takes the file's name only when
    /// complete, so a failed attempt leaves no file.
    /// </summary>
    public class FileDownloadUtil
    {
        public delegate void ProgressChangedHandler(int progress, string fileId);
        public delegate void DownloadFinishHandler(bool isSuccess, string downloadPath, string fileId, string msg = null);

        public event ProgressChangedHandler ProgressChanged;
        public event DownloadFinishHandler DownloadFinish;

        private readonly object progressLock = new object();
        private string url;
        private string referer;
        private string filePath;
        private string fileId;
        private long fileSize;
        private long downloadedSize;
        private int progress;

        public void Init(string url, string referer, string path, string fileName, string fileId)
        {
            this.url = url;
            this.referer = referer;
            this.filePath = Path.Combine(path, fileName);
            this.fileId = fileId;
        }

        /// <summary>
        /// Returns when the file is complete or the attempt has failed; DownloadFinish tells which.
        /// </summary>
        public void Download()
        {
            string tempPath = filePath + ".download";
            try
            {
                fileSize = Downloader.GetRemoteFileSize(url, referer);
                downloadedSize = 0;
                progress = 0;
                using (FileStream file = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.Write))
                {
                    file.SetLength(fileSize);
                }
                if (fileSize > 0)
                {
                    int threadNumber = Settings.GetDownloadThread();
                    long partSize = (fileSize + threadNumber - 1) / threadNumber;
                    Task.WaitAll(Enumerable.Range(0, threadNumber).Select(i => i * partSize).Where(from => from < fileSize)
                        .Select(from => DownloadPart(tempPath, from, Math.Min(from + partSize, fileSize) - 1)).ToArray());
                    if (downloadedSize != fileSize)
                        throw new IOException(string.Format("received {0} of {1} bytes", downloadedSize, fileSize));
                }
                else
                    DownloadPart(tempPath, 0, null).Wait();

                File.Move(tempPath, filePath, true);
                if (progress != 100)
                    ProgressChanged?.Invoke(100, fileId);
                DownloadFinish?.Invoke(true, filePath, fileId);
            }
            catch (Exception e)
            {
                if (File.Exists(tempPath))
                    File.Delete(tempPath);
                DownloadFinish?.Invoke(false, filePath, fileId, e.GetBaseException().Message);
            }
        }

        /// <summary>
        /// Writes the bytes from..to of the file at their place in tempPath; to null asks for all.
        /// </summary>
        private async Task DownloadPart(string tempPath, long from, long? to)
        {
            HttpRequestMessage request = Downloader.NewRequest(HttpMethod.Get, url, referer);
            if (to != null)
                request.Headers.Range = new RangeHeaderValue(from, to);
            using (HttpResponseMessage response = await Downloader.httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead))
            using (Stream stream = await response.EnsureSuccessStatusCode().Content.ReadAsStreamAsync())
            using (FileStream file = new FileStream(tempPath, FileMode.Open, FileAccess.Write, FileShare.Write))
            {
                file.Position = from;
                byte[] buffer = new byte[81920];
                int read;
                while ((read = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    await file.WriteAsync(buffer, 0, read);
                    AddDownloaded(read);
                }
            }
        }

        /// <summary>
        /// Reports the percentage each time it grows; with the size unknown, only 100 at the end.
        /// </summary>
        private void AddDownloaded(int read)
        {
            lock (progressLock)
            {
                downloadedSize += read;
                int percent = fileSize > 0 ? (int)(downloadedSize * 100 / fileSize) : 0;
                if (percent > progress)
                {
                    progress = percent;
                    ProgressChanged?.Invoke(progress, fileId);
                }
            }
        }
    }
}
