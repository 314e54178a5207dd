/*
 * TheGame calls Initialize and LoadContent once. Each switch calls OnExit on the old stage,
 * OnEnter on the new one and sets JustStarted; Update and Draw run every frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LunarPanda.Stages
{
    public interface IGameStage
    {
        void Initialize(GraphicsDeviceManager graphics);
        void LoadContent();
        void Update(GameTime gameTime);
        void Draw(SpriteBatch spriteBatch);
        bool JustStarted { set; }

        void OnEnter();
        void OnExit();
    }
}
