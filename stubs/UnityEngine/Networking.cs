// Stands in for the Unity engine's web requests (Unity is not on these machines): real HTTP through
// System.Net.Http, with only the members the game's scripts call.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        internal byte[] data;
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest request;

        public override bool isDone
        {
            get { return request.Finish(); }
        }
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Unity's Result also has DataProcessingError, which this stub never sets.
        /// </summary>
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError
        }

        /// <summary>
        /// HttpClient's default 100-second timeout cancels a slow request, which Finish reports as
        /// ConnectionError; Unity's UnityWebRequest has no timeout unless one is set.
        /// </summary>
        static readonly HttpClient client = new HttpClient();
        readonly string url, method;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        Task<HttpResponseMessage> sending;
        Task<string> reading;

        public UploadHandler uploadHandler;
        public DownloadHandler downloadHandler;
        public Result result { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public void SetRequestHeader(string name, string value)
        {
            headers[name] = value;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), url);
            if (uploadHandler != null)
                message.Content = new ByteArrayContent(uploadHandler.data);
            foreach (KeyValuePair<string, string> header in headers)
            {
                // Content-Type goes on the body.
                if (header.Key == "Content-Type" && message.Content != null)
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                else
                    message.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            result = Result.InProgress;
            sending = client.SendAsync(message);
            return new UnityWebRequestAsyncOperation { request = this };
        }

        // Fills in the answer on the main thread once it has come; true when the request is done.
        internal bool Finish()
        {
            if (result != Result.InProgress)
                return true;
            if (!sending.IsCompleted)
                return false;
            if (sending.IsFaulted || sending.IsCanceled)
            {
                result = Result.ConnectionError;
                error = sending.Exception?.GetBaseException().Message ?? "Request canceled";
                return true;
            }
            if (reading == null)
                reading = sending.Result.Content.ReadAsStringAsync();
            if (!reading.IsCompleted)
                return false;
            HttpResponseMessage response = sending.Result;
            responseCode = (long)response.StatusCode;
            if (downloadHandler != null)
                downloadHandler.text = reading.Result;
            if (response.IsSuccessStatusCode)
            {
                result = Result.Success;
            }
            else
            {
                result = Result.ProtocolError;
                error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
            }
            return true;
        }

        public void Dispose()
        {
        }
    }
}
