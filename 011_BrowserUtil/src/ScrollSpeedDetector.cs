/*
 * Polls a scrollable subject's offset on a background-priority DispatcherTimer and raises LowSpeed
 * when scrolling slows or stops. Each tick compares the offset with the previous tick's; a move of
 * more than five units becomes a speed, which raises the event when below the limit and otherwise
 * marks it pending. A smaller move raises the event once if one is pending, so a single event
 * follows the end of fast scrolling. Start and the subject's size changes also mark it pending.
 */
using System;

using System.Windows;
using System.Windows.Threading;

namespace BrowserUtil
{
    public delegate void OnScrollViewSizeChanged();

    public class ScrollSpeedDetector
    {
        public delegate void LowSpeedDelegate();

        private IScrollableSubject _subject;
        private DispatcherTimer _timer;
        private int _scrollSpeedDetectionInterval;
        private double _scrollSpeedLimit;
        private double _oldOffset;
        private bool _delay;
        public event LowSpeedDelegate LowSpeed;

        private void SetDefaultProfile()
        {
            ScrollSpeedDetectionInterval = 200;
            ScrollSpeedLimit = 1.0;
        }

        public int ScrollSpeedDetectionInterval
        {
            get { return _scrollSpeedDetectionInterval; }
            set
            {
                _scrollSpeedDetectionInterval = value;
                // A running timer ticks at the new interval, which the speed math divides by.
                if (_timer != null)
                    _timer.Interval = TimeSpan.FromMilliseconds(value);
            }
        }

        public double ScrollSpeedLimit
        {
            get { return _scrollSpeedLimit; }
            set { _scrollSpeedLimit = value; }
        }

        public ScrollSpeedDetector(IScrollableSubject subject)
        {
            _subject = subject;
            // Replaces any handler the subject already held, so only this detector hears size
            // changes.
            _subject.SizeChangedHandler = new OnScrollViewSizeChanged(ResetScrollState);
            SetDefaultProfile();
        }

        private void ResetScrollState()
        {
            _delay = true;
        }

        public IScrollableSubject Subject
        {
            get { return _subject; }
        }

        public void Start()
        {
            ResetScrollState();
            if (_timer == null)
            {
                // The timer is bound to the dispatcher of the thread that first calls Start, and
                // ticks there.
                _timer = new DispatcherTimer(TimeSpan.FromMilliseconds(ScrollSpeedDetectionInterval), 
                    DispatcherPriority.Background, OnTimer, Dispatcher.CurrentDispatcher);
            }
            if (!_timer.IsEnabled)
                _timer.Start();
        }

        public void Stop()
        {
            if (_timer != null && _timer.IsEnabled)
                _timer.Stop();
        }

        private void OnTimer(object sender, EventArgs e)
        {
            //check the scrolling velocity
            double errorRange = 5;
            if (Math.Abs(_subject.Offset - _oldOffset) > errorRange)
            {
                double delta = _subject.Offset - _oldOffset;
                double speed = delta / ScrollSpeedDetectionInterval;
                // Speed is offset units per millisecond; times 1000 gives units per second,
                // compared with limit times 96. Example: 100 units in 200 ms is 500 per second,
                // above the default 96, so the event is deferred; a 15-unit move gives 75 and
                // raises it.
                if (Math.Abs(speed) * 1000 < ScrollSpeedLimit * 96)
                {
                    RaiseLowSpeedEvent();
                    _delay = false;
                }
                else
                    _delay = true;
            }
            else if (_delay)
            {
                RaiseLowSpeedEvent();
                _delay = false;
            }

            // Saved on every tick, so each comparison covers only the last interval.
            _oldOffset = _subject.Offset;
        }

        private void RaiseLowSpeedEvent()
        {
            if (LowSpeed != null)
                LowSpeed();
        }
    }
}
