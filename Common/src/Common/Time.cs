/*
 * Two shared clocks cache a timestamp in Now so readers need not query the system time each time.
 * Time.Update counts its calls and refreshes both clocks once every refresh_frames calls; the
 * network clock shifts its time back by a compensation offset.
 */
using System;

namespace Common
{
    /// <summary>
    /// run loop can be slow when CPU is busy, e.g., serialization.
    /// avoid calling getsystemtime too frequently, which will be slow as well
    /// </summary>
    public static class Time
    {
        static Clock _systemClock = new Clock(0);
        static Clock _networkClock = new Clock(0);

        static public Clock systemClock
        {
            get
            {
                return _systemClock;
            }
        }
        static public Clock networkClock
        {
            get
            {
                return _networkClock;
            }
        }

        static public double NetworkCompensation
        {
            get
            {
                return networkClock.CompensationSeconds;
            }
            set
            {
                networkClock.CompensationSeconds = value;
            }
        }
        /// <summary>
        /// Starting at refresh_frames makes the first Update refresh at once: frames goes 20 to 21,
        /// which is not below 20, so both clocks refresh and frames resets to 0.
        /// </summary>
        public static int frames = 20;

        /// the clocks get refreshed every refresh_frames frames
        public static int refresh_frames = 20;

        public static void Update()
        {
            frames++;
            if (frames < refresh_frames)
                return;

            _systemClock.Update();
            _networkClock.Update();

            frames = 0;
        }
    }

    public class Clock
    {
		internal double CompensationSeconds;
		/// <summary>
		/// Holds the default value until the first Update.
		/// </summary>
		public DateTimeOffset Now;

		public Clock(double compensation)
		{
			CompensationSeconds = compensation;
		}

		public void Update()
		{
			if(CompensationSeconds == 0.0)
			{
				Now = DateTimeOffset.Now;
			}
			else
			{
				Now = DateTimeOffset.Now - TimeSpan.FromSeconds(CompensationSeconds);
			}
		}

		/// <summary>
		/// With a compensation of 2.5, 10:00:02.5 becomes 10:00:00.
		/// </summary>
		public DateTimeOffset Compensate(DateTimeOffset dateTimeOffset)
		{
			if(CompensationSeconds == 0.0)
			{
				return dateTimeOffset;
			}
			else
			{
				return dateTimeOffset - TimeSpan.FromSeconds(CompensationSeconds);
			}
		}
    }
}
