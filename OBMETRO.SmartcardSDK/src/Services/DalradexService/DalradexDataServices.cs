/*
 * Wraps three server calls (card data lookup by read token, QR reader config and ping), each a
 * JSON POST to the configured base URL plus a Functions path. The API key and base URL go into
 * fields inherited from HTTPService, whose JsonPostAsync sends the request and returns the typed
 * response. Only the card data call sends a request body.
 */
using OBMETRO.SmartcardSDK.Implementation;
using OBMETRO.SmartcardSDK.Public;
using OBMETRO.SmartcardSDK.Services.DalradexService;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace OBMETRO.SmartcardSDK.Services.DalradexService
{
    internal class DalradexDataServices : HTTPService
    {
        public DalradexDataServices(string apiKey, Context ctx = null)
        {
            _apiKey = apiKey;
            _serverURL = OBMETRO.SmartcardSDK.Implementation.ConfigSettings.DALRADEX_URL;
        }

        internal async Task<GetCardDataFromReadTokenResponse> GetCardDataFromReadToken(GetCardDataFromReadTokenRequest request)
        {
            // The parts are joined by plain concatenation, so any separator must already be in one
            // of them.
            var ub = new UriBuilder(_serverURL + Functions.GET_CARD_DATA_FROM_READ_TOKEN);

            return await JsonPostAsync<GetCardDataFromReadTokenRequest, GetCardDataFromReadTokenResponse>(ub.Uri, request, false);
        }

        internal async Task<GetQRReaderConfigResponse> GetQRReaderConfigAsync()
        {
            var ub = new UriBuilder(_serverURL + Functions.GET_QRREADER_CONFIG);

            return await JsonPostAsync<GetQRReaderConfigResponse>(ub.Uri, false);
        }

        internal async Task<dynamic> Ping()
        {
            var ub = new UriBuilder(_serverURL + Functions.PING);

            return await JsonPostAsync<dynamic>(ub.Uri, false);
        }
    }
}
