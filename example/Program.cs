using System;
using System.IO;

/// <summary>
/// The start: "dotnet run --project example -- SCRIPT [--debug]" runs a script of plain lines
/// against the client (see README).
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.Error.WriteLine("usage: Example SCRIPT [--debug]");
            return 2;
        }
        Host.Start(Array.IndexOf(args, "--debug") >= 0);
        foreach (string line in File.ReadAllLines(args[0]))
        {
            Console.Write(Host.Run(line));
        }
        Host.server.Stop();
        return 0;
    }
}
