// Stands in for the Android launcher and the device: starts the app's launcher activity and lets a
// person (or a piped file of commands) use its screen as text.
using System;
using System.Collections.Concurrent;
using System.Text;
using System.Threading;
using Android.OS;

namespace AndroidHost
{
    public static class Program
    {
        const string Help = "commands: tap N | type N TEXT | back | answer BUTTON | quit";

        public static int Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            if (args.Length < 1 || args[0].StartsWith("-"))
            {
                Console.Error.WriteLine("usage: AndroidHost WEB_API_URL   (e.g. http://127.0.0.1:5080/)");
                return 2;
            }

            Screen screen;
            try
            {
                screen = Screen.Launch(args[0]);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                return 1;
            }

            var commands = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                    commands.Add(line);
                commands.CompleteAdding();
            }) { IsBackground = true, Name = "stdin" };
            reader.Start();

            Console.WriteLine(Help);
            string shown = Show(screen, null);
            var looper = Looper.MainLooper;
            while (true)
            {
                if (!commands.TryTake(out string line))
                {
                    if (commands.IsCompleted)
                        line = "quit";
                    else
                    {
                        // Nothing typed yet: keep the main thread running, and show the screen again when it changes.
                        if (looper.RunOnce(TimeSpan.FromMilliseconds(100)) == 2)
                        {
                            screen.Settle();
                            shown = Show(screen, shown);
                        }
                        continue;
                    }
                }
                line = line.Trim();
                Console.WriteLine("> " + line);
                if (Execute(screen, line))
                    return 0;
                shown = Show(screen, null);
            }
        }

        /// <summary>Runs one command; true when the app is left.</summary>
        static bool Execute(Screen screen, string line)
        {
            var parts = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            var verb = parts.Length > 0 ? parts[0].ToLowerInvariant() : "";
            var rest = parts.Length > 1 ? parts[1] : "";
            try
            {
                switch (verb)
                {
                    case "":
                        screen.Settle();
                        return false;
                    case "tap":
                        screen.Tap(Number(rest));
                        return false;
                    case "type":
                        var typed = rest.Split(new[] { ' ' }, 2);
                        screen.Type(Number(typed[0]), typed.Length > 1 ? typed[1] : "");
                        return false;
                    case "back":
                        screen.Back();
                        if (screen.IsFinished)
                        {
                            screen.Quit();
                            Console.WriteLine("(the app has finished)");
                            return true;
                        }
                        return false;
                    case "answer":
                        screen.Answer(rest.Trim());
                        return false;
                    case "quit":
                        // Quitting here only pauses the activity, and then Main returns; on
                        // Android, leaving the app also stops the activity (onStop), and the
                        // process may keep running.
                        screen.Quit();
                        Console.WriteLine("(the app is paused and left)");
                        return true;
                    default:
                        Console.WriteLine(Help);
                        return false;
                }
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is ArgumentException || ex is FormatException)
            {
                Console.WriteLine("! " + ex.Message);
                return false;
            }
        }

        static int Number(string text)
        {
            if (!int.TryParse(text.Trim(), out int n))
                throw new FormatException("A number is needed, not \"" + text + "\".");
            return n;
        }

        /// <summary>Prints the screen unless it is the same as last shown; returns what is shown.</summary>
        static string Show(Screen screen, string previous)
        {
            foreach (var notice in screen.TakeNotices())
                Console.WriteLine(notice);
            var now = screen.Render();
            if (now != previous)
            {
                Console.WriteLine();
                Console.Write(now);
                Console.Out.Flush();
            }
            return now;
        }
    }
}
