// Stand-in for the Unity engine's WWW: downloads for real, over http from this machine or from a file:// URL, on a
// background task; a coroutine that yields it resumes when it is done.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task task;
        byte[] data;
        string err;

        public WWW(string url)
        {
            task = Task.Run(async () =>
            {
                try
                {
                    if (url.StartsWith("file://")) { data = File.ReadAllBytes(new Uri(url).LocalPath); return; }
                    using (HttpResponseMessage r = await client.GetAsync(url))
                    {
                        data = await r.Content.ReadAsByteArrayAsync();
                        if (!r.IsSuccessStatusCode) err = (int)r.StatusCode + " " + r.ReasonPhrase;
                    }
                }
                catch (Exception e) { err = e.Message; data = new byte[0]; }
            });
        }

        public bool isDone { get { return task.IsCompleted; } }
        public string error { get { return isDone ? err : null; } }
        public string text { get { return isDone ? Encoding.UTF8.GetString(data ?? new byte[0]) : ""; } }
    }
}
