/*
 * Uploads a video file to YouTube on a background thread while this window shows an indeterminate
 * progress bar, then reports the outcome on the UI thread. DoUploadToYouTube checks the file,
 * starts the worker and returns at once. The worker builds the request from the given credentials
 * and metadata and records the outcome in m_uploadStatus and m_strVideoUrl. It then hands control
 * to AnalyzeUploadResults on the dispatcher, which hides this window, shows either a results
 * window with the link or an error message, and closes the window.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Google.GData.Client;
using Google.GData.Extensions.MediaRss;
using Google.YouTube;

namespace PAShell.Feature.Share
{
    public partial class YouTubeUploadWindow
    {
        private const string developerKey = "YOUR_YOUTUBE_DEVELOPER_KEY";

        /// <summary>
        /// Wraps _progressBar.SetValue so that Update can call it through Dispatcher.Invoke from
        /// any thread.
        /// </summary>
        private UpdateProgressBarDelegate updatePbDelegate;
        private AnalyzeUploadResultsDelegate analyzeUploadResultsDelegate;
        private DispatcherTimer _timer;
        /// <summary>
        /// The worker thread writes this status and m_strVideoUrl, and AnalyzeUploadResults reads
        /// them on the UI thread; both sides do so only inside m_uploadStatusLock.
        /// </summary>
        private UploadStatus m_uploadStatus;
        private object m_uploadStatusLock;
        private string m_strVideoUrl;

        private delegate void AnalyzeUploadResultsDelegate();

        private delegate void UpdateProgressBarDelegate(DependencyProperty dp, object value);

        private enum UploadStatus
        {
            Success = 0,
            Failed = 1,
            IncorrectCredentials = 2,
            NotAttempted = 3,
        }

        public YouTubeUploadWindow()
        {
            InitializeComponent();
            _timer = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, 100), DispatcherPriority.Background, new EventHandler(OnUploadStatusBarChanged), this.Dispatcher);
            _timer.Start();
            m_uploadStatus = UploadStatus.NotAttempted;
            updatePbDelegate = new UpdateProgressBarDelegate(_progressBar.SetValue);
            analyzeUploadResultsDelegate = new AnalyzeUploadResultsDelegate(AnalyzeUploadResults);
            m_uploadStatusLock = new object();
        }

        private void OnUploadStatusBarChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The int is cast to double because RangeBase.ValueProperty holds a double, and SetValue
        /// rejects a boxed int; Invoke blocks the caller until the UI thread has applied the value.
        /// </summary>
        public void Update(int value)
        {
            this.Dispatcher.Invoke(updatePbDelegate, DispatcherPriority.Background, new object[] { RangeBase.ValueProperty, (double)value });
        }

        /// <summary>
        /// Returns false only when the file does not exist, by which time the window is already
        /// visible; true means only that the upload thread started, and the real outcome is
        /// reported later by AnalyzeUploadResults.
        /// </summary>
        public bool DoUploadToYouTube(string username, string password, string videoTitle, string videoDescription, string file)
        {
            this.Visibility = Visibility.Visible;
            if (!File.Exists(file))
            {
                return false;
            }

            _progressBar.Visibility = Visibility.Visible;
            _progressBar.IsIndeterminate = true;
            _progressBar.IsEnabled = true;
            // Reset before the worker starts; each of the worker's three outcome branches
            // overwrites it.
            m_uploadStatus = UploadStatus.NotAttempted;

            ThreadStart uploadWork = () =>
            {
                // The request is built inside the worker so the authentication and network work
                // stay off the UI thread.
                YouTubeRequestSettings settings = new YouTubeRequestSettings(PAShell.PASystem.ConfigReader.ProductName, "", developerKey, username, password);
                YouTubeRequest request = new YouTubeRequest(settings);
                Video video = new Video();
                video.Title = videoTitle;
                video.Tags.Add(new MediaCategory("Entertainment", "http://gdata.youtube.com/schemas/2007/categories.cat"));
                video.Keywords = App.StrDict["strVideoKey"];
                video.Description = videoDescription;
                video.YouTubeEntry.Private = false;
                // The MIME type is fixed and does not depend on the file's extension.
                video.YouTubeEntry.MediaSource = new MediaFileSource(file, "video/x-msvideo");

                try
                {
                    Video uploaded = request.Upload(video);
                    // The watch link is the fixed prefix followed by the VideoId the service
                    // returns for the uploaded video.
                    string videoUrl = "http://www.youtube.com/watch?v=" + uploaded.VideoId;
                    lock (m_uploadStatusLock)
                    {
                        m_uploadStatus = UploadStatus.Success;
                        m_strVideoUrl = videoUrl;
                    }
                }
                catch (InvalidCredentialsException)
                {
                    // This catch comes before the general one, so a rejected login maps to
                    // IncorrectCredentials rather than Failed.
                    lock (m_uploadStatusLock)
                    {
                        m_uploadStatus = UploadStatus.IncorrectCredentials;
                    }
                }
                catch (Exception)
                {
                    lock (m_uploadStatusLock)
                    {
                        m_uploadStatus = UploadStatus.Failed;
                    }
                }

                // Invoke blocks the worker until AnalyzeUploadResults finishes, because that
                // method shows and closes windows, which only the UI thread may do.
                this.Dispatcher.Invoke(analyzeUploadResultsDelegate, DispatcherPriority.Normal, null);
            };

            Thread uploadThread = new Thread(uploadWork);
            uploadThread.Start();
            return true;
        }

        private void AnalyzeUploadResults()
        {
            string videoUrl = null;
            UploadStatus status;
            lock (m_uploadStatusLock)
            {
                status = m_uploadStatus;
                videoUrl = m_strVideoUrl;
            }

            // A Success status that has no link is treated as Failed, so the results window never
            // opens with an empty URL.
            if (string.IsNullOrEmpty(videoUrl) && status == UploadStatus.Success)
            {
                status = UploadStatus.Failed;
            }

            Hide();

            switch (status)
            {
                case UploadStatus.Success:
                    // The results window takes this window's Owner rather than this window itself,
                    // because this window is closed just below.
                    YouTubeUploadResultsWindow resultsWindow = new YouTubeUploadResultsWindow(videoUrl);
                    resultsWindow.Owner = Owner;
                    resultsWindow.Focus();
                    resultsWindow.Show();
                    break;
                case UploadStatus.IncorrectCredentials:
                    PAShell.CommonWindow.StyleMessageBox.Show(App.StrDict["strUsrPswWrong"], App.StrDict["strError"]);
                    break;
                case UploadStatus.Failed:
                    PAShell.CommonWindow.StyleMessageBox.Show(App.StrDict["strUploadErr"], App.StrDict["strError"]);
                    break;
                // NotAttempted shows no message, but the window is still focused away from and
                // closed.
                case UploadStatus.NotAttempted:
                    break;
            }

            Owner.Focus();
            _timer.Stop();
            Close();
        }
    }
}
