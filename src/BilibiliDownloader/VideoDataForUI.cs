/*
 * Row model for the part list: it holds a part's ids, name, duration text, width*height text and
 * page number. Setting Name, Duration or Resolution raises PropertyChanged so bound cells refresh,
 * while setting Bvid, Cid or Page raises nothing.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace BilibiliDownloader
{
    public class VideoDataForUI : INotifyPropertyChanged
    {
        private string bvid;
        private long cid;
        private string name;
        private string duration;
        private string resolution;
        private int page;
        public string Bvid { get => bvid; set => bvid = value; }
        public long Cid { get => cid; set => cid = value; }
        public string Name { get => name; set { name = value; OnPropertyChanged(); } }
        public string Duration { get => duration; set { duration = value; OnPropertyChanged(); } }
        public string Resolution { get => resolution; set { resolution = value; OnPropertyChanged(); } }
        public int Page { get => page; set => page = value; }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The constructor writes the fields directly, so the initial values raise no
        /// PropertyChanged.
        /// </summary>
        public VideoDataForUI(string _bvid, long _cid, string _name, string _duration, string _resolution, int _page)
        {
            this.bvid = _bvid;
            this.cid = _cid;
            this.name = _name;
            this.duration = _duration;
            this.resolution = _resolution;
            this.page = _page;
        }
        /// <summary>
        /// CallerMemberName supplies the calling setter's name, and the handler is copied to a
        /// local so that a subscriber leaving between the null check and the call cannot cause a
        /// null call.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Example: "BVabc-123-P1-2m5s-1920*1080".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}-{1}-{2}-{3}-{4}", bvid, cid, name, duration, resolution);
        }
    }
}
