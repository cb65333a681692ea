/*
 * Edits two Core.Settings values, the download thread count and the region option: InitView loads
 * them into the controls, and the allow button validates and saves them before closing.
 */
using System.Windows;
using System.Windows.Controls;

namespace BilibiliDownloader {
    /// <summary>
    /// SettingsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SettingsWindow : Window {
        public SettingsWindow() {
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            InitializeComponent();
            InitView();
        }

        private void WindowClosing(object sender, System.ComponentModel.CancelEventArgs e) {
            
        }

        private void InitView() {
            nameDownloadThread.Text = Core.Settings.GetDownloadThread().ToString();
            nameLiftingOfRegion.IsChecked = Core.Settings.IsLiftingOfRegion();

        }

        private void AllowButtonClick(object sender, RoutedEventArgs e) {
            // Non-integers and values below 1, such as "0" or "abc", show a prompt and keep the
            // window open with nothing saved.
            if (!int.TryParse(nameDownloadThread.Text, out int downloadThread) || downloadThread < 1) {
                MessageBox.Show("请输入正确的下载线程数！", "提示");
                return;
            }
            Core.Settings.SetDownloadThread(downloadThread);
            // IsChecked is a nullable bool, so an indeterminate null state is saved as false.
            Core.Settings.SetLiftingOfRegion(nameLiftingOfRegion.IsChecked == true);
            this.Close();
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e) {
            this.Close();
        }
    }
}
