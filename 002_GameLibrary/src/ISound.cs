namespace GameLibrary
{
	public interface ISound
	{
        /// <summary>
        /// forceRestart asks for playback from the start even if the sound is already playing.
        /// </summary>
        void Play(bool forceRestart);
        void Stop(bool immediate = true);
	}
}
