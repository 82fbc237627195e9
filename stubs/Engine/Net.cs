// Stand-in for the Unity engine: UnityWebRequest and WWW over real HTTP (HttpClient, which follows the http_proxy setting);
// it accepts the certificate that the game server stand-in makes for the hosts it stands in for.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string name, string value) => fields.Add(new KeyValuePair<string, string>(name, value));
        public void AddField(string name, int value) => AddField(name, value.ToString());
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest req;
        public WWW(string url) { req = UnityWebRequest.Get(url); req.SendWebRequest(); }
        public WWW(string url, WWWForm form) { req = UnityWebRequest.Post(url, form); req.SendWebRequest(); }
        public bool isDone => req.isDone;
        public string error => req.isDone ? req.error : null;
        public string text => req.downloadHandler.text;
        public byte[] bytes => req.downloadHandler.data;
        /// <summary>
        /// Progress is only 0 or 1 in this stub, unlike Unity, which reports values in between
        /// while the download runs.
        /// </summary>
        public float progress => req.isDone ? 1 : 0;
        public override bool keepWaiting => !req.isDone;
        public void Dispose() => req.Dispose();
        public static string EscapeURL(string s) => Uri.EscapeDataString(s);
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] bytes = new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
        public byte[] data => bytes;
    }
    public class DownloadHandlerBuffer : DownloadHandler { }
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        readonly string method;
        readonly WWWForm form;
        UnityWebRequestAsyncOperation op;
        Task task;
        volatile bool finished;
        public string url { get; set; }
        /// <summary>
        /// A timeout of zero or less gives 30 seconds in this stub, unlike Unity, where zero means
        /// no timeout.
        /// </summary>
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandlerBuffer();
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        public bool isDone { get { if (finished && op != null && !op.isDone) op.Finish(); return finished; } }
        public float downloadProgress => finished ? 1 : 0;

        UnityWebRequest(string url, string method, WWWForm form) { this.url = url; this.method = method; this.form = form; }
        public static UnityWebRequest Get(string url) => new UnityWebRequest(url, "GET", null);
        public static UnityWebRequest Post(string url, WWWForm form) => new UnityWebRequest(url, "POST", form);
        public static string EscapeURL(string s) => Uri.EscapeDataString(s);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            op = new UnityWebRequestAsyncOperation { webRequest = this };
            task = Task.Run(async () =>
            {
                try
                {
                    var proxy = Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY");
                    var handler = new HttpClientHandler { UseProxy = !string.IsNullOrEmpty(proxy), Proxy = string.IsNullOrEmpty(proxy) ? null : new WebProxy(proxy) };
                    // Besides the certificates that the machine trusts, the one that the game server stand-in makes for the hosts it stands in for.
                    handler.ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) =>
                        errors == System.Net.Security.SslPolicyErrors.None || certificate?.Subject.Contains("O=Game server stand-in") == true;
                    using (var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(timeout > 0 ? timeout : 30) })
                    {
                        HttpResponseMessage resp = method == "POST"
                            ? await client.PostAsync(url, new FormUrlEncodedContent(form?.fields ?? new List<KeyValuePair<string, string>>()))
                            : await client.GetAsync(url);
                        responseCode = (long)resp.StatusCode;
                        downloadHandler.bytes = await resp.Content.ReadAsByteArrayAsync();
                        if (resp.IsSuccessStatusCode) result = Result.Success;
                        else { result = Result.ProtocolError; error = "HTTP/1.1 " + responseCode; }
                    }
                }
                catch (Exception e)
                {
                    result = Result.ConnectionError;
                    error = e.GetBaseException().Message;
                }
                finished = true;
            });
            return op;
        }
        public AsyncOperation Send() => SendWebRequest();
        /// <summary>
        /// Abort only marks the request finished with an error in this stub, and the HTTP call
        /// keeps running, unlike Unity, which stops the transfer.
        /// </summary>
        public void Abort() { if (!finished) { error = "Request aborted"; result = Result.ConnectionError; finished = true; } }
        /// <summary>
        /// Dispose does nothing in this stub, unlike Unity, which aborts an unfinished request and
        /// frees its resources.
        /// </summary>
        public void Dispose() { }
    }
}
