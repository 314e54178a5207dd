using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using LunarPanda;
using LunarPanda.Objects;
using LunarPanda.Stages;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
[assembly: Xunit.TestCaseOrderer("LunarPanda.Tests.ByName", "LunarPanda.Tests")]

namespace LunarPanda.Tests
{
    /// <summary>
    /// One game runs for the whole test run, as the program runs it (TheGame.Instance.Run on its own
    /// thread, in a real window). Tests act on the game thread between frames, read its state and
    /// press keys through the window with xdotool.
    /// </summary>
    public sealed class GameHost : GameComponent
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Lazy<GameHost> s_host = new Lazy<GameHost>(() => new GameHost());
        readonly ConcurrentQueue<Action> m_work = new ConcurrentQueue<Action>();
        readonly Thread m_thread;
        Exception m_crash;

        public static GameHost Instance { get { return s_host.Value; } }

        GameHost() : base(null)
        {
            var ready = new ManualResetEventSlim();
            m_thread = new Thread(() =>
            {
                try
                {
                    TheGame.Instance.Components.Add(this);
                    // The game places its sprites when it draws them, so every update needs a draw
                    // after it; with a fixed step a slow software renderer skips draws to catch up.
                    TheGame.Instance.IsFixedTimeStep = false;
                    ready.Set();
                    TheGame.Instance.Run();
                }
                catch (Exception e)
                {
                    m_crash = e;
                    ready.Set();
                }
            });
            m_thread.Start();
            ready.Wait();
        }

        public GameTime Time { get; private set; }

        public bool HasEnded { get { return !m_thread.IsAlive; } }

        /// <summary>
        /// Runs on the game thread every frame, after the stages.
        /// </summary>
        public Action<GameTime> EachFrame { get; set; }

        public override void Update(GameTime gameTime)
        {
            Time = gameTime;
            if (EachFrame != null) EachFrame(gameTime);
            // Only the work queued before this frame: work queued while it runs waits for the next
            // Update, so Frames(n) spans n frames.
            Action work;
            for (int count = m_work.Count; count > 0 && m_work.TryDequeue(out work); count--) work();
        }

        /// <summary>
        /// Runs on the game thread after the stages' next Update.
        /// </summary>
        public T On<T>(Func<T> func)
        {
            var done = new ManualResetEventSlim();
            T result = default(T);
            Exception error = null;
            m_work.Enqueue(() =>
            {
                try { result = func(); }
                catch (Exception e) { error = e; }
                done.Set();
            });
            while (!done.Wait(100))
            {
                if (HasEnded) throw new XunitException("The game has ended: " + m_crash);
            }
            if (error != null) throw new XunitException("On the game thread: " + error);
            return result;
        }

        public void On(Action action)
        {
            On(() => { action(); return true; });
        }

        /// <summary>
        /// Checks once a frame; returns the seconds of game time it took, or fails after the
        /// timeout in real seconds.
        /// </summary>
        public double WaitUntil(Func<bool> condition, double timeoutSeconds, string what)
        {
            var watch = Stopwatch.StartNew();
            var start = GameSeconds;
            while (!On(condition))
            {
                if (watch.Elapsed.TotalSeconds > timeoutSeconds) throw new XunitException("Timed out waiting for " + what + " in " + Describe());
            }
            return GameSeconds - start;
        }

        public double GameSeconds { get { return On(() => Time.TotalGameTime.TotalSeconds); } }

        public string Describe()
        {
            return On(() =>
            {
                var panda = Play.MrPanda;
                // The panda is made when the first level starts.
                if (panda == null) return CurrentStage.ToString();
                return string.Format("{0}, panda at x {1}, altitude {2}, velocity {3}, angle {4}, scroll {5}, bounds {6}", CurrentStage,
                    Get(panda, "m_x"), Get(panda, "m_altitude"), Get(panda, "m_velocity"), panda.DisplayAngle, Get(Play, "m_backgroundScroll"), panda.CurrentSprite.ScreenBounds);
            });
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++) On(() => { });
        }

        /// <summary>
        /// The stage as the game thread sees it; read it there.
        /// </summary>
        public static GameStage CurrentStage { get { return (GameStage)Get(TheGame.Instance, "m_gameStage"); } }

        public GameStage Stage { get { return On(() => CurrentStage); } }

        public double WaitForStage(GameStage stage, double timeoutSeconds)
        {
            return WaitUntil(() => CurrentStage == stage, timeoutSeconds, stage.ToString());
        }

        public void GoTo(GameStage stage)
        {
            On(() => TheGame.Instance.GameStage = stage);
            Frames(2);
        }

        public T StageOf<T>(GameStage stage)
        {
            return (T)((Dictionary<GameStage, IGameStage>)Get(TheGame.Instance, "GameStages"))[stage];
        }

        public GameStats Stats { get { return (GameStats)Get(TheGame.Instance, "m_gameStats"); } }

        public MainGameStage Play { get { return StageOf<MainGameStage>(GameStage.MainGame); } }

        /// <summary>
        /// Starts a level as the menu does: stats reset, then the level number.
        /// </summary>
        public void StartLevel(int level, bool throughIntro = false)
        {
            On(() =>
            {
                Stats.Reset();
                Stats.Level = level;
                TheGame.Instance.GameStage = throughIntro ? GameStage.LevelIntro : GameStage.MainGame;
            });
            Frames(2);
        }

        /// <summary>
        /// Holds a key down through the window until a frame has seen it, then lets go until a
        /// frame has seen that.
        /// </summary>
        public void Press(string key)
        {
            // The game reads the keys once a frame, and on a busy machine one frame can outlast a
            // fixed hold; a key pressed and released between two frames is never seen.
            Xdotool("keydown " + key);
            Thread.Sleep(150);
            WaitUntil(() => Keyboard.GetState().GetPressedKeys().Length > 0, 5, key + " held down");
            Xdotool("keyup " + key);
            WaitUntil(() => Keyboard.GetState().GetPressedKeys().Length == 0, 5, key + " released");
        }

        public void KeyDown(string key) { Xdotool("keydown " + key); }

        public void KeyUp(string key) { Xdotool("keyup " + key); }

        static void Xdotool(string args)
        {
            using (var process = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false }))
            {
                process.WaitForExit();
            }
        }

        /// <summary>
        /// Places the panda, centred at a world point (y up from the screen bottom), with a speed
        /// in sprite sizes per second and an angle.
        /// </summary>
        public void PlacePanda(Vector2 centre, Vector2 velocity, float radians = 0)
        {
            var panda = Play.MrPanda;
            var size = (Vector2)Get(panda, "m_sizePixels");
            Set(panda, "m_x", centre.X);
            // Altitude is the height of the panda's bottom edge.
            Set(panda, "m_altitude", (double)(centre.Y - size.Y / 2));
            Set(panda, "m_velocity", velocity);
            Set(panda, "m_angle", radians);
        }

        public Vector2 PandaSize { get { return On(() => (Vector2)Get(Play.MrPanda, "m_sizePixels")); } }

        public int SelectedIndex(GameLibrary.Menu menu)
        {
            return On(() => (int)Get(menu, "SelectedIndex"));
        }

        public static object Get(object target, string name)
        {
            var member = Find(target, name);
            var field = member as FieldInfo;
            return field != null ? field.GetValue(Receiver(target)) : ((PropertyInfo)member).GetValue(Receiver(target));
        }

        public static void Set(object target, string name, object value)
        {
            var member = Find(target, name);
            var field = member as FieldInfo;
            if (field != null) field.SetValue(Receiver(target), value);
            else ((PropertyInfo)member).SetValue(Receiver(target), value);
        }

        /// <summary>
        /// A field or property of any visibility, on the object's type or a base; a Type as the
        /// target means a static member.
        /// </summary>
        static MemberInfo Find(object target, string name)
        {
            for (var type = target as Type ?? target.GetType(); type != null; type = type.BaseType)
            {
                var member = (MemberInfo)type.GetField(name, Members) ?? type.GetProperty(name, Members);
                if (member != null) return member;
            }
            throw new MissingMemberException(name);
        }

        static object Receiver(object target)
        {
            return target is Type ? null : target;
        }
    }

    /// <summary>
    /// The tests share one running game, so they run in the order of their names.
    /// </summary>
    public class ByName : ITestCaseOrderer
    {
        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
        {
            return testCases.OrderBy(o => o.TestMethod.Method.Name, StringComparer.Ordinal);
        }
    }
}
