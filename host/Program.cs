// The host: a console program that stands in for the Unity player. It builds each scene the game
// loads, pumps frames and reads the player's commands from standard input, one a line.
using System;
using System.IO;

namespace Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string data = args.Length == 2 && args[0] == "--data"
                ? args[1]
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "rover-builder");
            Player.Start(data);
            string line;
            while ((line = Console.ReadLine()) != null && Player.Execute(line)) { }
        }
    }
}
