/*
 * Runs a QR-code login: InitView starts a background thread that fetches a login URL, shows its QR
 * image, then polls the login status every second with its oauthKey. UI changes go through
 * Dispatcher.Invoke because the thread is not the UI thread, and the shared isClosed flag makes it
 * skip UI calls and stop polling after the window closes.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Core;

namespace BilibiliDownloader {
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : Window {

        public LoginWindow() {
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            InitializeComponent();
            InitView();
        }

        /// <summary>
        /// Written on the UI thread and read by the polling thread; the polling loop's only exit is
        /// when this is true.
        /// </summary>
        private bool isClosed = false;

        private void WindowClosing(object sender, CancelEventArgs e) {
            isClosed = true;
        }

        private void InitView() {
            new Thread(() => {
                Core.entity.LoginUrl loginUrl = Login.GetLoginUrl();
                if (!isClosed) this.Dispatcher.Invoke(new Action(() => {
                    if (!loginUrl.status) {
                        this.Close();
                        MessageBox.Show("出现一些错误！", "提示");
                        return;
                    }
                    nameLoginQRCode.Source = Login.GetLoginQRCode(loginUrl.data.url);
                    Console.WriteLine(loginUrl.data.url + "\n");
                }));
                // Also stops the background thread on failure, even when the window was already
                // closed and the UI branch above was skipped.
                if (!loginUrl.status) return;

                while (true) {
                    Thread.Sleep(1000);
                    Core.entity.LoginInfo loginInfo = Login.GetLoginInfo(loginUrl.data.oauthKey, "https://www.bilibili.com");
                    // Checked after the blocking status request, since the window may have closed
                    // while it ran.
                    if (isClosed) break;
                    this.Dispatcher.Invoke(new Action(() => {
                        Console.WriteLine(loginInfo.code.ToString() + "\n" + loginInfo.message + "\n" + loginInfo.url + "\n");
                    }));
                    switch(loginInfo.code) {
                        case -1: continue;
                        case -2: continue;
                        case -3: continue;
                        case -4: continue;
                        case -5: {
                            if (!isClosed) this.Dispatcher.Invoke(new Action(() => {
                                nameDisplay.Text = "已扫码，请在APP中确认~";
                            }));
                            continue;
                        }
                        // This break leaves only the switch, so code 0 falls through to the
                        // success steps below; every other code keeps polling.
                        case  0: break;
                        default: continue;
                    }
                    if (!isClosed) this.Dispatcher.Invoke(new Action(() => {
                        nameDisplay.Text = "登录成功！(3秒后自动回到主窗口)";
                    }));
                    // On a failed save this text replaces the success message before the 3-second
                    // wait.
                    if (!Login.SaveLoginInfoCookies(loginInfo.url)) {
                        if (!isClosed) this.Dispatcher.Invoke(new Action(() => {
                            nameDisplay.Text = "未保存登录信息！(3秒后自动回到主窗口)";
                        }));
                    }
                    Thread.Sleep(3000);
                    if (!isClosed) this.Dispatcher.Invoke(new Action(() => {
                        this.Close();
                    }));
                }
            }) { IsBackground= true }.Start();
        }
    }
}
