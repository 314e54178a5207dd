/*
 * Holds the running score, fuel, level and landing multiplier. Reset starts a new game but keeps
 * HighScore, which the Score setter raises whenever a score beats it.
 */
using System;

namespace LunarPanda.Objects
{
    public class GameStats
    {
        private float m_fuel;
        private int m_score;

        public int LandingMultiplier
        {
            get;
            set;
        }

        public int Score
        {
            get { return m_score; }
            set {
                m_score = value;
                if (m_score > HighScore)
                {
                    HighScore = Score;
                }
            }
        }

        public int HighScore
        {
            get; private set;
        }

        public float Fuel
        {
            get { return m_fuel; }
            set {
                // Fuel never goes below zero, so drawing more than is left simply empties it.
                m_fuel = Math.Max(0,value);
            }
        }

        public int Level
        {
            get;
            set;
        }

        public void Reset()
        {
            Score = 0;
            LandingMultiplier = 0;
            Fuel = 0;
            Level = 1;
        }
    }
}
