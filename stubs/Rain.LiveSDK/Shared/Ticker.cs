// Stand-in for the vendor SDK wrapper: the timer behind the periodic callbacks
// (statistics, network quality, volumes) that an SDK fires while in a channel.
using System;
using System.Threading;

namespace Rain.LiveSDK
{
    internal sealed class Ticker : IDisposable
    {
        /// <summary>
        /// The interval where the caller has set none.
        /// </summary>
        internal const int DefaultInterval = 2000;

        private Timer _timer;

        /// <summary>
        /// Calls tick every interval milliseconds until stopped; an exception of tick is dropped,
        /// as an SDK's callback thread drops it.
        /// </summary>
        internal void Start(int interval, Action tick)
        {
            Stop();
            if (interval <= 0)
            {
                interval = DefaultInterval;
            }
            _timer = new Timer(state =>
            {
                try { tick(); }
                catch { }
            }, null, interval, interval);
        }

        internal void Stop()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
