/*
 * A static client for a local named-pipe tray service and its stream service. Public calls go
 * through Call, which runs them on the ActionDispatcher thread with Dispatcher.Invoke. The shared
 * static clients are created, replaced and pinged on that thread. EnsureStart connects lazily and
 * may start the executable at PhotoExplosionExePath, retrying every three seconds. When the
 * dispatcher is idle it calls HandleCheckPing, which pings the service and reconnects on failure.
 * Service callbacks raise PhotoChanged and TrayChanged. On domain unload the dispatcher is stopped
 * before the clients are closed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using System.Threading;

namespace Telranix.MediaExpert.Interop
{
    public static class TrayServiceClient
    {
        private static InternalClient _client;
        /// <summary>
        /// The dispatcher thread starts when the type is initialised, and its first idle pass calls
        /// HandleCheckPing. A connection attempt therefore begins even before any public call.
        /// </summary>
        private static readonly ActionDispatcher Dispatcher = new ActionDispatcher(HandleCheckPing);
        private static InternalStreamClient _streamClient;

        static TrayServiceClient()
        {
            AppDomain.CurrentDomain.DomainUnload += HandleDomainUnload;
        }

        public static event Action<Guid> PhotoChanged;

        public static event Action TrayChanged;

        /// <summary>
        /// The result is captured by the closure and returned after Invoke comes back. With
        /// startPhotoExplosion false, a CommunicationException or TimeoutException yields
        /// default(TResult). With true, both clients are dropped, the connection is rebuilt and
        /// func is retried once, and a second failure reaches the caller through Invoke.
        /// </summary>
        private static TResult Call<TResult>(Func<TResult> func, bool startPhotoExplosion = true)
        {
            TResult result = default(TResult);
            Dispatcher.Invoke(() =>
            {
                // The connection is ensured before func runs, because func dereferences the static
                // clients.
                EnsureStart(startPhotoExplosion);
                try
                {
                    result = func();
                    return;
                }
                catch (CommunicationException)
                {
                    if (!startPhotoExplosion)
                    {
                        return;
                    }
                }
                catch (TimeoutException)
                {
                    if (!startPhotoExplosion)
                    {
                        return;
                    }
                }
                // Aborting and clearing both clients makes EnsureStart build fresh channels, since
                // a faulted WCF channel cannot be reused.
                if (_client != null) _client.Abort();
                if (_streamClient != null) _streamClient.Abort();
                _client = null;
                _streamClient = null;
                EnsureStart(startPhotoExplosion);
                // This retry is not guarded, so its exception is rethrown to the caller by
                // Dispatcher.Invoke.
                result = func();
            });
            return result;
        }

        private static void Connect()
        {
            // The InstanceContext sends service callbacks to a new InternalCallback.
            _client = new InternalClient(new InstanceContext(new InternalCallback()));
            _client.Open();
            _streamClient = new InternalStreamClient();
            _streamClient.Open();
            // Subscribe comes after both clients are open, and starts the service's change
            // callbacks.
            _client.InternalChannel.Subscribe();
            // Listeners are told after every connect or reconnect, since the tray may have changed
            // while the service was unreachable.
            RaiseTrayChanged();
        }

        public static Stream DownloadPhoto(Guid photoId)
        {
            return Call(() => _streamClient.InternalChannel.DownloadPhoto(photoId), true);
        }

        /// <summary>
        /// Returns at once when a client exists. Otherwise each CommunicationException starts the
        /// executable the first time only, because process is kept, then waits 3 s and retries with
        /// no limit. An example: if the service answers after 7 s, attempts fail at about 0, 3 and
        /// 6 s and succeed at about 9 s. Other exceptions propagate.
        /// </summary>
        private static void EnsureStart(bool startPhotoExplosion)
        {
            if (_client != null)
            {
                return;
            }
            Process process = null;
            while (true)
            {
                try
                {
                    Connect();
                }
                catch (CommunicationException)
                {
                    // With no executable path, or when starting it is not allowed, the first
                    // failed connect ends the attempt.
                    if (!startPhotoExplosion || string.IsNullOrEmpty(PhotoExplosionExePath))
                    {
                        break;
                    }
                    if (process == null)
                    {
                        process = Process.Start(PhotoExplosionExePath);
                    }
                    Thread.Sleep(3000);
                    continue;
                }
                break;
            }
        }

        public static PhotoInfo[] GetPhotos(bool startPhotoExplosion = false)
        {
            // A null array from the service becomes an empty one. A communication failure with the
            // default false flag makes Call return null instead.
            return Call(() => _client.InternalChannel.GetPhotos() ?? new PhotoInfo[0], startPhotoExplosion);
        }

        public static Stream GetPhotoThumbnail(Guid photoId)
        {
            return Call(() => _streamClient.InternalChannel.GetPhotoThumbnail(photoId), true);
        }

        /// <summary>
        /// Runs on the dispatcher thread when it is idle. If the ping succeeds, nothing else
        /// happens. With no client, or on any ping error, both clients are aborted and Connect is
        /// tried once.
        /// </summary>
        private static void HandleCheckPing()
        {
            if (_client != null)
            {
                try
                {
                    _client.InternalChannel.Ping();
                    return;
                }
                catch
                {
                }
            }
            if (_client != null) _client.Abort();
            if (_streamClient != null) _streamClient.Abort();
            _client = null;
            try
            {
                Connect();
            }
            catch
            {
                // Connect may have assigned _client before failing. Clearing it makes the next
                // EnsureStart try again.
                _client = null;
            }
        }

        private static void HandleDomainUnload(object sender, EventArgs e)
        {
            // Dispose joins the dispatcher thread first, so no queued call or ping touches the
            // clients while they are closed below.
            Dispatcher.Dispose();
            if (_client != null)
            {
                try
                {
                    // Unsubscribe is sent before Close. Errors are ignored because unloading goes
                    // ahead either way.
                    _client.InternalChannel.Unsubscribe();
                    _client.Close();
                }
                catch
                {
                }
            }
            if (_streamClient == null)
            {
                return;
            }
            try
            {
                _streamClient.Close();
            }
            catch
            {
            }
        }

        private static void RaiseTrayChanged()
        {
            Action trayChanged = TrayChanged;
            if (trayChanged == null)
            {
                return;
            }
            // The handlers are copied to a local and run on the thread pool rather than on the
            // dispatcher thread. A handler that calls GetPhotos would otherwise call
            // Dispatcher.Invoke from the dispatcher thread and deadlock.
            ThreadPool.QueueUserWorkItem(o => trayChanged());
        }

        /// <summary>
        /// When this is null or empty, EnsureStart never starts a process.
        /// </summary>
        public static string PhotoExplosionExePath;

        /// <summary>
        /// Callbacks run on WCF threads, may run concurrently, and are not marshalled to a
        /// synchronization context. Handlers are invoked directly on those threads.
        /// </summary>
        [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
        private sealed class InternalCallback : ITrayChangeCallback
        {
            public void OnPhotoChanged(Guid photoId)
            {
                Action<Guid> photoChanged = PhotoChanged;
                if (photoChanged != null)
                {
                    photoChanged(photoId);
                }
            }

            public void OnTrayChanged()
            {
                Action trayChanged = TrayChanged;
                if (trayChanged != null)
                {
                    trayChanged();
                }
            }
        }

        private sealed class InternalClient : DuplexClientBase<ITrayService>
        {
            /// <summary>
            /// A duplex client over a named pipe with no transport security.
            /// </summary>
            public InternalClient(InstanceContext context) : base(context, new NetNamedPipeBinding(NetNamedPipeSecurityMode.None), new EndpointAddress(new Uri("net.pipe://8B408EFE-EA51-4DF6-BBD4-53C73C7153F1/TrayService"), new System.ServiceModel.Channels.AddressHeader[0]))
            {
            }

            public ITrayService InternalChannel
            {
                get
                {
                    return base.Channel;
                }
            }
        }

        private sealed class InternalStreamClient : ClientBase<IStreamService>
        {
            /// <summary>
            /// With StreamedResponse and an int.MaxValue limit, large photo responses are streamed
            /// to the caller instead of being held to a smaller message size.
            /// </summary>
            public InternalStreamClient() : base(new NetNamedPipeBinding(NetNamedPipeSecurityMode.None)
            {
                MaxReceivedMessageSize = int.MaxValue,
                TransferMode = TransferMode.StreamedResponse
            }, new EndpointAddress(new Uri("net.pipe://8B408EFE-EA51-4DF6-BBD4-53C73C7153F1/StreamService"), new System.ServiceModel.Channels.AddressHeader[0]))
            {
            }

            public IStreamService InternalChannel
            {
                get
                {
                    return Channel;
                }
            }
        }
    }
}
