using System;
using System.Threading;

namespace UserExperience
{
    /**
     * The DataPackage stores the message information that is passed into the
     * User Experience Library.
     */
    class DataPackage
    {
        /**
         * Users may optionally call Flash(), which will cause the UE Library to
         * transmit all collected messages that have been previously queued. When
         * the logging library receives a message to be logged, it optionally
         * signals this event handle so the transmitter can take action
         * accordingly.
         */
        public AutoResetEvent syncEventHandle = null;

        /**
         * The eventDateTime, eventID and eventMessage are only defined for the
         * REQUEST messages.
         */
        public DateTime eventDateTime;
        /// <summary>
        /// The value 1 marks the startup event and 2 marks a flush request; only other values carry
        /// an ID and message.
        /// </summary>
        public int      eventType;
        public int      eventID;
        /// <summary>
        /// Never null once queued, because RecordEvent stores a null message as an empty string.
        /// </summary>
        public string   eventMessage = String.Empty;
    }
}
