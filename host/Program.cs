// The program's start: it plays the part of Unity's player (README, "Start"). Commands come one a line from
// the file named as the first argument, else from standard input; it ends at `quit`, at Application.Quit or
// at the end of input.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.StandIn;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            var runner = new CommandRunner(Console.Out);
            runner.Boot();
            runner.Run(Lines(input));
            if (Engine.ErrorCount > 0)
            {
                Console.WriteLine("(" + Engine.ErrorCount + " exceptions were logged)");
            }
            return 0;
        }

        static IEnumerable<string> Lines(TextReader input)
        {
            for (string line = input.ReadLine(); line != null; line = input.ReadLine())
            {
                yield return line;
            }
        }
    }
}
