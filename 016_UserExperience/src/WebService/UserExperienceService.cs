/*
 * SOAP client that uploads event log data to the user experience web service, either blocking or
 * in the background. The synchronous call returns the server's reply string directly. The
 * asynchronous call passes the same arguments to InvokeAsync with a cached callback. On
 * completion, that callback wraps the results, error and cancellation flag in
 * ReceiveEventDataCompletedEventArgs and raises ReceiveEventDataCompleted. Reading Result on those
 * arguments first rethrows any failure of the call.
 */
using System.ComponentModel;
using System.Threading;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace UserExperience.WebService
{
    /// <summary>
    /// The SOAP client of the user experience web service, which receives the event log files.
    /// </summary>
    [WebServiceBinding(Name = "UserExperienceServiceSoap", Namespace = "http://tempuri.org/")]
    public class UserExperienceService : SoapHttpClientProtocol
    {
        /// <summary>
        /// Built on the first asynchronous call and reused by every later one.
        /// </summary>
        private SendOrPostCallback ReceiveEventDataOperationCompleted;

        public event ReceiveEventDataCompletedEventHandler ReceiveEventDataCompleted;

        /// <summary>
        /// Sends one log file (or a zip of several) and returns the names the server saved,
        /// separated by ';'.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/ReceiveEventData", RequestNamespace = "http://tempuri.org/",
            ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = SoapParameterStyle.Wrapped)]
        public string ReceiveEventData(byte[] data, int length, string fileName, string format, bool zipped)
        {
            // Element 0 of the response is the method's return value.
            object[] results = Invoke("ReceiveEventData", new object[] { data, length, fileName, format, zipped });
            return (string)results[0];
        }

        public void ReceiveEventDataAsync(byte[] data, int length, string fileName, string format, bool zipped)
        {
            if (ReceiveEventDataOperationCompleted == null)
                ReceiveEventDataOperationCompleted = new SendOrPostCallback(OnReceiveEventDataOperationCompleted);
            // The user state is always null, so handlers cannot tell concurrent uploads apart by
            // UserState.
            InvokeAsync("ReceiveEventData", new object[] { data, length, fileName, format, zipped },
                        ReceiveEventDataOperationCompleted, null);
        }

        private void OnReceiveEventDataOperationCompleted(object arg)
        {
            // With no subscriber, the completion and any error are dropped.
            if (ReceiveEventDataCompleted != null)
            {
                // The base class passes its InvokeCompletedEventArgs through the callback's object
                // argument.
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                ReceiveEventDataCompleted(this, new ReceiveEventDataCompletedEventArgs(invokeArgs.Results,
                    invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
    }

    public delegate void ReceiveEventDataCompletedEventHandler(object sender, ReceiveEventDataCompletedEventArgs e);

    public class ReceiveEventDataCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal ReceiveEventDataCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public string Result
        {
            get
            {
                // Throws before results is touched when the call failed or was cancelled, since
                // results may not hold a reply then.
                RaiseExceptionIfNecessary();
                return (string)results[0];
            }
        }
    }
}
