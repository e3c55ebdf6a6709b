/*
 * Sends API requests through HttpWebRequest and hands each answer to a per-request callback as a
 * string. Every public call takes a new id from progressive_request_id and stores the callback and
 * start time under that id with Register_Callback. It then builds the URL with prepare_url and
 * starts the asynchronous request. Later, handleAndGetResponse reads the body and passes it to
 * invokeCallback, which removes the callback so it fires at most once per id. Failures reach the
 * same callback as exception text instead of being thrown, and Initialize must run first so that
 * APIURL is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Threading;
using Common;

namespace JalraDex
{
  /// <summary>
  /// Smart request belogns to the client
  /// </summary>
  public static partial class SmartRequest
  {
    /// <summary>
    /// Timeout in milliseconds: used by GET when its timeout is -1 and by POST, and doubled for
    /// FILE_GET.
    /// </summary>
    public static int defTimeout = 6000;

    /// <summary>
    /// Each request takes the current value and then increments it, and that id keys both
    /// registeredCallbacks and requestTimes.
    /// </summary>
    static int progressive_request_id = 0;

    /// <summary>
    /// Callbacks still waiting for an answer; invokeCallback removes an entry when it delivers the
    /// answer.
    /// </summary>
    static ConcurrentDictionary<int, Action<string>> registeredCallbacks = new ConcurrentDictionary<int, Action<string>>();
    /// <summary>
    /// Start time per request id, removed by setServerResponseTime when a response arrives.
    /// </summary>
    static ConcurrentDictionary<int, DateTimeOffset> requestTimes = new ConcurrentDictionary<int, DateTimeOffset>();
    /// <summary>
    /// Base address that always ends in '/'; prepare_url puts it in front of relative action names.
    /// </summary>
    static string APIURL;
    /// <summary>
    /// Server time taken from the most recent Date header that parsed.
    /// </summary>
    public static DateTimeOffset LastDate { get; private set; }
    /// <summary>
    /// Seconds the device clock is off from the server, measured from round trips shorter than 5 s.
    /// </summary>
    public static Statistical ClockError_Sec = new Statistical();
    /// <summary>
    /// Round-trip times in seconds of responses whose Date header parsed.
    /// </summary>
    public static Statistical Response_Sec = new Statistical();


    /// <summary>
    /// Appends '/' if missing, so 'host/api' becomes 'host/api/'. Clearing the callbacks means
    /// answers to earlier requests are delivered to nobody.
    /// </summary>
    public static void Initialize(string apiurl)
    {
      if (!apiurl.EndsWith("/")) apiurl += "/";
      APIURL = apiurl;
      registeredCallbacks.Clear();
    }

    /// <summary>
    ///   Gets a request from the server.
    ///   Callbacks are called trough message queues: by the server
    /// </summary>
    public static void PING(int timout_milliseconds, string api_name, Action<string> callback)
    {
      // A ping is a GET with no query string and a timeout chosen by the caller.
      int request_id = Interlocked.Increment(ref progressive_request_id) - 1;
      Exception ex = null;

      // The callback is registered before the request starts, so a response that arrives on
      // another thread can find it.
      Register_Callback(request_id, callback);
      try
      {
        AsyncPing(timout_milliseconds, api_name, request_id);
      }
      catch (Exception e)
      {
        ex = e;
      }

      if (ex != null)
      {
        invokeCallback(request_id, String.Format("Exception : {0}", ex));
      }
    }

    /// <summary>
    ///   Gets a request from the server.
    ///   Callbacks are called trough message queues: by the server
    /// </summary>
    public static void GET(string api_name, GetParams getdata, Action<string> callback, int timeout = -1, bool retrow_exception = false)
    {
      // -1 means the caller gave no timeout, so defTimeout applies.
      if (timeout == -1) timeout = defTimeout;
      int request_id = Interlocked.Increment(ref progressive_request_id) - 1;
      string get_as_string = makeString(getdata);
      Exception ex = null;

      Register_Callback(request_id, callback);
      try
      {
        AsyncGet(api_name, get_as_string, request_id, timeout);
      }
      catch (Exception e)
      {
        // With retrow_exception, the callback is dropped and the caller receives the original exception instead of the
        // 'Exception : ...' message.
        if (retrow_exception)
        {
          registeredCallbacks.TryRemove(request_id, out _);
          requestTimes.TryRemove(request_id, out _);
          throw;
        }
        ex = e;
      }

      if (ex != null)
      {
        invokeCallback(request_id, String.Format("Exception : {0}", ex));
      }
    }
    /// <summary>
    ///   Sends the data as a POST request.
    /// </summary>
    public static void PUT(string api_name, GetParams getdata, PostParams postdata, Action<string> callback)
    {
      // Goes through POST, so the HTTP method sent is POST.
      POST(api_name, getdata, postdata, callback);
    }

    /// <summary>
    ///   Sends POST data.
    ///   Callbacks are called trough message queues: by the server
    /// </summary>
    public static void POST(string api_name, GetParams getdata, PostParams postdata, Action<string> callback)
    {
      // The query string and the body are both built by makeString, and AsyncPost sends the body
      // form-urlencoded.
      int request_id = Interlocked.Increment(ref progressive_request_id) - 1;
      string get_as_string = makeString(getdata);
      string postdata_string = makeString(postdata);
      Exception ex = null;

      Register_Callback(request_id, callback);
      try
      {
        AsyncPost(api_name, get_as_string, postdata_string, request_id);
      }
      catch (Exception e)
      {
        ex = e;
      }

      if (ex != null)
      {
        invokeCallback(request_id, String.Format("Exception : {0}", ex));
      }
    }
    /// <summary>
    /// TryRemove makes delivery one-shot: a second call for the same id finds nothing and does
    /// nothing, and a null callback is skipped.
    /// </summary>
    private static void invokeCallback(int request_id, string p)
    {
      Action<string> callback;
      if (registeredCallbacks.TryRemove(request_id, out callback))
      {
        if (callback != null) callback(p);
      }
    }
    #region upload file
    /// <summary>
    /// Sends the file at path as field 'file' with content type image/jpeg; this path records no
    /// request id and no timing.
    /// </summary>
    internal static void FILE_POST(FileManager fileManager, string api_name, GetParams getdata, string path, Action<string> onCompleted)
    {
      string get_as_string = makeString(getdata);
      HttpUploadFile(fileManager, prepare_url(api_name, get_as_string), path, "file", "image/jpeg", null, onCompleted);
    }
    #endregion

    #region download file
    /// <summary>
    /// Unlike GET and POST, this call waits in info.wait before reading the response. It then
    /// copies the body into a file created by fileManager and reports 'Success' or the exception
    /// text.
    /// </summary>
    public static void FILE_GET(FileManager fileManager, string api_name, GetParams getdata, Action<string> callback, string target_file_name)
    {
      string get_as_string = makeString(getdata);
      int request_id = Interlocked.Increment(ref progressive_request_id) - 1;
      Exception ex = null;

      Register_Callback(request_id, callback);
      try
      {
        string url = prepare_url(api_name, get_as_string);
        HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
        request.Method = "GET";
        RequestInfo info = new RequestInfo(request, request_id);
        // Downloads get twice the default timeout, which is 12000 with the default 6000.
        info.timeout = defTimeout * 2;
        request.KeepAlive = true;
        // No completion handler is given; the response is collected below with EndGetResponse on
        // info.asyncResult.
        info.BeginGetResponse(null, null);

        //Aspetto.
        info.wait();
        try
        {
          using (WebResponse response = request.EndGetResponse(info.asyncResult))
          using (var istream = response.GetResponseStream())
          using (var ostream = fileManager.CreateFile(target_file_name))
          {
            istream.CopyTo(ostream);
          }
          invokeCallback(request_id, "Success");
        }
        catch (Exception e)
        {
          ex = e;
          invokeCallback(request_id, String.Format("Exception : {0}", ex));
        }
      }
      catch (Exception e)
      {
        ex = e;
      }

      // If the inner catch has already reported, the callback is gone and this call has no effect.
      if (ex != null)
      {
        invokeCallback(request_id, String.Format("Exception : {0}", ex));
      }
    }
    #endregion
    #region private helpers

    /// <summary>
    /// Joins the entries as key=value separated by '&amp;', so {a:1, b:x} gives 'a=1&amp;b=x'.
    /// Values are rendered by String.Format and escaped, so 'a &amp; b' is sent as 'a%20%26%20b';
    /// null or empty input gives "".
    /// </summary>
    private static string makeString(Dictionary<string, object> postdata)
    {
      string s = "";
      if (postdata != null)
      {
        foreach (var k in postdata.Keys)
        {
          s += String.Format("{0}={1}&", k, Uri.EscapeDataString(String.Format("{0}", postdata[k])));
        }
        // Removes the '&' that the loop leaves after the last pair.
        s = s.TrimEnd('&');
      }
      return s;
    }

    #endregion

    #region low level async http

    private static void AsyncPing(int timeout, string action, int request_id)
    {
      AsyncGet(action, null, request_id, timeout);
    }

    /// <summary>
    ///   Gets a request from the server. Callbacks are called trough message queues: by the server
    /// </summary>
    private static void AsyncGet(string action, string getdata, int request_id)
    {
      // -1 leaves the RequestInfo timeout as it is, because TryBeginGetResponseWithTimeout sets
      // only positive timeouts.
      AsyncGet(action, getdata, request_id, -1);
    }

    /// <summary>
    /// GET has no body, so the request goes straight to the response phase.
    /// </summary>
    private static void AsyncGet(string action, string getdata, int request_id, int timeout)
    {
      var url = prepare_url(action, getdata);

      // performs the GET request
      HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
      request.Method = "GET";

      TryBeginGetResponseWithTimeout(request, request_id, timeout);
    }

    /// <summary>
    ///   Sends POST data. Callbacks are called trough message queues: by the server
    /// </summary>
    private static void AsyncPost(string action, string getdata, string postdata, int request_id)
    {
      // The POST runs in two steps: the request stream is opened here, and onGotRequestStream
      // writes the body and then starts the response phase with the same timeout.
      var url = prepare_url(action, getdata);

      HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
      request.Method = "POST";
      request.ContentType = "application/x-www-form-urlencoded";

      // One byte per char, so the byte length equals the string length.
      var requestBuffer = EncodeASCII(postdata);

      request.KeepAlive = true;
      request.Headers["ContentLength"] = requestBuffer.Length.ToString();
      RequestInfo info = new RequestInfo(request, request_id, requestBuffer);
      info.timeout = defTimeout;
      info.BeginGetRequestStream(onGotRequestStream, info);
    }
    private static void onGotRequestStream(IAsyncResult ar)
    {
      // Runs when the request stream is ready, and closes it after writing so the request can
      // complete.
      RequestInfo info = (RequestInfo)ar.AsyncState;
      try
      {
        using (var stream = info.request.EndGetRequestStream(ar))
          stream.Write(info.requestBuffer, 0, info.requestBuffer.Length);
      }
      catch (Exception ex)
      {
        // A failed write is reported with only the exception's message.
        invokeCallback(info.req_id, ex.Message);
      }
      TryBeginGetResponseWithTimeout(info.request, info.req_id, info.timeout);
    }

    /// <summary>
    /// Shared completion handler for GET and POST. It reads the body and records timing from the
    /// Date header, and the finally block always passes either the body or the exception text to
    /// invokeCallback.
    /// </summary>
    private static void handleAndGetResponse(IAsyncResult asyncResult)
    {
      RequestInfo info = (RequestInfo)asyncResult.AsyncState;
      var text = "";

      // Sets the invariant culture on this callback thread so that parsing the Date header does
      // not depend on the device's locale.
      Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
      try
      {
        // get response
        using (WebResponse response = info.request.EndGetResponse(asyncResult))
        {
          // read response
          setServerResponseTime(info.req_id, response.Headers["Date"]);
          text = ReadStreamFromResponse(response);
        }
      }
      catch (Exception ex)
      {
        text = ex.ToString();
      }
      finally
      {
        invokeCallback(info.req_id, text);
      }
    }

    private static void Register_Callback(int req_id, Action<string> callback)
    {
      // The start time is stored next to the callback so that setServerResponseTime can compute
      // the round trip.
      requestTimes[req_id] = DateTimeOffset.Now;
      registeredCallbacks[req_id] = callback;
    }

    private static void setServerResponseTime(int req_id, string textdate)
    {
      DateTimeOffset dtthere, dtstart;
      // compute round trip and clock deviation
      var dtend = DateTimeOffset.Now;
      // Does nothing if the id has no start time or the Date header is missing or unparsable.
      if (requestTimes.TryRemove(req_id, out dtstart) && DateTimeOffset.TryParse(textdate, out dtthere))
      {
        var serveradvance = dtthere - dtstart;
        var senseadvance = dtend - dtthere;
        var roundTripTime = dtend - dtstart;

        Response_Sec.addMeasure(roundTripTime.TotalSeconds);
        // Assumes the server stamped Date halfway through the round trip. Example: start 0.0 s,
        // Date 3.0 s, end 1.0 s gives a round trip of 1 s, serveradvance 3 s and clockerror -2.5
        // s, meaning the device is 2.5 s behind.
        var clockerror = roundTripTime.TotalSeconds / 2 - serveradvance.TotalSeconds;
        // The response time is always recorded; the clock error is kept only for round trips under
        // 5 s.
        if (Math.Abs(roundTripTime.TotalSeconds) < 5) // ignore values too high : likely an error
          ClockError_Sec.addMeasure(clockerror);
        LastDate = dtthere;
      }


    }
    private static string prepare_url(string action, string getdata)
    {
      var url = "";
      Uri uri;
      if (!action.StartsWith("http"))
      {
        string extpart = "";
        string actionpart = "";

        if (String.IsNullOrEmpty(Path.GetExtension(action))) { extpart = ".php"; }
        url = String.Format("{0}{1}{2}{3}", APIURL, actionpart, action, extpart);
        if (!url.StartsWith("http")) url = "http://" + url;
      }
      else
      {
        url = action;
      }
      // The query string is appended only when it is non-empty.
      if (getdata != null && getdata.Length > 0) url = String.Format("{0}?{1}", url, getdata);
      // Uri throws on a malformed URL, so bad input fails here before any request is made.
      uri = new Uri(url);
      return url;
    }

    /// <summary>
    /// Returns the whole body as text, or null when the response has no stream.
    /// </summary>
    private static string ReadStreamFromResponse(WebResponse response)
    {
      using (Stream responseStream = response.GetResponseStream())
        if (responseStream != null)
          using (StreamReader sr = new StreamReader(responseStream))
            return sr.ReadToEnd();
      return null;
    }

    /// <summary>
    /// Starts the response phase with handleAndGetResponse as the completion handler. A timeout of
    /// zero or less keeps RequestInfo's own timeout, and a failure to start is reported through the
    /// callback.
    /// </summary>
    private static void TryBeginGetResponseWithTimeout(HttpWebRequest request, int request_id, int timeout)
    {
      try
      {
        RequestInfo info = new RequestInfo(request, request_id);
        if (timeout > 0) info.timeout = timeout;
        info.BeginGetResponse(handleAndGetResponse, info);
      }
      catch (Exception ex)
      {
        invokeCallback(request_id, String.Format("Error {0} during request {1} : exception message is : {2}", ex, request, ex.Message));
      }
      finally
      {
        request = null;
      }
    }

    #endregion

    /// <summary>
    /// Characters above 127 become '?', so 'né' gives the bytes 110 and 63.
    /// </summary>
    static public byte[] EncodeASCII(string s)
    {
      var bs = new byte[s.Length];
      for (int i = 0; i < s.Length; i++)
      {
        var c = s[i];
        if (c <= 127) bs[i] = (byte)c;
        else
          bs[i] = (byte)'?';
      }
      return bs;
    }

  }
}
