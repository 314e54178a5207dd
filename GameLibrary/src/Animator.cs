/*
 * Tracks the current frame of an animation with a fixed number of frames, working it out from the
 * game time elapsed since the first enabled Update and the FramesPerSecond rate. Update must be
 * called every tick, but it does nothing until Enabled is set to true, because m_enabled starts as
 * false. In repeat mode the frame wraps around the frame count. Otherwise the animator disables
 * itself on reaching the final frame. ReverseFrames mirrors the computed index so the frames play
 * from last to first.
 */
using Microsoft.Xna.Framework;

namespace GameLibrary
{
    public class Animator
    {
        // variables
        private readonly int m_frameCount;
        private int m_frame;
        private double m_startTime;
        private bool m_enabled;

        // constructor
        public Animator(int frameCount)
        {
            m_frameCount = frameCount;
            // With a rate of 0 the computed frame stays at 0 (the last frame when reversed) until
            // a rate is set.
            FramesPerSecond = 0;
            Repeat = true;
        }

        public float FramesPerSecond { private get; set; }

        public bool ReverseFrames { internal get; set; }

        public bool Repeat { internal get; set; }

        public int Frame
        {
            get { return m_frame; }
            set
            {
                if (value < 0 || value >= m_frameCount)
                    throw new System.InvalidOperationException(string.Format("Frame ({0}) must be between 0 and {1}", 
                        value, m_frameCount - 1));

                m_frame = value;
            }
        }

        public void Update(GameTime gameTime)
        {
            if (!Enabled) return;

            // update current frame
            if (!Started)
            {
                // The first enabled Update only records the start time and shows the first frame,
                // which is the last one when reversed.
                Started = true;
                m_startTime = gameTime.TotalGameTime.TotalMilliseconds;
                Frame = ReverseFrames ? m_frameCount - 1 : 0;
                return;
            }

            var totalMs = gameTime.TotalGameTime.TotalMilliseconds - m_startTime;
            // Example: after 1500 ms at 8 fps this gives 12, and with 5 repeating frames 12 % 5
            // leaves frame 2.
            int calcFrame = (int)(totalMs / 1000.0 * FramesPerSecond);

            if (Repeat)
            {
                calcFrame %= m_frameCount;
            }
            else
            {
                // A non-repeating run stops on the final index and clamps any overshoot, so a late
                // tick cannot push Frame out of range.
                if (calcFrame >= m_frameCount - 1)
                {
                    Enabled = false;
                    calcFrame = m_frameCount - 1;
                }
            }

            if (ReverseFrames)
            {
                // Mirrors the index, so with 5 frames index 1 becomes 3 and index 0 becomes 4.
                calcFrame = m_frameCount - calcFrame - 1;
            }

            Frame = calcFrame;
        }

        private bool Started { get; set; }

        public bool Enabled
        {
            get { return m_enabled; }
            set
            {
                // Returning early here means setting true on a running animation does not restart
                // it.
                if (m_enabled == value)
                    return;
                m_enabled = value;
                // Re-enabling a non-repeating animation restarts it, because clearing Started
                // makes the next Update record a fresh start time and pick the first frame for the
                // current direction.
                if (value && !Repeat)
                {
                    Frame = 0;
                    Started = false;
                }
            }
        }

        #region Public properties

        public int FrameCount
        {
            get { return m_frameCount; }
        }

        #endregion Public properties
    }
}
