// Base of the web service stand-ins: an HTTP listener on a free port of this machine that hands
// each request to the stand-in and writes plain SOAP answers.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

namespace Stubs
{
    public abstract class SoapStubServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public string BaseUrl { get; private set; }

        protected SoapStubServer()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://localhost:" + port + "/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                try { Handle(context); }
                catch (Exception) { context.Response.StatusCode = 500; }
                context.Response.Close();
            }
        }

        protected abstract void Handle(HttpListenerContext context);

        protected static XmlDocument ReadSoap(HttpListenerContext context)
        {
            XmlDocument request = new XmlDocument();
            request.Load(context.Request.InputStream);
            return request;
        }

        protected static string Value(XmlDocument request, string name)
        {
            return request.GetElementsByTagName(name, "http://tempuri.org/")[0].InnerText;
        }

        /// <summary>
        /// Answers method with the given result elements: name, value, name, value...
        /// </summary>
        protected static void WriteSoap(HttpListenerContext context, string method, params object[] elements)
        {
            StringBuilder body = new StringBuilder();
            for (int i = 0; i < elements.Length; i += 2)
                if (elements[i + 1] != null)
                    body.AppendFormat("<{0}>{1}</{0}>", elements[i], Xml(elements[i + 1]));
            byte[] answer = Encoding.UTF8.GetBytes(
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><"
                + method + "Response xmlns=\"http://tempuri.org/\">" + body + "</" + method + "Response></soap:Body></soap:Envelope>");
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(answer, 0, answer.Length);
        }

        /// <summary>
        /// A value as SOAP writes it: base64 bytes, lower-case booleans, arrays as items.
        /// </summary>
        static string Xml(object value)
        {
            if (value is byte[])
                return Convert.ToBase64String((byte[])value);
            if (value is bool)
                return (bool)value ? "true" : "false";
            StringBuilder items = new StringBuilder();
            if (value is int[])
                foreach (int item in (int[])value)
                    items.AppendFormat("<int>{0}</int>", item);
            else if (value is string[])
                foreach (string item in (string[])value)
                    items.AppendFormat("<string>{0}</string>", System.Security.SecurityElement.Escape(item));
            else
                return System.Security.SecurityElement.Escape(Convert.ToString(value));
            return items.ToString();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
