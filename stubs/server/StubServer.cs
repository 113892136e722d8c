// Stand-in for the game's server: an in-process Kestrel on a free loopback port that answers the app's proxied requests from www/<host>/<path>.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public static class StubServer
{
    /// <summary>Password of every zip served, the app's AppConst.ZipPwd.</summary>
    private const string ZipPassword = "YOUR_ZIP_PASSWORD";
    private const string LicenceHost = "interface.arglobe.example";
    private const string LicencePath = "/GetUserActivate.ashx";

    /// <summary>Entry time of every zip entry, so a folder always zips to the same size.</summary>
    private static readonly DateTime EntryTime = new DateTime(2018, 1, 1, 0, 0, 0);

    private static readonly object lockObj = new object();
    private static string baseUrl;

    /// <summary>The www folder served (stubs/server/www), found when the server starts.</summary>
    public static string Root { get; private set; }

    /// <summary>
    /// Starts the server on http://127.0.0.1 with a port the system picks and returns that base url
    /// (no trailing slash). A second call returns the same url.
    /// </summary>
    public static string Start()
    {
        lock (lockObj)
        {
            if (baseUrl != null)
            {
                return baseUrl;
            }

            Root = FindWwwRoot();

            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions
            {
                ContentRootPath = AppContext.BaseDirectory,
                EnvironmentName = Environments.Production
            });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            // Ctrl+C and SIGTERM stay the host process's own: the server does not take them over.
            builder.Services.AddSingleton<IHostLifetime, NoLifetime>();
            builder.WebHost.ConfigureKestrel(options => options.Listen(IPAddress.Loopback, 0));

            WebApplication web = builder.Build();
            web.Run(Handle);
            web.StartAsync().GetAwaiter().GetResult();

            // With port 0 the server's address list holds the port the system gave.
            baseUrl = "http://127.0.0.1:" + new Uri(web.Urls.First()).Port;
            return baseUrl;
        }
    }

    /// <summary>stubs/server/www, looked for upward from the program's folder, then from the current one.</summary>
    private static string FindWwwRoot()
    {
        string[] starts = { AppContext.BaseDirectory, Directory.GetCurrentDirectory() };
        foreach (string start in starts)
        {
            for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "stubs", "server", "www");
                if (Directory.Exists(candidate))
                {
                    return candidate;
                }
            }
        }
        throw new DirectoryNotFoundException("stubs/server/www not found above " + AppContext.BaseDirectory + " or " + Directory.GetCurrentDirectory());
    }

    private static async Task Handle(HttpContext context)
    {
        string host = context.Request.Host.Host.ToLowerInvariant();
        string path = context.Request.Path.Value ?? "/";

        // The licence server: whatever the device, it is not activated.
        if (host == LicenceHost && path.Equals(LicencePath, StringComparison.OrdinalIgnoreCase))
        {
            await Send(context, "application/json", Encoding.UTF8.GetBytes("{\"active\":false}"));
            return;
        }

        string hostFolder = Path.GetFullPath(Path.Combine(Root, host));
        string full = Path.GetFullPath(Path.Combine(hostFolder, path.TrimStart('/')));
        if (host.Length == 0 || !IsInside(Root, hostFolder) || !IsInside(hostFolder, full))
        {
            context.Response.StatusCode = StatusCodes.Status404NotFound;
            return;
        }

        if (File.Exists(full))
        {
            await Send(context, "application/octet-stream", File.ReadAllBytes(full));
        }
        else if (Directory.Exists(full) && full.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
        {
            await Send(context, "application/zip", ZipFolder(full));
        }
        else
        {
            context.Response.StatusCode = StatusCodes.Status404NotFound;
        }
    }

    private static async Task Send(HttpContext context, string contentType, byte[] body)
    {
        context.Response.StatusCode = StatusCodes.Status200OK;
        context.Response.ContentType = contentType;
        context.Response.ContentLength = body.Length;
        await context.Response.Body.WriteAsync(body, 0, body.Length);
    }

    private static bool IsInside(string folder, string path)
    {
        string prefix = folder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        return path.StartsWith(prefix, StringComparison.Ordinal);
    }

    /// <summary>
    /// The folder's files as a ZipCrypto zip with the app's password, entry names relative to the
    /// folder, in ordinal order, all with the same time.
    /// </summary>
    private static byte[] ZipFolder(string folder)
    {
        string[] files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories);
        Array.Sort(files, StringComparer.Ordinal);

        using (MemoryStream ms = new MemoryStream())
        {
            using (ZipOutputStream zip = new ZipOutputStream(ms))
            {
                zip.Password = ZipPassword;
                zip.SetLevel(6);
                foreach (string file in files)
                {
                    byte[] data = File.ReadAllBytes(file);
                    string name = Path.GetRelativePath(folder, file).Replace('\\', '/');
                    ZipEntry entry = new ZipEntry(name);
                    entry.DateTime = EntryTime;
                    entry.Size = data.Length;
                    zip.PutNextEntry(entry);
                    zip.Write(data, 0, data.Length);
                    zip.CloseEntry();
                }
                zip.Finish();
            }
            return ms.ToArray();
        }
    }
}

/// <summary>A host lifetime that listens to no signal, so the in-process server never ends the host's program.</summary>
internal sealed class NoLifetime : IHostLifetime
{
    public Task WaitForStartAsync(CancellationToken cancellationToken) { return Task.CompletedTask; }
    public Task StopAsync(CancellationToken cancellationToken) { return Task.CompletedTask; }
}
