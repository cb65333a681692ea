/*
 * Holds the data shared between the downloader window and its workers. SelectedVideo carries one
 * chosen video or episode with its stream details and download URLs, and raises change
 * notifications so bound views refresh when a field is assigned. Two enums track what a worker
 * thread is doing and what kind of link was entered. Resolution and VideoTrack are plain entries
 * for the selection combos, with no notification.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace BilibiliDownloader
{
    /// <summary>
    /// Each setter stores the new value and then raises PropertyChanged with the property's name.
    /// It does this even when the same value is assigned again, because no equality check is made.
    /// </summary>
    public class SelectedVideo : INotifyPropertyChanged
    {
        private string bvid;
        private long cid;
        private string name;
        private string resolution;
        private string frameRate;
        private string videoCodec;
        private string audioCodec;
        private string fileSize;
        private string duration;
        /// <summary>
        /// Only assigning a new list to VideoUrls or AudioUrls raises a notification; adding to or
        /// removing from the existing list does not.
        /// </summary>
        private List<string> videoUrls;
        private List<string> audioUrls;
        private int page;

        /// <summary>
        /// This is null until a handler subscribes, so every setter invokes it with ?. to do
        /// nothing when no one is listening.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public string Bvid
        {
            get => bvid;
            set
            {
                // The field is set before the event is raised, so a handler that reads Bvid sees
                // the new value.
                bvid = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Bvid)));
            }
        }

        public long Cid
        {
            get => cid;
            set
            {
                cid = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Cid)));
            }
        }

        public string Name
        {
            get => name;
            set
            {
                name = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name)));
            }
        }

        public string Resolution
        {
            get => resolution;
            set
            {
                resolution = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Resolution)));
            }
        }

        public string FrameRate
        {
            get => frameRate;
            set
            {
                frameRate = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FrameRate)));
            }
        }

        public string VideoCodec
        {
            get => videoCodec;
            set
            {
                videoCodec = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(VideoCodec)));
            }
        }

        public string AudioCodec
        {
            get => audioCodec;
            set
            {
                audioCodec = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AudioCodec)));
            }
        }

        public string FileSize
        {
            get => fileSize;
            set
            {
                fileSize = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FileSize)));
            }
        }

        public string Duration
        {
            get => duration;
            set
            {
                duration = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Duration)));
            }
        }

        public List<string> VideoUrls
        {
            get => videoUrls;
            set
            {
                videoUrls = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(VideoUrls)));
            }
        }

        public List<string> AudioUrls
        {
            get => audioUrls;
            set
            {
                audioUrls = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AudioUrls)));
            }
        }

        /// <summary>
        /// Page defaults to 0 until it is assigned.
        /// </summary>
        public int Page
        {
            get => page;
            set
            {
                page = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Page)));
            }
        }
    }

    /// <summary>
    /// The job a worker thread of MainWindow is running; Idle lets the next one start.
    /// </summary>
    public enum ThreadStatus
    {
        Idle,
        Starting,
        ChangeVideo,
        ChangeResolution,
        AddAll,
        Downloading
    }

    /// <summary>
    /// The kind of link typed in: a video (BV...), a bangumi season (ss...), or neither.
    /// </summary>
    public enum VideoType
    {
        /// <summary>
        /// Unknown is the first member and so has the value 0; a VideoType field that was never
        /// assigned reads as Unknown.
        /// </summary>
        Unknown,
        Video,
        Bangumi
    }

    /// <summary>
    /// One entry of the resolution combo: the site's description and its quality number.
    /// </summary>
    public class Resolution
    {
        public string description { get; set; }
        public int quality { get; set; }
    }

    /// <summary>
    /// One entry of the video or audio track combo; urls holds the base URL and then the backups.
    /// </summary>
    public class VideoTrack
    {
        public string id { get; set; }
        public string display { get; set; }
        public string codecs { get; set; }
        public string frameRate { get; set; }
        /// <summary>
        /// This is a long, so sizes above int.MaxValue still fit.
        /// </summary>
        public long fileSize { get; set; }
        /// <summary>
        /// This stays null until it is assigned, so code that reads urls must set it first.
        /// </summary>
        public List<string> urls { get; set; }
    }
}
