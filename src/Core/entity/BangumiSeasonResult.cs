using System.Collections.Generic;

namespace Core.entity
{
    /// <summary>
    /// The result of pgc/view/web/season: a season's title, summary, cover and episodes.
    /// </summary>
    public class BangumiSeasonResult
    {
        public string title { get; set; }
        public string evaluate { get; set; }
        public string cover { get; set; }
        public List<BangumiSeasonResultEpisodes> episodes { get; set; }
    }

    /// <summary>
    /// One episode of a season, with the bvid and cid its streams are asked by.
    /// </summary>
    public class BangumiSeasonResultEpisodes
    {
        public string bvid { get; set; }
        public long cid { get; set; }
        public string share_copy { get; set; }
        public string title { get; set; }
        public Dimension dimension { get; set; }
    }
}
