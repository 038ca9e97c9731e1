using System;
using System.Threading;

namespace Telranix.AddressBook.DataLayer.Schedule
{
    public delegate void TimeReachedEventHandler(DateTime time);

    /// <summary>
    /// Raises TimeReached at each local midnight between Start and Stop.
    /// </summary>
    public class MidnightTimer
    {
        private Timer _timer;

        public event TimeReachedEventHandler TimeReached;

        public void Start()
        {
            lock (this)
            {
                if (_timer == null)
                    _timer = new Timer(OnTimer, null, Timeout.Infinite, Timeout.Infinite);
                Arm();
            }
        }

        public void Stop()
        {
            lock (this)
            {
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
            }
        }

        private void Arm()
        {
            TimeSpan due = DateTime.Now.Date.AddDays(1) - DateTime.Now;
            _timer.Change(due < TimeSpan.Zero ? TimeSpan.Zero : due, Timeout.InfiniteTimeSpan);
        }

        private void OnTimer(object state)
        {
            TimeReachedEventHandler handler = TimeReached;
            if (handler != null)
                handler(DateTime.Now);
            lock (this)
            {
                if (_timer != null)
                    Arm();
            }
        }
    }
}
