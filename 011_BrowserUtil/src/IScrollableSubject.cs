/*
 * Exposes a scroll offset and a size-change handler slot that ScrollSpeedDetector fills.
 */
namespace BrowserUtil
{
    public interface IScrollableSubject
    {
        double Offset { get; }
        OnScrollViewSizeChanged SizeChangedHandler { get; set; }
    }
}
