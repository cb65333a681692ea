/*
 * Runs a polling loop started from the constructor. A background thread fetches a session and
 * shows its qrcode image. Every second it then asks ServiceClient for a job under the session's
 * oauthKey and mirrors the job's status in StatusText. Status code 0 starts a separate worker on
 * the job's ej() text, reports a failed ServiceClient.zp check, waits three seconds and closes the
 * window. UI changes go through Dispatcher.Invoke because the controls belong to the window's
 * thread, and each change is skipped once Window_Closing has set isClosed.
 */
#pragma warning disable 1591

using System.ComponentModel;
using System.Threading;
using System.Windows;

namespace App.Windows
{
    public sealed partial class ProgressWindow : Window
    {
        private bool isClosed = false;

        public ProgressWindow()
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.InitializeComponent();
            StartPolling();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            isClosed = true;
        }

        private void StartPolling()
        {
            new Thread(() =>
            {
                // Fetched once; its oauthKey is reused by every poll below.
                SessionInfo oauth = ServiceClient.dy();
                if (!isClosed)
                {
                    Dispatcher.Invoke(() =>
                    {
                        QRCodeImage.Source = oauth.data.qrcode.CreateSource();
                    });
                }
                // The loop has no exit condition of its own. The only way out is the break below,
                // taken when a poll returns a job after the window has closed. A null job just
                // waits another second.
                while (true)
                {
                    Thread.Sleep(1000);
                    DownloadJob job = ServiceClient.dy(oauth.data.oauthKey, Strings.jx(-1596055144));
                    if (job != null)
                    {
                        // zr() is called on every non-null job, including one that arrives after
                        // the window has closed.
                        job.zr();
                        if (isClosed)
                        {
                            break;
                        }
                        Dispatcher.Invoke(() =>
                        {
                            StatusText.Text = job.ej();
                        });
                        // Codes -5, -2 and -1 only replace the status text, and polling continues.
                        // Any other code leaves the ej() text shown.
                        switch (job.ei())
                        {
                            case -5:
                                if (!isClosed)
                                {
                                    Dispatcher.Invoke(() =>
                                    {
                                        StatusText.Text = Strings.jx(-1596055213);
                                    });
                                }
                                break;
                            case -2:
                                if (!isClosed)
                                {
                                    Dispatcher.Invoke(() =>
                                    {
                                        StatusText.Text = Strings.jx(-1596055218);
                                    });
                                }
                                break;
                            case -1:
                                if (!isClosed)
                                {
                                    Dispatcher.Invoke(() =>
                                    {
                                        StatusText.Text = Strings.jx(-1596055173);
                                    });
                                }
                                break;
                            case 0:
                                if (!isClosed)
                                {
                                    Dispatcher.Invoke(() =>
                                    {
                                        StatusText.Text = Strings.jx(-1596055248);
                                    });
                                }
                                // The worker starts before zp is consulted, so it runs whether or
                                // not that check succeeds.
                                StartWorker(job.ej());
                                if (!ServiceClient.zp(job.ej()))
                                {
                                    if (!isClosed)
                                    {
                                        Dispatcher.Invoke(() =>
                                        {
                                            StatusText.Text = Strings.jx(-1596055319);
                                        });
                                    }
                                }
                                // The three-second pause keeps the final status visible. Closing
                                // sets isClosed, so the next non-null poll ends the loop.
                                Thread.Sleep(3000);
                                if (!isClosed)
                                {
                                    Dispatcher.Invoke(() =>
                                    {
                                        Close();
                                    });
                                }
                                break;
                        }
                    }
                }
            })
            {
                IsBackground = true
            }.Start();
        }

        private void StartWorker(string path)
        {
            // IsBackground is left at its default of false, so unlike the polling thread, this
            // worker keeps the process running until it finishes.
            Thread worker = new Thread(new WorkerArgs() { resultPath = path }.sn);
            worker.Start();
        }

        private sealed partial class WorkerArgs
        {
            public string resultPath;
        }
    }
}

#pragma warning restore 1591
