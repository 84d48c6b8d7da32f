/*
 * Runs the game from the console: logging stays quiet unless HOST_LOG is set, the app version goes
 * to the database, then each input line goes to Player.Do until quit, end of input or false.
 */
using System;

namespace Host
{
    public static class Program
    {
        public static void Main()
        {
            UnityEngine.Debug.Quiet = Environment.GetEnvironmentVariable("HOST_LOG") == null;
            // the server names the app's current version
            Firebase.Database.FirebaseDatabase.DefaultInstance.RootReference.Child("currentVersion3").SetValueAsync(UnityEngine.Application.version);
            Game.Start();
            string line;
            while (!UnityEngine.Application.QuitRequested && (line = Console.ReadLine()) != null && Player.Do(line, Console.WriteLine)) { }
        }
    }
}
