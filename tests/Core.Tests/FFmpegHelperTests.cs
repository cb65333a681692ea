/*
 * Checks that FFmpegHelper.MergeVideo combines a separate video file and audio file into one
 * container, using ffmpeg to generate one-second test inputs and ffprobe to list the merged file's
 * stream types; Run is shared with FileDownloadUtilTests.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Core.Tests
{
    public class FFmpegHelperTests
    {
        [Fact]
        public void MergedFileHasVideoAndAudioStreams()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            string video = Path.Combine(folder, "video.mp4"), audio = Path.Combine(folder, "audio.m4a"), merged = Path.Combine(folder, "merged.mp4");
            Run("ffmpeg", "-y", "-f", "lavfi", "-i", "testsrc=duration=1:size=160x120:rate=10", "-c:v", "mpeg4", video);
            Run("ffmpeg", "-y", "-f", "lavfi", "-i", "sine=duration=1", "-c:a", "aac", audio);

            Assert.True(FFmpegHelper.MergeVideo(video, audio, merged));

            // With csv=p=0, ffprobe prints one codec_type per line without a section prefix, so
            // one video and one audio stream read "video\naudio" after Trim.
            Assert.Equal("video\naudio", Run("ffprobe", "-v", "error", "-show_entries", "stream=codec_type", "-of", "csv=p=0", merged).Trim());
            Directory.Delete(folder, true);
        }

        internal static string Run(string fileName, params string[] arguments)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(fileName, arguments) { RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process process = Process.Start(startInfo))
            {
                // Stdout is read asynchronously while stderr is drained, so neither pipe can fill
                // up and stall the child before WaitForExit.
                string output = process.StandardOutput.ReadToEndAsync().Result;
                process.StandardError.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}
