/*
 * Main window that turns a pasted video or season URL into a list of parts, lets the user pick a
 * resolution, video track and audio track for each part, queues the picks, and downloads and
 * merges them. Each selection or loading handler starts a background thread that first claims
 * threadStatus from Idle with Interlocked.CompareExchange, so the load, part-selection, resolution
 * and add-all jobs run one at a time. StartButtonClick fills videoDataForUIs and playUrlDatas,
 * which share one index per part, plus allResolutions. Picking a part builds resolutions,
 * videoTracks and audioTracks from its cached stream data, and picking a resolution narrows
 * videoTracks. Queued items live in selectedVideos, which DownloadButtonClick hands to DownloadOne
 * threads.
 */
using Core;
using Core.entity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace BilibiliDownloader
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>

    public partial class MainWindow : Window
    {
        // 使用的线程数
        private readonly int MAX_THREAD_NUMBER = 4;
        /// <summary>
        /// Caps how many DownloadOne threads run at once; MAX_THREAD_NUMBER above does the same for
        /// the size-probing threads in AddAllButtonClick.
        /// </summary>
        private readonly int MAX_DOWNLOAD_THREAD_NUMBER = 4;

        // 当前线程的状态
        private ThreadStatus threadStatus;
        // 正在添加全部视频的线程数量
        private volatile int addAllThreadNumber;
        // 正在下载视频的线程数量
        private volatile int downloadThreadNumber;
        // 窗口是否已关闭
        private bool isClosed;

        // 存储输入的url
        private string inputUrl;
        // 存储输入视频的bvid
        private string bvid;
        /// <summary>
        /// Season number parsed from a bangumi id, e.g. "ss12345" becomes 12345; only the Bangumi
        /// branch of UpdateDataFromWeb sets it.
        /// </summary>
        private long seasonId;

        // 缓存请求的视频数据
        private ObservableCollection<VideoDataForUI> videoDataForUIs = new ObservableCollection<VideoDataForUI>();
        // 缓存请求的播放数据
        private List<PlayUrlData> playUrlDatas = new List<PlayUrlData>();

        // 缓存全部的分辨率列表
        private List<Resolution> allResolutions = new List<Resolution>();
        // 缓存当前视频的分辨率列表
        private List<Resolution> resolutions = new List<Resolution>();
        // 缓存当前视频的视频轨列表
        private List<VideoTrack> videoTracks = new List<VideoTrack>();
        // 缓存当前视频的音频轨列表
        private List<VideoTrack> audioTracks = new List<VideoTrack>();
        // 缓存已选视频列表
        private ObservableCollection<SelectedVideo> selectedVideos = new ObservableCollection<SelectedVideo>();
        // 当前点选的视频
        private VideoDataForUI currentSelectedVideo;

        /// <summary>
        /// Binds both list views directly to the observable collections, so later Add, Remove and
        /// Clear calls show up without reassigning ItemsSource; those calls must run on the UI
        /// thread, which is why worker threads wrap them in Dispatcher.Invoke.
        /// </summary>
        public MainWindow()
        {
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            InitializeComponent();

            nameStreamInfoList.ItemsSource = videoDataForUIs;
            nameSelectedList.ItemsSource = selectedVideos;

        }

        /// <summary>
        /// Sets isClosed, which workers check before posting UI work, and zeroes both thread
        /// counters so the spin loops in AddAllButtonClick and DownloadButtonClick can exit.
        /// </summary>
        private void WindowClosing(object sender, CancelEventArgs e)
        {
            isClosed = true;
            addAllThreadNumber = 0;
            downloadThreadNumber = 0;
        }

        private void LoginButtonClick(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks this handler until the login window closes, and Owner keeps that
            // window above this one.
            new LoginWindow() { Owner = this }.ShowDialog();
        }

        private void SettingsButtonClick(object sender, RoutedEventArgs e)
        {
            new SettingsWindow() { Owner = this }.ShowDialog();
        }


        /// <summary>
        /// Validates the URL on the UI thread, then loads its parts on a background thread; the id
        /// and type are taken before the thread starts, so an unknown URL is rejected without
        /// touching threadStatus.
        /// </summary>
        private void StartButtonClick(object sender, RoutedEventArgs e)
        {
            inputUrl = nameUrl.Text;
            // Only the empty string is rejected here; whitespace or any other text goes on to the
            // type check.
            if (inputUrl == "")
            {
                MessageBox.Show("请输入URL！", "提示");
                return;
            }

            // Example: for a URL whose path ends in "/BVabc/" with query "?p=2", GetVideoId
            // returns "BVabc" and GetVideoType returns Video.
            string id = GetVideoId(inputUrl);
            VideoType videoType = GetVideoType(inputUrl);
            if (videoType == VideoType.Unknown)
            {
                MessageBox.Show("未知的URL，请重新输入！", "提示");
                return;
            }

            // The worker clears the caches, shows the progress bar, calls UpdateDataFromWeb and
            // hides the bar, keeping the network calls off the UI thread.
            Thread t = new Thread(() =>
            {
                // threadStatus is the only guard against overlapping jobs; every worker claims it
                // from Idle in one atomic step and sets it back to Idle when done.
                if (Interlocked.CompareExchange(ref threadStatus, ThreadStatus.Starting, ThreadStatus.Idle) != ThreadStatus.Idle)
                {
                    // A second press while any job holds threadStatus only shows this message; the
                    // running job is not interrupted.
                    this.Dispatcher.Invoke(() =>
                    {
                        MessageBox.Show("正在执行其他任务，请稍后……", "提示");
                    });
                    return;
                }

                // isClosed is checked before each Dispatcher.Invoke; once the window has closed,
                // the worker skips its UI steps but still runs its data steps.
                if (!isClosed)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        // The caches are cleared on the UI thread because videoDataForUIs is bound
                        // to the list, and playUrlDatas is emptied with it so both lists start at
                        // index 0 together.
                        videoDataForUIs.Clear();
                        playUrlDatas.Clear();
                        allResolutions.Clear();
                        nameComboResolution.ItemsSource = null;
                        nameComboVideoTrack.ItemsSource = null;
                        nameComboAudioTrack.ItemsSource = null;
                        nameProgressBar.Visibility = Visibility.Visible;
                    });
                }

                // Runs on this worker thread; UpdateDataFromWeb posts its own UI changes through
                // the Dispatcher.
                UpdateDataFromWeb(id, videoType);

                if (!isClosed)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        nameProgressBar.Visibility = Visibility.Hidden;
                    });
                }

                // Plain assignment releases the claim; only the thread that won the
                // CompareExchange reaches this line.
                threadStatus = ThreadStatus.Idle;
            });
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// Building a part's track lists probes every track URL's size over the network, so the
        /// work runs on a worker under the ChangeVideo status.
        /// </summary>
        private void StreamInfoListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The item is read on the UI thread and captured, so the worker keeps working on this
            // choice even if the list selection moves afterwards.
            VideoDataForUI selectedItem = nameStreamInfoList.SelectedItem as VideoDataForUI;
            if (selectedItem == null)
                return;

            Thread t = new Thread(() =>
            {
                if (Interlocked.CompareExchange(ref threadStatus, ThreadStatus.ChangeVideo, ThreadStatus.Idle) != ThreadStatus.Idle)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        MessageBox.Show("正在执行其他任务，请稍后……", "提示");
                        // Moves the list back to the part whose tracks are still loaded; before
                        // any part has loaded, currentSelectedVideo is null, and the resulting
                        // SelectionChanged stops at the null check.
                        nameStreamInfoList.SelectedItem = currentSelectedVideo;
                    });
                    return;
                }

                if (!isClosed)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        nameProgressBar.Visibility = Visibility.Visible;
                    });
                }



                // Recorded only after the claim succeeds, so it names the part whose tracks are
                // being cached.
                currentSelectedVideo = selectedItem;
                UpdateDataStreamInfoListSelectionChanged(selectedItem);


                // The status is released before the resolution combo is refilled, because the
                // SelectedIndex = 0 below raises ComboResolutionSelectionChanged, whose worker
                // must then be able to claim Idle to narrow the video tracks to that first
                // resolution.
                threadStatus = ThreadStatus.Idle;
                if (!isClosed)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        nameProgressBar.Visibility = Visibility.Hidden;
                        // Setting ItemsSource to null first forces a rebind, since resolutions is
                        // the same List instance assigned last time and a plain List raises no
                        // change notice.
                        nameComboResolution.ItemsSource = null;
                        nameComboResolution.ItemsSource = resolutions;
                        nameComboResolution.DisplayMemberPath = "description";
                        nameComboResolution.SelectedValuePath = "quality";
                        nameComboResolution.SelectedIndex = 0;
                    });
                }
            });
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// Also runs on programmatic changes such as SelectedIndex = 0 after a refill; it returns
        /// early while either the part or the resolution selection is empty, for example right
        /// after ItemsSource is set to null.
        /// </summary>
        private void ComboResolutionSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            VideoDataForUI selectedItem = nameStreamInfoList.SelectedItem as VideoDataForUI;
            if (selectedItem == null)
                return;

            Resolution selectedResolution = nameComboResolution.SelectedItem as Resolution;
            if (selectedResolution == null)
                return;

            Thread t = new Thread(() =>
            {
                if (Interlocked.CompareExchange(ref threadStatus, ThreadStatus.ChangeResolution, ThreadStatus.Idle) != ThreadStatus.Idle)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        MessageBox.Show("正在执行其他任务，请稍后……", "提示");
                    });
                    return;
                }

                if (!isClosed)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        nameProgressBar.Visibility = Visibility.Visible;
                    });
                }

                // Rebuilds only videoTracks; the audio tracks do not depend on the resolution and
                // stay as they are.
                UpdateDataComboResolutionSelectionChanged(selectedItem, selectedResolution);

                if (!isClosed)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        nameProgressBar.Visibility = Visibility.Hidden;
                    });
                }


                threadStatus = ThreadStatus.Idle;
            });
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// Fetches metadata for one video and its pages, or for a bangumi season and its episodes,
        /// and adds one VideoDataForUI per page or episode. It then requests stream info for every
        /// added part in list order and stores each result in playUrlDatas at the same index, null
        /// results included, so later lookups through videoDataForUIs.IndexOf line up.
        /// allResolutions collects each distinct quality seen across all parts.
        /// </summary>
        private void UpdateDataFromWeb(string id, VideoType videoType)
        {
            switch (videoType)
            {
                case VideoType.Video:
                    bvid = id;
                    // A null result adds no parts, so the stream loop below has nothing to fetch
                    // and the resolution combo receives an empty list.
                    VideoViewData videoViewData = Downloader.GetVideoInfo(bvid, inputUrl, false);
                    if (videoViewData != null)
                    {
                        if (!isClosed)
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                nameTitle.Text = videoViewData.title;
                                nameDescription.Text = videoViewData.desc;
                                nameZone.Text = videoViewData.tname;
                                // WPF loads the cover image itself from the returned URL.
                                nameCover.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(videoViewData.pic));

                            });
                        }

                        foreach (VideoViewDataPages page in videoViewData.pages)
                        {
                            string name;
                            // A single-page video is listed under the video title; with two or
                            // more pages, each row takes its own page's part name.
                            if (videoViewData.pages.Count == 1)
                                name = videoViewData.title;
                            else
                                name = page.part;
                            // This duration is shown until the stream loop below replaces it with
                            // the stream's own duration.
                            string duration = FormatDuration(page.duration);
                            // The resolution column reads width*height, e.g. "1920*1080";
                            // page.page is kept for SelectedVideo.Page.
                            VideoDataForUI videoData = new VideoDataForUI(bvid, page.cid, name, duration, string.Format("{0}*{1}", page.dimension.width, page.dimension.height), page.page);
                            if (!isClosed)
                            {
                                // Dispatcher.Invoke returns only after the UI thread has added the
                                // row, so videoDataForUIs is complete when the stream loop below
                                // enumerates it.
                                this.Dispatcher.Invoke(() =>
                                {
                                    videoDataForUIs.Add(videoData);
                                });
                            }
                        }
                    }
                    break;
                case VideoType.Bangumi:
                    // Example: "ss12345" becomes 12345; long.Parse throws if anything other than
                    // digits is left after every "ss" is removed.
                    seasonId = long.Parse(id.Replace("ss", ""));
                    BangumiSeasonResult bangumiSeasonResult = Downloader.GetBangumiSeason(seasonId, inputUrl);
                    // A null season result, like a null video result, leaves the part list empty.
                    if (bangumiSeasonResult != null)
                    {
                        if (!isClosed)
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                nameTitle.Text = bangumiSeasonResult.title;
                                nameDescription.Text = bangumiSeasonResult.evaluate;
                                nameZone.Text = "番剧";
                                nameCover.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(bangumiSeasonResult.cover));
                            });
                        }

                        foreach (BangumiSeasonResultEpisodes videoPage in bangumiSeasonResult.episodes)
                        {
                            // Episodes start with "N/A"; the stream info loop below fills in the
                            // real duration.
                            string duration = "N/A";
                            // The episode title is used as the page number only when it parses as
                            // an integer; otherwise page is 0.
                            int.TryParse(videoPage.title, out int page);
                            // share_copy is the name shown and queued for an episode, and each
                            // episode keeps its own bvid and cid, so the stream requests below are
                            // made per episode.
                            VideoDataForUI videoData = new VideoDataForUI(videoPage.bvid, videoPage.cid, videoPage.share_copy, duration, string.Format("{0}*{1}", videoPage.dimension.width, videoPage.dimension.height), page);
                            if (!isClosed)
                            {
                                this.Dispatcher.Invoke(() =>
                                {
                                    videoDataForUIs.Add(videoData);
                                });
                            }
                        }
                    }
                    break;
            }
            // Each part costs one stream request, and the requests run one after another on this
            // worker thread.
            foreach (VideoDataForUI videoData in videoDataForUIs)
            {
                PlayUrlData playUrlData = Downloader.GetStreamInfo(videoData.Bvid, videoData.Cid, 120, inputUrl, false, 0);
                // Added even when null so that playUrlDatas[i] stays paired with
                // videoDataForUIs[i]; every reader checks for null.
                playUrlDatas.Add(playUrlData);
                // A part without stream info keeps its earlier duration and contributes no
                // resolutions.
                if (playUrlData != null)
                {
                    // accept_quality and accept_description are read as parallel lists: the
                    // description at index i labels quality i.
                    for (int i = 0; i < playUrlData.accept_quality.Count; i++)
                    {
                        // 当不存在时添加
                        if (allResolutions.Find(it => it.quality == playUrlData.accept_quality[i]) == null)
                        {
                            // Example: if part 1 offers qualities 80 and 64 and part 2 offers 80
                            // and 32, allResolutions ends up as 80, 64, 32, in the order first
                            // seen.
                            allResolutions.Add(new Resolution()
                            {
                                description = playUrlData.accept_description[i],
                                quality = playUrlData.accept_quality[i],
                            });
                        }
                    }

                    //更新视频时长
                    videoData.Duration = FormatDuration(playUrlData.dash.duration);

                }

            }
            if (!isClosed)
            {
                this.Dispatcher.Invoke(() =>
                {
                    // The combo lists every quality across all parts until a part is picked;
                    // picking a part replaces this with that part's own resolutions.
                    nameComboResolution.ItemsSource = null;
                    nameComboResolution.ItemsSource = allResolutions;
                    nameComboResolution.DisplayMemberPath = "description";
                    nameComboResolution.SelectedValuePath = "quality";
                    // With no part selected yet, the SelectionChanged raised by this index change
                    // stops at its null check.
                    nameComboResolution.SelectedIndex = 0;
                });
            }

        }

        /// <summary>
        /// Rebuilds the resolution, video-track and audio-track lists for one part from its cached
        /// stream info, keeping only qualities that also appear in allResolutions, then rebinds the
        /// two track combos. Each track added through SetVideoTrack costs size requests, which is
        /// why the caller runs this on a worker thread.
        /// </summary>
        public void UpdateDataStreamInfoListSelectionChanged(VideoDataForUI selectedItem)
        {
            // 清空列表
            resolutions.Clear();
            videoTracks.Clear();
            audioTracks.Clear();

            // The part is looked up again by bvid and cid, and its position gives the playUrlDatas
            // index; if it is no longer in the list, the just-cleared lists stay empty.
            VideoDataForUI videoData = videoDataForUIs.FirstOrDefault(it => it.Bvid == selectedItem.Bvid && it.Cid == selectedItem.Cid);
            if (videoData == null)
                return;
            // The cached entry is null when the stream request for this part returned nothing; the
            // track lists then stay empty.
            PlayUrlData playUrlData = playUrlDatas[videoDataForUIs.IndexOf(videoData)];
            if (playUrlData == null)
                return;


            // 添加视频轨列表
            List<PlayUrlDataDashVideo> videos = playUrlData.dash.video, audios = playUrlData.dash.audio;
            foreach (PlayUrlDataDashVideo video in videos)
            {
                // 分辨率列表（去重）
                Resolution resolution = allResolutions.Find(it => it.quality == video.id);
                // A video quality missing from allResolutions gets no resolution entry, but its
                // track is still added below.
                if (resolution != null)
                {
                    // Several tracks can share one quality, e.g. two ids of 80 with different
                    // codecs, so each quality is added once, in the order first met.
                    if (resolutions.Find(it => it.quality == resolution.quality) == null)
                    {
                        resolutions.Add(new Resolution()
                        {
                            description = resolution.description,
                            quality = resolution.quality
                        });
                    }
                }

                // Every video track is listed whatever its quality;
                // ComboResolutionSelectionChanged later narrows the list to the chosen one.
                SetVideoTrack(videoTracks, video);
            }

            // 添加音频轨列表
            foreach (PlayUrlDataDashVideo audio in audios)
            {
                SetVideoTrack(audioTracks, audio);
            }

            if (!isClosed)
            {
                this.Dispatcher.Invoke(() =>
                {
                    nameComboVideoTrack.ItemsSource = null;
                    nameComboVideoTrack.ItemsSource = videoTracks;
                    nameComboVideoTrack.DisplayMemberPath = "display";
                    nameComboVideoTrack.SelectedValuePath = "id";
                    // Preselecting index 0 in both track combos lets AddButtonClick find a
                    // selection without further user action.
                    nameComboVideoTrack.SelectedIndex = 0;
                    nameComboAudioTrack.ItemsSource = null;
                    nameComboAudioTrack.ItemsSource = audioTracks;
                    nameComboAudioTrack.DisplayMemberPath = "display";
                    nameComboAudioTrack.SelectedValuePath = "id";
                    nameComboAudioTrack.SelectedIndex = 0;
                });
            }
        }
        /// <summary>
        /// Keeps only the cached part's video tracks whose id equals the chosen quality and probes
        /// each one's size again through SetVideoTrack; the audio tracks and the resolution list
        /// are left alone. Example: choosing 80 when the tracks have ids 80, 80 and 64 lists the
        /// two tracks with id 80.
        /// </summary>
        public void UpdateDataComboResolutionSelectionChanged(VideoDataForUI selectedItem, Resolution selectedResolution)
        {
            // 清空列表
            videoTracks.Clear();

            VideoDataForUI videoData = videoDataForUIs.FirstOrDefault(it => it.Bvid == selectedItem.Bvid && it.Cid == selectedItem.Cid);
            if (videoData == null)
                return;
            // Same lookup as for part selection: the position in videoDataForUIs picks the
            // playUrlDatas entry.
            PlayUrlData playUrlData = playUrlDatas[videoDataForUIs.IndexOf(videoData)];
            if (playUrlData == null)
                return;

            // 添加视频轨列表
            List<PlayUrlDataDashVideo> videos = playUrlData.dash.video;
            foreach (PlayUrlDataDashVideo video in videos)
            {
                if (video.id == selectedResolution.quality)
                {
                    SetVideoTrack(videoTracks, video);
                }

            }
            if (!isClosed)
            {
                this.Dispatcher.Invoke(() =>
                {
                    nameComboVideoTrack.ItemsSource = null;
                    nameComboVideoTrack.ItemsSource = videoTracks;
                    nameComboVideoTrack.DisplayMemberPath = "display";
                    nameComboVideoTrack.SelectedValuePath = "id";
                    nameComboVideoTrack.SelectedIndex = 0;
                });
            }
        }

        /// <summary>
        /// Builds one combo entry for a stream. Its download list is the base URL followed by the
        /// backups, its size comes from the first URL that reports a non-zero size, and it gets a
        /// display string. Each entry gets a fresh Guid as its id, which the combos use as
        /// SelectedValuePath.
        /// </summary>
        private void SetVideoTrack(List<VideoTrack> tracks, PlayUrlDataDashVideo video)
        {
            List<string> urls = new List<string>();
            urls.Add(video.baseUrl);
            urls.AddRange(video.backupUrl);

            // If every URL reports 0, the track is listed with size 0 and still keeps all its
            // URLs.
            long fileSize = 0;
            foreach (string url in urls)
            {
                // Each probe is a network call from the current thread; a track with one base URL
                // and two backups can cost up to three calls.
                fileSize = Downloader.GetRemoteFileSize(url, inputUrl);
                if (fileSize != 0)
                    break;
            }

            string display;
            // Any mimeType other than exactly "video/mp4" is labelled as audio. Example: 52428800
            // bytes shows as "50mb", and float division keeps fractions, so 1.5 MiB shows as
            // "1.5mb".
            if (video.mimeType == "video/mp4")
                display = string.Format("video-{0}-{1}*{2}-{3}mb", video.codecs, video.width, video.height, fileSize / 1024f / 1024f);
            else
                display = string.Format("audio-{0}-{1}mb", video.codecs, fileSize / 1024f / 1024f);
            tracks.Add(new VideoTrack()
            {
                id = Guid.NewGuid().ToString("N"),
                display = display,
                codecs = video.codecs,
                frameRate = video.frameRate,
                fileSize = fileSize,
                urls = urls
            });
        }

        /// <summary>
        /// Takes the last path segment of the URL once the query is dropped, and falls back to the
        /// segment before it when a trailing slash leaves the last one empty. Example:
        /// "/video/BVabc/?p=2" splits into [..., "video", "BVabc", ""] and returns "BVabc".
        /// </summary>
        private string GetVideoId(string url)
        {
            string[] elements = url.Split('?')[0].Split('/');
            string last = elements[elements.Length - 1];
            if (last == "")
                return elements[elements.Length - 2];
            else
                return last;
        }

        /// <summary>
        /// A plain substring test: a URL containing the video path prefix with "BV" is Video, one
        /// containing the bangumi play prefix with "ss" is Bangumi, and anything else is Unknown.
        /// </summary>
        private VideoType GetVideoType(string url)
        {
            if (url.Contains("https://www.bilibili.com/video/BV"))
                return VideoType.Video;
            else if (url.Contains("https://www.bilibili.com/bangumi/play/ss"))
                return VideoType.Bangumi;
            else
                return VideoType.Unknown;
        }

        /// <summary>
        /// Formats a count of seconds without zero padding and leaves out leading zero units.
        /// Examples: 45 gives "45s" and 125 gives "2m5s". For 3725, m = 62, 62 / 60 = 1 and 62 % 60
        /// = 2, giving "1h2m5s".
        /// </summary>
        private string FormatDuration(long duration)
        {
            string format;
            if (duration / 60 > 0)
            {
                long m = duration / 60;
                if (m / 60 > 0)
                    format = string.Format("{0}h{1}m{2}s", m / 60, m % 60, duration % 60);
                else
                    format = string.Format("{0}m{1}s", duration / 60, duration % 60);
            }
            else
                format = string.Format("{0}s", duration);

            return format;
        }

        /// <summary>
        /// Queues the selected part with the tracks chosen in the combos; nothing is queued unless
        /// all three combos have a selection.
        /// </summary>
        private void AddButtonClick(object sender, RoutedEventArgs e)
        {
            // Runs synchronously and only checks the status, so it refuses while any job holds
            // threadStatus, including the phase in which downloads are being started.
            if (threadStatus != ThreadStatus.Idle)
            {
                MessageBox.Show("正在执行其他任务，请稍后……", "提示");
                return;
            }
            VideoDataForUI videoData = nameStreamInfoList.SelectedItem as VideoDataForUI;

            if (videoData == null)
                return;

            VideoTrack videoTrack = nameComboVideoTrack.SelectedItem as VideoTrack;
            VideoTrack audioTrack = nameComboAudioTrack.SelectedItem as VideoTrack;
            // No message is shown when a combo is empty, e.g. before any part has been picked.
            if (videoTrack == null || audioTrack == null || nameComboResolution.SelectedItem == null)
                return;
            // Adds the sizes probed when the tracks were built; e.g. 40 MiB of video plus 5 MiB of
            // audio shows "45mb".
            long fileSize = videoTrack.fileSize + audioTrack.fileSize;
            string strFileSize = string.Format("{0}mb", fileSize / 1024f / 1024f);
            // There is no duplicate check, so the same part and tracks can be queued more than
            // once.
            selectedVideos.Add(new SelectedVideo()
            {
                Bvid = videoData.Bvid,
                Cid = videoData.Cid,
                Name = videoData.Name,
                Resolution = (nameComboResolution.SelectedItem as Resolution).description,
                FrameRate = videoTrack.frameRate,
                VideoCodec = videoTrack.codecs,
                AudioCodec = audioTrack.codecs,
                FileSize = strFileSize,
                Duration = videoData.Duration,
                VideoUrls = videoTrack.urls,
                AudioUrls = audioTrack.urls
            });

        }

        private void RemoveButtonClick(object sender, RoutedEventArgs e)
        {
            if (threadStatus != ThreadStatus.Idle)
            {
                MessageBox.Show("正在执行其他任务，请稍后……", "提示");
                return;
            }
            SelectedVideo selectedVideo = nameSelectedList.SelectedItem as SelectedVideo;

            if (selectedVideo == null)
                return;

            selectedVideos.Remove(selectedVideo);
        }

        /// <summary>
        /// Queues every listed part with its first video and first audio stream, then probes real
        /// sizes, one thread per queued item and at most MAX_THREAD_NUMBER at a time. The worker
        /// waits for all probes before it hides the progress bar and releases the AddAll status.
        /// </summary>
        private void AddAllButtonClick(object sender, RoutedEventArgs e)
        {
            Thread t = new Thread(() =>
            {
                if (Interlocked.CompareExchange(ref threadStatus, ThreadStatus.AddAll, ThreadStatus.Idle) != ThreadStatus.Idle)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        MessageBox.Show("正在执行其他任务，请稍后……", "提示");
                    });
                    return;
                }
                if (!isClosed)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        nameProgressBar.Visibility = Visibility.Visible;
                    });
                }
                // AddOneOfAll adds through Dispatcher.Invoke, which returns only after the item is
                // in selectedVideos, so the size loop below sees every new item.
                foreach (VideoDataForUI videoData in videoDataForUIs)
                {
                    AddOneOfAll(videoData);
                }

                // Covers every queued item, including ones queued before this click, so their
                // sizes are probed again.
                foreach (SelectedVideo videoData in selectedVideos)
                {
                    // A busy-wait until a slot is free; the counter is raised before the new
                    // thread starts, so the next pass already sees it.
                    while (addAllThreadNumber >= MAX_THREAD_NUMBER)
                    { }
                    Interlocked.Increment(ref addAllThreadNumber);
                    // videoData is the foreach variable, so each thread captures its own item.
                    Thread th = new Thread(() =>
                    {

                        long videoFileSize = 0;
                        foreach (string url in videoData.VideoUrls)
                        {
                            videoFileSize = Downloader.GetRemoteFileSize(url, inputUrl);
                            if (videoFileSize != 0)
                                break;
                        }
                        long audioFileSize = 0;
                        foreach (string url in videoData.AudioUrls)
                        {
                            audioFileSize = Downloader.GetRemoteFileSize(url, inputUrl);
                            if (audioFileSize != 0)
                                break;
                        }
                        // Example: 30 MiB of video plus 2 MiB of audio gives "32mb"; an item whose
                        // URLs all report 0 shows "0mb".
                        long fileSize = videoFileSize + audioFileSize;
                        string strFileSize = string.Format("{0}mb", fileSize / 1024f / 1024f);
                        videoData.FileSize = strFileSize;

                        // Decremented only after the size is stored, so the wait below ends only
                        // when every probe has finished.
                        Interlocked.Decrement(ref addAllThreadNumber);
                    });
                    th.IsBackground = true;
                    th.Start();
                }
                // Spins until every probe thread has decremented the counter, or until
                // WindowClosing sets it to 0.
                while (addAllThreadNumber != 0) { }

                if (!isClosed)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        nameProgressBar.Visibility = Visibility.Hidden;
                    });
                }

                threadStatus = ThreadStatus.Idle;
            });
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// Queues one part with its first DASH video and audio entries, and skips parts that have
        /// no stream info. Its size stays "N/A" until AddAllButtonClick probes it, and the part's
        /// Page is carried over.
        /// </summary>
        private void AddOneOfAll(VideoDataForUI videoData)
        {
            PlayUrlData playUrlData = playUrlDatas[videoDataForUIs.IndexOf(videoData)];
            if (playUrlData == null)
                return;

            List<PlayUrlDataDashVideo> videos = playUrlData.dash.video, audios = playUrlData.dash.audio;
            // The resolution label is the description at the index where accept_quality equals the
            // first video's id; e.g. accept_quality [80, 64, 32] with a first id of 64 gives index
            // 1.
            int resolutionIndex = playUrlData.accept_quality.FindIndex(it => it == videos[0].id);
            string resolution = playUrlData.accept_description[resolutionIndex];
            List<string> videoUrls = new List<string>();
            videoUrls.Add(videos[0].baseUrl);
            videoUrls.AddRange(videos[0].backupUrl);

            List<string> audioUrls = new List<string>();
            audioUrls.Add(audios[0].baseUrl);
            audioUrls.AddRange(audios[0].backupUrl);

            if (!isClosed)
            {
                this.Dispatcher.Invoke(() =>
                {
                    selectedVideos.Add(new SelectedVideo()
                    {
                        Bvid = videoData.Bvid,
                        Cid = videoData.Cid,
                        Name = videoData.Name,
                        Resolution = resolution,
                        FrameRate = videos[0].frameRate,
                        VideoCodec = videos[0].codecs,
                        AudioCodec = audios[0].codecs,
                        FileSize = "N/A",
                        Duration = videoData.Duration,
                        VideoUrls = videoUrls,
                        AudioUrls = audioUrls,
                        Page = videoData.Page,
                    });
                });
            }


        }

        private void RemoveAllButtonClick(object sender, RoutedEventArgs e)
        {
            if (threadStatus != ThreadStatus.Idle)
            {
                MessageBox.Show("正在执行其他任务，请稍后……", "提示");
                return;
            }
            selectedVideos.Clear();
        }


        /// <summary>
        /// Needs at least one queued item and an existing folder; when the path box names no
        /// existing folder, a folder dialog is shown. Downloads then start from a worker thread,
        /// each item on its own DownloadOne thread, at most MAX_DOWNLOAD_THREAD_NUMBER at a time.
        /// </summary>
        private void DownloadButtonClick(object sender, RoutedEventArgs e)
        {
            // An empty queue returns before the folder dialog is offered.
            if (selectedVideos.Count == 0)
                return;

            string path = nameLocalPath.Text;
            if (!System.IO.Directory.Exists(path))
            {
                // The WinForms folder dialog is used here; OK or Yes accepts, and any other result
                // cancels the download.
                System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();

                dialog.Description = "请选择下载的文件夹";
                System.Windows.Forms.DialogResult result = dialog.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK || result == System.Windows.Forms.DialogResult.Yes)
                {
                    if (string.IsNullOrEmpty(dialog.SelectedPath))
                    {
                        MessageBox.Show(this, "文件夹路径不能为空", "提示");
                        return;
                    }
                    path = dialog.SelectedPath;
                }
                else
                    return;

                // Writing the chosen folder back lets the next download go straight there without
                // the dialog.
                nameLocalPath.Text = path;
            }


            Thread t = new Thread(() =>
            {
                if (downloadThreadNumber != 0 || Interlocked.CompareExchange(ref threadStatus, ThreadStatus.Downloading, ThreadStatus.Idle) != ThreadStatus.Idle)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        MessageBox.Show("正在执行其他任务，请稍后……", "提示");
                    });
                    return;
                }
                
                // Changing the queue during this loop would break the enumeration; the queue
                // buttons refuse while the status is not Idle.
                foreach (SelectedVideo video in selectedVideos)
                {
                    while (downloadThreadNumber >= MAX_DOWNLOAD_THREAD_NUMBER)
                    { }
                    Interlocked.Increment(ref downloadThreadNumber);
                    // video and path are captured per item, so each thread downloads its own entry
                    // into the same folder.
                    Thread th = new Thread(() =>
                    {
                        DownloadOne(video, path);
                        Interlocked.Decrement(ref downloadThreadNumber);
                    });
                    th.IsBackground = true;
                    th.Start();
                }

                // Status returns to Idle once every thread has been started, while downloads may
                // still be running; until they end, downloadThreadNumber keeps another download out.
                threadStatus = ThreadStatus.Idle;
            });
            t.IsBackground = true;
            t.Start();
        }
        /// <summary>
        /// Downloads the video stream and then the audio stream, each to its own file in path. It
        /// merges them with FFmpeg into an mp4 named after the part and resolution only if both
        /// files exist. For each stream it tries each URL in order, with up to three Download calls
        /// per URL, and stops as soon as the target file exists.
        /// </summary>
        private void DownloadOne(SelectedVideo video, string path)
        {
            FileDownloadUtil videoFdu = new FileDownloadUtil();
            videoFdu.ProgressChanged += new FileDownloadUtil.ProgressChangedHandler(FileProgressChanged);
            videoFdu.DownloadFinish += new FileDownloadUtil.DownloadFinishHandler(FileDownloadFinish);
            // Example: Name "P1", codecs "avc1" and "mp4a" and Resolution "1080P" give
            // "video-P1-avc1-mp4a-1080P"; characters not allowed in file names become '_'.
            string videoName = ToFileName("video-" + video.Name + "-" + video.VideoCodec + "-" + video.AudioCodec + "-" + video.Resolution);
            foreach (string url in video.VideoUrls)
            {
                // Init points the same downloader at the next URL with the same folder and file
                // name, so a later URL writes the same file.
                videoFdu.Init(url, inputUrl, path, videoName, "");

                // Up to three attempts per URL; e.g. with one base URL and one backup, at most six
                // Download calls are made for the video stream.
                for (int i = 0; i < 3; i++)
                {
                    videoFdu.Download();

                    // Success is judged only by the file existing at path/videoName, not by the
                    // DownloadFinish callback.
                    if (File.Exists(path + "/" + videoName))
                        break;
                }
                if (File.Exists(path + "/" + videoName))
                    break;
            }

            FileDownloadUtil audioFdu = new FileDownloadUtil();
            audioFdu.ProgressChanged += new FileDownloadUtil.ProgressChangedHandler(FileProgressChanged);
            audioFdu.DownloadFinish += new FileDownloadUtil.DownloadFinishHandler(FileDownloadFinish);
            string audioName = ToFileName("audio-" + video.Name + "-" + video.VideoCodec + "-" + video.AudioCodec + "-" + video.Resolution);
            foreach (string url in video.AudioUrls)
            {
                audioFdu.Init(url, inputUrl, path, audioName, "");

                for (int i = 0; i < 3; i++)
                {
                    audioFdu.Download();
                    if (File.Exists(path + "/" + audioName))
                        break;
                }
                if (File.Exists(path + "/" + audioName))
                    break;
            }

            // If either stream never produced its file, no merge happens and any file that did
            // download is left as it is.
            if (File.Exists(path + "/" + videoName) && File.Exists(path + "/" + audioName))
            {
                // The merged file is named from the part and resolution, e.g. "P1_1080P.mp4".
                FFmpegHelper.MergeVideo(path + "\\" + videoName, path + "\\" + audioName, path + "\\" + ToFileName(video.Name + "_" + video.Resolution + ".mp4"));
            }
        }

        /// <summary>
        /// Replaces each character listed by Path.GetInvalidFileNameChars with '_'; e.g. "a/b:c"
        /// becomes "a_b_c" on Windows.
        /// </summary>
        private static string ToFileName(string name)
        {
            char[] invalid = Path.GetInvalidFileNameChars();
            return new string(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        }
        /// <summary>
        /// Only writes the outcome to the console; DownloadOne decides whether to merge by checking
        /// the files itself.
        /// </summary>
        private void FileDownloadFinish(bool isSuccess, string downloadPath, string fileId, string msg = null)
        {
            if (isSuccess)
            {
                Console.WriteLine("文件 " + fileId + " 下载成功，保存位置：" + downloadPath);
            }
            else
            {
                Console.WriteLine("文件 " + fileId + " 下载失败 " + (msg == null ? "" : "原因：" + msg));
            }
        }

        /// <summary>
        /// All running downloads share one progress bar, so it shows the value last reported by
        /// whichever file reported last.
        /// </summary>
        private void FileProgressChanged(int progress, string fileId)
        {
            Console.WriteLine("文件 " + fileId + " 下载进度：" + progress);
            if (!isClosed)
            {
                this.Dispatcher.Invoke(() =>
                {
                    // Dispatcher.Invoke blocks the downloading thread until the bar has been
                    // updated.
                    nameProgressDownload.Value = progress;
                });
            }
        }
    }
}
