// Stand-in for XNA video playback, which MonoGame's DesktopGL runtime does not implement (its Video
// and VideoPlayer throw NotImplementedException). Playing video is the renderer's part: this reads
// the real .xnb for the video's length and size, and shows a blank frame of that size while the
// stages keep their own timing. Declared in the XNA namespace so that the game's own types win
// over MonoGame's throwing ones (warning CS0436 is silenced in the project for that reason).
using System;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
    public class Video
    {
        internal Video(GraphicsDevice graphicsDevice, TimeSpan duration, int width, int height)
        {
            GraphicsDevice = graphicsDevice;
            Duration = duration;
            Width = width;
            Height = height;
        }

        internal GraphicsDevice GraphicsDevice { get; private set; }

        public TimeSpan Duration { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }
    }

    public class VideoPlayer
    {
        private Video m_video;
        private Texture2D m_frame;

        public void Play(Video video)
        {
            if (m_video != video)
            {
                m_video = video;
                // Texture2D starts zeroed, which is a black, transparent frame.
                m_frame = new Texture2D(video.GraphicsDevice, video.Width, video.Height);
            }
        }

        public Texture2D GetTexture()
        {
            if (m_frame == null)
            {
                throw new InvalidOperationException("No video has been played.");
            }
            return m_frame;
        }

        public void Stop()
        {
            // Nothing runs between frames, so there is nothing to stop.
        }
    }

    /// <summary>
    /// Reads what the content pipeline's VideoProcessor writes, each value as an object.
    /// </summary>
    internal class VideoReader : ContentTypeReader<Video>
    {
        // The reader name the DesktopGL pipeline writes into a video's .xnb.
        private const string XnbReaderName = "Microsoft.Xna.Framework.Content.VideoReader";

        [ModuleInitializer]
        internal static void Register()
        {
            ContentTypeReaderManager.AddTypeCreator(XnbReaderName, () => new VideoReader());
        }

        protected override Video Read(ContentReader input, Video existingInstance)
        {
            input.ReadObject<string>(); // the source file name, which is not played
            var durationMs = input.ReadObject<int>();
            var width = input.ReadObject<int>();
            var height = input.ReadObject<int>();
            input.ReadObject<float>(); // frames per second
            input.ReadObject<int>(); // soundtrack type
            var graphicsDeviceService = (IGraphicsDeviceService)input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService));
            return new Video(graphicsDeviceService.GraphicsDevice, TimeSpan.FromMilliseconds(durationMs), width, height);
        }
    }
}
