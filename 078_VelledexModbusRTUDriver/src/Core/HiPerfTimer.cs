using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;

namespace Velledex.ModbusRTU.Driver.Core
{
    /// <summary>
    /// Expiry timer over the Windows performance counter; it is Windows-only because it calls into
    /// Kernel32.
    /// </summary>
    internal class HiPerfTimer
    {
        #region Fields

        private long _StartTime;
        private long _ExpiryTime;
        private readonly long _Frequency;
        private bool _TimerSet;

        #endregion

        #region Constructors

        /// <summary>
        /// 기본 생성자
        /// </summary>
        public HiPerfTimer()
        {
            _StartTime = 0;
            // A failed frequency query leaves no usable tick rate, so construction throws instead
            // of building a timer that cannot measure time.
            if (!QueryPerformanceFrequency(out _Frequency))
            {
                throw new Win32Exception();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// 타이머 시작
        /// </summary>
        public void Start()
        {
            // This Start() sets only the start tick and leaves the expiry tick unchanged, so
            // IsExpired compares against whatever expiry was set before.
            Thread.Sleep(0);
            QueryPerformanceCounter(out _StartTime);
            _TimerSet = true;
        }

        /// <summary>
        /// 타이머 정지
        /// </summary>
        public void Stop()
        {
            _TimerSet = false;
        }

        /// <summary>
        /// 특정 시간(밀리초) 후 만료되는 타이머 시작
        /// </summary>
        /// <param name="milliSeconds">만료 시간 (밀리초)</param>
        public void Start(int milliSeconds)
        {
            QueryPerformanceCounter(out _StartTime);
            // Converts milliseconds to counter ticks, e.g. a frequency of 10,000,000 with 50 ms
            // gives 500,000 ticks; multiplying before dividing keeps sub-second precision.
            _ExpiryTime = _StartTime + (_Frequency * milliSeconds / 1000);
            _TimerSet = true;
        }

        /// <summary>
        /// 타이머 만료 여부
        /// </summary>
        public bool IsExpired
        {
            get
            {
                // A timer that was never started or has been stopped reports itself as expired.
                if (!_TimerSet)
                {
                    return true;
                }

                long currentTime;
                QueryPerformanceCounter(out currentTime);

                if (_ExpiryTime <= currentTime)
                {
                    return true;
                }

                return false;
            }
        }

        #endregion

        #region P/Invoke Methods

        /// <summary>
        /// 고해상도 성능 카운터 값 획득 (Kernel32.dll)
        /// </summary>
        /// <param name="lpPerformanceCount">성능 카운터 값</param>
        /// <returns>성공 여부</returns>
        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

        /// <summary>
        /// 고해상도 성능 카운터 주파수 획득 (Kernel32.dll)
        /// </summary>
        /// <param name="lpFrequency">주파수</param>
        /// <returns>성공 여부</returns>
        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceFrequency(out long lpFrequency);

        #endregion
    }
}
