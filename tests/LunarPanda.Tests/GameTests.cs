using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using GameLibrary;
using GameLibrary.UI;
using LunarPanda.Objects;
using LunarPanda.Stages;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using MyDataTypes;
using Xunit;
using static LunarPanda.Tests.GameHost;

namespace LunarPanda.Tests
{
    /// <summary>
    /// Each job of the game, and the rules they rest on, played through the one running game.
    /// Names order the run: the jobs, then the rules, then Exit, which ends the game.
    /// </summary>
    public class GameTests
    {
        readonly GameHost m_host = GameHost.Instance;

        [Fact]
        public void J01_Start_SplashLastsTheIntroVideoOrUntilSkippedThenShowsTheMenu()
        {
            m_host.WaitForStage(GameStage.Splash, 30);
            m_host.WaitForStage(GameStage.MenuScreen, 10);
            var videoSeconds = m_host.On(() => (double)Get(m_host.StageOf<SplashStage>(GameStage.Splash), "m_stageDurationSeconds"));
            Assert.Equal(2.0, videoSeconds, 2);
            // The splash times itself by the clock from its first Update, which comes in the frame
            // after it is entered, so a clock started as it is entered can't see it end early.
            var seconds = m_host.On(() =>
            {
                TheGame.Instance.GameStage = GameStage.Splash;
                return Stopwatch.StartNew();
            });
            m_host.WaitForStage(GameStage.MenuScreen, 10);
            Assert.InRange(seconds.Elapsed.TotalSeconds, videoSeconds, 5);

            var menu = (Menu)Get(m_host.StageOf<MenuStage>(GameStage.MenuScreen), "m_menu");
            foreach (var key in new[] { "Escape", "space" })
            {
                m_host.GoTo(GameStage.Splash);
                var watch = Stopwatch.StartNew();
                m_host.Press(key);
                m_host.WaitForStage(GameStage.MenuScreen, 1.5);
                Assert.True(watch.Elapsed.TotalSeconds < videoSeconds);
                // The Escape that skips the splash is not taken again by the menu as a move to Exit.
                Assert.Equal(0, m_host.SelectedIndex(menu));
            }
        }

        [Fact]
        public void J02_TitleMenu_NavigatesStartsAndShowsTheCreditsWhenIdle()
        {
            m_host.GoTo(GameStage.MenuScreen);
            var menuStage = m_host.StageOf<MenuStage>(GameStage.MenuScreen);
            var menu = (Menu)Get(menuStage, "m_menu");
            System.Func<int> selected = () => m_host.SelectedIndex(menu);
            System.Func<string> startText = () => m_host.On(() => ((WobblingFocusableText)Get(menuStage, "m_startGameText")).Text);

            Assert.Equal("Try Game", startText());
            m_host.On(() => Guide.IsTrialMode = false);
            m_host.Frames(2);
            Assert.Equal("Start", startText());
            m_host.On(() => Guide.IsTrialMode = true);

            Assert.Equal(0, selected());
            m_host.Press("Right");
            Assert.Equal(1, selected());
            m_host.Press("Left");
            Assert.Equal(0, selected());
            m_host.Press("Escape");
            Assert.Equal(1, selected());
            m_host.Press("Left");

            // A new session: the first start shows how to play, later starts go to the briefing.
            m_host.On(() => Set(typeof(MenuStage), "s_veryFirstCall", true));
            m_host.Press("space");
            m_host.WaitForStage(GameStage.Instructions, 1);
            m_host.GoTo(GameStage.MenuScreen);
            m_host.Press("space");
            m_host.WaitForStage(GameStage.LevelIntro, 1);
            Assert.Equal(1, m_host.On(() => m_host.Stats.Level));

            m_host.GoTo(GameStage.MenuScreen);
            var idleSeconds = m_host.WaitForStage(GameStage.Credits, 30);
            Assert.InRange(idleSeconds, 19, 25);
        }

        [Fact]
        public void J03_Instructions_AcceptingImReadyOpensTheLevelIntro()
        {
            m_host.On(() => m_host.Stats.Reset());
            m_host.GoTo(GameStage.Instructions);
            m_host.Press("space");
            m_host.WaitForStage(GameStage.LevelIntro, 1);
        }

        [Fact]
        public void J04_LevelIntro_RevealsTheChatOverTheMusicScrollsTheTickerAndSkips()
        {
            m_host.StartLevel(1, throughIntro: true);
            var intro = m_host.StageOf<LevelIntroStage>(GameStage.LevelIntro);
            var total = m_host.On(() => ((IList)Get(intro, "m_chars")).Count);
            var ticker = m_host.On(() => (string)Get(intro, "m_tickerText"));
            Thread.Sleep(3000);
            var visible = m_host.On(() => (int)Get(intro, "m_visibleCharacterCount"));
            // The chat is spread over 19 seconds of music: about 3/19 of it after 3 seconds.
            Assert.InRange(visible, total * 2 / 19, total * 4 / 19);
            Assert.NotEqual(ticker, m_host.On(() => (string)Get(intro, "m_tickerText")));
            Assert.Equal(GameStage.LevelIntro, m_host.Stage);

            m_host.Press("space");
            m_host.WaitForStage(GameStage.MainGame, 1);

            // The second level has no chat, so its briefing is skipped.
            m_host.StartLevel(2, throughIntro: true);
            Assert.Equal(GameStage.MainGame, m_host.Stage);
        }

        [Fact]
        public void J05_Play_FliesCrashesRefuelsAndLandsOnAZone()
        {
            // The looping sounds of the force fields and the hovercraft play only in a level that has
            // some.
            foreach (var (actors, field) in new[] { ("m_forceField", "m_sfx"), ("m_hovercraft", "m_hoverfx") })
            {
                var hazards = (LevelActors)Get(m_host.Play, actors);
                var sound = new RecordingSound();
                var quiet = Get(hazards, field);
                m_host.On(() =>
                {
                    Set(hazards, field, sound);
                    hazards.Reset(new LevelData { ForceFields = new LevelData.ForceField[0], Hovercrafts = new LevelData.Hovercraft[0] });
                });
                Assert.False(sound.IsPlaying, actors);
                m_host.On(() => hazards.Reset(TheGame.Instance.Levels[1]));
                Assert.True(sound.IsPlaying, actors);
                m_host.On(() => Set(hazards, field, quiet));
            }

            m_host.StartLevel(1);
            var panda = m_host.Play.MrPanda;
            System.Func<Vector2> velocity = () => m_host.On(() => (Vector2)Get(panda, "m_velocity"));
            var start = velocity();
            var startAltitude = m_host.On(() => (double)Get(panda, "m_altitude"));
            m_host.Frames(30);
            var falling = velocity();
            Assert.True(falling.Y < start.Y, "gravity pulls down");
            Assert.True(falling.X > start.X, "the wind pushes right");
            Assert.True(m_host.On(() => (double)Get(panda, "m_altitude")) < startAltitude);

            m_host.KeyDown("space");
            m_host.Frames(20);
            m_host.KeyUp("space");
            m_host.Frames(2);
            Assert.True(velocity().Y > falling.Y, "thrust pushes up");
            Assert.True(m_host.On(() => m_host.Stats.Fuel) < 1000, "thrust burns fuel");
            var hud = Get(m_host.Play, "m_hud");
            m_host.WaitUntil(() => (int)Get(hud, "m_cachedDisplaySpeed") == panda.DisplaySpeed, 1, "the HUD's speed");

            // A hazard, once the start-of-level invincibility is over.
            Thread.Sleep(1100);
            ChaseUntilStageChanges(() => LevelActorsOf("m_asteroidField").First().WorldPosition);
            Assert.Equal(GameStage.Frak, m_host.Stage);

            // The ground away from the landing zones.
            m_host.StartLevel(1);
            Thread.Sleep(1100);
            DropAwayFromTheZones();
            m_host.WaitUntil(() => CurrentStage != GameStage.MainGame, 5, "the crash");
            Assert.Equal(GameStage.Frak, m_host.Stage);

            // Falling off the bottom of the screen, even while still invincible.
            m_host.StartLevel(1);
            m_host.On(() => m_host.PlacePanda(new Vector2(640, -300), Vector2.Zero));
            m_host.WaitForStage(GameStage.Frak, 1);

            // A fuel pod refills to the level's starting fuel.
            m_host.StartLevel(1);
            m_host.On(() => m_host.Stats.Fuel = 100);
            Chase(() => LevelActorsOf("m_fuelPods")[0].WorldPosition, () => LevelActorsOf("m_fuelPods").Count == 0, 3, "the fuel pod");
            Assert.Equal(1000, m_host.On(() => m_host.Stats.Fuel));

            var zone = Zones().First(o => o.Score == LunarSurface.EasyScore);
            LandOn(zone, Vector2.Zero, 0);
            m_host.WaitForStage(GameStage.SafeLanding, 3);
            Assert.Equal(zone.Score, m_host.On(() => m_host.Stats.LandingMultiplier));
        }

        [Fact]
        public void J06_Pause_FreezesResumesTogglesRestartsAndExitsOnlyWhenConfirmed()
        {
            // Return selects in the pause menu; Space would select and thrust too.
            m_host.StartLevel(1);
            m_host.Frames(5);
            var panda = m_host.Play.MrPanda;
            System.Func<bool> paused = () => m_host.On(() => (bool)Get(m_host.Play, "m_isPaused"));
            System.Func<double> altitude = () => m_host.On(() => (double)Get(panda, "m_altitude"));

            m_host.Press("Escape");
            Assert.True(paused());
            var frozen = altitude();
            m_host.Frames(20);
            Assert.Equal(frozen, altitude());
            m_host.Press("Return");
            Assert.False(paused());
            m_host.Frames(5);
            Assert.True(altitude() < frozen);

            m_host.Press("Escape");
            m_host.Press("Down");
            var narrow = m_host.On(() => TheGame.Instance.UseNarrowScreen);
            m_host.Press("Return");
            m_host.Frames(5);
            Assert.Equal(!narrow, m_host.On(() => TheGame.Instance.UseNarrowScreen));
            Assert.True(paused());
            m_host.On(() => TheGame.Instance.UseNarrowScreen = narrow);

            var fallen = altitude();
            m_host.Press("Down");
            m_host.Press("Return");
            Assert.False(paused());
            Assert.True(altitude() > fallen, "the level starts again from the top");

            m_host.Press("Escape");
            var pawsMenu = (Menu)Get(m_host.Play, "m_pauseMenu");
            for (int i = 0; i < 3; i++) m_host.Press("Down");
            m_host.Press("Return");
            m_host.Frames(5);
            Assert.Equal(5, m_host.On(() => pawsMenu.Count));
            Assert.Equal(GameStage.MainGame, m_host.Stage);
            m_host.Press("Return");
            m_host.WaitForStage(GameStage.MenuScreen, 1);
        }

        [Fact]
        public void J07_SafeLanding_TurnsFuelIntoScoreThenBriefsTheNextTrialLevel()
        {
            m_host.On(() => Guide.IsTrialMode = true);
            m_host.StartLevel(2);
            m_host.On(() => m_host.Stats.Fuel = 120);
            var zone = Zones().First(o => o.Score == LunarSurface.EasyScore);
            Assert.Equal(new Vector2(400, 100), zone.Position);
            // The view follows a falling panda down to the ground. Put there at once, the panda
            // would move the view 100 pixels in one frame while the hazards still stand where the
            // old view put them; on a busy machine the start-of-level invincibility is over by then,
            // and the force field above the zone would crash the landing.
            m_host.On(() => Set(m_host.Play, "m_backgroundScroll", 0));
            LandOn(zone, Vector2.Zero, 0);
            m_host.WaitForStage(GameStage.SafeLanding, 3);

            // Fuel 120 goes in chunks of 51, 51 and 18, each scoring half times the multiplier 5,
            // cut to a whole number: 127 + 127 + 45.
            m_host.WaitUntil(() => m_host.Stats.Score == 299, 2, "the score");
            var seconds = m_host.WaitForStage(GameStage.LevelIntro, 5);
            Assert.InRange(seconds, 2.5, 4);
            // Level 3 is not in the trial, so level 4 (the first level again) comes next.
            Assert.Equal(4, m_host.On(() => m_host.Stats.Level));
            Assert.Same(TheGame.Instance.Levels[0], m_host.On(() => m_host.Play.LevelData));
        }

        [Fact]
        public void J08_Crash_ShowsTheLastFrameForOneAndAHalfSecondsThenRestartsTheLevel()
        {
            m_host.StartLevel(1);
            var before = m_host.On(() => TheGame.Instance.ScreenShot);
            Thread.Sleep(1100);
            DropAwayFromTheZones();
            m_host.WaitForStage(GameStage.Frak, 5);
            Assert.NotSame(before, m_host.On(() => TheGame.Instance.ScreenShot));
            var frak = m_host.StageOf<FrakStage>(GameStage.Frak);
            var startMs = m_host.On(() => (double)Get(frak, "m_startTimeMs"));
            m_host.WaitForStage(GameStage.MainGame, 4);
            Assert.InRange(m_host.GameSeconds - startMs / 1000, 1.5, 2.5);
            Assert.Equal(1, m_host.On(() => m_host.Stats.Level));
        }

        [Fact]
        public void J09_Finale_OpensTheFinaleWhenPurchasedAndTheMenuInTrial()
        {
            try
            {
                m_host.On(() => Guide.IsTrialMode = false);
                m_host.StartLevel(3);
                // The finale times itself by the clock from the frame the panda reaches it. The
                // clock here restarts on the game thread each time the panda is placed, so its
                // last start comes in an earlier frame than the finale's.
                Stopwatch seconds = null;
                ChaseUntilStageChanges(() =>
                {
                    seconds = Stopwatch.StartNew();
                    return LevelActorsOf("m_planetJunk").OfType<FinaleActor>().Single().WorldPosition;
                });
                Assert.True(GameStage.Finale == m_host.Stage, m_host.Describe() + " landing sprite " + m_host.On(() => Get(m_host.Play.MrPanda, "LandingSprite").ToString()));
                var videoSeconds = m_host.On(() => (double)Get(m_host.StageOf<FinaleStage>(GameStage.Finale), "m_stageDurationSeconds"));
                m_host.WaitForStage(GameStage.Credits, 5);
                Assert.InRange(seconds.Elapsed.TotalSeconds, videoSeconds, 4);

                m_host.On(() => Guide.IsTrialMode = true);
                m_host.StartLevel(3);
                ChaseUntilStageChanges(() => LevelActorsOf("m_planetJunk").OfType<FinaleActor>().Single().WorldPosition);
                Assert.Equal(GameStage.MenuScreen, m_host.Stage);
            }
            finally
            {
                m_host.On(() => Guide.IsTrialMode = true);
            }
        }

        [Fact]
        public void J10_Credits_ChangesCardEverySevenSecondsAndReturnsToTheMenu()
        {
            m_host.GoTo(GameStage.Credits);
            var credits = m_host.StageOf<CreditsStage>(GameStage.Credits);
            var texts = (string[])Get(credits, "m_text");
            var textFader = Get(credits, "m_textFader");
            System.Func<string> card = () => m_host.On(() => (string)Get(textFader, "m_targetText") ?? (string)Get(textFader, "m_currentText"));
            Assert.Equal(texts[0], card());
            var seconds = m_host.WaitUntil(() => (int)Get(credits, "m_frameIndex") == 1, 10, "the second card");
            Assert.InRange(seconds, 6, 8);
            Assert.Equal(texts[1], card());

            m_host.Press("space");
            m_host.WaitForStage(GameStage.MenuScreen, 1);
            m_host.GoTo(GameStage.Credits);
            m_host.Press("Escape");
            m_host.WaitForStage(GameStage.MenuScreen, 1);

            // A key held through the end of the finale is the press that opens the credits, and
            // does not close them.
            m_host.GoTo(GameStage.Credits);
            m_host.GoTo(GameStage.Finale);
            m_host.KeyDown("space");
            m_host.WaitForStage(GameStage.Credits, 5);
            m_host.Frames(5);
            m_host.KeyUp("space");
            Assert.Equal(GameStage.Credits, m_host.Stage);
        }

        [Fact]
        public void J12_Levels_LoadAndBuildTheirSurfacesWithTheirZones()
        {
            var levels = TheGame.Instance.Levels;
            Assert.Equal(3, levels.Length);
            var surface = (LunarSurface)Get(m_host.Play, "m_lunarSurface");
            foreach (var level in levels)
            {
                m_host.On(() => surface.Reset(level));
                var zones = Zones();
                if (level.FractalSurfaceData != null)
                {
                    Assert.Equal(level.FractalSurfaceData.EasyZoneCount, zones.Count(o => o.Score == LunarSurface.EasyScore));
                    Assert.Equal(level.FractalSurfaceData.NormalZoneCount, zones.Count(o => o.Score == LunarSurface.NormalScore));
                }
                else
                {
                    // The bitmap's Red pixel at (400, 140) and Lime pixel at (900, 140), 240 high.
                    Assert.Equal(new[] { (new Vector2(400, 100), 5), (new Vector2(900, 100), 10) },
                                 zones.Select(o => (o.Position, o.Score)).OrderBy(o => o.Position.X));
                }
            }
        }

        [Fact]
        public void R1_Timers_CompleteOnceThenRepeatOrHoldAsTheirCallersNeed()
        {
            // The HUD's 1 s blink timer completes, stops and is started again: its colours swap
            // every second.
            m_host.StartLevel(1);
            var hud = Get(m_host.Play, "m_hud");
            System.Func<Color> blink = () => m_host.On(() => (Color)Get(hud, "m_blinkColor"));
            var first = blink();
            m_host.WaitUntil(() => (Color)Get(hud, "m_blinkColor") != first, 1.5, "the first blink");
            m_host.WaitUntil(() => (Color)Get(hud, "m_blinkColor") == first, 1.5, "the second blink");

            // The 1 s start-of-level invincibility: a hazard is harmless until it is over.
            m_host.StartLevel(1);
            var start = m_host.GameSeconds;
            ChaseUntilStageChanges(() => LevelActorsOf("m_asteroidField").First().WorldPosition);
            Assert.Equal(GameStage.Frak, m_host.Stage);
            Assert.InRange(m_host.GameSeconds - start, 0.9, 1.5);
        }

        [Fact]
        public void R2_Menu_SkipsDisabledItemsAndHoldsAcceptanceUntilTaken()
        {
            // Played while flying, where Left, Right and Enter start nothing else.
            m_host.StartLevel(1);
            Menu menu = null;
            m_host.On(() =>
            {
                Set(m_host.Play.MrPanda, "m_gravity", 0f);
                var font = TheGame.Instance.ResourceManager.Get<SpriteFont>("Fonts/Retro41");
                menu = new Menu(new LeftInputDetector(), new RightInputDetector(), TheGame.Instance.Audio.Request("menuselect"));
                foreach (var text in new[] { "one", "two", "three" }) menu.Add(new WobblingFocusableText(font, text, 0, 0));
                menu.SetEnabled(1, false);
                m_host.EachFrame = menu.Update;
            });
            // The detectors wait to see the keys up before they take a press.
            m_host.Frames(2);
            try
            {
                System.Func<int> selected = () => m_host.SelectedIndex(menu);
                m_host.Press("Right");
                Assert.Equal(2, selected());
                m_host.Press("Right");
                Assert.Equal(2, selected());
                m_host.Press("Left");
                Assert.Equal(0, selected());

                Assert.Equal(-1, m_host.On(() => menu.GetAcceptedIndex()));
                m_host.Press("Return");
                m_host.Frames(10);
                Assert.Equal(0, m_host.On(() => menu.GetAcceptedIndex()));
                m_host.On(() => menu.Accept());
                Assert.Equal(-1, m_host.On(() => menu.GetAcceptedIndex()));
            }
            finally
            {
                m_host.EachFrame = null;
            }
        }

        [Fact]
        public void R3_Landing_IsSafeOnlyUprightAndSlow()
        {
            foreach (var (velocity, degrees, safe) in new[] { (new Vector2(0, -0.15f), 7f, true), (new Vector2(0, -0.3f), 0f, false), (Vector2.Zero, 8.5f, false) })
            {
                m_host.StartLevel(1);
                Thread.Sleep(1100);
                LandOn(Zones().First(o => o.Score == LunarSurface.EasyScore), velocity, MathHelper.ToRadians(degrees));
                m_host.WaitUntil(() => CurrentStage != GameStage.MainGame, 3, "the landing");
                Assert.True((safe ? GameStage.SafeLanding : GameStage.Frak) == m_host.Stage, string.Format("{0} at {1} degrees and {2}", m_host.Stage, degrees, velocity));
            }
        }

        [Fact]
        public void R4_LevelNumbers_WrapAroundTheLevelList()
        {
            m_host.On(() => m_host.Stats.Level = 4);
            Assert.Same(TheGame.Instance.Levels[0], m_host.On(() => m_host.Play.LevelData));
            m_host.On(() => m_host.Stats.Level = 6);
            Assert.Same(TheGame.Instance.Levels[2], m_host.On(() => m_host.Play.LevelData));
        }

        [Fact]
        public void Z11_Exit_CollapsesFlashesAndEndsTheProgram()
        {
            m_host.GoTo(GameStage.MenuScreen);
            var exit = m_host.StageOf<ExitStage>(GameStage.Exit);
            // Collapsed to a 4 x 4 point before the flash, whose 2 seconds of game time start in
            // the frame after the collapse. The clock starts on the game thread in the first frame
            // that shows the point, which the test thread may see frames later.
            Stopwatch watch = null;
            m_host.EachFrame = _ =>
            {
                if (watch == null && (Rectangle)Get(exit, "m_effectRect") == new Rectangle(638, 358, 4, 4)) watch = Stopwatch.StartNew();
            };
            m_host.Press("Right");
            m_host.Press("space");
            m_host.WaitForStage(GameStage.Exit, 1);
            m_host.WaitUntil(() => watch != null, 2, "the collapse");
            while (!m_host.HasEnded)
            {
                Assert.True(watch.Elapsed.TotalSeconds < 5, "the game should end after the flash");
                Thread.Sleep(50);
            }
            Assert.InRange(watch.Elapsed.TotalSeconds, 2, 5);
        }

        class RecordingSound : ISound
        {
            public bool IsPlaying;
            public void Play(bool forceRestart) { IsPlaying = true; }
            public void Stop(bool immediate) { IsPlaying = false; }
        }

        struct Zone
        {
            public Vector2 Position;
            public int Score;
            public int Width;
        }

        List<Zone> Zones()
        {
            return m_host.On(() =>
            {
                var data = Get(Get(m_host.Play, "m_lunarSurface"), "m_data");
                return ((IEnumerable)Get(data, "LandingZones")).Cast<object>()
                    .Select(o => new Zone { Position = (Vector2)Get(o, "m_worldPosition"), Score = (int)Get(o, "Score"), Width = ((Sprite)Get(o, "Sprite")).Width })
                    .ToList();
            });
        }

        List<LevelActor> LevelActorsOf(string field)
        {
            return (List<LevelActor>)Get(Get(m_host.Play, field), "m_actors");
        }

        void ChaseUntilStageChanges(System.Func<Vector2> target)
        {
            Chase(target, () => CurrentStage != GameStage.MainGame, 5, "a collision");
        }

        /// <summary>
        /// Keeps the panda's left edge on a moving target each frame until done: collisions test
        /// the panda's outline, which a target smaller than the panda may sit inside.
        /// </summary>
        void Chase(System.Func<Vector2> target, System.Func<bool> done, double timeoutSeconds, string what)
        {
            var size = m_host.PandaSize;
            m_host.WaitUntil(() =>
            {
                if (done()) return true;
                m_host.PlacePanda(target() + new Vector2(size.X / 2, 0), Vector2.Zero);
                return false;
            }, timeoutSeconds, what);
        }

        /// <summary>
        /// Drops the panda fast onto the ground away from the landing zones.
        /// </summary>
        void DropAwayFromTheZones()
        {
            var zones = Zones();
            var x = new[] { 200f, 640f, 1100f }.First(o => zones.All(z => System.Math.Abs(z.Position.X - o) > 120));
            m_host.On(() => m_host.PlacePanda(new Vector2(x, 400), new Vector2(0, -5)));
        }

        /// <summary>
        /// Puts the panda's feet 2 pixels above the middle of a zone.
        /// </summary>
        void LandOn(Zone zone, Vector2 velocity, float radians)
        {
            var size = m_host.PandaSize;
            m_host.On(() => m_host.PlacePanda(new Vector2(zone.Position.X + zone.Width / 2f, zone.Position.Y + 2 + size.Y / 2), velocity, radians));
        }
    }
}
