/*
 * Describes an item a processor can download a thumbnail for, with caching, progress and
 * failure-count state.
 */
using System.Windows.Media;

namespace BrowserUtil
{
    public interface IDownloadableThumbnail
    {
        void SignalThumbnailReady(byte[] data);

        bool IsThumbnailCached { get; }
        string CachedThumbnailPath { get; set; }
        ImageSource Thumbnail { get; set; }
        bool IsDownloading { get; set; }
        byte FailedCount { get; set; }
    }
}
