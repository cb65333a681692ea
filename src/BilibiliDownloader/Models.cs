using System.Collections.Generic;
using System.ComponentModel;

namespace BilibiliDownloader
{
    /// <summary>
    /// One page of a video, shown as a row in the list. Every setter raises PropertyChanged on each
    /// assignment, even when the new value equals the old one.
    /// </summary>
    public class VideoDataForUI : INotifyPropertyChanged
    {
        private string bvid;
        private long cid;
        private string name;
        /// <summary>
        /// Duration and Dimension are kept as display text. Nothing here parses or checks them.
        /// </summary>
        private string duration;
        private string dimension;
        private int page;

        /// <summary>
        /// This stays null until something subscribes. The setters use ?.Invoke, so assignments
        /// made before that raise nothing and do not throw.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public string Bvid
        {
            get => bvid;
            set
            {
                bvid = value;
                // nameof keeps the reported name equal to the property name if the property is
                // renamed.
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

        public string Duration
        {
            get => duration;
            set
            {
                duration = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Duration)));
            }
        }

        public string Dimension
        {
            get => dimension;
            set
            {
                dimension = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Dimension)));
            }
        }

        public int Page
        {
            get => page;
            set
            {
                page = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Page)));
            }
        }

        /// <summary>
        /// Leaves every string null and sets Cid and Page to zero.
        /// </summary>
        public VideoDataForUI() { }
        /// <summary>
        /// Writes the backing fields directly, so building an item raises no change notifications.
        /// </summary>
        public VideoDataForUI(string bvid, long cid, string name, string duration, string dimension, int page)
        {
            this.bvid = bvid;
            this.cid = cid;
            this.name = name;
            this.duration = duration;
            this.dimension = dimension;
            this.page = page;
        }
    }
    /// <summary>
    /// The video chosen for download. It has no constructor of its own, so both URL lists stay null
    /// until they are assigned.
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
        /// <summary>
        /// Resolution, FrameRate, FileSize and Duration are kept as display text. Nothing here
        /// parses or checks them.
        /// </summary>
        private string duration;
        private List<string> videoUrls;
        private List<string> audioUrls;
        private int page;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Bvid
        {
            get => bvid;
            set
            {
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

        /// <summary>
        /// Only replacing the whole list raises a notification. Adding to or removing from the
        /// current list raises none, so a view bound to it will not update.
        /// </summary>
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
}
