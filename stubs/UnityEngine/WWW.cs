// Stand-in for Unity's WWW (UnityEngine): an HTTP(S) GET through the default proxy, or a file read (file:// or a plain path), on a background task; a coroutine that yields it waits until isDone.
using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IEnumerator, IDisposable
    {
        static HttpClient client;
        static readonly object clientLock = new object();

        readonly CancellationTokenSource cts = new CancellationTokenSource();
        volatile bool done;
        long received, expected = -1;
        byte[] data;
        string failure;

        public WWW(string url)
        {
            Task.Run(() => Fetch(url, cts.Token));
        }

        public bool isDone { get { return done; } }

        /// <summary>Null on success, else e.g. "404 Not Found" or the exception's message.</summary>
        public string error { get { return done ? failure : null; } }

        /// <summary>
        /// Before the request is done this gives an empty array, and text gives an empty string,
        /// unlike Unity's WWW, which reports that the download is not ready yet.
        /// </summary>
        public byte[] bytes { get { return done && data != null ? data : new byte[0]; } }

        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        public int bytesDownloaded { get { return (int)Interlocked.Read(ref received); } }

        public float progress
        {
            get
            {
                if (done) return 1f;
                long total = Interlocked.Read(ref expected);
                return total > 0 ? Math.Min(1f, (float)Interlocked.Read(ref received) / total) : 0f;
            }
        }

        public void Dispose() { cts.Cancel(); }

        // A coroutine's runner steps a yielded IEnumerator until MoveNext is false: here, until the request is done.
        bool IEnumerator.MoveNext() { return !done; }
        object IEnumerator.Current { get { return null; } }
        void IEnumerator.Reset() { }

        async Task Fetch(string address, CancellationToken token)
        {
            try
            {
                if (address.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || address.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    using HttpResponseMessage response = await Client().GetAsync(address, HttpCompletionOption.ResponseHeadersRead, token);
                    if (!response.IsSuccessStatusCode)
                    {
                        failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                        return;
                    }
                    Interlocked.Exchange(ref expected, response.Content.Headers.ContentLength ?? -1);
                    using Stream input = await response.Content.ReadAsStreamAsync(token);
                    data = await ReadAll(input, token);
                }
                else
                {
                    string path = address.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(address.Substring(7)) : address;
                    using FileStream input = File.OpenRead(path);
                    Interlocked.Exchange(ref expected, input.Length);
                    data = await ReadAll(input, token);
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
            finally
            {
                done = true;
            }
        }

        async Task<byte[]> ReadAll(Stream input, CancellationToken token)
        {
            MemoryStream output = new MemoryStream();
            byte[] buffer = new byte[16384];
            int n;
            while ((n = await input.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
            {
                output.Write(buffer, 0, n);
                Interlocked.Add(ref received, n);
            }
            return output.ToArray();
        }

        static HttpClient Client()
        {
            lock (clientLock)
            {
                return client ??= new HttpClient(new HttpClientHandler { Proxy = HttpClient.DefaultProxy, UseProxy = true });
            }
        }
    }
}
