/*
 * A processor handles a thumbnail list and carries the pool's Allocated flag; a factory creates
 * processors.
 */
using System.Collections.Generic;

namespace BrowserUtil
{
    public interface IThumbnailProcessor
    {
        void Process(List<IDownloadableThumbnail> list);
        bool Allocated { get; set; }
    }

    public interface IThumbnailProcessorFactory
    {
        IThumbnailProcessor CreateProcessor();
    }
}
