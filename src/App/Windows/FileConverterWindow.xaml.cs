/*
 * Collects a source file and four numeric settings, checks them, and hands them to a background
 * thread as a ConvertRequest. BrowseButton_Click fills the path box through PickFile.
 * ConvertButton_Click reads the boxes in a fixed order and stops with a message box at the first
 * invalid one. It then derives the output path and starts request.rc on a new thread. The
 * isConverting flag is checked when closing, browsing and converting, so while it is true none of
 * these goes ahead.
 */
#pragma warning disable 1591

using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using Microsoft.Win32;

namespace App.Windows
{
    public sealed partial class FileConverterWindow : Window
    {
        private bool isClosed = false;
        private bool isConverting = false;

        public FileConverterWindow()
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.InitializeComponent();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // While a conversion is flagged, the close is cancelled and isClosed stays false.
            if (isConverting)
            {
                e.Cancel = true;
                return;
            }
            isClosed = true;
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            if (isConverting)
            {
                return;
            }
            string path = PickFile();
            // An empty result means the dialog was dismissed, so the path already in the box is
            // kept.
            if (path == string.Empty)
            {
                return;
            }
            FilePathBox.Text = path;
        }

        private void ConvertButton_Click(object sender, RoutedEventArgs e)
        {
            ConvertRequest request = new ConvertRequest();
            request.owner = this;

            if (isConverting)
            {
                MessageBox.Show(Strings.jx(-1596054638), Strings.jx(-1596054663));
                return;
            }
            request.inputPath = FilePathBox.Text;
            if (request.inputPath == string.Empty)
            {
                MessageBox.Show(Strings.jx(-1596054668), Strings.jx(-1596054663));
                return;
            }
            // ParseNumber uses -1 as its reject sentinel. Checks run width, height, bitrate, then
            // sample rate, so only the first bad field is reported.
            request.widthValue = ParseNumber(WidthBox.Text);
            if (request.widthValue == -1)
            {
                MessageBox.Show(Strings.jx(-1596054695), Strings.jx(-1596054663));
                return;
            }

            request.heightValue = ParseNumber(HeightBox.Text);
            if (request.heightValue == -1)
            {
                MessageBox.Show(Strings.jx(-1596054724), Strings.jx(-1596054663));
                return;
            }

            request.bitrateValue = ParseNumber(BitrateBox.Text);
            if (request.bitrateValue == -1)
            {
                MessageBox.Show(Strings.jx(-1596054765), Strings.jx(-1596054663));
                return;
            }

            request.sampleRateValue = ParseNumber(SampleRateBox.Text);
            if (request.sampleRateValue == -1)
            {
                MessageBox.Show(Strings.jx(-1596054800), Strings.jx(-1596054663));
                return;
            }

            // Inserts the extra text before the last four characters. For example, "C:\v\clip.mp4"
            // (length 13) gets it at index 9, just before ".mp4". A path shorter than four
            // characters makes Insert throw ArgumentOutOfRangeException.
            request.outputPath = request.inputPath.Insert(request.inputPath.Length - 4, Strings.jx(-1596054831));
            // A background thread, so a conversion still running does not keep the process alive
            // once the foreground threads have exited.
            new Thread(request.rc)
            {
                IsBackground = true
            }.Start();
        }

        private string PickFile()
        {
            OpenFileDialog dialog = new OpenFileDialog()
            {
                Filter = Strings.jx(-1596054877)
            };

            if (dialog.ShowDialog() == true)
            {
                return dialog.FileName;
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns -1 for text the regex rejects; int.Parse runs only after the pattern has
        /// matched.
        /// </summary>
        private int ParseNumber(string text)
        {
            if (IsNumber(text))
            {
                return int.Parse(text);
            }
            return -1;
        }

        private bool IsNumber(string text)
        {
            return Regex.IsMatch(text, Strings.jx(-1596054901));
        }

        private sealed partial class ConvertRequest
        {
            public FileConverterWindow owner;
            public string inputPath;
            public string outputPath;
            public int bitrateValue;
            public int sampleRateValue;
            public int widthValue;
            public int heightValue;
            public Action cancelAction;
            public Action completeAction;
        }
    }
}

#pragma warning restore 1591
