// Stand-in for the Unity player's executable: `dotnet run --project player [persistent-data folder]`
// starts the app and reads commands from standard input, one a line.
using System;
using System.IO;

public static class Program
{
    public static int Main(string[] args)
    {
        string persistent = args.Length > 0 ? Path.GetFullPath(args[0])
            : Path.Combine(Path.GetTempPath(), "arglobe-" + Guid.NewGuid().ToString("N"));
        Console.WriteLine("persistent data: " + persistent);
        Host.Start(persistent);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                if (!Host.Run(line)) break;
            }
            catch (Exception e)
            {
                Console.WriteLine("command failed: " + e.Message);
            }
        }
        return 0;
    }
}
