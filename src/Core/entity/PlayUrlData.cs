using System.Collections.Generic;

namespace Core.entity
{
    /// <summary>
    /// The data of x/player/playurl: the qualities offered, listed in parallel with their
    /// descriptions, and the DASH tracks.
    /// </summary>
    public class PlayUrlData
    {
        public List<int> accept_quality { get; set; }
        public List<string> accept_description { get; set; }
        public PlayUrlDataDash dash { get; set; }
    }

    /// <summary>
    /// The separate video and audio tracks of a part; duration is in seconds.
    /// </summary>
    public class PlayUrlDataDash
    {
        public long duration { get; set; }
        public List<PlayUrlDataDashVideo> video { get; set; }
        public List<PlayUrlDataDashVideo> audio { get; set; }
    }

    /// <summary>
    /// One video or audio track; a video track's id is its quality.
    /// </summary>
    public class PlayUrlDataDashVideo
    {
        public int id { get; set; }
        public string baseUrl { get; set; }
        public List<string> backupUrl { get; set; }
        public string mimeType { get; set; }
        public string codecs { get; set; }
        public int width { get; set; }
        public int height { get; set; }
        public string frameRate { get; set; }
    }
}
