/*
 * Describes one level as read from content data: global settings, an optional surface description
 * and arrays of placed objects, each built from the nested classes below. Properties marked
 * Optional may be left out of the content and then keep their default, so the reference-typed
 * ones, such as the surface objects and the arrays, stay null. Unmarked properties must be
 * present. FloaterBase gives moving objects a shared position and speed, and PlanetJunk and
 * FloatingIsland use constructors to give omitted values non-zero defaults.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace MyDataTypes
{
    public class LevelData
    {
        public string LevelName { get; set; }

        [ContentSerializer(Optional = true)]
        public bool IsFinale { get; set; }

        [ContentSerializer(Optional = true)]
        public bool ShowInTrialMode { get; set; }

        [ContentSerializer(Optional = true)]
        public bool IncreaseScrollMargin { get; set; }

        [ContentSerializer(Optional = true)]
        public string LevelChat { get; set; }

        [ContentSerializer(Optional = true)]
        public string LevelTicker { get; set; }

        public float Gravity { get; set; }
        [ContentSerializer(Optional = true)]
        public float Wind { get; set; }
        public int InitialFuel { get; set; }
        public string LunarTextureAsset { get; set; }

        [ContentSerializer(Optional = true)]
        public bool IsSnowing { get; set; }

        /// <summary>
        /// Either surface description may be omitted and then stays null; nothing in this class
        /// requires one of them to be present.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public FractalSurfaceData FractalSurfaceData { get; set; }

        [ContentSerializer(Optional = true)]
        public BitmapSurfaceData BitmapSurfaceData { get; set; }

        /// <summary>
        /// Vector2 is a struct, so an omitted PandaPosition reads as Vector2.Zero rather than null.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public Vector2 PandaPosition { get; set; }

        [ContentSerializer(Optional = true)]
        public int BackgroundScroll { get; set; }

        [ContentSerializer(Optional = true)]
        public Asteroid[] Asteroids { get; set; }

        [ContentSerializer(Optional = true)]
        public Mine[] Mines { get; set; }

        [ContentSerializer(Optional = true)]
        public Hovercraft[] Hovercrafts { get; set; }

        [ContentSerializer(Optional = true)]
        public ForceField[] ForceFields { get; set; }

        [ContentSerializer(Optional = true)]
        public FloatingIsland[] FloatingIslands { get; set; }

        [ContentSerializer(Optional = true)]
        public PlanetJunk[] PlanetJunkItems { get; set; }

        [ContentSerializer(Optional = true)]
        public FuelPod[] FuelPods { get; set; }

        /// <summary>
        /// Base for moving objects: Position is required in every entry, while an omitted Speed
        /// reads as zero.
        /// </summary>
        public abstract class FloaterBase
        {
            public Vector2 Position { get; set; }

            [ContentSerializer(Optional = true)]
            public float Speed { get; set; }
        }

        /// <summary>
        /// Adds an optional Direction, which is Vector2.Zero when omitted.
        /// </summary>
        public class DirectionalFloater : FloaterBase
        {
            [ContentSerializer(Optional = true)]
            public Vector2 Direction { get; set; }
        }

        /// <summary>
        /// Asteroid and FuelPod add no members; the separate types keep each array's element type
        /// distinct.
        /// </summary>
        public class Asteroid : DirectionalFloater
        {
        }

        public class FuelPod : DirectionalFloater
        {
        }

        /// <summary>
        /// Derives from FloaterBase directly, so unlike Hovercraft it has no Direction.
        /// </summary>
        public class Mine : FloaterBase
        {
            [ContentSerializer(Optional = true)]
            public bool DelayedStart { get; set; }

            [ContentSerializer(Optional = true)]
            public float InitialXTarget { get; set; }
        }

        /// <summary>
        /// Repeats Mine's DelayedStart and InitialXTarget rather than sharing a base with it, and
        /// adds an optional Category that defaults to zero.
        /// </summary>
        public class Hovercraft : DirectionalFloater
        {
            [ContentSerializer(Optional = true)]
            public bool DelayedStart { get; set; }

            [ContentSerializer(Optional = true)]
            public float InitialXTarget { get; set; }

            [ContentSerializer(Optional = true)]
            public int Category { get; set; }
        }

        /// <summary>
        /// No ForceField member carries the Optional flag, so content must supply all four.
        /// </summary>
        public class ForceField
        {
            public int Altitude { get; set; }
            public int Gap { get; set; }
            public float StartX { get; set; }
            public float InitialVelocity { get; set; }
        }

        public class PlanetJunk
        {
            /// <summary>
            /// Set here so that an entry without a Scale element keeps 0.3 instead of zero;
            /// optional elements missing from the content are not assigned.
            /// </summary>
            public PlanetJunk() { Scale = 0.3f; }
            public Vector2 Position { get; set; }
            public string Asset { get; set; }

            [ContentSerializer(Optional = true)]
            public bool CanHit { get; set; }

            [ContentSerializer(Optional = true)]
            public float Scale { get; set; }

            [ContentSerializer(Optional = true)]
            public bool GrandFinale { get; set; }
        }

        public class FloatingIsland : PlanetJunk
        {
            /// <summary>
            /// The base constructor runs first, so a floating island starts with Scale 0.3 and
            /// CanHit true unless the content sets them, while plain PlanetJunk defaults CanHit to
            /// false.
            /// </summary>
            public FloatingIsland() { CanHit = true; }
        }
    }
}
