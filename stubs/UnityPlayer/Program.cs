// The start: does the Unity player's part for a headless run of the game. Reads the typed commands from the file
// named as its first argument, else from standard input, and runs them until the end or until the game quits.
using System;
using System.IO;

namespace UnityPlayer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            bool echo = args.Length > 0 || Console.IsInputRedirected;
            Session session = new Session(Console.Out);
            string line;
            while ((line = input.ReadLine()) != null)
            {
                if (echo && line.Trim().Length > 0)
                    Console.WriteLine("> " + line.Trim());
                if (!session.Execute(line))
                    break;
            }
            return 0;
        }
    }
}
