using System;
using System.IO;
using Dbasic;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Suisei.Tests
{
    // Starts the program as Main does, on a copy of the files shipped next to it, and reaches its subs and controls by name.
    public static class App
    {
        public static b4p Start(string ini = "")
        {
            string shipped = AppDomain.CurrentDomain.BaseDirectory;
            // A fresh folder for each start, so no test sees another test's ini or written files.
            string dir = Path.Combine(Path.GetTempPath(), "suisei-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (string file in new[] { "suisei.ini", "comets.txt", "cities.csv", "help.txt" })
                System.IO.File.Copy(Path.Combine(shipped, file), Path.Combine(dir, file));
            // The extra ini text goes only into the copy, for example comet=1.
            System.IO.File.AppendAllText(Path.Combine(dir, "suisei.ini"), ini);
            b4p app = new b4p();
            app.AppPath = dir;
            Sub(app, "app_start");
            return app;
        }

        public static string Sub(b4p app, string name, params string[] args)
        {
            // Subs are registered with the __main_ prefix. The args must match the sub's parameter
            // count.
            return (string)((Delegate)app.htSubs["__main_" + name]).DynamicInvoke(args);
        }

        public static double Num(string text)
        {
            return double.Parse(text, b4p.cul);
        }

        public static string Str(double value)
        {
            // "R" round-trips, so a double passed to a sub as text arrives unchanged.
            return value.ToString("R", b4p.cul);
        }

        public static T Get<T>(b4p app, string name)
        {
            return (T)app.htControls["__main_" + name];
        }

        public static string File(b4p app, string name)
        {
            return System.IO.File.ReadAllText(Path.Combine(app.AppPath, name));
        }
    }
}
