namespace Core.entity
{
    /// <summary>
    /// The state of a QR login: code 0 with the success url, or the waiting or error code
    /// (-1 wrong key, -2 expired, -4 not scanned, -5 scanned, not confirmed) with its message.
    /// </summary>
    public class LoginInfo
    {
        public int code { get; set; }
        public string message { get; set; }
        public string url { get; set; }
    }
}
