// The start: does the Unity player's part. Commands come one a line on standard input (see README).
using System;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string server = null;
            string data = null;
            // Arguments are taken as fixed flag and value pairs from the start, so a lone trailing
            // argument is ignored and an unknown flag still uses up the word after it.
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--server") server = args[i + 1];
                if (args[i] == "--data") data = args[i + 1];
            }
            var game = new GameHost(server, data);
            game.Start();
            string line;
            // The loop ends on the quit command, on a quit the game requested during Wait, or at
            // end of input; Stop runs in each case.
            while (!game.Quit && (line = System.Console.ReadLine()) != null)
            {
                string output;
                // A failed path lookup throws ArgumentException, and its message is printed as
                // that command's output while the loop goes on.
                try
                {
                    output = game.Execute(line);
                }
                catch (ArgumentException e)
                {
                    output = e.Message;
                }
                // Most commands return null and print nothing; only show and errors write a line.
                if (!string.IsNullOrEmpty(output))
                    System.Console.WriteLine(output);
            }
            game.Stop();
            return 0;
        }
    }
}
