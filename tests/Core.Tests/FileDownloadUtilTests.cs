/*
 * Drives FileDownloadUtil against the fixture's server. A download split over several threads must
 * match the bytes of a plain GET, with progress rising to 100. A missing URL must report failure
 * and leave the folder empty, and downloaded video and audio tracks must merge through
 * FFmpegHelper. Each test instance gets a fresh temp folder, which Dispose deletes, and the event
 * handlers record progress values and the last finish tuple in fields.
 */
using Core.entity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace Core.Tests
{
    [Collection("Site")]
    public class FileDownloadUtilTests : IDisposable
    {
        private const string Referer = "https://www.bilibili.com/video/BV1Gs411m7Pb";

        private readonly string folder = Directory.CreateTempSubdirectory().FullName;
        private readonly List<int> progress = new List<int>();
        /// <summary>
        /// Each DownloadFinish overwrites this field, and the tests read it right after Download,
        /// relying on the event having fired by then.
        /// </summary>
        private (bool isSuccess, string path, string msg) finish;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private void Download(string url, string fileName)
        {
            FileDownloadUtil fileDownloadUtil = new FileDownloadUtil();
            fileDownloadUtil.ProgressChanged += (progress, fileId) => this.progress.Add(progress);
            fileDownloadUtil.DownloadFinish += (isSuccess, downloadPath, fileId, msg) => finish = (isSuccess, downloadPath, msg);
            fileDownloadUtil.Init(url, Referer, folder, fileName, "");
            fileDownloadUtil.Download();
        }

        [Fact]
        public async Task DownloadInRangesIsByteEqualWithProgressReaching100()
        {
            // Three download threads are set first, so the file is fetched in several parts.
            Settings.SetDownloadThread(3);
            string url = Downloader.GetStreamInfo("BV1Gs411m7Pb", 1000203, 120, Referer, false, 0).dash.video[0].baseUrl;

            Download(url, "video.m4s");

            Assert.Equal((true, Path.Combine(folder, "video.m4s"), null), finish);
            using (HttpClient client = new HttpClient())
                Assert.Equal(await client.GetByteArrayAsync(url), File.ReadAllBytes(finish.path));
            Assert.Equal(100, progress.Last());
            // Progress must never go down: the sorted list has to equal the list as reported.
            Assert.Equal(progress.OrderBy(it => it), progress);
        }

        [Fact]
        public void AFailingUrlLeavesNoFileAndReportsFailure()
        {
            // BILI_HOST comes from the SiteFixture, so this is a path on its server that serves no
            // file.
            Download(Environment.GetEnvironmentVariable("BILI_HOST") + "/media/missing.m4s", "video.m4s");

            Assert.False(finish.isSuccess);
            Assert.NotEmpty(finish.msg);
            Assert.Empty(Directory.GetFiles(folder));
        }

        [Fact]
        public void DownloadedTracksMergeIntoAVideoWithVideoAndAudio()
        {
            PlayUrlData data = Downloader.GetStreamInfo("BV1Ep411a7Ea", 3301001, 120, "https://www.bilibili.com/bangumi/play/ss3301", false, 0);
            Download(data.dash.video[0].baseUrl, "video.m4s");
            // The audio is taken from its first backup URL, so that address is exercised as well.
            Download(data.dash.audio[0].backupUrl[0], "audio.m4s");
            string merged = Path.Combine(folder, "merged.mp4");

            Assert.True(FFmpegHelper.MergeVideo(Path.Combine(folder, "video.m4s"), Path.Combine(folder, "audio.m4s"), merged));

            Assert.Equal("video\naudio", FFmpegHelperTests.Run("ffprobe", "-v", "error", "-show_entries", "stream=codec_type", "-of", "csv=p=0", merged).Trim());
        }
    }
}
