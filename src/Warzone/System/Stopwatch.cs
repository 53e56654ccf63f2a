using UnityEngine;

namespace Warzone.System
{
    /// <summary>
    /// Counts the passed time since starting it. Do not forget to stop it if it is not needed anymore.
    /// It will never let the TimePassedSinceStart surpass the TotalRunningTime.
    /// OnTimeIsUp will be called one time (TimeUpEventAlreadySent = true) if TimePassedSinceStart has reached TotalRunningTime (set to 0 to run for endless).
    /// (Call Start(time) or Start(time, intervalTime) to enable the timer again)
    /// </summary>
    public class Stopwatch
    {
        public float TimePassedSinceStart = 0;
        /// <summary>
        /// The events start with empty handlers, so they can be raised without null checks.
        /// </summary>
        public event global::System.Action OnTimeIsUp = () => { };
        public event global::System.Action OnIntervalReached = () => { };
        public event global::System.Action<float> OnRunningTimeUpdated = (newTimeRunning) => { };

        public bool IsRunning = false;

        /// <summary>
        /// Makes sure OnTimeIsUp fires only once per start.
        /// </summary>
        bool TimeUpEventAlreadySent = false;
        float IntervalTime = 0f;
        float IntervalTimeCount = 0f;

        bool SingleInterval = false;

        StopWatchUpdateType UpdateType;

        // need to cache start for unscaled time updates
        float RealtimeStart;

        bool NotRunningWarningShown;

        /// <summary>
        /// Will be defaulted to scaled time as update type
        /// </summary>
        public Stopwatch()
        {
            this.UpdateType = StopWatchUpdateType.ScaledTime;
        }

        public Stopwatch(StopWatchUpdateType type)
        {
            this.UpdateType = type;
        }

        /// <summary>
        /// get the total length of the stopwatch run
        /// </summary>
        /// <value>The total running time.</value>
        public float TotalRunningTime { get; private set; }

        /// <summary>
        /// Returns current time in a normalized value.
        /// </summary>
        /// <value>The time past normalized.</value>
        public float TimePastNormalized { get { return this.TimePassedSinceStart / this.TotalRunningTime; } }

        /// <summary>
        /// Gets the running time left.
        /// </summary>
        /// <value>The running time left.</value>
        public float RunningTimeLeft { get { return this.TotalRunningTime - this.TimePassedSinceStart; } }

        /// <summary>
        /// Has the stopwatch reached its end
        /// </summary>
        /// <value>true if the time is up; otherwise, false.</value>
        public bool TimeIsUp { get { return this.TimePassedSinceStart >= this.TotalRunningTime; } }

        /// <summary>
        /// Start the stopwatch with a specific time in seconds
        /// </summary>
        /// <param name="time">The time the stopwatch runs in seconds, use an aboslutely small value e.g < 0.01 to set the stopwatch to run for eternity</param>
        public void Start(float time)
        {
            this.Reset();

            this.TotalRunningTime = time;

            // Any value below 0.01, including negative ones, means the stopwatch runs without end.
            if (this.TotalRunningTime < 0.01)
            {
                this.TotalRunningTime = float.PositiveInfinity;
            }

            this.IsRunning = true;
        }

        public void StartWithIntervals(float time, float intervalTime)
        {
            // Reset sets the interval to infinity, so IntervalTime has to be assigned after it.
            this.Reset();

            this.IntervalTime = intervalTime;

            this.TotalRunningTime = time;

            if (this.TotalRunningTime < 0.01)
            {
                this.TotalRunningTime = float.PositiveInfinity;
            }

            this.IsRunning = true;
        }

        public void StartWithSingleInerval(float time, float intervalTime)
        {
            this.Reset();

            this.IntervalTime = intervalTime;
            this.SingleInterval = true;
            this.TotalRunningTime = time;

            // Unlike the other starts, only exactly 0 means endless here. A small value such as
            // 0.005 gives a very short run.
            if (this.TotalRunningTime == 0)
            {
                this.TotalRunningTime = float.PositiveInfinity;
            }

            this.IsRunning = true;
        }

        /// <summary>
        /// Resets the time passed since start
        /// </summary>
        public void Reset()
        {
            TimeUpEventAlreadySent = false;
            TimePassedSinceStart = 0;
            // An infinite interval means the interval check in UpdateTime never passes after a
            // plain Start.
            IntervalTime = float.PositiveInfinity;
            IntervalTimeCount = 0f;
            SingleInterval = false;

            // important to make sure realtime does start from 0 again
            if (this.UpdateType == StopWatchUpdateType.UnscaledTime)
            {
                // Unscaled updates measure from this moment, so time that passed before the reset
                // is not counted.
                this.RealtimeStart = Time.realtimeSinceStartup;
            }
        }

        /// <summary>
        /// replace time => set new running duration. Will not reset TimePassedSinceStart value
        /// </summary>
        /// <param name="newVal"></param>
        public void SetRunningDuration(float newVal)
        {
            // The time already passed is kept. Setting a duration shorter than it makes TimeIsUp
            // true on the next update.
            this.TotalRunningTime = newVal;

            if (this.TotalRunningTime < 0.01)
            {
                this.TotalRunningTime = float.PositiveInfinity;
            }
        }

        /// <summary>
        /// stops / freezes time/measureing
        /// </summary>
        public void Stop()
        {
            this.IsRunning = false;
        }

        /// <summary>
        /// For ExecuteInEditor-Calls, has to be manually updated since we're not using unity's Update method
        /// </summary>
        public void UpdateTime()
        {
            if (!this.IsRunning)
            {
                if (!this.NotRunningWarningShown)
                {
                    Debug.LogWarning("StopWatch: Updating time on not running StopWatch. This message will only appear once.");
                    this.NotRunningWarningShown = true;
                }
                return;
            }

            float deltaTime = Time.deltaTime;

            if (this.UpdateType == StopWatchUpdateType.UnscaledTime)
            {
                // Unscaled mode measures real time between calls, so pauses and timeScale do not
                // affect it.
                deltaTime = Time.realtimeSinceStartup - this.RealtimeStart;
                this.RealtimeStart = Time.realtimeSinceStartup;
            }

            TimePassedSinceStart += deltaTime;
            // The event gets the value before clamping. With a total of 2, at 1.9 plus 0.3 it
            // receives 2.2, while 2.0 is stored.
            OnRunningTimeUpdated(TimePassedSinceStart);

            TimePassedSinceStart = Mathf.Min(this.TotalRunningTime, TimePassedSinceStart);

            // Fires at most once per update, even if several intervals passed. With a 1 s
            // interval, the event fires at the first update at or past 1.0, then at or past 2.0.
            if (TimePassedSinceStart - IntervalTimeCount >= IntervalTime)
            {
                if (SingleInterval)
                {
                    // An infinite count makes the difference negative infinity, so this interval
                    // never fires again.
                    IntervalTimeCount = float.PositiveInfinity;
                }
                else
                {
                    IntervalTimeCount += IntervalTime;
                }

                OnIntervalReached();
            }

            if (TimeIsUp && !TimeUpEventAlreadySent)
            {
                TimeUpEventAlreadySent = true;
                OnTimeIsUp();
            }
        }
    }
}
