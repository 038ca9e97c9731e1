/*
 * Holds pending thumbnails in a size-capped list guarded by a lock on the instance. The most
 * recently pushed item sits at index 0 and is popped first. Pushing an item that is already
 * present moves it to the front instead of duplicating it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrowserUtil
{
    class RequestStack
    {
        private List<IDownloadableThumbnail> _stack = new List<IDownloadableThumbnail>();
        public int MaxLengthOfQueue { get; set; }

        public void Push(IDownloadableThumbnail item)
        {
            lock (this)
            {
                _stack.Remove(item);
                // When the stack is full, the oldest entry at the bottom is dropped. With max 3
                // and [c,b,a], pushing d gives [d,c,b]. Pushing b instead first removes b, which
                // leaves room, and gives [b,c,a].
                if (_stack.Count == MaxLengthOfQueue)
                {
                    _stack.RemoveAt(_stack.Count - 1);
                }
                _stack.Insert(0, item);
            }
        }

        public void Push(List<IDownloadableThumbnail> items)
        {
            if (items.Count == 0)
            {
                return;
            }

            lock (this)
            {
                foreach (IDownloadableThumbnail item in items)
                {
                    _stack.Remove(item);
                }

                // Only as many leading items as fit are inserted, in their given order. With max
                // 100, 98 held and 5 pushed, only the first 2 go in and the other 3 are dropped.
                if (_stack.Count < MaxLengthOfQueue)
                {
                    _stack.InsertRange(0, items.GetRange(0, Math.Min(items.Count, MaxLengthOfQueue - _stack.Count)));
                }
            }
        }

        public IDownloadableThumbnail Pop()
        {
            lock (this)
            {
                if (_stack.Count == 0)
                {
                    return null;
                }

                IDownloadableThumbnail result = _stack[0];
                _stack.RemoveAt(0);
                return result;
            }
        }

        public List<IDownloadableThumbnail> Pop(int prefCount)
        {
            lock (this)
            {
                // Returns null rather than an empty list. The pump checks for null to decide
                // whether to recycle its processor.
                if (_stack.Count == 0 || prefCount == 0)
                {
                    return null;
                }

                List<IDownloadableThumbnail> result = _stack.GetRange(0, Math.Min(prefCount, _stack.Count));
                _stack.RemoveRange(0, result.Count);
                return result;
            }
        }

        public void Clear()
        {
            lock (this)
            {
                _stack.Clear();
            }
        }
    }
}
