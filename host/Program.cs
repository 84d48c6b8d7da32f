using System;

namespace Host
{
    public static class Program
    {
        public static void Main()
        {
            Game.Start();
            string line;
            while ((line = Console.ReadLine()) != null && Player.Do(line, Console.WriteLine)) { }
        }
    }
}
