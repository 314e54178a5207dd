using System;
using Microsoft.Xna.Framework;

namespace GameLibrary
{
    /// <summary>
    /// Counts a fixed span of game time from Start. Complete is raised once, by whichever of
    /// Completeness or Finished first finds the time up; after that Started is false again, while
    /// Completeness stays 1 and Finished stays true until the next Start.
    /// </summary>
    public class CountdownTimer
    {
        private readonly double m_milliseconds;
        private double m_startMs;
        private bool m_hasRun;

        public event EventHandler StartEvent;
        public event EventHandler Complete;

        public CountdownTimer(int milliseconds)
        {
            m_milliseconds = milliseconds;
        }

        public bool Started { get; private set; }

        /// <summary>
        /// Starts the count, or restarts it from this time when it is already running.
        /// </summary>
        public void Start(GameTime gameTime)
        {
            m_startMs = gameTime.TotalGameTime.TotalMilliseconds;
            m_hasRun = true;
            Started = true;
            if (StartEvent != null) StartEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// 0 before the first Start, the elapsed fraction while running, and 1 once the time is up.
        /// </summary>
        public double Completeness(GameTime gameTime)
        {
            if (!m_hasRun) return 0;
            if (!Started) return 1;
            var elapsedMs = gameTime.TotalGameTime.TotalMilliseconds - m_startMs;
            if (elapsedMs < m_milliseconds) return elapsedMs / m_milliseconds;

            // Cleared before the handlers run, so a handler may start or drop the timer again.
            Started = false;
            if (Complete != null) Complete(this, EventArgs.Empty);
            return 1;
        }

        public bool Finished(GameTime gameTime)
        {
            return Completeness(gameTime) >= 1;
        }
    }
}
