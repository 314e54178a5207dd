/*
 * Wraps the audio engine and its wave and sound banks, and hands out sound handles by cue name. If
 * any of the three fails to load, audio is disabled: Update does nothing and Request returns a
 * handle whose Play and Stop are empty, so callers need no checks. Each real handle is kept in a
 * list so that StopAll can halt all of them immediately.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;

namespace GameLibrary
{
    public class Audio : IAudio
    {
        private WaveBank m_waveBank;
        private readonly SoundBank m_soundBank;
        private readonly AudioEngine m_audioEngine;
        private readonly List<ISound> m_requestedSounds = new List<ISound>();
        private readonly bool m_isEnabled;

        public Audio(string settings, string waveBank, string soundBank)
        {
            m_isEnabled = true;
            try {
                m_audioEngine = new AudioEngine(settings);
                m_waveBank = new WaveBank(m_audioEngine, waveBank);
                m_soundBank = new SoundBank(m_audioEngine, soundBank);
            }
            catch {
                m_isEnabled = false;
            }
        }

        public void Update()
        {
            if (!m_isEnabled) {
                return;
            }

            m_audioEngine.Update();
        }

        public ISound Request(string name) {
            if (!m_isEnabled) {
                return new NoSound();
            }

            var sound = new Sound(m_soundBank, name);
            m_requestedSounds.Add(sound);
            return sound;
        }

        public void StopAll() {
            foreach (var sound in m_requestedSounds) {
                sound.Stop(true);
            }
        }


        private class NoSound : ISound
        {
            public void Play(bool forceRestart) {
            }

            public void Stop(bool immediate = true) {
            }
        }

        private class Sound : ISound
        {
            private Cue m_cue;
            private readonly SoundBank m_soundBank;
            private readonly string m_name;

            public Sound(SoundBank soundBank, string name) {
                m_soundBank = soundBank;
                m_name = name;
            }
            
            /// <summary>
            /// With forceRestart the current cue is stopped and a new one started; without it, a
            /// cue still playing is left alone. A new cue is fetched from the sound bank for each
            /// play, and a held cue that has finished is disposed first.
            /// </summary>
            public void Play(bool forceRestart) {
                if (forceRestart) {
                    Stop(true);
                }
                else if(IsPlaying) {
                    return;
                }
                if (m_cue != null) {
                    m_cue.Dispose();
                }
                m_cue = m_soundBank.GetCue(m_name);
                m_cue.Play();
            }

            public void Stop(bool immediate) {
                if (m_cue != null) {
                    m_cue.Stop(immediate ? AudioStopOptions.Immediate : AudioStopOptions.AsAuthored);
                    // A cue stopped at once is released here; one stopped as authored may still be
                    // fading out. Dropping the reference lets the next Play fetch a new cue.
                    if (immediate) {
                        m_cue.Dispose();
                    }
                    m_cue = null;
                }
            }

            /// <summary>
            /// False when no cue is held, as before the first Play and after any Stop.
            /// </summary>
            private bool IsPlaying {
                get { return m_cue != null && m_cue.IsPlaying; }
            }
        }
    }
}
