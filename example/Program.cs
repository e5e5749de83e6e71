using System;
using UnityEngine;

/// <summary>The console start: loads a scene (default "loading") and runs one command a line from standard input.</summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Register();
        Host.LoadScene(args.Length > 0 ? args[0] : "loading");
        Host.Step();
        var shell = new Shell();
        string line;
        while (!shell.Done && !Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (Console.IsInputRedirected)
            {
                Console.WriteLine("> " + line);
            }
            shell.Execute(line);
        }
        shell.Execute("quit");
    }
}
