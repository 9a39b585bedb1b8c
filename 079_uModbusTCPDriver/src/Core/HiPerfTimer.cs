/*
 * Tracks a millisecond deadline against the wall clock. Start(int) records the current tick count
 * and an expiry point, and IsExpired compares the clock with that point. Stop clears the armed
 * flag, after which IsExpired reports true. Start() with no argument leaves the previous expiry in
 * place.
 */
using System;
using System.Threading;

namespace uModbus.TCPDriver.Core
{
    public class HiPerfTimer
    {
        private long _StartTime;
        private long _ExpiryTime;
        private bool _TimerSet;

        public HiPerfTimer()
        {
            _StartTime = 0;
        }

        public void Start()
        {
            Thread.Sleep(0);
            _TimerSet = true;
        }

        public void Stop()
        {
            _TimerSet = false;
        }

        //Sets timer start count based on time in milliseconds
        public void Start(int milliSeconds)
        {
            _StartTime = System.DateTime.Now.Ticks;     //ticks of 100 nanoseconds
            // DateTime ticks are 100 ns, so one millisecond is 10000 ticks; for example, 250 ms
            // adds 2,500,000 ticks. The long literal makes the product long.
            _ExpiryTime = _StartTime + (milliSeconds * 10000L);
            _TimerSet = true;
        }

        //Check timer has expired.
        public bool IsExpired
        {
            get
            {
                if (!_TimerSet)
                {
                    return true;
                }
                if (_ExpiryTime <= System.DateTime.Now.Ticks)
                {
                    return true;
                }
                return false;
            }
        }
    }
}
