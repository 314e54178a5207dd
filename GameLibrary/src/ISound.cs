namespace GameLibrary
{
	public interface ISound
	{
        /// <summary>
        /// forceRestart asks for playback from the start even if the sound is already playing.
        /// Whether a cue loops is authored in the sound bank, not chosen here.
        /// </summary>
        void Play(bool forceRestart = false);
        void Stop(bool immediate = true);
	}
}
