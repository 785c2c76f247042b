/*
 * Sends REST-style calls to the API server and turns the JSON replies into typed callbacks. Every
 * Get, Put, Post and Delete overload funnels into SendRequest, which encodes parameters as a query
 * string for GET or as a form for the others. It then calls request, which builds the full URL,
 * starts a BestHTTP request and records a retry entry in requestDic keyed by that URL. The
 * BestHTTP handler removes the entry on a successful reply and passes the body to
 * ProcessReceivedBody, which chooses success or API error by matching the JSON text. CheckRequest
 * must be called periodically to age pending entries and drop them after a timeout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using ThreadPriority = UnityEngine.ThreadPriority;

public class DefaultServerConnection : MonoBehaviour
{
    /// <summary>
    /// Host-assigned hook; it receives either the parsed reply or, for a success:false reply, the
    /// ErrorVO.
    /// </summary>
    public ConnectSuccessCallback connectSuccessCallBack;
    public ConnectErrorCallback connectErrorCallBack;
    /// <summary>
    /// Raised for every success:false reply that parses, before any per-call errorCallBack.
    /// </summary>
    public ApiErrorCallback apiErrorCallBack;
    public ShowScreenLoadingHandler showScreenLoading;
    public ShowRetryDialogHandler showRetryDialog;
    /// <summary>
    /// Receives the raw body plus the exception text when a reply fails to deserialize.
    /// </summary>
    public JsonReaderErrorHandler jsonReaderError;

    static DefaultServerConnection _instance;
    /// <summary>
    /// First access creates a GameObject named DefaultServerConnection that carries this component;
    /// Unity's overloaded null check also treats a destroyed instance as null, so a fresh one is
    /// created then.
    /// </summary>
    public static DefaultServerConnection instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("DefaultServerConnection").AddComponent<DefaultServerConnection>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Compared against RequestRetryVO.count, which CheckRequest raises by 2 per call, so from a
    /// count of 0 an entry times out on the 15th call.
    /// </summary>
    protected const int TIME_OUT = 30;
    /// <summary>
    /// Pending requests keyed by the full URL including the query; an entry leaves on a successful
    /// reply or on timeout, and a reply is processed only while its entry exists.
    /// </summary>
    protected Dictionary<string, RequestRetryVO> requestDic = new Dictionary<string, RequestRetryVO>();
    protected System.Text.UnicodeEncoding unicodeEncoding = new System.Text.UnicodeEncoding();

    public int _Bytesoffset = 11;

    public DefaultServerConnection()
    {
        var ConvertTypeDicLong = new Dictionary<string, long>();
        var ConvertTypeDicInt = new Dictionary<string, int>();
        var ConvertTypeDicDouble = new Dictionary<string, double>();

        var DoubleType = (new DoubleConverter()).GetType();
        var Int32Type = (new Int32Converter()).GetType();
        var Int64Type = (new Int64Converter()).GetType();
        var StringType = (new StringConverter()).GetType();
        var DecimalType = (new DecimalConverter()).GetType();
        var Int16Type = (new Int16Converter()).GetType();
        var SingleType = (new SingleConverter()).GetType();
    }


    public void Get<T>(string url, System.Action<T> completeCallBack = null, ErrorCallBack errorCallBack = null, bool screenLoadingFlag = true, bool retryFlag = true, bool screenLoadingBlackFlag = true)
    {
        SendRequest(url, null, DRequestMethodType.GET, completeCallBack, errorCallBack, screenLoadingFlag, retryFlag, screenLoadingBlackFlag);
    }
    /// <summary>
    /// Nested parameters are flattened to key[sub] names before sending; see AggregateDic.
    /// </summary>
    public void Get<T>(string url, IDictionary<string, IDictionary<string, string>> dic, System.Action<T> completeCallBack = null, ErrorCallBack errorCallBack = null, bool screenLoadingFlag = true, bool retryFlag = true, bool screenLoadingBlackFlag = true)
    {
        IDictionary<string, string> param = AggregateDic(dic);
        SendRequest(url, param, DRequestMethodType.GET, completeCallBack, errorCallBack, screenLoadingFlag, retryFlag, screenLoadingBlackFlag);
    }
    public void Get<T>(string url, IDictionary<string, string> dic, System.Action<T> completeCallBack = null, ErrorCallBack errorCallBack = null, bool screenLoadingFlag = true, bool retryFlag = true, bool screenLoadingBlackFlag = true)
    {
        SendRequest(url, dic, DRequestMethodType.GET, completeCallBack, errorCallBack, screenLoadingFlag, retryFlag, screenLoadingBlackFlag);
    }
    public void Put<T>(string url, IDictionary<string, IDictionary<string, string>> dic, System.Action<T> completeCallBack = null, ErrorCallBack errorCallBack = null, bool screenLoadingFlag = true, bool retryFlag = true, bool screenLoadingBlackFlag = true)
    {
        IDictionary<string, string> param = AggregateDic(dic);
        SendRequest(url, param, DRequestMethodType.PUT, completeCallBack, errorCallBack, screenLoadingFlag, retryFlag, screenLoadingBlackFlag);
    }
    public void Put<T>(string url, IDictionary<string, string> dic, System.Action<T> completeCallBack = null, ErrorCallBack errorCallBack = null, bool screenLoadingFlag = true, bool retryFlag = true, bool screenLoadingBlackFlag = true)
    {
        SendRequest(url, dic, DRequestMethodType.PUT, completeCallBack, errorCallBack, screenLoadingFlag, retryFlag, screenLoadingBlackFlag);
    }
    /// <summary>
    /// Without parameters, Put and Delete still send a form, holding only the _method field.
    /// </summary>
    public void Put<T>(string url, System.Action<T> completeCallBack = null, ErrorCallBack errorCallBack = null, bool screenLoadingFlag = true, bool retryFlag = true, bool screenLoadingBlackFlag = true)
    {
        SendRequest(url, null, DRequestMethodType.PUT, completeCallBack, errorCallBack, screenLoadingFlag, retryFlag, screenLoadingBlackFlag);
    }
    public void Post<T>(string url, IDictionary<string, IDictionary<string, string>> dic, System.Action<T> completeCallBack = null, ErrorCallBack errorCallBack = null, bool screenLoadingFlag = true, bool retryFlag = true, bool screenLoadingBlackFlag = true)
    {
        IDictionary<string, string> param = AggregateDic(dic);
        SendRequest(url, param, DRequestMethodType.POST, completeCallBack, errorCallBack, screenLoadingFlag, retryFlag, screenLoadingBlackFlag);
    }
    public void Post<T>(string url, IDictionary<string, string> dic, System.Action<T> completeCallBack = null, ErrorCallBack errorCallBack = null, bool screenLoadingFlag = true, bool retryFlag = true, bool screenLoadingBlackFlag = true)
    {
        SendRequest(url, dic, DRequestMethodType.POST, completeCallBack, errorCallBack, screenLoadingFlag, retryFlag, screenLoadingBlackFlag);
    }
    public void Delete<T>(string url, IDictionary<string, IDictionary<string, string>> dic, System.Action<T> completeCallBack = null, ErrorCallBack errorCallBack = null, bool screenLoadingFlag = true, bool retryFlag = true, bool screenLoadingBlackFlag = true)
    {
        IDictionary<string, string> param = AggregateDic(dic);
        SendRequest(url, param, DRequestMethodType.DELETE, completeCallBack, errorCallBack, screenLoadingFlag, retryFlag, screenLoadingBlackFlag);
    }
    public void Delete<T>(string url, IDictionary<string, string> dic, System.Action<T> completeCallBack = null, ErrorCallBack errorCallBack = null, bool screenLoadingFlag = true, bool retryFlag = true, bool screenLoadingBlackFlag = true)
    {
        SendRequest(url, dic, DRequestMethodType.DELETE, completeCallBack, errorCallBack, screenLoadingFlag, retryFlag, screenLoadingBlackFlag);
    }
    public void Delete<T>(string url, System.Action<T> completeCallBack = null, ErrorCallBack errorCallBack = null, bool screenLoadingFlag = true, bool retryFlag = true, bool screenLoadingBlackFlag = true)
    {
        SendRequest(url, null, DRequestMethodType.DELETE, completeCallBack, errorCallBack, screenLoadingFlag, retryFlag, screenLoadingBlackFlag);
    }

    /// <summary>
    /// Unlike the typed overloads, this accepts a null nested dictionary and takes the HTTP method
    /// as an argument.
    /// </summary>
    public void SendRequestSringToDic<T>(string url, IDictionary<string, IDictionary<string, string>> dic = null, DRequestMethodType method = DRequestMethodType.GET, System.Action<T> completeCallBack = null, ErrorCallBack errorCallBack = null, bool screenLoadingFlag = true, bool retryFlag = true, bool screenLoadingBlackFlag = true)
    {
        SendRequest(url, dic == null ? null : AggregateDic(dic), method, completeCallBack, errorCallBack, screenLoadingFlag, retryFlag, screenLoadingBlackFlag);
    }

    public virtual void SendRequest<T>(string url, IDictionary<string, string> dic = null, DRequestMethodType method = DRequestMethodType.GET, System.Action<T> completeCallBack = null, ErrorCallBack errorCallBack = null, bool screenLoadingFlag = true, bool retryFlag = true, bool screenLoadingBlackFlag = true)
    {
        // With no network it returns without calling either callback and without showing loading.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }
        // A null dic becomes empty so every branch can enumerate it; a GET then sends the bare
        // URL.
        if (dic == null)
        {
            dic = new Dictionary<string, string>();
        }
        // A method value outside these four cases sends nothing.
        switch (method)
        {
            case DRequestMethodType.GET:
                // Pairs are joined with "&" and not URL-escaped.
                var query_string = new System.Text.StringBuilder();
                foreach (KeyValuePair<string, string> tKv in dic)
                {
                    query_string.AppendFormat("{0}{1}={2}", query_string.Length > 0 ? "&" : "", tKv.Key, tKv.Value);
                }
                request(url, query_string.ToString(), completeCallBack, errorCallBack, screenLoadingFlag, retryFlag, screenLoadingBlackFlag);
                break;
            case DRequestMethodType.POST:
                request(url, ConvertDicToForm(dic), completeCallBack, errorCallBack, screenLoadingFlag, retryFlag, screenLoadingBlackFlag);
                break;

            // PUT and DELETE go out as form POSTs that carry _method, because DownloadWithBestHttp
            // posts any request that has a form. For example, Put(url, {a:"1"}) posts the fields
            // a=1 and _method=PUT.
            case DRequestMethodType.PUT:
                request(url, ConvertDicToForm(dic, "PUT"), completeCallBack, errorCallBack, screenLoadingFlag, retryFlag, screenLoadingBlackFlag);
                break;

            case DRequestMethodType.DELETE:
                request(url, ConvertDicToForm(dic, "DELETE"), completeCallBack, errorCallBack, screenLoadingFlag, retryFlag, screenLoadingBlackFlag);
                break;
        }
    }

    /// <summary>
    /// Flattens one level of nesting: {"user":{"name":"x","age":"3"}} becomes "user[name]"="x" and
    /// "user[age]"="3". Dictionary.Add throws if two pairs flatten to the same name.
    /// </summary>
    IDictionary<string, string> AggregateDic(IDictionary<string, IDictionary<string, string>> dic)
    {
        IDictionary<string, string> resultDic = new Dictionary<string, string>();
        foreach (KeyValuePair<string, IDictionary<string, string>> valueDic in dic)
        {
            foreach (KeyValuePair<string, string> paramKv in valueDic.Value)
            {
                resultDic.Add(string.Format("{0}[{1}]", valueDic.Key, paramKv.Key), paramKv.Value);
            }
        }
        return resultDic;
    }

    /// <summary>
    /// _method is appended after the caller's fields; a null method, as for POST, omits it.
    /// </summary>
    WWWForm ConvertDicToForm(IDictionary<string, string> dic, string method = null)
    {
        WWWForm form = new WWWForm();
        foreach (KeyValuePair<string, string> paramDic in dic)
        {
            form.AddField(paramDic.Key, paramDic.Value);
        }
        if (method != null)
        {
            form.AddField("_method", method);
        }
        return form;
    }

    /// <summary>
    /// These two overloads pass null for whichever of form or query they lack.
    /// </summary>
    void request<T>(string url, WWWForm form, System.Action<T> completeCallBack = null, ErrorCallBack errorCallBack = null, bool screenLoadingFlag = true, bool retryFlag = true, bool screenLoadingBlackFlag = true)
    {
        request(url, form, null, completeCallBack, errorCallBack, screenLoadingFlag, retryFlag, screenLoadingBlackFlag);
    }
    void request<T>(string url, string query_string, System.Action<T> completeCallBack = null, ErrorCallBack errorCallBack = null, bool screenLoadingFlag = true, bool retryFlag = true, bool screenLoadingBlackFlag = true)
    {
        request(url, null, query_string, completeCallBack, errorCallBack, screenLoadingFlag, retryFlag, screenLoadingBlackFlag);
    }

    void request<T>(string url, WWWForm form, string query_string, System.Action<T> completeCallBack = null, ErrorCallBack errorCallBack = null, bool screenLoadingFlag = true, bool retryFlag = true, bool screenLoadingBlackFlag = true)
    {
        string oriUrl = url;
        if (!string.IsNullOrEmpty(query_string))
        {
            oriUrl = url + "?" + query_string;
        }
        // Anything starting with "http", including https, is used as is; otherwise
        // ApplicationVO.apiServer is prefixed. For example, url "/items" with query "id=5" becomes
        // apiServer + "/items?id=5".
        oriUrl = oriUrl.StartsWith("http") ? oriUrl : ApplicationVO.apiServer + oriUrl;

        WWW www = null;
        if (form == null)
        {
            www = new WWW(oriUrl);
        }
        else
        {
            www = new WWW(oriUrl, form.data);
        }

        // query_string is passed as null because oriUrl already contains it, so the URI built
        // there equals oriUrl, the same key stored below.
        DownloadWithBestHttp(www, oriUrl, form, null, completeCallBack, errorCallBack, screenLoadingFlag, retryFlag, screenLoadingBlackFlag);

        RequestRetryVO requestRetryVo = new RequestRetryVO();
        requestRetryVo.retryFlag = retryFlag;
        // The retry callback re-enters request with the original arguments, so it rebuilds the
        // same oriUrl and a new entry.
        requestRetryVo.callBack = delegate()
        {
            request(url, form, query_string, completeCallBack, errorCallBack, screenLoadingFlag, retryFlag, screenLoadingBlackFlag);
        };
        // Stored under the full URL, which the BestHTTP handler looks up.
        if (!requestDic.ContainsKey(oriUrl))
        {
            requestDic.Add(oriUrl, requestRetryVo);
        }
        else
        {
            Debug.LogError("The url is duplacate call two time! == " + oriUrl);
        }
        // A false screenLoadingBlackFlag passes alphaBlack false; otherwise the delegate's default
        // of true applies.
        if (screenLoadingFlag && showScreenLoading != null)
        {
            if (!screenLoadingBlackFlag)
            {
                showScreenLoading(true, false);
            }
            else
            {
                showScreenLoading(true);
            }
        }
    }

    /// <summary>
    /// Builds the URI as url + "?" + query_string, or url alone when the query is empty; a form is
    /// sent as the body of a POST.
    /// </summary>
    public void DownloadWithBestHttp<T>(WWW www, string url, WWWForm form, string query_string, System.Action<T> completeCallBack = null, ErrorCallBack errorCallBack = null, bool screenLoadingFlag = true, bool retryFlag = true, bool screenLoadingBlackFlag = true)
    {
        string url_with_query_string = string.IsNullOrEmpty(query_string) ? url : url + "?" + query_string;
        var request = new BestHTTP.HTTPRequest(new Uri(url_with_query_string), false, true, (req, resp) =>
        {
            Debug.LogError(req.State);
            switch (req.State)
            {
                case BestHTTP.HTTPRequestStates.Finished:
                    if (resp.IsSuccess)
                    {
                        // A reply for a URL that CheckRequest has already timed out is ignored.
                        if (requestDic.ContainsKey(url_with_query_string))
                        {
                            requestDic.Remove(url_with_query_string);
                            string responseText = resp.DataAsText;
                            Debug.LogError("--- " + responseText);
                            ProcessReceivedBody<T>(responseText, false, completeCallBack, errorCallBack, url_with_query_string);
                        }
                    }
                    else
                    {
                        // A non-success status only logs; errorCallBack is not called, and the
                        // entry stays until CheckRequest drops it.
                        Debug.LogWarning(string.Format("Request finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                                                       resp.StatusCode,
                                                       resp.Message,
                                                       resp.DataAsText));
                    }
                    break;

                // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
                case BestHTTP.HTTPRequestStates.Error:
                    ErrorVO err = new ErrorVO();
                    // code holds the numeric BestHTTP state, which lets callers tell error, abort
                    // and timeout apart. These failure branches leave the requestDic entry for
                    // CheckRequest to clear.
                    err.code = (int)req.State;

                    if (errorCallBack != null)
                    {
                        errorCallBack(err);
                    }

                    Debug.LogError("Request Finished with Error! " + (req.Exception != null ? (req.Exception.Message + "\n" + req.Exception.StackTrace) : "No Exception"));
                    break;

                // The request aborted, initiated by the user.
                case BestHTTP.HTTPRequestStates.Aborted:
                    ErrorVO err1 = new ErrorVO();
                    err1.code = (int)req.State;

                    if (errorCallBack != null)
                    {
                        errorCallBack(err1);
                    }
                    Debug.LogWarning("Request Aborted!");
                    break;

                // Connecting to the server is timed out.
                case BestHTTP.HTTPRequestStates.ConnectionTimedOut:
                    ErrorVO err2 = new ErrorVO();
                    err2.code = (int)req.State;

                    if (errorCallBack != null)
                    {
                        errorCallBack(err2);
                    }
                    Debug.LogError("Connection Timed Out!");
                    break;

                // The request didn't finished in the given time.
                case BestHTTP.HTTPRequestStates.TimedOut:
                    ErrorVO err3 = new ErrorVO();
                    err3.code = (int)req.State;

                    if (errorCallBack != null)
                    {
                        errorCallBack(err3);
                    }
                    Debug.LogError("Processing the request Timed Out!");
                    break;
            }
        });
        // Without a form the request keeps BestHTTP's default method; with one, the form bytes
        // become the raw POST body.
        if (form != null)
        {
            request.MethodType = BestHTTP.HTTPMethods.Post;
            request.RawData = form.data;
        }
        request.Send();
    }

    /// <summary>
    /// Coroutine handling for a WWW reply. It waits for completion and hides the loading screen,
    /// then processes the body only if its url?query key is still pending, decrypting when the
    /// CONTENT_C_ENCONDING header is present.
    /// </summary>
    IEnumerator WaitForRequest<T>(WWW www, string url, WWWForm form, string query_string, System.Action<T> completeCallBack = null, ErrorCallBack errorCallBack = null, bool screenLoadingFlag = true, bool retryFlag = true, bool screenLoadingBlackFlag = true)
    {
        yield return www;
        if (screenLoadingFlag && showScreenLoading != null)
        {
            showScreenLoading(false);
        }
        string oriUrl = url + "?" + query_string;
        if (requestDic.ContainsKey(oriUrl))
        {
            requestDic.Remove(oriUrl);
            if (www.error == null)
            {
                string responseText = www.text;

                if (www.responseHeaders.ContainsKey("CONTENT_C_ENCONDING"))
                {
                    ProcessReceivedBody<T>(responseText, true, completeCallBack, errorCallBack, oriUrl);
                }
                else
                {
                    ProcessReceivedBody<T>(responseText, false, completeCallBack, errorCallBack, oriUrl);
                }
                responseText = null;
            }
            else
            {
                Debug.LogError("WWW.Error :" + oriUrl + ", " + www.error);
                if (retryFlag)
                {
                    // It waits one frame, then retries once: the re-request passes an empty query
                    // and retryFlag false, so a second failure is not retried.
                    yield return null;
                    request(url, "", completeCallBack, errorCallBack, screenLoadingFlag, false, screenLoadingBlackFlag);
                }
            }
        }
    }

    /// <summary>
    /// Shows the localized retry dialog only when retryFlag is set; both header cases build the
    /// same ConfirmationVO.
    /// </summary>
    void Retry<T>(WWW www, string url, WWWForm form, string query_string, System.Action<T> completeCallBack, ErrorCallBack errorCallBack, bool screenLoadingFlag, bool retryFlag, bool screenLoadingBlackFlag)
    {
        if (retryFlag)
        {
            if (www.responseHeaders.ContainsKey("ERRORS"))
            {
                ConfirmationVO confirmationVo = new ConfirmationVO("dummy", Localization.Get("GEN_RETRY", true), string.Format(Localization.Get("MSG_CONFIRM_RETRY", true), Localization.Get("GEN_SERVER", true)), true, 2u, Localization.Get("GEN_BTN_RETRY", true));

                showRetryDialog(confirmationVo);
            }
            else
            {
                ConfirmationVO confirmationVo = new ConfirmationVO("dummy", Localization.Get("GEN_RETRY", true), string.Format(Localization.Get("MSG_CONFIRM_RETRY", true), Localization.Get("GEN_SERVER", true)), true, 2u, Localization.Get("GEN_BTN_RETRY", true));

                if (showRetryDialog != null)
                    showRetryDialog(confirmationVo);
            }
        }
    }

    protected void ProcessReceivedBody<T>(string body, bool should_decrypt = false, System.Action<T> completeCallBack = null, ErrorCallBack errorCallBack = null, string queryUrl = null)
    {
        if (should_decrypt)
        {
            Debug.Log("Should decrypt!");
            string decrypted_body = "dummy";
            Debug.Log("XXTea: " + decrypted_body);
            body = decrypted_body;
        }

        // On a parse failure errorCallBack receives null and the success callbacks do not run.
        T vo = default(T);
        ErrorVO err_json = null;
        // A body counts as success when it has no "result":{ object at all, or when its success
        // value is true or starts with "alreadyactivated". For example, {"data":1} and
        // {"result":{"success":true}} both qualify, while {"result":{"success":1}} reaches neither
        // branch and raises no callback.
        if (!ResultRegex.IsMatch(body) || ResultSuccessTrueRegex.IsMatch(body) || ResultSuccessActivatedRegex.IsMatch(body))
        {
            // With no completeCallBack the body is not parsed here and falls through to the
            // success:false check, so connectSuccessCallBack is not raised for a success reply.
            if (null != completeCallBack)
            {
                try
                {
                    vo = JsonFx.Json.JsonReader.Deserialize<T>(body);
                }
                catch (Exception ex)
                {
                    if (errorCallBack != null)
                    {
                        errorCallBack(null);
                    }
                    if (ex.Message != null)
                    {
                        if (jsonReaderError != null)
                        {
                            jsonReaderError((body).ToString() + "\n\n" + (ex).ToString());
                        }
                        Debug.LogError((body).ToString() + "\n" + queryUrl + "\n\n" + (ex).ToString());
                    }
                    return;
                }
                // Every parsed success reaches the shared hook before the per-call callback.
                if (connectSuccessCallBack != null)
                {
                    connectSuccessCallBack.Invoke(vo);
                }
                if (null != completeCallBack)
                {
                    completeCallBack.Invoke(vo);
                }
                return;
            }
        }
        if (ResultSuccessFalseRegex.IsMatch(body))
        {
            try
            {
                // If ErrorVO parsing throws, err_json stays null and only jsonReaderError hears of
                // the failure.
                err_json = JsonFx.Json.JsonReader.Deserialize<ErrorVO>(body);
            }
            catch (Exception ex)
            {
                jsonReaderError((body).ToString() + "\n\n" + (ex).ToString());
            }
            // For an API error the order is connectSuccessCallBack, then apiErrorCallBack, then
            // errorCallBack when one was given.
            if (err_json != null)
            {
                connectSuccessCallBack(err_json);
                if (errorCallBack != null)
                {
                    apiErrorCallBack(err_json);
                    errorCallBack(err_json);
                }
                else
                {
                    apiErrorCallBack(err_json);
                }
            }
        }
    }

    /// <summary>
    /// These patterns match exact text with no spaces, so "result": {"success":false} written with
    /// a space counts as having no result object and takes the success path.
    /// </summary>
    static Regex ResultSuccessFalseRegex = new Regex("\"result\":\\{\"success\":false");
    static Regex ResultSuccessTrueRegex = new Regex("\"result\":\\{\"success\":true");
    static Regex ResultSuccessActivatedRegex = new Regex("\"result\":\\{\"success\":\"alreadyactivated");
    static Regex ResultRegex = new Regex("\"result\":\\{");
    void ErrorReceiveData(WWW www)
    {
        connectErrorCallBack("dummy");
    }
    public static System.Object lockObj = new System.Object();
    public static int callTicks = 0;

    /// <summary>
    /// Each call adds 2 to the count of every pending entry. When an entry reaches TIME_OUT, the
    /// retry dialog is shown if its retryFlag is set and the entry is removed. The stored retry
    /// callBack is not invoked here, and a late reply for that URL is then ignored by the BestHTTP
    /// handler.
    /// </summary>
    public void CheckRequest()
    {
        List<string> timedOutUrls = new List<string>();
        foreach (KeyValuePair<string, RequestRetryVO> Kv in requestDic)
        {
            requestDic[Kv.Key].count += 2;
            if (requestDic[Kv.Key].count >= TIME_OUT)
            {
                if (requestDic[Kv.Key].retryFlag)
                {
                    ConfirmationVO confirmationVo = new ConfirmationVO("dummy", Localization.Get("GEN_RETRY", true),
                                                                       string.Format(Localization.Get("MSG_CONFIRM_RETRY", true), Localization.Get("GEN_SERVER", true)),
                                                                       true, 2u,
                                                                       Localization.Get("GEN_BTN_RETRY", true));
                    if (showRetryDialog != null)
                    {
                        showRetryDialog(confirmationVo);
                    }
                }
                if (!timedOutUrls.Contains(Kv.Key))
                {
                    timedOutUrls.Add(Kv.Key);
                }
            }
        }
        // Removal waits until the foreach has ended, because removing from a Dictionary while
        // enumerating it invalidates the enumerator.
        for (int i = 0; i < timedOutUrls.Count; i++)
        {
            requestDic.Remove(timedOutUrls[i]);
        }
        timedOutUrls.Clear();
    }

    public delegate void ApiErrorCallback(ErrorVO vo);
    public delegate void ConnectErrorCallback(string error);
    /// <summary>
    /// Takes object because it receives both typed replies and ErrorVO.
    /// </summary>
    public delegate void ConnectSuccessCallback(object vo);
    public delegate void JsonReaderErrorHandler(string s);
    public delegate void ShowRetryDialogHandler(ConfirmationVO vo);
    public delegate void ShowScreenLoadingHandler(bool flag, bool alphaBlack = true);
}
