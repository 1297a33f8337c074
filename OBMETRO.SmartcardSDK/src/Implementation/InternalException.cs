/*
 * Plain Exception subtype for failures inside the SDK, optionally wrapping a cause.
 */
using System;

namespace OBMETRO.SmartcardSDK.Implementation
{
    class InternalException : Exception
    {
        public InternalException(string message) : base(message) {}
        public InternalException(string message, Exception innerException) : base(message, innerException) {}
    }
}
