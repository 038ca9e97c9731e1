// Stand-in for the vendor's user experience web service, which cannot be had: it answers the
// ReceiveEventData SOAP call on this machine, stores each received file (a zipped upload is
// unpacked) in a folder and answers with the names it stored.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;

namespace Stubs
{
    public class UserExperienceServiceStub : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public string Folder { get; private set; }
        public string Url { get; private set; }

        public UserExperienceServiceStub(string folder)
        {
            Folder = folder;
            Directory.CreateDirectory(folder);
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://localhost:" + port + "/UserExperienceService.asmx";
            listener.Prefixes.Add("http://localhost:" + port + "/");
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
                XmlDocument request = new XmlDocument();
                request.Load(context.Request.InputStream);
                string saved = Receive(Convert.FromBase64String(Value(request, "data")),
                                       int.Parse(Value(request, "length")), Value(request, "fileName"),
                                       bool.Parse(Value(request, "zipped")));
                byte[] answer = Encoding.UTF8.GetBytes(
                    "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">"
                    + "<soap:Body><ReceiveEventDataResponse xmlns=\"http://tempuri.org/\"><ReceiveEventDataResult>"
                    + System.Security.SecurityElement.Escape(saved) + "</ReceiveEventDataResult></ReceiveEventDataResponse></soap:Body></soap:Envelope>");
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }

        string Receive(byte[] data, int length, string fileNames, bool zipped)
        {
            if (!zipped)
            {
                using (FileStream file = File.Create(Path.Combine(Folder, fileNames)))
                    file.Write(data, 0, length);
                return fileNames;
            }
            StringBuilder saved = new StringBuilder();
            using (ZipInputStream zip = new ZipInputStream(new MemoryStream(data, 0, length)))
            {
                ZipEntry entry;
                while ((entry = zip.GetNextEntry()) != null)
                {
                    string name = Path.GetFileName(entry.Name.Replace('\\', '/'));
                    using (FileStream file = File.Create(Path.Combine(Folder, name)))
                        zip.CopyTo(file);
                    saved.Append(name).Append(';');
                }
            }
            return saved.ToString();
        }

        static string Value(XmlDocument doc, string name)
        {
            return doc.GetElementsByTagName(name, "http://tempuri.org/")[0].InnerText;
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
