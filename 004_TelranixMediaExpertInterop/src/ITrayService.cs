/*
 * A duplex tray service contract: list photos, ping to check the connection, and subscribe to or
 * unsubscribe from ITrayChangeCallback notifications.
 */
using System.ServiceModel;

namespace Telranix.MediaExpert.Interop
{
    [ServiceContract(CallbackContract = typeof(ITrayChangeCallback))]
    public interface ITrayService
    {
        [OperationContract]
        PhotoInfo[] GetPhotos();

        [OperationContract]
        void Ping();

        [OperationContract]
        void Subscribe();

        [OperationContract]
        void Unsubscribe();
    }
}
