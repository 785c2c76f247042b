// Stand-in for the Best HTTP plug-in (BestHTTP): the sending side. One shared HttpClient does the
// network work on worker tasks; HTTPFramePump, a hidden script on a DontDestroyOnLoad object made
// on first use, hands each finished request back on the frame loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    /// <summary>
    /// Turns each send into an Outcome that the pump passes to HTTPRequest.Finish once its task
    /// completes. A failure is classed in a fixed order: a cancelled abort token gives Aborted,
    /// with no exception, even if a timer also ran out. Next comes a ConnectTimeoutException
    /// anywhere in the inner-exception chain, which gives ConnectionTimedOut and is thrown when the
    /// per-request connect timeout (20 seconds when unset) cancels the socket. The whole-request
    /// timer gives TimedOut, and anything else is Error.
    /// </summary>
    internal static class HTTPSender
    {
        internal static readonly HttpRequestOptionsKey<TimeSpan> ConnectTimeoutKey = new HttpRequestOptionsKey<TimeSpan>("BestHTTP.ConnectTimeout");

        static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler { ConnectCallback = ConnectAsync })
        {
            Timeout = System.Threading.Timeout.InfiniteTimeSpan
        };

        static HTTPFramePump pump;

        /// <summary>Puts the request on the pump, making the pump if there is none (or it was destroyed).</summary>
        internal static void Track(HTTPRequest request)
        {
            if (pump == null)
            {
                var go = new GameObject("HTTPFramePump") { hideFlags = HideFlags.HideAndDontSave };
                UnityEngine.Object.DontDestroyOnLoad(go);
                pump = go.AddComponent<HTTPFramePump>();
            }
            pump.Add(request);
        }

        /// <summary>Runs on a worker: sends, reads the whole reply, and says how it ended.</summary>
        internal static async Task<HTTPRequest.Outcome> Run(HttpRequestMessage message, TimeSpan timeout, CancellationToken abort)
        {
            using (message)
            using (var timer = new CancellationTokenSource(timeout))
            using (var linked = CancellationTokenSource.CreateLinkedTokenSource(abort, timer.Token))
            {
                try
                {
                    using (var reply = await Client.SendAsync(message, HttpCompletionOption.ResponseContentRead, linked.Token).ConfigureAwait(false))
                    {
                        var response = new HTTPResponse
                        {
                            StatusCode = (int)reply.StatusCode,
                            Message = reply.ReasonPhrase ?? string.Empty,
                            Data = await reply.Content.ReadAsByteArrayAsync(linked.Token).ConfigureAwait(false),
                        };
                        foreach (var header in reply.Headers.Concat(reply.Content.Headers))
                        {
                            string name = header.Key.ToLowerInvariant();
                            if (!response.Headers.TryGetValue(name, out var values)) response.Headers[name] = values = new List<string>();
                            values.AddRange(header.Value);
                        }
                        return new HTTPRequest.Outcome { State = HTTPRequestStates.Finished, Response = response };
                    }
                }
                catch (Exception e)
                {
                    HTTPRequestStates state;
                    if (abort.IsCancellationRequested) state = HTTPRequestStates.Aborted;
                    else if (IsConnectTimeout(e)) state = HTTPRequestStates.ConnectionTimedOut;
                    else if (timer.IsCancellationRequested) state = HTTPRequestStates.TimedOut;
                    else state = HTTPRequestStates.Error;
                    return new HTTPRequest.Outcome { State = state, Exception = state == HTTPRequestStates.Aborted ? null : e };
                }
            }
        }

        static bool IsConnectTimeout(Exception e)
        {
            for (; e != null; e = e.InnerException) if (e is ConnectTimeoutException) return true;
            return false;
        }

        /// <summary>Opens the connection within the request's ConnectTimeout.</summary>
        static async ValueTask<Stream> ConnectAsync(SocketsHttpConnectionContext context, CancellationToken token)
        {
            if (!context.InitialRequestMessage.Options.TryGetValue(ConnectTimeoutKey, out TimeSpan connectTimeout)) connectTimeout = TimeSpan.FromSeconds(20);
            var socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
            using (var timer = CancellationTokenSource.CreateLinkedTokenSource(token))
            {
                timer.CancelAfter(connectTimeout);
                try
                {
                    await socket.ConnectAsync(context.DnsEndPoint, timer.Token).ConfigureAwait(false);
                    return new NetworkStream(socket, true);
                }
                catch (OperationCanceledException) when (!token.IsCancellationRequested)
                {
                    socket.Dispose();
                    throw new ConnectTimeoutException();
                }
                catch
                {
                    socket.Dispose();
                    throw;
                }
            }
        }

        sealed class ConnectTimeoutException : IOException
        {
            public ConnectTimeoutException() : base("Connecting to the server timed out.") { }
        }
    }

    /// <summary>Checks the requests in flight each frame and calls back those whose reply is in.</summary>
    internal sealed class HTTPFramePump : MonoBehaviour
    {
        readonly List<HTTPRequest> inFlight = new List<HTTPRequest>();

        internal void Add(HTTPRequest request)
        {
            if (!inFlight.Contains(request)) inFlight.Add(request);
        }

        void Update()
        {
            foreach (var request in inFlight.ToList())
            {
                var running = request.Running;
                if (running == null)
                {
                    inFlight.Remove(request);
                    continue;
                }
                if (!running.IsCompleted) continue;
                inFlight.Remove(request);
                request.Finish(running.Result);
            }
        }

        /// <summary>Requests still in flight when the pump goes (engine reset) are dropped without a callback.</summary>
        void OnDestroy()
        {
            foreach (var request in inFlight) request.Drop();
            inFlight.Clear();
        }
    }
}
