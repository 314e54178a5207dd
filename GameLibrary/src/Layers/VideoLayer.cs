/*
 * Layer that plays a video through a VideoPlayer and draws the current frame on each draw. The
 * player loops by default and, with autoPlay, starts on the first update rather than in the
 * constructor.
 */
namespace GameLibrary.Layers
{
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
  public class VideoLayer : Layer
  {
    private readonly Video m_video;
    private readonly bool m_autoPlay;
    private VideoPlayer m_player;

    private bool m_isFirstUpdate = true;

    public bool AutoRepeat
    {
      get { return m_player.IsLooped; }
      set { m_player.IsLooped = value; }
    }

    public VideoLayer(GraphicsDevice graphicsDevice, Video video, bool autoPlay) :
      base(graphicsDevice, video.Width, video.Height)
    {
      m_video = video;
      m_autoPlay = autoPlay;
      m_player = new VideoPlayer();
      AutoRepeat = true;
    }

    public void Play()
    {
      // Stopping first makes Play restart the video from the beginning, even when it is already
      // playing.
      m_player.Stop();
      m_player.Play(m_video);
    }

    public void Stop()
    {
      m_player.Stop();
    }

    public override void Update(GameTime gameTime)
    {
      if (!IsUpdateable)
      {
        return;
      }

      if (m_isFirstUpdate)
      {
        if (m_autoPlay)
        {
          Play();
        }
        m_isFirstUpdate = false;
      }

      base.Update(gameTime);
    }

    protected override void DrawImpl(SpriteBatch spriteBatch)
    {
      spriteBatch.GraphicsDevice.Clear(Color.Black);
      // A paused player still has a frame to draw; a stopped one leaves only the black clear.
      if (m_player.State != MediaState.Stopped)
      {
        spriteBatch.Begin();
        spriteBatch.Draw(m_player.GetTexture(), Vector2.Zero, CreateWhite(Opacity));
        spriteBatch.End();
      }
    }

    public override void Dispose()
    {
      if (m_player != null)
      {
        m_player.Dispose();
        // Clearing the field makes a second Dispose skip the player.
        m_player = null;
      }
      base.Dispose();
    }
  }
}
