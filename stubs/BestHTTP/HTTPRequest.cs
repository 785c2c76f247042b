// Stand-in for the Best HTTP plug-in (BestHTTP): requests are really sent with System.Net.Http on a
// worker task; the reply is handed to the request's callback on the engine's frame loop, by a
// hidden DontDestroyOnLoad script that checks the requests in flight each frame.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public enum HTTPMethods
    {
        Get,
        Head,
        Post,
        Put,
        Delete,
        Patch
    }

    public enum HTTPRequestStates
    {
        Initial,
        Queued,
        Processing,
        Finished,
        Error,
        Aborted,
        ConnectionTimedOut,
        TimedOut
    }

    public sealed class HTTPRequest
    {
        public Uri Uri { get; set; }
        public HTTPMethods MethodType { get; set; }
        public bool IsKeepAlive { get; set; }
        public bool DisableCache { get; set; }
        public OnRequestFinishedDelegate Callback { get; set; }
        /// <summary>Time allowed to open the connection.</summary>
        public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);
        /// <summary>Time allowed for the whole request once sent.</summary>
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);
        /// <summary>Body sent as is; when set, the fields added with AddField are not sent.</summary>
        public byte[] RawData { get; set; }

        public HTTPRequestStates State { get; internal set; } = HTTPRequestStates.Initial;
        public HTTPResponse Response { get; internal set; }
        public Exception Exception { get; internal set; }

        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        CancellationTokenSource abort;
        internal Task<Outcome> Running;
        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, true, false, callback) { }
        public HTTPRequest(Uri uri, bool isKeepAlive, bool disableCache, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, isKeepAlive, disableCache, callback) { }
        public HTTPRequest(Uri uri, HTTPMethods methodType, bool isKeepAlive, bool disableCache, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            IsKeepAlive = isKeepAlive;
            DisableCache = disableCache;
            Callback = callback;
        }

        /// <summary>Starts the request; the callback runs on a later frame. A request in flight is not sent twice.</summary>
        public HTTPRequest Send()
        {
            if (State == HTTPRequestStates.Queued || State == HTTPRequestStates.Processing) return this;
            State = HTTPRequestStates.Processing;
            Response = null;
            Exception = null;
            abort = new CancellationTokenSource();
            var message = BuildMessage();
            var timeout = Timeout;
            var token = abort.Token;
            Running = Task.Run(() => HTTPSender.Run(message, timeout, token));
            HTTPSender.Track(this);
            return this;
        }

        HttpRequestMessage BuildMessage()
        {
            var message = new HttpRequestMessage(ToHttpMethod(MethodType), Uri);
            message.Options.Set(HTTPSender.ConnectTimeoutKey, ConnectTimeout);
            if (!IsKeepAlive) message.Headers.ConnectionClose = true;
            if (DisableCache) message.Headers.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue { NoCache = true };
            if (RawData != null) message.Content = new ByteArrayContent(RawData);
            else if (fields.Count > 0) message.Content = new FormUrlEncodedContent(fields);
            return message;
        }

        static HttpMethod ToHttpMethod(HTTPMethods method)
        {
            switch (method)
            {
                case HTTPMethods.Head: return HttpMethod.Head;
                case HTTPMethods.Post: return HttpMethod.Post;
                case HTTPMethods.Put: return HttpMethod.Put;
                case HTTPMethods.Delete: return HttpMethod.Delete;
                case HTTPMethods.Patch: return HttpMethod.Patch;
                default: return HttpMethod.Get;
            }
        }

        /// <summary>Takes the finished worker's result and calls back; runs on the frame loop.</summary>
        internal void Finish(Outcome outcome)
        {
            Running = null;
            abort?.Dispose();
            abort = null;
            State = outcome.State;
            Response = outcome.Response;
            Exception = outcome.Exception;
            if (Callback == null) return;
            try
            {
                Callback(this, Response);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }

        internal void Drop()
        {
            abort?.Cancel();
            Running = null;
            State = HTTPRequestStates.Aborted;
        }

        internal sealed class Outcome
        {
            public HTTPRequestStates State;
            public HTTPResponse Response;
            public Exception Exception;
        }
    }
}
