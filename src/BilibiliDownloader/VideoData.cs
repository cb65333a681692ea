/*
 * Plain mutable holder for one part's bvid, cid, display name, duration text and page number;
 * unlike VideoDataForUI, it raises no change notification when a property is set.
 */
namespace BilibiliDownloader
{
    class VideoData
    {
        private string bvid;
        private long cid;
        private string name;
        private string duration;
        private int page;
        public string Bvid { get => bvid; set => bvid = value; }
        public long Cid { get => cid; set => cid = value; }
        public string Name { get => name; set => name = value; }
        public string Duration { get => duration; set => duration = value; }
        public int Page { get => page; set => page = value; }
    }
}
