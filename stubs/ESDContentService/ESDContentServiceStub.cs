// Stand-in for the vendor's content web service, which cannot be had: it serves the images,
// thumbnail collections and content files of a local folder on this machine, with their real
// sizes and SHA-1 hashes. A file stored as name.zip (zlib data) is served as zipped.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Xml;

namespace Stubs
{
    public class ESDContentServiceStub : SoapStubServer
    {
        readonly string folder;
        public string Url { get { return BaseUrl + "ESDWebService.asmx"; } }

        public ESDContentServiceStub(string folder)
        {
            this.folder = folder;
        }

        /// <summary>
        /// The served file for a name the client sends (backslashes, with or without extension
        /// or .zip), or null.
        /// </summary>
        string Find(string name)
        {
            string path = Path.Combine(folder, name.Replace('\\', '/').TrimStart('/'));
            if (File.Exists(path))
                return path;
            if (File.Exists(path + ".zip"))
                return path + ".zip";
            string dir = Path.GetDirectoryName(path);
            return Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
        }

        static byte[] Hash(string file)
        {
            using (SHA1 sha = SHA1.Create())
                return sha.ComputeHash(File.ReadAllBytes(file));
        }

        protected override void Handle(HttpListenerContext context)
        {
            XmlDocument request = ReadSoap(context);
            string method = request.GetElementsByTagName("Body", "http://schemas.xmlsoap.org/soap/envelope/")[0].FirstChild.LocalName;
            if (method == "HelloWorld")
            {
                WriteSoap(context, method, "HelloWorldResult", "Hello World");
            }
            else if (method == "GetThumbnailsCount")
            {
                // thumbnails per collection file: the entry count at the head of a collection
                string collection = Directory.GetFiles(folder, "*_thumb*.dat", SearchOption.AllDirectories).FirstOrDefault();
                int count = collection == null ? 0 : BitConverter.ToUInt16(File.ReadAllBytes(collection), 0);
                WriteSoap(context, method, "GetThumbnailsCountResult", count);
            }
            else if (method == "DownloadImageData")
            {
                string file = Find(Value(request, "fileName"));
                bool zipped = file != null && file.EndsWith(".zip");
                string name = file == null ? null : zipped ? file.Substring(0, file.Length - 4) : file;
                WriteSoap(context, method, "DownloadImageDataResult", file == null ? null : File.ReadAllBytes(file),
                          "ext", name == null ? "" : Path.GetExtension(name).TrimStart('.'), "zipped", zipped);
            }
            else if (method == "DownloadFileSize")
            {
                var found = request.GetElementsByTagName("fileNames", "http://tempuri.org/")[0].ChildNodes
                    .Cast<XmlNode>().Where(n => n.InnerText.Length > 0)
                    .Select(n => new { Name = n.InnerText, File = Find(n.InnerText) }).Where(f => f.File != null).ToArray();
                WriteSoap(context, method, "DownloadFileSizeResult", found.Length, "fileNames", found.Select(f => f.Name).ToArray(),
                          "fileSizes", found.Select(f => (int)new FileInfo(f.File).Length).ToArray());
            }
            else if (method == "DownloadContentFileHash")
            {
                string file = Find(Value(request, "fileName"));
                WriteSoap(context, method, "DownloadContentFileHashResult", file == null ? null : Hash(file));
            }
            else
            {
                string file = Find(Value(request, "path"));
                XmlNodeList local = request.GetElementsByTagName("localHash", "http://tempuri.org/");
                bool same = file == null || (local.Count > 0 && local[0].InnerText == Convert.ToBase64String(Hash(file)));
                WriteSoap(context, method, "DownloadContentFileResult", same ? null : File.ReadAllBytes(file));
            }
        }
    }
}
