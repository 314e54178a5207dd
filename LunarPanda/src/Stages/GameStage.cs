/*
 * Names each screen of the game; None means no stage is active.
 */
namespace LunarPanda.Stages
{
    public enum GameStage
    {
        None,
        Splash,
        MenuScreen,
        Instructions,
        LevelIntro,
        MainGame,
        SafeLanding,
        Frak,
        Finale,
        Credits,
        Exit
    }
}
