// Stand-in for the Unity player: starts the frame loop with the launcher scene and reads one command a line.
// Usage: dotnet run --project stubs/UnityPlayer -- --server http://127.0.0.1:7350
using System;

namespace UnityPlayer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int at = Array.IndexOf(args, "--server");
            Player.Start(new Uri(at >= 0 && at + 1 < args.Length ? args[at + 1] : "http://127.0.0.1:7350"));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit") break;
                foreach (var output in Player.Execute(line)) Console.WriteLine(output);
            }
        }
    }
}
