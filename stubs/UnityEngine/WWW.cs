// Stand-in for UnityEngine (Unity's engine API): WWW and WWWForm, a real fetch of file:// and local http(s):// URLs. Not the real engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<(string name, string value)> fields = new List<(string, string)>();
        public void AddField(string fieldName, string value) { fields.Add((fieldName, value ?? "")); }
        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" }; }
        }
        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.name) + "=" + Uri.EscapeDataString(f.value)))); }
        }
    }

    // GAMESTUDIO_SERVER (a folder, or an http://127.0.0.1:PORT/ URL) serves https://www.gamestudio.example/.
    // Without it, and for any host other than the loopback, the fetch fails as if offline.
    public class WWW : IDisposable
    {
        public const string StudioServer = "https://www.gamestudio.example/";
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        readonly Task task;
        byte[] result;
        string failure;
        Texture2D tex;

        public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();

        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            string target = Rewrite(url);
            if (target.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) { ReadFile(target); task = Task.CompletedTask; }
            else task = Fetch(target, postData, headers);
        }

        static string Rewrite(string url)
        {
            string server = Environment.GetEnvironmentVariable("GAMESTUDIO_SERVER");
            if (string.IsNullOrEmpty(server) || !url.StartsWith(StudioServer, StringComparison.OrdinalIgnoreCase)) return url;
            string rest = url.Substring(StudioServer.Length);
            if (server.StartsWith("http://") || server.StartsWith("https://") || server.StartsWith("file://"))
                return server.TrimEnd('/') + "/" + rest;
            int query = rest.IndexOfAny(new[] { '?', '#' });
            if (query >= 0) rest = rest.Substring(0, query);
            return "file://" + Path.Combine(Path.GetFullPath(server), Uri.UnescapeDataString(rest));
        }

        void ReadFile(string fileUrl)
        {
            string path = Uri.UnescapeDataString(fileUrl.Substring("file://".Length));
            try
            {
                result = File.ReadAllBytes(path);
                responseHeaders["STATUS"] = "HTTP/1.1 200 OK";
                responseHeaders["CONTENT-LENGTH"] = result.Length.ToString();
                responseHeaders["LAST-MODIFIED"] = File.GetLastWriteTimeUtc(path).ToString("R");
            }
            catch (Exception e) { failure = e is FileNotFoundException || e is DirectoryNotFoundException ? "Couldn't open file " + path : e.Message; }
        }

        async Task Fetch(string target, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var uri = new Uri(target);
                // Any host other than the loopback fails at once with this message and sends no
                // request, where Unity's WWW would reach the real network; the message shows in
                // error only once isDone is true.
                if (!uri.IsLoopback) { failure = "Cannot resolve destination host"; return; }
                var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    string type = headers != null && headers.TryGetValue("Content-Type", out string ct) ? ct : "application/x-www-form-urlencoded";
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", type);
                }
                if (headers != null)
                    foreach (var h in headers.Where(h => h.Key != "Content-Type")) request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    var heads = new Dictionary<string, string> { ["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase };
                    foreach (var h in response.Headers.Concat(response.Content.Headers)) heads[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    responseHeaders = heads;
                    result = body;
                    if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e) { failure = e.GetBaseException().Message; }
        }

        public bool isDone { get { return task.IsCompleted; } }
        public string error { get { return isDone ? failure : null; } }
        public byte[] bytes { get { return isDone && result != null ? result : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture
        {
            get
            {
                if (tex != null) return tex;
                var t = new Texture2D(2, 2);
                if (!t.LoadImage(bytes)) return t; // Unity returns a small "?" texture when the data is no image
                return tex = t;
            }
        }
        /// <summary>
        /// Dispose does nothing in this stub, so an unfinished fetch keeps running, whereas
        /// disposing a WWW in Unity aborts a download in progress and releases it.
        /// </summary>
        public void Dispose() { }
    }
}
