/*
 * Static helpers that count milliseconds since the Unix epoch and check internet connectivity on
 * Windows through wininet.dll.
 */
using System;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace OBMETRO.SmartcardSDK.Implementation
{
    class Utils
    {
        public static long CurrentTimeMillis
        {
            get
            {
                return (DateTime.UtcNow.Ticks - new DateTime(1970, 1, 1).Ticks) / TimeSpan.TicksPerMillisecond;
            }
        }
        
        /// <summary>
        /// The ticks are used as given, so a local-time DateTime yields a count shifted by the zone
        /// offset, which CurrentTimeMillis avoids by reading UtcNow.
        /// </summary>
        public static long TimeMillis(DateTime data)
        {
            return (data.Ticks - new DateTime(1970, 1, 1).Ticks) / TimeSpan.TicksPerMillisecond;
        }

        [DllImport("wininet.dll")]
        private extern static bool InternetGetConnectedState(out int Description, int ReservedValue);

        /// <summary>
        /// Only the returned flag is used and the description output is discarded. It depends on
        /// wininet.dll, so it runs only on Windows.
        /// </summary>
        public static bool IsInternetConnected()
        {
            int desc;
            return InternetGetConnectedState(out desc, 0);
        }
    }
    
}
