// Stand-in for the Best HTTP plug-in (BestHTTP): the reply to a request, read whole.
using System.Collections.Generic;
using System.Text;

namespace BestHTTP
{
    public class HTTPResponse
    {
        public int StatusCode { get; internal set; }
        /// <summary>The status line's reason text, e.g. "OK".</summary>
        public string Message { get; internal set; }
        public bool IsSuccess => (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304;
        public byte[] Data { get; internal set; }
        /// <summary>Header names in lower case, each with all its values.</summary>
        public Dictionary<string, List<string>> Headers { get; internal set; } = new Dictionary<string, List<string>>();

        string dataAsText;
        /// <summary>The body as UTF-8 text.</summary>
        public string DataAsText => Data == null ? string.Empty : dataAsText ??= Encoding.UTF8.GetString(Data);
    }
}
