/*
 * Exercises Login's cookie saving and the QR login flow, checking the cookies file under config in
 * the test output folder. Saving must take the cookie pairs from a success URL's query and write
 * them joined by "; ", without gourl. A URL without them must return false and write nothing. The
 * QR test polls GetLoginInfo through each stage and ends by fetching stream info with the saved
 * cookies.
 */
using Core.entity;
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace Core.Tests
{
    [Collection("Site")]
    public class LoginTests
    {
        private static readonly string cookiesFile = Path.Combine(AppContext.BaseDirectory, "config", "cookies.txt");

        [Fact]
        public void CookiesOfTheSuccessUrlAreSaved()
        {
            try
            {
                Assert.True(Login.SaveLoginInfoCookies("https://passport.example/crossDomain?DedeUserID=42&DedeUserID__ckMd5=ab12&Expires=15551000&SESSDATA=s%2C1%2Cx&bili_jct=cd34&gourl=https%3A%2F%2Fwww.example"));
                // Values stay URL-encoded in the file, as SESSDATA's %2C shows, and the query
                // order is kept.
                Assert.Equal("DedeUserID=42; DedeUserID__ckMd5=ab12; Expires=15551000; SESSDATA=s%2C1%2Cx; bili_jct=cd34", File.ReadAllText(cookiesFile));
            }
            finally
            {
                // Removing the file lets later tests, such as UrlWithoutCookiesIsNotSaved, start
                // without cookies.
                File.Delete(cookiesFile);
            }
        }

        [Fact]
        public async Task QrLoginWaitsForScanAndConfirmThenItsCookiesUnlockTheHigherQuality()
        {
            try
            {
                LoginUrl loginUrl = Login.GetLoginUrl();
                // The code is -4 before the scan page is opened and -5 after the first opening,
                // and the login only reaches 0 after the second.
                Assert.Equal(-4, Login.GetLoginInfo(loginUrl.data.oauthKey, "https://www.bilibili.com").code);
                // Opening the stand-in's scan page stands for the app: once scans, twice confirms.
                using (HttpClient phone = new HttpClient())
                {
                    await phone.GetStringAsync(loginUrl.data.url);
                    Assert.Equal(-5, Login.GetLoginInfo(loginUrl.data.oauthKey, "https://www.bilibili.com").code);
                    await phone.GetStringAsync(loginUrl.data.url);
                }
                LoginInfo loginInfo = Login.GetLoginInfo(loginUrl.data.oauthKey, "https://www.bilibili.com");

                Assert.Equal(0, loginInfo.code);
                Assert.True(Login.SaveLoginInfoCookies(loginInfo.url));
                Assert.Equal(new[] { 64, 32 }, Downloader.GetStreamInfo("BV1Ux411c7Sa", 1000101, 120, "https://www.bilibili.com/video/BV1Ux411c7Sa", false, 0).accept_quality);
            }
            finally
            {
                File.Delete(cookiesFile);
            }
        }

        [Fact]
        public void UrlWithoutCookiesIsNotSaved()
        {
            Assert.False(Login.SaveLoginInfoCookies("https://passport.example/crossDomain?gourl=https%3A%2F%2Fwww.example"));
            Assert.False(File.Exists(cookiesFile));
        }
    }
}
