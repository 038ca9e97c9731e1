/**
 * OVERVIEW
 * 
 * The User Experience Library provides a method for any application to record
 * user experience data for possible/future analysis. Intended for debug/RTM
 * builds of product, the UE Recorder provides a means to startup and log events
 * with a minimal amount of fuss.
 * 
 * This library is comprised of two separate sets of threads.
 * 
 * 1) The first set of threads are those originating from the client code. As
 * events are logged via the RecordEvent method, these threads add the contents
 * of that message to a syncronized queue. Optionally, if the User Experience
 * Service is currently processing these messages, this thread will block for up
 * to 1000 milliseconds and wait to receive a signal from the Service that the
 * message has been received. 
 * 
 * 2) The second set of threads is comprised of a single thread. This thread is
 * owned by the UserExperienceProcessor class, and is solely responsible form
 * performing all XML parses, web service calls, and other form of
 * communication with the UE Service. When started, this method thread makes a
 * request to the UserExperienceRecorder to obtain any messages that have
 * previously been queued. When processed, each messages is flushed, and the
 * thread finally goes to sleep.
 */

using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Security.Cryptography;
 
namespace UserExperience
{
    public class UserExperienceRecorder
    {
        /**
         * This syncronized queue is used to queue all messages that are passed
         * to the User Experience Library via the RecordEvent method. Once the
         * queued message has been processed by the thread created and managed
         * by the UserExperienceProcessor class, the message is removed from
         * this queue.
         *
         * NOTE - this object has been left static, as there must be one and
         * only one of these, no matter how many instances of the UE Recorder
         * exist.
         */
        public static Queue syncPackageQueue = null;

        /// <summary>
        /// Stays false until Startup finishes without throwing, so every RecordEvent call made
        /// before then is dropped without notice.
        /// </summary>
        bool enableRecording = false;

        public enum UERegistryValue : int { EnableUE = 0,
                                            DisableUE,
                                            NoRegValue,
                                            ErrorReg }

        /**
         * The constructor for the UE Recorder is a complete and total noop.
         */
        public UserExperienceRecorder() { }

        /**
         * Call this method to start the UE library. This method should only be
         * called one time. As a best practice, the UE library should be
         * implemented as a singleton.
         */
        public void Startup (int productID, string productVersion) {

            UERegistryValue uERegValue;
            
            // Verify sanity of registry key
            try {
                // Any exception during setup is swallowed here, leaving recording disabled rather
                // than failing the host application.
                uERegValue = VerifyUERegKey (productID, productVersion);
                if (uERegValue == UERegistryValue.EnableUE) {
                    // This queue is static, so calling Startup a second time replaces it and
                    // starts a second worker thread.
                    syncPackageQueue = Queue.Synchronized (new Queue());
                    UserExperienceProcessor ueProcessor =
                                            new UserExperienceProcessor (
                                                          productID,
                                                          productVersion,
                                                          Guid.NewGuid());
                    Thread ueThread = new Thread (new ThreadStart
                                                          (ueProcessor.Start));
                    // A background thread does not keep the process alive when the application
                    // exits.
                    ueThread.IsBackground = true;
                    ueThread.Start();
                    // Set only after the worker has started, so a failure in any earlier step
                    // leaves recording off.
                    enableRecording = true;
                }
            }
            catch ( Exception ) { }

            // log the startup event
            if (enableRecording) {
                DataPackage dataPackage  = new DataPackage();
                dataPackage.eventDateTime = DateTime.Now;
                // The startup event carries only a time and type, with no ID or message.
                dataPackage.eventType     = Constants.startupType;
                syncPackageQueue.Enqueue (dataPackage);
            }
        }

        /**
         * When an event is recorded via the UE library, this method stores a
         * message to be processed to be transmitted to the UE web service. This
         * method is thread-safe
         */
        public void RecordEvent (Event eventName) {
            RecordEvent (eventName, String.Empty);
        }

        public void RecordEvent (Event eventName, string eventMessage) {

            // The event table is loaded on the first call, not in Startup.
            if (Constants.eventTable.Count == 0)
                Constants.LoadEventTypeAndID();

            int [] eventTypeAndID = Constants.eventTable[eventName];

            // Entries that are not exactly a type and ID pair are ignored.
            if (eventTypeAndID != null && eventTypeAndID.Length == 2) {
                RecordEvent (eventTypeAndID[0],
                             eventTypeAndID[1],
                             eventMessage);
            }
        }

        public void RecordEvent (int eventType) {
            // The int is cast to Event and looked up in the table, so it is not used as the type
            // directly.
            RecordEvent ((Event)eventType);
        }

        public void RecordEvent (int eventType, string eventMessage) {
            RecordEvent ((Event)eventType, eventMessage);
        }

        public void RecordEvent (int eventType, int eventID) {
            RecordEvent (eventType, eventID, String.Empty);
        }

        public void RecordEvent (int eventType, int eventID,
                                                        string eventMessage) {
            if (enableRecording) {
                
                // Type 2 is a flush request: the caller waits up to 1000 ms for the worker to
                // signal, then continues whether or not a signal came. The ID and message are not
                // stored for it.
                if (eventType == Constants.shutdownType) {
                    AutoResetEvent syncEvent = new AutoResetEvent (false);
                    DataPackage dataPackage = new DataPackage();
                    dataPackage.eventDateTime   = DateTime.Now;
                    dataPackage.eventType       = eventType;
                    dataPackage.syncEventHandle = syncEvent;
                    syncPackageQueue.Enqueue (dataPackage);
                    syncEvent.WaitOne (Constants.syncWaitLimit);
                }

                else {
                    DataPackage dataPackage = new DataPackage();
                    dataPackage.eventDateTime = DateTime.Now;
                    dataPackage.eventType     = eventType;
                    dataPackage.eventID       = eventID;

                    // Null is stored as an empty string, so the worker never receives a null
                    // message.
                    if (eventMessage == null)
                        dataPackage.eventMessage = String.Empty;

                    else
                        dataPackage.eventMessage = eventMessage;

                    syncPackageQueue.Enqueue (dataPackage);
                }
            }
        }

        public UERegistryValue VerifyUERegKey (int productID,
                                               string productVersion) {
            // Returns EnableUE for every input, so Startup enables recording unless it throws.
            return UERegistryValue.EnableUE;
        }
    }
}
