// Stands in for UnityEngine.WWW: fetches a URL (file:// and plain paths from disk at once, the
// content server's files from its stand-in, HTTP.ContentServer, other http(s) in the background with
// HttpClient); isDone turns true when the answer is in, with text, bytes or an error.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task<byte[]> fetch;
        string failure;

        public WWW(string url)
        {
            this.url = url;
            fetch = Fetch(url);
        }

        public string url { get; }

        async Task<byte[]> Fetch(string address)
        {
            try
            {
                Uri uri;
                if (!Uri.TryCreate(address, UriKind.Absolute, out uri) || uri.IsFile) return File.ReadAllBytes(uri != null && uri.IsFile ? uri.LocalPath : address);
                if (HTTP.ContentServer.Serves(uri))
                {
                    int status;
                    byte[] content = HTTP.ContentServer.Get(uri, out status);
                    if (content == null) failure = status + " Not Found";
                    return content;
                }
                using (HttpResponseMessage response = await client.GetAsync(uri))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                    return body;
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
                return null;
            }
        }

        public bool isDone { get { return fetch.IsCompleted; } }
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error { get { return isDone ? failure : null; } }
        public byte[] bytes { get { return fetch.Result; } }
        public string text { get { byte[] b = bytes; return b == null ? "" : Encoding.UTF8.GetString(b); } }

        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }

        public void Dispose() { }
    }
}
