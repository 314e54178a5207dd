/*
 * Contract for audio: fetch a sound by name, stop everything, per-frame update.
 */
namespace GameLibrary
{
	public interface IAudio
	{
        ISound Request(string name);
        void StopAll();
        void Update();
	}
}
