using AI.Strings;
using System;
using System.Timers;

namespace SOLNOTEC.Support
{

    /// <summary>
    /// Delegate to determine when a change occured related to analog changes.
    /// </summary>
    /// <param name="value">value of analog</param>
    public delegate void SOLNOTECAnalogChanged(ushort value);

    /// <summary>
    /// This is the base class of the analog object being polled by the system globally.
    /// </summary>
    public class SOLNOTECAnalog : IDisposable
    {
        private SOLNOTECAnalogChanged _onAnalog;

		/// <summary>
		/// Handles the exception error reporting
		/// </summary>
		/// <param name="area">Area the exception occurred</param>
		/// <param name="ex">Exception thrown to be handled</param>
        public Action<string, Exception> onException;

        /// <summary>
        /// Fires when the analog has changed to either increment or decrement.
        /// </summary>
        public event SOLNOTECAnalogChanged onAnalog
        {
            add { _onAnalog += value; }
            remove { _onAnalog -= value; }
        }

        /// <summary>
        /// 658 per percent, so 99% is 65142; 100% is pinned to 65535 because 100 * 658 = 65800
        /// would overflow a ushort.
        /// </summary>
        public const ushort Crestron0Percent   = 0;
        public const ushort Crestron1Percent   = 658;
        public const ushort Crestron99Percent  = Crestron1Percent * 99;
        public const ushort Crestron100Percent = 0xffff;
        private readonly object _sync = new object();
        private ushort _min;
        private ushort _max;
        private ushort _incrementTimer;
        private ushort _startTimer;
        private ushort _actual;
        private Timer _timer;
        private int _token;
        private int _version;
        private int _publishedVersion;
        private int _isPublishing;

        /// <summary>
        /// This creates a new instance of the analog polling device.
        /// </summary>
        public SOLNOTECAnalog()
        {
            // Min and Max bound move and Increment/Decrement in raw units, so by default a ramp is
            // held to 0-100, not 0-65535.
            Min = 0; // min position; 0%
            Max = 100; // max position; 100% 
            incrementTimer = 100; // tick value every '100' milliseconds
            startTimer = 250;
        }

        #region Methods, Delegates and Functions

        /// <summary>
        /// Minimum value of the analog.
        /// </summary>
        public ushort Min { get => _min; set => _min = value; }

        /// <summary>
        /// Maximum value of the analog.
        /// </summary>
        public ushort Max { get => _max; set => _max = value; }

        /// <summary>
        /// Time to increment the analog by 1 percent; default is 100 milliseconds.
        /// </summary>
        public ushort incrementTimer { get => _incrementTimer; set => _incrementTimer = value; }

        /// <summary>
        /// Time to wait before performing the first action of the analog; default is 250 milliseconds.
        /// </summary>
        public ushort startTimer { get => _startTimer; set => _startTimer = value; }

        /// <summary>
        /// UShort value of the analog; within range 0 and 65535.
        /// </summary>
        public ushort uShortValue { get { lock (_sync) { return _actual; } } set { lock (_sync) { _actual = value; } } }

        /// <summary>
        /// Manner the analog is expressed; as string value.
        /// </summary>
        public override string ToString() => string.Format("{0}; uShort: {1}", base.ToString(), uShortValue);

        /// <summary>
        /// This will allow the analog to ramp upwards until up event is triggered.
        /// </summary>
        /// <param name="press">Whether the button is pressed or released.</param>
        public void Raise(bool press)
        {
            if (press) startHold(true);
            else Stop();
        }

        /// <summary>
        /// This will allow the analog to ramp downwards until down event is triggered.
        /// </summary>
        /// <param name="press">Whether the button is pressed or released.</param>
        public void Lower(bool press)
        {
            if (press) startHold(false);
            else Stop();
        }

        /// <summary>
        /// Update the analog externally if analog is changing outside of this implementation.
        /// </summary>
        /// <param name="analog">value as a uShort</param>
        public void updateAnalog(ushort analog)
        {
            lock (_sync)
            {
                setAnalog(analog);
            }

            publish();
        }

        /// <summary>
        /// Ramp to a specific value; immediately stops changing increments and route to specified value.
        /// </summary>
        public void Ramp(ushort target)
        {
            lock (_sync)
            {
                stopTimer();

                ushort current = _actual;
                if (target == current)
                    setAnalog(target);
                else
                {
                    // The whole ramp is spread over about 2 seconds: 1000 units gives 2 ms per
                    // unit, which is raised to 150 ms with step = round(150/2) + 1 = 76.
                    double interval = 2000d / Math.Abs(target - current); // How long to hold each step
                    int step = 1; // Step per event

                    if (interval < 150)  // when interval is less than 150ms
                    {
                        step = ((int)Math.Round(150 / interval)) + 1;  // increase step value;
                        interval = 150;  // set event interval to 150 ms
                    }

                    bool up = target > current;
                    // The token is captured so a tick that fires after stopTimer or a new ramp
                    // does nothing.
                    int token = _token;      
                    _timer = new Timer(interval) { AutoReset = true };
                    _timer.Elapsed += (s, e) =>
                    {
                        lock (_sync)
                        {
                            if (token != _token) return;

                            // Stops at the target; stops early at Min or Max, where the timer keeps
                            // ticking until it is stopped, but no longer changes the value.
                            for (int i = 0; i < step; i++) // update step amount on each timer event
                            {
                                bool canChange = move(up);
                                if (_actual == target) { stopTimer(); break; }
                                if (!canChange) break;
                            }				            				            
                        }

                        publish();
                    };

                    _timer.Start();
                    return;
                }
            }

            publish();
        }
        #endregion

        #region Helper Functions

        /// <summary>
        /// Converts a percentage value to an equivalent UShort value between 0 and 65535.
        /// </summary>
        /// <param name="percentage">value of the percentage from 0 - 100</param>
        public static ushort ToCrestron(int percentage)
        {
            if (percentage <= 0)
                return Crestron0Percent;
            else if (percentage >= 100)
                return Crestron100Percent;

            // For example 50 gives 32900; inputs at or below 0 and at or above 100 are clamped
            // before this point.
            return (ushort)(percentage * Crestron1Percent);
        }

        /// <summary>
        /// Converts an equivalent UShort value to a value between 0 and 100.
        /// </summary>
        /// <param name="percentage">UShort value of from 0 - 65535</param>
        public static ushort FromCrestron(ushort percentage)
        {
            if (percentage == Crestron100Percent)
                return 100;

            // Rounds to the nearest percent: 32900 / 658 = 50. Values above 65142 give 100 as
            // well.
            return (ushort)((percentage / (float)Crestron1Percent) + 0.5f);
        }

        /// <summary>
        /// Scales an analog value between 2 ranges; createc suitable for convert inputs into different parameters.
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <param name="inLow">lower range of value being converted into different values.</param>
        /// <param name="inHigh">upper range of value being converted into different values.</param>
        /// <param name="outLow">lower range of value to convert to.</param>
        /// <param name="outHigh">upper range of value to convert to.</param>
        public static short Scale(short value, short inLow, short inHigh, short outLow, short outHigh)
        {
            // An empty input range would divide by zero, so outLow is returned instead.
            if (inHigh == inLow)
                return outLow;

            // The result is truncated toward zero and not clamped, so inputs outside the range can
            // go past the output range or wrap when cast to short.
            return (short)(((value - inLow) / (float)(inHigh - inLow)) * (outHigh - outLow) + outLow);
        }

        /// <summary>
        /// Increases a percetage value by '1' as (+) if below the max value; otherwise max value stays static.
        /// </summary>
        /// <param name="percentage">value between 0-65535</param>
        public ushort IncrementCrestron(ushort percentage)
        {
            if (percentage < Max)
                percentage++;

            return percentage;
        }

        /// <summary>
        /// Decreases a percetage value by '1' as (-) if above the minimum value; otherwise minimum value stays static.
        /// </summary>
        /// <param name="percentage">value between 0-65535</param>
        public ushort DecrementCrestron(ushort percentage)
        {
            if (percentage > Min)
                percentage--;

            return percentage;
        }
        #endregion

        #region Private
		
        /// <summary>
        /// Set a poll analog while either up or down is pressed based on assumptions provided by this implementation.
        /// </summary>
        /// <param name="up">Whether the analog is going upward or downward.</param>
        private void startHold(bool up)
        {
            lock (_sync)
            {
                stopTimer();
                if (move(up))
                {
                    var localToken = _token;
                    // The first step happens right away; repeating starts after startTimer, at
                    // least 1 ms.
                    _timer = new Timer(Math.Max((int)startTimer, 1)) { AutoReset = false };
                    _timer.Elapsed += (s, e) =>
                    {
                        lock (_sync)
                        {
                            if (localToken != _token)
                                return;

                            // Swaps the one-shot timer for the repeating one under the lock, so a
                            // Stop either comes first or disposes the new timer.
                            _timer.Dispose();
                            _timer = new Timer(incrementTimer) { AutoReset = true };
                            _timer.Elapsed += (ss, ee) =>
                            {
                                lock (_sync)
                                {
                                    if (localToken != _token) return;
                                    if (!move(up)) stopTimer();
                                }

                                publish();
                            };

                            _timer.Start();
                        }
                    };

                    _timer.Start();
                }
            }

            publish();
        }

        private bool move(bool up)
        {
            ushort now = _actual;
            ushort target = up ?
                now < Max ? (ushort)(now + 1) : Max :
                now > Min ? (ushort)(now - 1) : Min;
			
            setAnalog(target);
            // Returns false once the limit is reached, which tells callers to stop stepping.
            return up ? (target < Max) : (target > Min);
        }

        private void setAnalog(ushort val)
        {
            _actual = val;
            // Every set bumps the version, even to the same value, so publish raises the event
            // again.
            _version++;
        }

        private void stopTimer()
        {
            // The token is bumped even when no timer exists, so any pending callbacks become
            // stale.
            _token++;
            if (_timer == null) return;
            _timer.Stop();
            _timer.Dispose();
            _timer = null;
        }

        private void publish()
        {
            while (true)
            {
                // Only one thread delivers events; a caller that loses the race leaves the
                // delivery to the thread already publishing.
                if (System.Threading.Interlocked.CompareExchange(ref _isPublishing, 1, 0) != 0) 
                    return;

                try
                {
                    while (true)
                    {
                        ushort value;
                        lock (_sync)
                        {
                            if (_version == _publishedVersion)
                                break;
                            _publishedVersion = _version;
                            value = _actual;
                        }
                        try
                        {
                            // The handler is called outside the lock so it can call back into this
                            // object without deadlocking.
                            _onAnalog?.Invoke(value);
                        }
                        catch (Exception ex)
                        {   
                            onException?.Invoke("SOLNOTECAnalog : _onAnalog", ex);
                        }
                    }
                }
                finally
                {
                    System.Threading.Volatile.Write(ref _isPublishing, 0);
                }
                // Checked again after the flag is released, so a version bumped during that gap is
                // still published and not lost.
                lock (_sync)
                    if (_version == _publishedVersion)
                        break;
            }
        }
        #endregion

        /// <summary>
        /// Dispose of managed resources.
        /// </summary>
        public void Dispose() => Stop();

        /// <summary>
        /// Stops the analog from passing forward until a change occurs again.
        /// </summary>
        public void Stop()
        {
            lock (_sync)
            {
                stopTimer();
            }
        }
    }
}
