// The start: a console program that plays Unity's part. It boots the game (Boot), runs frames at real-time pace and
// reads input commands from stdin or from --script FILE.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        /// <summary>
        /// Target length of one frame, 1/60 s (about 16.7 ms). Wait turns seconds into a count of
        /// these frames.
        /// </summary>
        const float FrameTime = 1f / 60f;

        static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        /// <summary>
        /// The real time, in seconds since s_Clock started, by which every frame run so far should
        /// have finished. RunFrame adds each frame's length to it and sleeps until the clock
        /// catches up.
        /// </summary>
        static double s_NextFrame;

        public static int Main(string[] args)
        {
            TextReader input = Console.In;
            bool server = true;
            string scene = null;
            for (int i = 0; i < args.Length; i++)
            {
                // A flag that needs a value is ignored when it is the last argument. When a flag
                // is repeated, the later one wins.
                if (args[i] == "--script" && i + 1 < args.Length)
                    input = new StreamReader(args[++i]);
                else if (args[i] == "--no-server")
                    server = false;
                else if (args[i] == "--scene" && i + 1 < args.Length)
                    scene = args[++i];
            }
            var commands = new BlockingCollection<string>();
            // Reading runs on its own thread because ReadLine blocks, so the main loop keeps
            // running frames while no command is waiting. It is a background thread so that a
            // reader still blocked on stdin does not keep the process alive after Main returns.
            var reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null)
                    commands.Add(line);
                // Marks the end of input, so the main loop can tell "nothing yet" from "nothing
                // more".
                commands.CompleteAdding();
            });
            reader.IsBackground = true;
            reader.Start();

            // With --scene, no game server starts, whatever --no-server says.
            if (scene == null)
                Boot.Start(server);
            else
                Boot.StartScene(scene);
            while (!EngineLoop.QuitRequested)
            {
                // Commands come first: queued commands run one after another with no frame between
                // them, so a script's steps happen in the same instant unless one of them waits.
                if (commands.TryTake(out string line))
                {
                    if (!Execute(line.Trim()))
                        break;
                }
                else if (commands.IsCompleted)
                {
                    // Once input has ended and the queue is drained, the program ends, just as it
                    // does on quit.
                    break;
                }
                else
                {
                    RunFrame();
                }
            }
            // Reached on every exit from the loop: quit, end of input, or EngineLoop's quit
            // request.
            EngineLoop.SendToAll("OnApplicationQuit");
            return 0;
        }

        // Runs one frame (of FrameTime unless given) and sleeps until its real time has passed.
        internal static void RunFrame(float frameTime = FrameTime)
        {
            EngineLoop.Frame(frameTime);
            s_NextFrame += frameTime;
            // Example: if frames have asked for 1.0 s in total and the clock shows 0.98 s, it
            // sleeps 0.02 s. A frame that overran makes ahead negative, so the next frame runs at
            // once.
            double ahead = s_NextFrame - s_Clock.Elapsed.TotalSeconds;
            // When more than one second behind, the schedule restarts from now instead of running
            // frames back to back to catch up.
            if (ahead > 0)
                Thread.Sleep(TimeSpan.FromSeconds(ahead));
            else if (ahead < -1)
                s_NextFrame = s_Clock.Elapsed.TotalSeconds;
        }

        internal static void Wait(float seconds)
        {
            // Rounds up, so any positive time runs at least one frame and 0 runs none. It stops
            // early if a frame requests quit.
            for (int frames = Mathf.CeilToInt(seconds / FrameTime); frames > 0 && !EngineLoop.QuitRequested; frames--)
                RunFrame();
        }

        internal static float Seconds(string text)
        {
            // Invariant culture keeps "0.5" meaning half a second whatever the system locale.
            // Empty text counts as 0 seconds.
            return text.Length > 0 ? float.Parse(text, System.Globalization.CultureInfo.InvariantCulture) : 0f;
        }

        // All words but the last, and the last word.
        static string Head(string arg)
        {
            // Example: "list/3 1.5" gives Head "list/3" and Tail "1.5". With no space, both return
            // the whole argument.
            int space = arg.LastIndexOf(' ');
            return space < 0 ? arg : arg.Substring(0, space);
        }

        static string Tail(string arg)
        {
            return arg.Substring(arg.LastIndexOf(' ') + 1);
        }

        // Carries out one input command; false ends the program.
        static bool Execute(string line)
        {
            string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are skipped, so scripts can carry comments.
            if (words.Length == 0 || words[0].StartsWith("#"))
                return true;
            // A command without an argument gets an empty one.
            string arg = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "wait":
                    Wait(Seconds(arg));
                    return true;
                case "screen":
                    Console.Write(Ui.Screen());
                    return true;
                case "click":
                    Ui.Click(arg);
                    return true;
                case "press":
                    // press PATH SECONDS: the path may hold spaces, since only the last word is
                    // the duration.
                    Ui.Press(Head(arg), Seconds(Tail(arg)));
                    return true;
                case "drag":
                    Ui.Drag(arg);
                    return true;
                case "tap":
                    // Only the last word is read, so "tap tile 5" and "tap 5" both tap tile 5.
                    Ui.TapTile(int.Parse(Tail(arg)));
                    return true;
                case "gui":
                    GUI.Click(arg);
                    return true;
                case "send":
                    // send OBJECT METHOD ARG: split into at most three parts, so the argument
                    // keeps its spaces. A missing method or argument becomes an empty string.
                    string[] send = arg.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                    Ui.Send(send[0], send.Length > 1 ? send[1] : "", send.Length > 2 ? send[2] : "");
                    return true;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("unknown command: " + line);
                    return true;
            }
        }
    }
}
