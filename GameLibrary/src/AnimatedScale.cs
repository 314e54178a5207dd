/*
 * Animates a value between 0 and 1 over a fixed duration in milliseconds, moving up or down as
 * ToUpper and ToLower request. Update must be called each frame. It measures the time since its
 * previous call and moves Value by that fraction of the duration. Once Value is clamped at either
 * end, the motion stops.
 */
using System;
using Microsoft.Xna.Framework;

namespace GameLibrary
{
    public class AnimatedScale
    {
        private readonly int m_durationMs;
        private Dir m_direction;
        private bool m_directionChanged;
        private float m_msToTarget;
        private float? m_lastUpdateMs;

        public AnimatedScale(int durationMs) {
            m_durationMs = durationMs;
            Value = 0;
            Stop();
        }

        public float Value { get; private set; }

        public void ToUpper() {
            Direction = Dir.Up;
        }

        public void ToLower() {
            Direction = Dir.Down;
        }

        /// <summary>
        /// Writes the field directly, so reaching an end raises no direction-change flag; a later
        /// ToUpper or ToLower still changes from None and so resets timing.
        /// </summary>
        private void Stop() {
            m_direction = Dir.None;
        }

        private Dir Direction {
            get { return m_direction; }
            set {
                if (m_direction == value) {
                    return;
                }
                m_direction = value;
                m_directionChanged = true;
                // Clearing the timestamp makes the next Update only record the time, so time spent
                // before the change is not applied to the new direction.
                m_lastUpdateMs = null;
            }
        }

        public void Update(GameTime gameTime) {
            double ms;
            if (!m_lastUpdateMs.HasValue) {
                m_lastUpdateMs = (float) gameTime.TotalGameTime.TotalMilliseconds;
                ms = 0;
                
            }
            else {
                // Negative elapsed time counts as zero. For a 500 ms duration and a 16 ms frame,
                // Value moves by 0.032 per Update.
                ms = Math.Max(gameTime.TotalGameTime.TotalMilliseconds - m_lastUpdateMs.Value, 0.0);
                m_lastUpdateMs = (float) gameTime.TotalGameTime.TotalMilliseconds;
            }
            if (m_directionChanged) {
                var dir = Direction == Dir.Up ? Dir.Down : Dir.Up;
                var covered = dir == Dir.Up ? 1 - Value : Value;
                var remaining = 1 - covered;
                m_msToTarget = remaining*m_durationMs;
                m_directionChanged = false;
            }

            if (ms > 0) {
                switch (Direction) {
                    case Dir.Up:
                        // The step is elapsed over the full duration, so the remaining distance
                        // takes the remaining time, m_msToTarget.
                        Value += (float)ms/m_durationMs;
                        break;
                    case Dir.Down:
                        Value -= (float)ms/m_durationMs;
                        break;
                    case Dir.None:
                        // With no direction, Update returns here and Value stays where it stopped.
                        return;
                }
            }
            if (Value < 0) {
                Value = 0;
                Stop();
            }
            else if (Value > 1) {
                Value = 1;
                Stop();
            }
        }

        private enum Dir {
            Up, 
            Down,
            None
        }
    }
}
