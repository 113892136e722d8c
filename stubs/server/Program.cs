// Stand-in for the game's server: `dotnet run --project stubs/server [wwwRoot]` serves it until Ctrl+C (or Enter).
using System;
using System.Threading;

internal static class ServerProgram
{
    private static void Main(string[] args)
    {
        string url = StubServer.Start(args.Length > 0 ? args[0] : null);
        Console.WriteLine(url);

        ManualResetEventSlim done = new ManualResetEventSlim();
        Console.CancelKeyPress += (sender, e) => { e.Cancel = true; done.Set(); };
        // A closed standard input (null line) does not stop the server; an entered line does.
        new Thread(() => { if (Console.ReadLine() != null) done.Set(); }) { IsBackground = true }.Start();
        done.Wait();
        StubServer.Stop();
    }
}
