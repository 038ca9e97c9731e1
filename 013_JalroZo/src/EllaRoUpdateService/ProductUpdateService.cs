/*
 * SOAP client that asks the update web service which updates exist for a product version and what
 * one of them holds. The constructor takes the service address from the application settings, so
 * the endpoint can change without a rebuild. GetUpdateIds sends the product id and the four
 * version parts and gets the list back as a single string. GetUpdateInfo takes one update id and
 * returns the reply through its out parameters.
 */
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace JalroZo.EllaRoUpdateService
{
    /// <summary>
    /// The SOAP client of the update web service; its address is the setting
    /// JalroZo_EllaRoUpdateService_ProductUpdateService.
    /// </summary>
    [WebServiceBinding(Name = "ProductUpdateServiceSoap", Namespace = "http://tempuri.org/")]
    public class ProductUpdateService : SoapHttpClientProtocol
    {
        public ProductUpdateService()
        {
            Url = JalroZo.Properties.Settings.Default.JalroZo_EllaRoUpdateService_ProductUpdateService;
        }

        /// <summary>
        /// Returns the updates for a product version as "count:id,id,...".
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/GetUpdateIds", RequestNamespace = "http://tempuri.org/",
            ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string GetUpdateIds(int productId, ushort major, ushort minor, ushort build, ushort revision)
        {
            // Invoke returns the response parts in order; element 0 is the method's return value.
            return (string)Invoke("GetUpdateIds", new object[] { productId, major, minor, build, revision })[0];
        }

        /// <summary>
        /// Returns the update's id with its information.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/GetUpdateInfo", RequestNamespace = "http://tempuri.org/",
            ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int GetUpdateInfo(int updateId, out string name, out string description, out string fileUrl,
                                 out string bannerUrl, out ushort severity, out ushort type)
        {
            // The return value comes first, then the out values in declared order: results[1]
            // through results[6] map to name through type. Each cast throws if the reply carries a
            // different type.
            object[] results = Invoke("GetUpdateInfo", new object[] { updateId });
            name = (string)results[1];
            description = (string)results[2];
            fileUrl = (string)results[3];
            bannerUrl = (string)results[4];
            severity = (ushort)results[5];
            type = (ushort)results[6];
            return (int)results[0];
        }
    }
}
