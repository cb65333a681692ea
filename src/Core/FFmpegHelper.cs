using System.Diagnostics;
using System.IO;

namespace Core
{
    /// <summary>
    /// Runs ffmpeg, which must be on PATH.
    /// </summary>
    public static class FFmpegHelper
    {
        /// <summary>
        /// Copies the video and audio streams into destVideo, replacing it, and tells whether the
        /// merged file exists.
        /// </summary>
        public static bool MergeVideo(string video, string audio, string destVideo)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo("ffmpeg", new[] { "-y", "-i", video, "-i", audio, "-c", "copy", destVideo });
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            using (Process process = Process.Start(startInfo))
            {
                process.WaitForExit();
            }
            return File.Exists(destVideo);
        }
    }
}
