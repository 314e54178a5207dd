// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices, which MonoGame does not have: the
// console marketplace (trial or purchased) and the Guide overlay. It answers unpaid: only a
// test's own call may mark the game purchased, and there is never a Guide to show.
namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        static Guide()
        {
            IsTrialMode = true;
        }

        /// <summary>
        /// True until a purchase; nothing in the game can buy it.
        /// </summary>
        public static bool IsTrialMode { get; internal set; }

        /// <summary>
        /// The system overlay never opens here.
        /// </summary>
        public static bool IsVisible
        {
            get { return false; }
        }
    }

    /// <summary>
    /// Keeps the component slot the game adds; there is no service behind it.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game)
        {
        }
    }
}
