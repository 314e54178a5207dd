/*
 * Lets stages control the host game: exit, switch stage, reach audio and level data, and capture a
 * screenshot.
 */
using GameLibrary;
using LunarPanda.Stages;
using Microsoft.Xna.Framework.Graphics;
using MyDataTypes;

namespace LunarPanda
{
    public interface IGame
    {
        void Exit();

        GameStage GameStage { set; }

        IAudio Audio { get; }

        LevelData[] Levels { get; }

        Texture2D ScreenShot { get; }

        void TakeScreenShot(IGameStage gameStage);
        }
}
