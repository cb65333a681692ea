namespace Core.entity
{
    /// <summary>
    /// The answer of qrcode/getLoginUrl: the URL that the QR code carries and the key to poll with.
    /// </summary>
    public class LoginUrl
    {
        public bool status { get; set; }
        public LoginUrlData data { get; set; }
    }

    public class LoginUrlData
    {
        public string url { get; set; }
        public string oauthKey { get; set; }
    }
}
