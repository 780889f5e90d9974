// The player example: does Unity's part for the scripts in src/. It loads the scene, runs its
// frames in real time on the main thread and takes a user's commands from standard input, one a
// line; about a second after each, the screen is printed.
// Settings: --screen WIDTHxHEIGHT, --data FOLDER (Application.persistentDataPath),
// --server URL (the data server, reached as the HTTP proxy).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using UnityEngine;

public static class Program
{
    private const string Commands = "Commands: tap LABEL, type TEXT, scroll PIXELS, swipe, wait SECONDS, show, quit";

    public static void Main(string[] args)
    {
        string[] screenSize = Setting(args, "--screen", "1080x1920").Split('x');
        Screen.width = int.Parse(screenSize[0]);
        Screen.height = int.Parse(screenSize[1]);
        Application.persistentDataPath = Path.GetFullPath(Setting(args, "--data", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RotmgGuide")));
        Directory.CreateDirectory(Application.persistentDataPath);
        // HttpClient instances made without a proxy of their own use this default, so WWW
        // downloads reach the data server whatever host their URLs name.
        HttpClient.DefaultProxy = new WebProxy(Setting(args, "--server", "http://127.0.0.1:5180"));
        Console.WriteLine(Commands);
        Scene.Load();

        // Commands typed while the game runs wait in this queue. A background thread fills it, so
        // reading standard input never stalls the frame loop.
        var commands = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                commands.Add(line);
            // Closing the queue at the end of input lets the loop below end once the last
            // command's screen has been printed.
            commands.CompleteAdding();
        }) { IsBackground = true }.Start();

        Stopwatch clock = Stopwatch.StartNew();
        // printAt is the time the screen is next printed, and 0 means no print is due. Starting at
        // 1 prints the first screen about a second after launch.
        double lastFrame = 0, printAt = 1;
        while (true)
        {
            // Each frame gets the real time elapsed since the previous one, so game time follows
            // the clock even when a frame runs long.
            Thread.Sleep(20);
            double now = clock.Elapsed.TotalSeconds;
            Engine.Step((float)(now - lastFrame));
            lastFrame = now;
            if (printAt > 0 && now >= printAt)
            {
                Console.WriteLine("---------- screen ----------");
                Console.Write(Scene.Render());
                printAt = 0;
            }
            string command;
            // No command is taken while a print is pending, so each command's screen appears
            // before the next command runs. IsCompleted turns true only once input has ended and
            // the queue is empty.
            if (printAt > 0 || !commands.TryTake(out command))
            {
                if (printAt == 0 && commands.IsCompleted)
                    return;
                continue;
            }
            Console.WriteLine("> " + command);
            // Only the first space splits, so "tap Sign in" gives the word "tap" and the argument
            // "Sign in". An empty line falls to the default case.
            string[] words = command.Trim().Split(new[] { ' ' }, 2);
            string argument = words.Length > 1 ? words[1] : string.Empty;
            float wait = 1f;
            switch (words[0])
            {
                case "tap":
                    if (!Scene.Tap(argument))
                        Console.WriteLine("Nothing to tap: " + argument);
                    break;
                case "type":
                    Scene.Type(argument);
                    break;
                case "scroll":
                    Scene.Scroll(float.Parse(argument, CultureInfo.InvariantCulture));
                    break;
                case "swipe":
                    Scene.Swipe();
                    break;
                case "wait":
                    wait = float.Parse(argument, CultureInfo.InvariantCulture);
                    break;
                case "show":
                    wait = 0f;
                    break;
                case "quit":
                    return;
                default:
                    Console.WriteLine(Commands);
                    wait = 0f;
                    break;
            }
            // With wait 0 the screen prints on the next frame, about 20 ms later. "wait 3" entered
            // at 10.0 seconds prints it at about 13.001.
            printAt = now + wait + 0.001;
        }
    }

    /// <summary>
    /// A flag that is absent, or is the last argument, gives the default.
    /// </summary>
    private static string Setting(string[] args, string name, string defaultValue)
    {
        int index = Array.IndexOf(args, name);
        return index >= 0 && index + 1 < args.Length ? args[index + 1] : defaultValue;
    }
}
