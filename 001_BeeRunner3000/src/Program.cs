using System;

namespace Bee_Runner_3000
{
    static class Program
    {
        /// <summary>
        /// Runs the game. Arguments: a Game Jolt user name and token, to send the run's score;
        /// with none no score is sent.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            using (Game1 game = new Game1())
            {
                if (args.Length == 2)
                {
                    GameJoltAPI.Settings.SetUser(args[0], args[1]);
                }
                else
                {
                    GameJoltAPI.Settings.Username = "";
                }
                game.Run();
            }
        }
    }
}
