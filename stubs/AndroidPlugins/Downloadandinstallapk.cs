// Stand-in for the Java plug-in com.album.downloadandinstallapk.Downloadandinstallapk: downloads the APK over HTTP on a background task and records the install request.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace com.album.downloadandinstallapk
{
    public class Downloadandinstallapk
    {
        public static string LastUrl;
        public static string LastName;
        public static bool LastForced;
        public static string FilePath;          // where the APK is written
        public static string Error;             // null, "404 Not Found" or an exception message
        public static bool Cancelled;           // the app asked to remove the download
        public static bool Finished;
        public static bool InstallRequested;    // set when the download completed: the app would now be installed
        public static Task Running;

        static long downloaded, total;
        static CancellationTokenSource cts;
        static HttpClient client;
        static readonly object gate = new object();

        public void CallAndroidDownloadAndInstallApk(string url, string name) { Start(url, name, false); }

        public void CallAndroidDownloadAndInstallApkForced(string url, string name) { Start(url, name, true); }

        public long CallGetDownloadedSize() { return Interlocked.Read(ref downloaded); }

        public long CallGetTotalSize() { return Interlocked.Read(ref total); }

        public void CallRemoveDownload()
        {
            lock (gate)
            {
                Cancelled = true;    // the request is recorded even when nothing is running
                if (cts == null) return;
                cts.Cancel();
                cts = null;
                Console.WriteLine("[Downloadandinstallapk] download removed: " + LastUrl);
            }
            try { Running?.Wait(5000); } catch (AggregateException) { }
            Interlocked.Exchange(ref downloaded, 0);
            Interlocked.Exchange(ref total, 0);
        }

        static void Start(string url, string name, bool forced)
        {
            lock (gate)
            {
                cts?.Cancel();
                cts = new CancellationTokenSource();
                LastUrl = url; LastName = name; LastForced = forced;
                FilePath = Path.Combine(Path.GetTempPath(), "apk-downloads", name + ".apk");
                Error = null; Cancelled = false; Finished = false; InstallRequested = false;
                Interlocked.Exchange(ref downloaded, 0);
                Interlocked.Exchange(ref total, 0);
                Console.WriteLine("[Downloadandinstallapk] download " + url + (forced ? " (forced)" : ""));
                CancellationToken token = cts.Token;
                string path = FilePath;
                Running = Task.Run(() => Download(url, path, token));
            }
        }

        static async Task Download(string url, string path, CancellationToken token)
        {
            try
            {
                lock (gate)
                {
                    if (client == null)
                        client = new HttpClient(new HttpClientHandler { Proxy = HttpClient.DefaultProxy, UseProxy = true });
                }
                using HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, token);
                if (!response.IsSuccessStatusCode)
                {
                    Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    Console.WriteLine("[Downloadandinstallapk] failed: " + Error);
                    return;
                }
                Interlocked.Exchange(ref total, response.Content.Headers.ContentLength ?? 0);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (Stream input = await response.Content.ReadAsStreamAsync(token))
                using (FileStream output = File.Create(path))
                {
                    byte[] buffer = new byte[16384];
                    int n;
                    while ((n = await input.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                    {
                        await output.WriteAsync(buffer, 0, n, token);
                        Interlocked.Add(ref downloaded, n);
                    }
                }
                if (Interlocked.Read(ref total) <= 0) Interlocked.Exchange(ref total, Interlocked.Read(ref downloaded));
                Finished = true;
                InstallRequested = true;
                Console.WriteLine("[Downloadandinstallapk] downloaded " + path + ", install requested");
            }
            catch (OperationCanceledException)
            {
                try { File.Delete(path); } catch (IOException) { }
            }
            catch (Exception e)
            {
                Error = e.Message;
                Console.WriteLine("[Downloadandinstallapk] failed: " + e.Message);
            }
            finally
            {
                lock (gate) { if (cts != null && cts.Token == token) cts = null; }  // nothing left to remove
            }
        }
    }
}
