/*
 * Calls the operations of the content web service over SOAP. Each method passes its arguments, in
 * the order the operation declares them, to Invoke under the operation's name, then casts what
 * comes back. Element 0 of the results array is always the return value. Where a method has ref
 * parameters, it sends the caller's values and takes the updated ones from the later elements, in
 * the same order as the parameters.
 */
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace ESDImageProcessor.ESDWebService
{
    /// <summary>
    /// The SOAP client of the content web service that serves images, thumbnails and content files.
    /// </summary>
    [WebServiceBinding(Name = "ESDWebServiceSoap", Namespace = "http://tempuri.org/")]
    public class ESDWebService : SoapHttpClientProtocol
    {
        /// <summary>
        /// Every operation's SOAP action is this namespace followed by the operation name, and its
        /// request and response elements are qualified by the same namespace, so the value must
        /// match the service's.
        /// </summary>
        const string Ns = "http://tempuri.org/";

        [SoapDocumentMethod(Ns + "HelloWorld", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string HelloWorld()
        {
            // HelloWorld takes no arguments, so an empty array is sent, and the single string
            // reply is element 0.
            return (string)Invoke("HelloWorld", new object[0])[0];
        }

        [SoapDocumentMethod(Ns + "GetThumbnailsCount", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int GetThumbnailsCount(int productID, string productLine)
        {
            return (int)Invoke("GetThumbnailsCount", new object[] { productID, productLine })[0];
        }

        [SoapDocumentMethod(Ns + "DownloadImageData", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement(DataType = "base64Binary")]
        public byte[] DownloadImageData(int productID, string productLine, string fileName, ref string ext, ref bool zipped)
        {
            // ext and zipped go out as the fourth and fifth arguments; results[1] and results[2]
            // carry back their updated values, in that order.
            object[] results = Invoke("DownloadImageData", new object[] { productID, productLine, fileName, ext, zipped });
            ext = (string)results[1];
            zipped = (bool)results[2];
            return (byte[])results[0];
        }

        [SoapDocumentMethod(Ns + "DownloadFileSize", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int DownloadFileSize(int productID, string productLine, ref string[] fileNames, ref int[] fileSizes, bool layOut)
        {
            // fileNames and fileSizes are both sent and then replaced by the service's arrays at
            // results[1] and results[2]; layOut is only sent.
            object[] results = Invoke("DownloadFileSize", new object[] { productID, productLine, fileNames, fileSizes, layOut });
            fileNames = (string[])results[1];
            fileSizes = (int[])results[2];
            return (int)results[0];
        }

        [SoapDocumentMethod(Ns + "DownloadContentFileHash", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement(DataType = "base64Binary")]
        public byte[] DownloadContentFileHash(int productID, string productLine, string fileName)
        {
            // The hash arrives as base64 text, which the return value's XmlElement data type
            // decodes into bytes.
            return (byte[])Invoke("DownloadContentFileHash", new object[] { productID, productLine, fileName })[0];
        }

        /// <summary>
        /// Returns the file when its hash differs from localHash, else null.
        /// </summary>
        [SoapDocumentMethod(Ns + "DownloadContentFile", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement(DataType = "base64Binary")]
        public byte[] DownloadContentFile(int productID, string productLine, string path,
                                          [XmlElement(DataType = "base64Binary")] byte[] localHash)
        {
            // localHash is sent as base64 because of its attribute; a null result must be read as
            // keeping the local file, not as an empty file.
            return (byte[])Invoke("DownloadContentFile", new object[] { productID, productLine, path, localHash })[0];
        }
    }
}
