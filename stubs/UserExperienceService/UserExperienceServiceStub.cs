// Stand-in for the vendor's user experience web service, which cannot be had: it answers the
// ReceiveEventData SOAP call on this machine, stores each received file (a zipped upload is
// unpacked) in a folder and answers with the names it stored.
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;

namespace Stubs
{
    public class UserExperienceServiceStub : SoapStubServer
    {
        public string Folder { get; private set; }
        public string Url { get { return BaseUrl + "UserExperienceService.asmx"; } }

        public UserExperienceServiceStub(string folder)
        {
            Folder = folder;
            Directory.CreateDirectory(folder);
        }

        protected override void Handle(HttpListenerContext context)
        {
            XmlDocument request = ReadSoap(context);
            string saved = Receive(System.Convert.FromBase64String(Value(request, "data")),
                                   int.Parse(Value(request, "length")), Value(request, "fileName"),
                                   bool.Parse(Value(request, "zipped")));
            WriteSoap(context, "ReceiveEventData", "ReceiveEventDataResult", saved);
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
    }
}
