/*
 * Holds a photo's file name and Guid identifier as a serializable data contract.
 */
namespace Telranix.MediaExpert.Interop
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Peers must use this contract namespace, not the CLR one, to exchange the type.
    /// </summary>
    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/NGPE.Shell.Interop")]
    [System.SerializableAttribute]
    public class PhotoInfo
    {
        private string _filename;

        private System.Guid _id;

        [DataMember]
        public string Filename
        {
            get { return this._filename; }
            set { this._filename = value; }
        }

        [DataMember]
        public System.Guid Id
        {
            get { return this._id; }
            set { this._id = value; }
        }
    }
}
