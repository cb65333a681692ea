using System;
using System.IO;
using Xunit;

namespace Core.Tests
{
    public class LoginTests
    {
        private static readonly string cookiesFile = Path.Combine(AppContext.BaseDirectory, "config", "cookies.txt");

        [Fact]
        public void CookiesOfTheSuccessUrlAreSaved()
        {
            try
            {
                Assert.True(Login.SaveLoginInfoCookies("https://passport.example/crossDomain?DedeUserID=42&DedeUserID__ckMd5=ab12&Expires=15551000&SESSDATA=s%2C1%2Cx&bili_jct=cd34&gourl=https%3A%2F%2Fwww.example"));
                Assert.Equal("DedeUserID=42; DedeUserID__ckMd5=ab12; Expires=15551000; SESSDATA=s%2C1%2Cx; bili_jct=cd34", File.ReadAllText(cookiesFile));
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
