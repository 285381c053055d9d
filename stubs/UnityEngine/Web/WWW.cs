// Stand-in for UnityEngine.WWW (headless engine stand-in): a real HTTP GET with System.Net.Http, started in the
// constructor on a background task. `yield return www` waits until the request is done; on the simulated clock
// the wait blocks the frame, so the answer arrives in the same frame on every run. WWW.HostMap lets the host
// send a host name (e.g. the game's tools host) to another "host:port", such as this machine.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        /// <summary>Host name (or "host:port") → replacement "host" or "host:port".</summary>
        public static readonly Dictionary<string, string> HostMap = new Dictionary<string, string>();
        static readonly HttpClient client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        readonly Task task;
        volatile bool done;
        byte[] data = new byte[0];
        string errorText;

        public WWW(string url)
        {
            string target = MapHost(url);
            task = Task.Run(async () =>
            {
                try
                {
                    using (var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(20)))
                    using (var response = await client.GetAsync(target, cts.Token))
                    {
                        data = await response.Content.ReadAsByteArrayAsync(cts.Token);
                        if (!response.IsSuccessStatusCode) errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e) { data = new byte[0]; errorText = e.Message; }
                finally { done = true; }
            });
        }

        static string MapHost(string url)
        {
            if (HostMap.Count == 0 || !Uri.TryCreate(url, UriKind.Absolute, out var uri)) return url;
            if (!HostMap.TryGetValue(uri.Authority, out var replacement) && !HostMap.TryGetValue(uri.Host, out replacement)) return url;
            var builder = new UriBuilder(uri);
            int colon = replacement.LastIndexOf(':');
            if (colon > 0 && int.TryParse(replacement.Substring(colon + 1), out int port)) { builder.Host = replacement.Substring(0, colon); builder.Port = port; }
            else builder.Host = replacement;
            return builder.Uri.ToString();
        }

        public string text => done ? Encoding.UTF8.GetString(data).TrimStart('\uFEFF') : "";
        /// <summary>Null when the request succeeded; else, as Unity's, the HTTP status ("404 Not Found") or the failure.</summary>
        public string error => done ? errorText : null;

        public override bool keepWaiting
        {
            get
            {
                if (!done) task.Wait();
                return !done;
            }
        }

        public void Dispose() { }
    }
}
