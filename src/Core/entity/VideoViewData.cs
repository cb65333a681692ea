using System.Collections.Generic;

namespace Core.entity
{
    /// <summary>
    /// The data of x/web-interface/view: a video's title, description, zone name, cover and parts.
    /// </summary>
    public class VideoViewData
    {
        public string title { get; set; }
        public string desc { get; set; }
        public string tname { get; set; }
        public string pic { get; set; }
        public List<VideoViewDataPages> pages { get; set; }
    }

    /// <summary>
    /// One part of a video; duration is in seconds.
    /// </summary>
    public class VideoViewDataPages
    {
        public long cid { get; set; }
        public int page { get; set; }
        public string part { get; set; }
        public long duration { get; set; }
        public Dimension dimension { get; set; }
    }

    /// <summary>
    /// The width and height of a part or an episode.
    /// </summary>
    public class Dimension
    {
        public int width { get; set; }
        public int height { get; set; }
    }
}
