/*
 * Holds a QR reader configuration reply: the server's UTC time and a threshold in seconds. If
 * these are never set, they keep DateTime.MinValue and 0.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using OBMETRO.SmartcardSDK.Public;

namespace OBMETRO.SmartcardSDK.Services.DalradexService
{
    class GetQRReaderConfigResponse
    {
        private DateTime _ServerDateTimeUTC = DateTime.MinValue;
        private long _TimeWarningThresholdSeconds = 0;


        public GetQRReaderConfigResponse()
        {
        }

        public DateTime ServerDateTimeUTC
        {
            get => _ServerDateTimeUTC;
            set => _ServerDateTimeUTC = value;
        }

        /// <summary>
        /// The value is a count of seconds held as a long.
        /// </summary>
        public long TimeWarningThresholdSeconds
        {
            get => _TimeWarningThresholdSeconds;
            set => _TimeWarningThresholdSeconds = value;
        }
    }

}
