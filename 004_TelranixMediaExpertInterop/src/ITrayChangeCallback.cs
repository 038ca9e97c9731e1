/*
 * A one-way callback contract the tray service uses to report that one photo, or the whole tray,
 * changed.
 */
using System;
using System.ServiceModel;

namespace Telranix.MediaExpert.Interop
{
    [ServiceContract]
    public interface ITrayChangeCallback
    {
        [OperationContract(IsOneWay = true)]
        void OnPhotoChanged(Guid photoId);

        [OperationContract(IsOneWay = true)]
        void OnTrayChanged();
    }
}
