// Stands in for the phone's screen and touch: the host's read-command, print-screen loop.
using System;
using System.IO;
using Xamarin.Forms;

namespace Stubs.Platform
{
    /// <summary>Starts the app headless and runs commands read line by line, printing the screen after each.</summary>
    public static class HostLoop
    {
        public static void Run(Func<Application> create, TextReader input, TextWriter output)
        {
            Headless.Launch(create);
            var commands = new Commands();
            output.WriteLine("commands: " + Commands.Help);
            output.WriteLine(commands.Execute("screen"));
            while (!commands.Quit)
            {
                output.Write("> ");
                output.Flush();
                var line = input.ReadLine();
                if (line == null)
                    break;
                if (input != Console.In || Console.IsInputRedirected)
                    output.WriteLine(line);
                var shown = commands.Execute(line);
                if (shown != null)
                    output.WriteLine(shown);
                output.Flush();
            }
        }
    }
}
