/*
 * A service contract that returns a photo's full content or its thumbnail as a stream, looked up
 * by photo id.
 */
using System;
using System.IO;
using System.ServiceModel;

namespace Telranix.MediaExpert.Interop
{
    [ServiceContract]
    public interface IStreamService
    {
        [OperationContract]
        Stream DownloadPhoto(Guid photoId);

        [OperationContract]
        Stream GetPhotoThumbnail(Guid photoId);
    }
}
