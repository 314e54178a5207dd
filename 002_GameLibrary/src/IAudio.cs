namespace GameLibrary
{
	public interface IAudio
	{
        ISound Request(string titlemusic);
        void StopAll();
        void Update();
	}
}
