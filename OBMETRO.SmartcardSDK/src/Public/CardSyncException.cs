/*
 * Defines the exception for card sync failures, which adds an optional reason code to the base SDK
 * exception. All three constructors only pass the message and inner exception to the base, leaving
 * the code null until the property is set.
 */
using System;

namespace OBMETRO.SmartcardSDK.Public
{
    /// <summary>
    /// Represents an exception thrown in the event of an internal error in the SDK.
    /// </summary>
    /// <seealso cref="Exception" />
    public class CardSyncException : SmartcardClientException
    {
        private enumCardSyncErrorReasonCode? _CardSyncErrorCode;
        public CardSyncException(string message) : base(message)
        {
        }

        public CardSyncException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public CardSyncException(Exception innerException) : base(innerException)
        {
        }


        public enumCardSyncErrorReasonCode? CardSyncErrorCode
        {
            get
            {
                return _CardSyncErrorCode;
            }
            set
            {
                _CardSyncErrorCode = value;
            }
        }

        /// <summary>
        /// The values are fixed from 0 to 5, so stored or compared numbers stay the same even if
        /// entries are reordered.
        /// </summary>
        public enum enumCardSyncErrorReasonCode
        {
            UNKNOWN_CARD_TYPE = 0,
            UNKNOWN_CARD = 1,
            CARD_IN_WRONG_STATE = 2,
            UPSTREAM_DATA_UNAVAILABLE = 3,
            SERVICE_FAILURE = 4,
            SYNC_TIMED_OUT = 5
        }
    }
}
