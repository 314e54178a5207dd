/*
 * Simulates the player's panda lander. Each Update reads rotation and thrust input, adds gravity,
 * horizontal drag and wind to a velocity measured in sprite sizes per second, moves the panda, and
 * pushes the shared background scroll so the panda stays on screen. Altitude counts pixels upward
 * from the bottom of the background, and AltitudeToScreenY turns it into a screen row for
 * movement, scrolling and Draw. A grid of 12 landing-stick points, tested against the level's
 * landing targets, decides whether the landing sprite replaces the flying one. Initialize and
 * LoadContent must run before Reset, and Reset before Update, because together they supply the
 * graphics settings, sprites and landing targets used there.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameLibrary;
using MyDataTypes;

namespace LunarPanda.Objects {

    public class Panda {

        public const int MaxLandingAngle = 7;
        public const int MaxLandingSpeed = 20;

        /// <summary>
        /// Scale applied to all three sprites. m_sizePixels is read after scaling, so movement and
        /// screen clamping follow the scaled size.
        /// </summary>
        private const float ImageResample = 0.35f;
        /// <summary>
        /// Turns per second at full stick or key deflection: 0.2 × 2π ≈ 1.26 radians, about 72
        /// degrees, per second.
        /// </summary>
        private const float RotationsPerSecond = 0.2f;
        /// <summary>
        /// Velocity added per second of thrust along the heading. ReactToUserThrust also reuses
        /// this value as the vibration strength.
        /// </summary>
        private const float ThrustAcceleration = 0.2f;
        private readonly Random m_random = new Random();
        private readonly GameStats m_gameStats;

        /// <summary>
        /// Fractions of the sprite width and height for the landing-stick probe points. Every x
        /// factor is paired with every y factor, giving 3 × 4 = 12 points checked by
        /// IsLandingStickInGround.
        /// </summary>
        private readonly float[] m_xDeltaFactors = new[] { -0.5f, 0.0f, 0.5f };
        private readonly float[] m_yDeltaFactors = new[] { 0.25f, 0.5f, 0.75f, 1.0f };
        /// <summary>
        /// Set by Reset and cleared to null by ResetInternal, so IsLandingStickInGround may only
        /// run between a Reset and the next OnStageExit.
        /// </summary>
        private List<ILandingTarget> m_landingTargets;

        /// <summary>
        /// Scaled size of the flying sprite. Velocity is in sprite sizes per second, so
        /// ApplyMovement multiplies by this to get pixels.
        /// </summary>
        private Vector2 m_sizePixels;
        private float m_x;
        /// <summary>
        /// Heading in radians, 0 upright. Thrust pushes along (sin, cos) of it, so a positive angle
        /// adds rightward velocity.
        /// </summary>
        private float m_angle;
        /// <summary>
        /// Y is positive upward here, matching Altitude rather than screen rows.
        /// </summary>
        private Vector2 m_velocity;
        /// <summary>
        /// Clamped by the Altitude setter, but Reset writes it directly.
        /// </summary>
        private double m_altitude;
        private bool m_isThrusting;
        private GraphicsDeviceManager m_graphics;

        private int m_flameAnimFrame;
        private bool m_isFeetNearTerrain;

        private ISound m_lowfuelVoice;

        private ISound m_zerofuelVoice;

        private ISound m_thrustSound;

        private readonly IGame m_theGame;

        private float m_gravity;
        private float m_wind;
        private bool m_increaseScrollMargin;
        /// <summary>
        /// Created on the first landing-stick contact and kept until ResetInternal.
        /// DetermineIsFeetNearTerrain uses it to hold the landed state for a while after contact
        /// ends.
        /// </summary>
        private CountdownTimer m_countdownTimer;
        /// <summary>
        /// True after Initialize or Reset until the end of the next Update, which skips the terrain
        /// check on that first frame.
        /// </summary>
        private bool m_firstCall;
        private readonly ThrustInputDetector m_thrustInputDetector;
        /// <summary>
        /// False after ResetInternal, so a thrust input already held at that moment is ignored
        /// until it is released.
        /// </summary>
        private bool m_allowThrust;
        /// <summary>
        /// Total game seconds at which the next blink may start. 0 means no blink has been
        /// scheduled yet.
        /// </summary>
        private double m_nextBlinkTotalGameTimeSecs;

        public Panda(IGame theGame, GameStats gameStats) {
            m_theGame = theGame;
            m_gameStats = gameStats;
            m_thrustInputDetector = new ThrustInputDetector();
        }

        /// <summary>
        /// Stores the graphics manager whose back-buffer size drives X clamping, scrolling and
        /// Reset's starting position.
        /// </summary>
        public void Initialize(GraphicsDeviceManager graphics) {
            m_graphics = graphics;
            m_firstCall = true;
            m_thrustInputDetector.Reset();
        }

        /// <summary>
        /// Builds the flying, landing and flame sprites at the shared scale, prepares their
        /// collision data for point checks, and requests the two voices and the thrust sound.
        /// </summary>
        public void LoadContent(ResourceManager resourceManager) {
            FlyingSprite = new Sprite(new SpriteSheet(resourceManager, "FlyingPanda/FlyingSheet"), 4) {
                Scale = ImageResample
            };
            // The flying sheet is the blink animation and plays once. Update only schedules
            // another blink while the animator is disabled.
            FlyingSprite.Animator.Repeat = false;
            FlyingSprite.Animator.FramesPerSecond = 10;
            FlyingSprite.PreGenerateCollisionData();

            LandingSprite = new Sprite(resourceManager.Load<Texture2D>("FlyingPanda/PandaLand"), 3) {
                Scale = ImageResample
            };
            LandingSprite.PreGenerateCollisionData();

            FlameSprite = new Sprite(new SpriteSheet(resourceManager, "FlyingPanda/FlameSheet"), 0) {
                Scale = ImageResample
            };
            FlameSprite.PreGenerateCollisionData();

            m_sizePixels = new Vector2(FlyingSprite.ScreenBounds.Width, FlyingSprite.ScreenBounds.Height);

            m_lowfuelVoice = m_theGame.Audio.Request("lowfuel");
            m_zerofuelVoice = m_theGame.Audio.Request("zerofuel");
            m_thrustSound = m_theGame.Audio.Request("thrust");
        }

        /// <summary>
        /// Runs one frame in a fixed order: input, steering and thrust, blink, forces, movement and
        /// scrolling, sprite choice, terrain check, flame frame. The caller's background scroll is
        /// passed by reference because movement up or down may change it.
        /// </summary>
        public void Update(GameTime gameTime, ref int backgroundScroll) {
            m_thrustInputDetector.Update();

            // effectively track a falling edge, so that the user has to lift up the thrust in order
            // for us to react to it
            if (!ThrustInputDetector.IsThrusting) {
                // Once set, thrust stays allowed until ResetInternal clears the flag.
                m_allowThrust = true;
            }

            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

            ReactToUserRotation(elapsedSeconds);
            ReactToUserThrust(elapsedSeconds);

            // Randomish blink
            if (!FlyingSprite.Animator.Enabled && gameTime.TotalGameTime.TotalSeconds >= m_nextBlinkTotalGameTimeSecs) {
                // The first pass, with the time still 0, only schedules a blink. Later passes
                // enable the animator, 3 to 5 whole seconds apart, since Next excludes its upper
                // bound.
                if (m_nextBlinkTotalGameTimeSecs > 0) {
                    FlyingSprite.Animator.Enabled = true;
                }
                m_nextBlinkTotalGameTimeSecs = gameTime.TotalGameTime.TotalSeconds + m_random.Next(3, 6);
            }
            FlyingSprite.Animator.Update(gameTime);

            // Forces change the velocity before ApplyMovement, so this frame's gravity, drag and
            // wind already move the panda.
            ApplyGravity(elapsedSeconds);
            ApplyDrag();
            ApplyWind(elapsedSeconds);
            ApplyMovement(elapsedSeconds, ref backgroundScroll);

            // Chooses the sprite from the previous frame's terrain state, so the terrain check
            // that follows probes the sprite currently shown. That check is skipped on the first
            // frame after Initialize or Reset.
            UpdateSpriteFrame();

            // register placement of feet when sprite is in the landing stick position
            IsFeetNearTerrain = !m_firstCall && DetermineIsFeetNearTerrain(gameTime);

            // The flame toggles every 100 ms. At 1150 ms the remainder 150 gives frame 0; at 1050
            // ms the remainder 50 gives frame 1.
            m_flameAnimFrame = gameTime.TotalGameTime.TotalMilliseconds % 200 > 100 ? 0 : 1;

            m_firstCall = false;
        }

        /// <summary>
        /// Returns true on any frame the landing stick touches a target, creating the 3000
        /// countdown once and calling Start on it. Without contact the result stays true only while
        /// that timer is unfinished and the state was already true. The landed look therefore holds
        /// briefly after contact is lost, but cannot come back without new contact.
        /// </summary>
        private bool DetermineIsFeetNearTerrain(GameTime gameTime) {
            var isLandingStickInGround = IsLandingStickInGround();
            if (isLandingStickInGround) {
                if (m_countdownTimer == null) {
                    m_countdownTimer = new CountdownTimer(3000);
                }
                m_countdownTimer.Start(gameTime);
                return true;
            }

            return m_countdownTimer != null && !m_countdownTimer.Finished(gameTime) && IsFeetNearTerrain;
        }

        /// <summary>
        /// Detect potential collisions using a panda landing stick:
        /// ||
        /// </summary>
        private bool IsLandingStickInGround() {
            // Tests all 12 probe points against every target sprite and stops at the first hit.
            // With no targets the result is false.
            foreach (var leftRightFactor in m_xDeltaFactors) {
                foreach (var upDownFactor in m_yDeltaFactors) {
                    var landingStickEnd = GetEndOfLandingStick(leftRightFactor, upDownFactor);

                    foreach (var target in m_landingTargets) {
                        if (CurrentSprite.CheckPointCollision(landingStickEnd, target.GetSprite())) {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Offsets the current sprite's origin by fractions of its width and height. With Width 40
        /// and Height 60, factors (-0.5, 0.25) give origin + (-20, 15), and the defaults give
        /// origin + (0, 60).
        /// </summary>
        private Vector2 GetEndOfLandingStick(float xDeltaFactor = 0f, float yDeltaFactor = 1f) {
            return CurrentSprite.Origin + new Vector2(CurrentSprite.Width * xDeltaFactor, CurrentSprite.Height * yDeltaFactor);
        }

        /// <summary>
        /// Converts velocity to pixels through the sprite size: with a 60-pixel-high sprite, Y
        /// velocity 0.5 and 1/60 s, altitude rises by 0.5 pixel. Going up, if the panda's screen
        /// row is above the margin (18% of screen height, or 60% with the level's larger margin),
        /// the scroll grows by the shortfall. This leaves the panda exactly on the margin, with the
        /// scroll capped at background height minus screen height.
        /// </summary>
        private void ApplyMovement(float elapsedSeconds, ref int backgroundScroll) {
            Altitude += m_velocity.Y * m_sizePixels.Y * elapsedSeconds;
            X += m_velocity.X * m_sizePixels.X * elapsedSeconds;

            if (m_velocity.Y > 0) // going up
            {
                var autoScrollMargin = m_increaseScrollMargin ? 0.6f : 0.18f;
                int playerScreenMargin = (int)(m_graphics.PreferredBackBufferHeight * autoScrollMargin);
                if (AltitudeToScreenY(backgroundScroll) < playerScreenMargin) {
                    var maxBackgroundScroll = BackgroundHeight - m_graphics.PreferredBackBufferHeight;
                    backgroundScroll = Math.Min(maxBackgroundScroll, backgroundScroll + playerScreenMargin - AltitudeToScreenY(backgroundScroll));
                }
            } else if (m_velocity.Y < 0) {
                // Going down, the panda is kept above the 60% row, and the scroll never drops
                // below 0. On a 720-pixel screen the line is row 432, so a panda at row 450 lowers
                // the scroll by 18.
                int playerScreenMargin = (int)(m_graphics.PreferredBackBufferHeight * 0.6f);
                if (AltitudeToScreenY(backgroundScroll) > playerScreenMargin) {
                    backgroundScroll = Math.Max(0, backgroundScroll + playerScreenMargin - AltitudeToScreenY(backgroundScroll));
                }
            }
        }

        /// <summary>
        /// ResetInternal runs first because it zeroes wind and nulls the targets, which the level
        /// values then replace. Wind is stored at a tenth of the level value.
        /// </summary>
        public void Reset(LevelData levelData, List<ILandingTarget> landingTargets) {
            ResetInternal();
            m_landingTargets = landingTargets;
            m_gravity = levelData.Gravity;
            m_wind = levelData.Wind * 0.1f;
            m_increaseScrollMargin = levelData.IncreaseScrollMargin;
            m_thrustInputDetector.Reset();
            m_firstCall = true;

            var position = levelData.PandaPosition;
            // A zero position counts as unset and falls back to 4% across and 25% down the screen.
            if (position == Vector2.Zero) {
                position = new Vector2(0.04f, 0.25f);
            }

            X = position.X * m_graphics.PreferredBackBufferWidth;
            // Position Y is measured from the top, so altitude is screen height × (1 - Y) plus the
            // level's scroll: 720 × 0.75 + 0 = 540. This writes the field directly, so MaxAltitude
            // is not applied here, while X goes through its clamping setter.
            m_altitude = m_graphics.PreferredBackBufferHeight * (1f - position.Y) + levelData.BackgroundScroll;
        }

        /// <summary>
        /// Returns the panda to a neutral flying state. Clearing IsThrusting through its property
        /// stops the thrust sound. Clearing the detector's static flag and m_allowThrust makes a
        /// held thrust input wait for a release.
        /// </summary>
        private void ResetInternal() {
            CurrentSprite = FlyingSprite;
            m_nextBlinkTotalGameTimeSecs = 0;
            FlyingSprite.Animator.Enabled = false;
            m_countdownTimer = null;
            m_landingTargets = null;

            m_angle = 0;
            m_wind = 0;
            // Starts with a small rightward drift of 0.1 sprite widths per second.
            m_velocity = new Vector2(0.1f, 0.0f);
            IsFeetNearTerrain = false;
            IsThrusting = false;
            ThrustInputDetector.IsThrusting = false;
            m_allowThrust = false;
        }

        private double Altitude {
            get {
                return m_altitude;
            }
            // Above MaxAltitude the altitude is pinned at the ceiling and vertical speed is
            // zeroed, so the panda stops instead of leaving the background.
            set {
                if (value <= MaxAltitude) {
                    m_altitude = value;
                } else {
                    m_altitude = MaxAltitude;
                    m_velocity.Y = 0;
                }
            }
        }

        /// <summary>
        /// Highest altitude that keeps the whole sprite inside the background. BackgroundHeight
        /// must be set first.
        /// </summary>
        private int MaxAltitude {
            get {
                return (int)(BackgroundHeight - m_sizePixels.Y);
            }
        }

        /// <summary>
        /// Places the current sprite by its centre, converting altitude to a screen row, then draws
        /// the flame at the same position and angle while thrusting.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, int backgroundScroll) {
            CurrentSprite.Radians = m_angle;
            CurrentSprite.Position = new Vector2(X, AltitudeToScreenY(backgroundScroll));
            CurrentSprite.CenterOrigin();
            spriteBatch.Draw(CurrentSprite, Color.White);

            if (IsThrusting) {
                FlameSprite.Origin = IsFeetNearTerrain ? new Vector2(16, -60) : new Vector2(12, -76);
                FlameSprite.Radians = m_angle;
                FlameSprite.Position = CurrentSprite.Position;
                // Frames 0 and 1 are the flying flame and 2 and 3 the landing flame, alternating
                // by m_flameAnimFrame. The origin offset also differs between the two sprites.
                FlameSprite.Animator.Frame = (IsFeetNearTerrain ? 2 : 0) + m_flameAnimFrame;
                spriteBatch.Draw(FlameSprite, Color.White);
            }

            // draw an indicator showing the current landing stick
            // this is useful for debugging
            if (SpriteBatchExtensions.SpriteBatchDebug) {
                // Debug markers: violet at the default landing-stick point and red at the two foot
                // points, each converted from sprite space with PointToScreen.
                spriteBatch.DrawPixel(CurrentSprite.PointToScreen(GetEndOfLandingStick(0, 1)), Color.Violet);

                Vector2 leftFootCoords;
                Vector2 rightFootCoords;
                GetFootCoordinates(out leftFootCoords, out rightFootCoords);

                spriteBatch.DrawPixel(CurrentSprite.PointToScreen(leftFootCoords), Color.Red);
                spriteBatch.DrawPixel(CurrentSprite.PointToScreen(rightFootCoords), Color.Red);
            }
        }

        private void UpdateSpriteFrame() {
            CurrentSprite = IsFeetNearTerrain ? LandingSprite : FlyingSprite;
        }

        /// <summary>
        /// Set by the owner. MaxAltitude and upward scrolling both read it.
        /// </summary>
        public int BackgroundHeight { private get; set; }

        /// <summary>
        /// Keeps the centre at least half a sprite width from each screen edge. On contact the
        /// horizontal velocity reverses at 20%, so 0.5 becomes -0.1.
        /// </summary>
        private float X {
            get {
                return m_x;
            }
            set {
                m_x = value;
                if (m_x < m_sizePixels.X / 2.0f) {
                    m_x = m_sizePixels.X / 2.0f;
                    m_velocity.X *= -0.20f;
                } else if (m_x > m_graphics.PreferredBackBufferWidth - (m_sizePixels.X / 2.0f)) {
                    m_x = m_graphics.PreferredBackBufferWidth - (m_sizePixels.X / 2.0f);
                    m_velocity.X *= -0.20f;
                }
            }
        }

        /// <summary>
        /// Truncates degrees toward zero, then wraps: 7 radians is 401 degrees, shown as 41.
        /// </summary>
        public int DisplayAngle {
            get {
                int angle = (int)MathHelper.ToDegrees(m_angle);

                // normalize the angle to the range -180 <= angle <= 180
                while (angle < -180)
                    angle += 360;
                while (angle > 180)
                    angle -= 360;

                return angle;
            }
        }

        /// <summary>
        /// Speed is the velocity length times 100, truncated: a velocity of (0, -0.25) shows 25.
        /// </summary>
        public int DisplaySpeed {
            get {
                return (int)Math.Abs(m_velocity.Length() * 100);
            }
        }

        /// <summary>
        /// Thrust needs a released-then-pressed input, fuel above 0 and a current press. Vibration
        /// is only set for the A button, so Space thrusts without rumble. Acceleration points along
        /// the heading: at angle 0 it is (0, 0.2 × elapsed), straight up.
        /// </summary>
        private void ReactToUserThrust(float elapsedSeconds) {
            IsThrusting = m_allowThrust && m_gameStats.Fuel > 0 && ThrustInputDetector.IsThrusting;
            bool isThrottling = IsThrusting && GamePads.IsPressed(Buttons.A);
            float vibrateForce = (IsThrusting && isThrottling) ? ThrustAcceleration : 0;
            GamePads.SetVibration(vibrateForce);
            if (!IsThrusting) {
                return;
            }

            float acceleration = ThrustAcceleration * elapsedSeconds;
            m_velocity += new Vector2((float)Math.Sin(m_angle), (float)Math.Cos(m_angle)) * acceleration;

            // see how much fuel we will have after the thrusters fire
            float fuel = m_gameStats.Fuel - (elapsedSeconds * 250f);
            // Fuel burns at 250 per second, about 4.17 per frame at 60 frames per second. Each
            // voice plays only on the frame fuel crosses its threshold: crossing 500 stops the
            // zero-fuel voice and plays low fuel, and crossing 0 plays zero fuel. Fuel can end
            // slightly below 0, after which thrust is refused.
            if (fuel <= 0 && m_gameStats.Fuel > 0) {
                m_zerofuelVoice.Play(true);
            } else if (fuel <= 500 && m_gameStats.Fuel > 500) {
                m_zerofuelVoice.Stop(true);
                m_lowfuelVoice.Play(true);
            }
            m_gameStats.Fuel = fuel;
        }

        /// <summary>
        /// Only the thrust sound is stopped, through the IsThrusting setter. The fuel voices are
        /// left alone.
        /// </summary>
        public void StopSounds() {
            IsThrusting = false;
        }

        /// <summary>
        /// The left stick takes priority when its X magnitude exceeds 0.2 and turns proportionally.
        /// Otherwise Left or Right, by key or D-pad, turns at full rate, with Left checked first.
        /// Full deflection for one second adds 0.2 × 2π ≈ 1.26 radians.
        /// </summary>
        private void ReactToUserRotation(float elapsedSeconds) {

            float turnDirection = 0;

            KeyboardState keyboardState = Keyboard.GetState();
            GamePads.States states = GamePads.GetState();
            Vector2 stickValue = GamePads.FocusedThumbSticks(states).Left;
            if (Math.Abs(stickValue.X) > 0.2) {
                turnDirection = stickValue.X;
            } else if (keyboardState.IsKeyDown(Keys.Left) || GamePads.FocusedDPad(states).Left == ButtonState.Pressed) {
                turnDirection = -1;
            } else if (keyboardState.IsKeyDown(Keys.Right) || GamePads.FocusedDPad(states).Right == ButtonState.Pressed) {
                turnDirection = 1.0f;
            }

            m_angle += (float)((turnDirection * RotationsPerSecond * elapsedSeconds) * 2.0 * Math.PI);
        }

        /// <summary>
        /// Horizontal drag is applied once per call, not scaled by elapsed time: 0.999 per frame.
        /// </summary>
        private void ApplyDrag() {
            m_velocity.X *= 0.9990f;
        }

        /// <summary>
        /// Y is upward, so a negative level gravity pulls the panda down.
        /// </summary>
        private void ApplyGravity(float elapsedSeconds) {
            m_velocity.Y += m_gravity * elapsedSeconds;
        }

        private void ApplyWind(float elapsedSeconds) {
            m_velocity.X += m_wind * elapsedSeconds;
        }

        /// <summary>
        /// Screen row of the sprite centre. A 720-pixel screen, altitude 540, scroll 0 and a
        /// 60-pixel sprite give 720 - 540 + 0 - 30 = 150.
        /// </summary>
        private int AltitudeToScreenY(int backgroundScroll) {
            return (int)(m_graphics.PreferredBackBufferHeight - Altitude + backgroundScroll - (m_sizePixels.Y / 2.0f));
        }

        /// <summary>
        /// Changing the value swaps the displayed sprite at once. Setting the same value does
        /// nothing.
        /// </summary>
        internal bool IsFeetNearTerrain {
            get {
                return m_isFeetNearTerrain;
            }
            set {
                if (m_isFeetNearTerrain == value) {
                    return;
                }
                m_isFeetNearTerrain = value;
                UpdateSpriteFrame();
            }
        }

        private Sprite FlyingSprite { get; set; }

        private Sprite LandingSprite { get; set; }

        public Sprite CurrentSprite { get; private set; }

        private Sprite FlameSprite { get; set; }

        /// <summary>
        /// Starts or stops the thrust sound only when the value changes, so assigning it every
        /// frame does not restart the sound.
        /// </summary>
        private bool IsThrusting {
            get {
                return m_isThrusting;
            }
            set {
                if (m_isThrusting == value) {
                    return;
                }
                m_isThrusting = value;
                if (m_isThrusting) {
                    m_thrustSound.Play(false);
                } else {
                    m_thrustSound.Stop(false);
                }
            }
        }

        /// <summary>
        /// Leaves the landing targets null, so Reset must run before the next Update that checks
        /// terrain.
        /// </summary>
        public void OnStageExit() {
            ResetInternal();
        }

        /// <summary>
        /// Fixed foot points in the pixels of the unscaled flying image. Here they are only used
        /// for the debug markers in Draw.
        /// </summary>
        public static void GetFootCoordinates(out Vector2 leftFoot, out Vector2 rightFoot) {
            //  -- measured in the pixels of the image PandaFly.png
            //  @       LEFT              RIGHT
            //          35,168  ----------  90,168
            //                      ||
            leftFoot = new Vector2(35, 168);
            rightFoot = new Vector2(90, 168);
        }
    }
}
