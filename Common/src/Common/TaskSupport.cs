using System;
using System.Threading;
using System.Net;

namespace Common
{
    public static class TaskSupport
    {
        public static void initialize()
        {
            UIThreadID = Thread.CurrentThread.ManagedThreadId;
        }
        public static int UIThreadID { get; set; }

        public static void Sleep(int millisecond)
        {
            Thread.Sleep(millisecond);
        }

        /// <summary>
        /// Determines if the current thread is the UI thread
        /// </summary>	
        internal static bool IsUIThread()
        {
            return Thread.CurrentThread.ManagedThreadId == UIThreadID;
        }
    }

    public class RequestInfo
    {
        public HttpWebRequest request;
        public int req_id;
        public byte[] requestBuffer;

        // used to wait (async) for network response
        public IAsyncResult asyncResult;
        public System.Threading.WaitHandle waitHandle;
        int _timeout = 0;
        public int timeout
        {
            get
            {
                return _timeout;
            }
            set
            {
                _timeout = value;

                // for convenience, allow null passed in to it
                if (_timeout > 0 && request != null)
                {
                    request.Timeout = _timeout;
                }
            }
        }

        // used to specify the action to take the response from the server
        public Action<object> next_action;

        public RequestInfo(HttpWebRequest request, int req_id) : this(request, req_id, null) { }
        public RequestInfo(HttpWebRequest request, int req_id, byte[] requestBuffer)
        {
            this.request = request;
            this.req_id = req_id;
            this.requestBuffer = requestBuffer;
        }

        public void BeginGetResponse(AsyncCallback callback, object state)
        {
            asyncResult = request.BeginGetResponse(callback, state);
            registerTimeoutWait(asyncResult);
        }

        public void BeginGetRequestStream(AsyncCallback callback, object state)
        {
            asyncResult = request.BeginGetRequestStream(callback, state);
            registerTimeoutWait(asyncResult);
        }

        public WaitHandle registerTimeoutWait(IAsyncResult asyncResult)
        {
            waitHandle = asyncResult.AsyncWaitHandle;
            ThreadPool.RegisterWaitForSingleObject(waitHandle, TimeoutCallback, this, timeout > 0 ? timeout : Timeout.Infinite, true);
            return waitHandle;
        }
        // if the request has timed out, there is nothing to do but abort it
        // this will cause a call to EndGetReponse with a WebException
        private void TimeoutCallback(object state, bool timedOut)
        {
            if (timedOut)
            {
                request.Abort();
            }
        }

        public void wait()
        {
            waitHandle.WaitOne();
        }

        public bool requestToken;

    }
}
