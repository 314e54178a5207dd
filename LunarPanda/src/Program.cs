namespace LunarPanda {

    /// <summary>
    /// The main class.
    /// </summary>
    public static class Program {

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main() {

            // Disposing the game on exit releases its graphics and content resources.
            using (var game = TheGame.Instance) {
                game.Run();
            }
        }
    }
}
