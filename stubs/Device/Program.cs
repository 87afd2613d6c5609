// The device's console: `dotnet run --project stubs/Device -- drugs|estimates [--data DIR]`, then one command
// a line (show, type NAME TEXT, tap NAME, pick NAME N, hold NAME N (long press: row N's context menu or
// deletion), drag NAME FROM TO (a draggable list's row FROM dropped at TO), menu NAME (menu home: the action
// bar's home button), enter NAME (the keyboard's action key), scroll NAME (a list down a screen), draw
// NAME X,Y X,Y ... (a finger's stroke on a signature pad), answer BUTTON, copy TEXT (the user copies TEXT),
// choose PATH (a file chooser that left the app gets the phone's data folder's file PATH), back, wait, quit).
// The screen is printed after each command. A script can be piped in.
using System;

namespace ValroNix.Device
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var app = args.Length > 0 ? args[0] : null;
            var data = Environment.GetEnvironmentVariable("VALRONIX_DEVICE_DATA");
            for (var i = 1; i < args.Length - 1; i++)
            {
                if (args[i] == "--data")
                {
                    data = args[i + 1];
                }
            }
            if (!Phone.Apps.Contains(app))
            {
                Console.Error.WriteLine("usage: Device " + string.Join("|", Phone.Apps) + " [--data DIR]");
                return 2;
            }
            using (var phone = Phone.Start(app, data))
            {
                Console.WriteLine("data: " + phone.DataDir);
                Console.WriteLine(phone.Send("show"));
                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                    if (line.Trim().Length == 0)
                    {
                        continue;
                    }
                    if (Console.IsInputRedirected)
                    {
                        Console.WriteLine("> " + line);
                    }
                    Console.WriteLine(phone.Send(line));
                }
            }
            return 0;
        }
    }
}
