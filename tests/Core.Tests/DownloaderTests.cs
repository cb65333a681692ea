/*
 * Checks Downloader's lookups against the server that the SiteFixture starts: video info with its
 * pages, a bangumi season's episodes, stream info without login, and a track's remote size. Each
 * test calls the static Downloader methods and compares the parsed entity fields with expected
 * values, and an unknown id must yield null.
 */
using Core.entity;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace Core.Tests
{
    /// <summary>
    /// The "Site" collection supplies the SiteFixture, which sets BILI_HOST to its server's address
    /// before these tests run.
    /// </summary>
    [Collection("Site")]
    public class DownloaderTests
    {
        private const string Referer = "https://www.bilibili.com/video/BV1Gs411m7Pb";

        [Fact]
        public void VideoInfoHasTitleAndPagesAndAnUnknownVideoIsNull()
        {
            VideoViewData video = Downloader.GetVideoInfo("BV1Gs411m7Pb", Referer, false);

            Assert.Equal("三个分P的合集", video.title);
            // Pages are compared in order as tuples, so pages 1 to 3 must pair with cids 1000201
            // to 1000203 and durations 2 to 4.
            Assert.Equal(new[] { (1000201L, 1, "第一部分", 2L), (1000202L, 2, "第二部分", 3L), (1000203L, 3, "第三部分", 4L) },
                video.pages.Select(it => (it.cid, it.page, it.part, it.duration)));
            Assert.Null(Downloader.GetVideoInfo("BV1unknown00", Referer, false));
        }

        [Fact]
        public void BangumiSeasonHasItsEpisodesAndAnUnknownSeasonIsNull()
        {
            BangumiSeasonResult season = Downloader.GetBangumiSeason(3301, "https://www.bilibili.com/bangumi/play/ss3301");

            Assert.Equal(new[] { ("BV1Ep411a7Ea", 3301001L, "1"), ("BV1Ep411a7Eb", 3301002L, "2") }, season.episodes.Select(it => (it.bvid, it.cid, it.title)));
            Assert.Null(Downloader.GetBangumiSeason(9999, "https://www.bilibili.com/bangumi/play/ss9999"));
        }

        [Fact]
        public void StreamInfoOfAnAnonymousRequestListsTheLowerQualityWithItsTracks()
        {
            // Quality 120 is asked for, yet without saved cookies only 32 is offered; LoginTests
            // expects 64 and 32 after login.
            PlayUrlData data = Downloader.GetStreamInfo("BV1Gs411m7Pb", 1000202, 120, Referer, false, 0);

            Assert.Equal(new[] { 32 }, data.accept_quality);
            Assert.Equal(3, data.dash.duration);
            PlayUrlDataDashVideo video = Assert.Single(data.dash.video), audio = Assert.Single(data.dash.audio);
            Assert.Equal((32, "video/mp4", 852, 480), (video.id, video.mimeType, video.width, video.height));
            Assert.Equal("audio/mp4", audio.mimeType);
            Assert.All(new[] { video, audio }, track => Assert.EndsWith(".m4s", track.baseUrl));
            Assert.Single(video.backupUrl);
        }

        [Fact]
        public async Task RemoteSizeIsTheServedFilesSizeAndZeroForAMissingFile()
        {
            string url = Downloader.GetStreamInfo("BV1Ux411c7Sa", 1000101, 120, Referer, false, 0).dash.audio[0].baseUrl;

            using (HttpClient client = new HttpClient())
                Assert.Equal((await client.GetByteArrayAsync(url)).Length, Downloader.GetRemoteFileSize(url, Referer));
            Assert.Equal(0, Downloader.GetRemoteFileSize(url.Replace(".m4s", "-missing.m4s"), Referer));
        }
    }
}
