// Stand-in for the vendor's update web service, which cannot be had: it answers GetUpdateIds and
// GetUpdateInfo on this machine from a data file and serves the update files beside that file
// over HTTP, honouring a Range request. Each line of the data file holds, tab-separated:
// product id, version (major.minor.build.revision), update id, name, description, file name,
// banner URL, severity, type.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;

namespace Stubs
{
    public class ProductUpdateServiceStub : SoapStubServer
    {
        readonly string dataFile;
        public string Url { get { return BaseUrl + "ProductUpdateService.asmx"; } }

        public ProductUpdateServiceStub(string dataFile)
        {
            this.dataFile = dataFile;
        }

        string[][] Rows()
        {
            return File.ReadAllLines(dataFile).Where(l => l.Length > 0).Select(l => l.Split('\t')).ToArray();
        }

        protected override void Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            if (path.StartsWith("/files/"))
            {
                ServeFile(context, Path.Combine(Path.GetDirectoryName(dataFile), Path.GetFileName(path)));
                return;
            }
            XmlDocument request = ReadSoap(context);
            if (request.GetElementsByTagName("GetUpdateIds", "http://tempuri.org/").Count > 0)
            {
                string version = string.Join(".", new[] { "major", "minor", "build", "revision" }.Select(n => Value(request, n)));
                string productId = Value(request, "productId");
                string[] ids = Rows().Where(r => r[0] == productId && r[1] == version)
                                     .Select(r => r[2]).ToArray();
                WriteSoap(context, "GetUpdateIds", "GetUpdateIdsResult", ids.Length + ":" + string.Join(",", ids));
                return;
            }
            string updateId = Value(request, "updateId");
            string[] row = Rows().FirstOrDefault(r => r[2] == updateId);
            if (row == null)
                WriteSoap(context, "GetUpdateInfo", "GetUpdateInfoResult", -1, "severity", 0, "type", 0);
            else
                WriteSoap(context, "GetUpdateInfo", "GetUpdateInfoResult", row[2], "name", row[3], "description", row[4],
                          "fileUrl", BaseUrl + "files/" + row[5], "bannerUrl", row[6], "severity", row[7], "type", row[8]);
        }

        static void ServeFile(HttpListenerContext context, string file)
        {
            byte[] data = File.ReadAllBytes(file);
            int from = 0;
            string range = context.Request.Headers["Range"];
            if (range != null && range.StartsWith("bytes="))
            {
                from = int.Parse(range.Substring(6).Split('-')[0]);
                context.Response.StatusCode = 206;
                context.Response.AddHeader("Content-Range", "bytes " + from + "-" + (data.Length - 1) + "/" + data.Length);
            }
            context.Response.ContentLength64 = data.Length - from;
            context.Response.OutputStream.Write(data, from, data.Length - from);
        }
    }
}
