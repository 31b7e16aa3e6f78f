// The start: runs the game on the player's commands, one a line, from a file named on the
// command line or from standard input (see README.md and Session.cs for the commands).
using System;
using System.IO;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            var session = new Session();
            string line;
            while (!session.Quit && (line = input.ReadLine()) != null)
            {
                string output = session.Execute(line);
                if (output.Length > 0) Console.Write(output);
            }
            session.Close();
            return 0;
        }
    }
}
