using System;

namespace OBMETRO.SmartcardSDK.Services.DalradexService
{
    /// <summary>
    /// Dalradex function paths, appended to DALRADEX_URL.
    /// </summary>
    internal class Functions
    {
        public const String GET_CARD_DATA_FROM_READ_TOKEN = "/GetCardDataFromReadToken";
        public const String GET_QRREADER_CONFIG = "/GetQRReaderConfig";
        public const String PING = "/Ping";
    }
}
