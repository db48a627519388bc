/*
 * The console phone: dotnet run --project stubs/PhoneHost -- [--light] [--no-driver] [--library DIR]
 * Reads one command a line from standard input and prints the screen after each.
 */
using System;
using System.IO;

namespace PhoneHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The phone keeps the app's isolated storage in its own data folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(AppContext.BaseDirectory, "PhoneData"));
            var phone = new ConsolePhone();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--light": phone.LightTheme = true; break;
                    case "--no-driver": phone.NoDriver = true; break;
                    case "--library": phone.LibraryFolder = Path.GetFullPath(args[++i]); break;
                    default:
                        Console.Error.WriteLine("usage: PhoneHost [--light] [--no-driver] [--library DIR]");
                        return 2;
                }
            }
            phone.Start();
            Console.Write(phone.Screen());
            string line;
            while (phone.IsRunning && (line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                try
                {
                    if (!phone.Run(line))
                    {
                        Console.WriteLine("commands: screen, tap NAME, pick LIST N|TITLE, pivot NAME, type NAME TEXT, key NAME KEY, button TEXT, click NAME, toggle NAME, set NAME VALUE, back, wait, quit");
                    }
                }
                catch (Exception e)
                {
                    while (e is System.Reflection.TargetInvocationException && e.InnerException != null)
                    {
                        e = e.InnerException;
                    }
                    Console.WriteLine("[phone] " + e.GetType().Name + ": " + e.Message);
                }
                if (phone.IsRunning)
                {
                    Console.Write(phone.Screen());
                }
            }
            phone.Close();
            return 0;
        }
    }
}
