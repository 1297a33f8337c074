/*
 * Base for service classes that exchange JSON with a server over HTTP. Subclasses fill the
 * protected key, URL, version and app id fields. GetHttpClient lazily builds one HttpClient per
 * instance, which is either compressing or proxied according to ConfigSettings, and each request
 * helper sends through it. A response without a success status becomes an HTTPErrorException
 * carrying the status code and whatever body could be read.
 */
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Extensions.Compression.Client;
using System.Net.Http.Extensions.Compression.Core.Compressors;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using OBMETRO.SmartcardSDK.Implementation;
using static System.RuntimeFutureTokens;

namespace OBMETRO.SmartcardSDK.Services
{
    internal abstract class HTTPService
    {
        /// <summary>
        /// Set by subclasses: SetHeaders prefers _appId over _apiKey, and _apiVersion is read only
        /// when the client is first built.
        /// </summary>
        protected string _apiKey;
        protected string _serverURL;
        protected string _apiVersion;
        protected string _appId;

        /// <summary>
        /// Created on the first GetHttpClient call and reused for every later request, so its
        /// default headers carry over between calls.
        /// </summary>
        private HttpClient _httpClient;

        protected HttpClient GetHttpClient(bool noAuth = false)
        {
            // On the cached path only the Authorization header is revisited; the version header,
            // timeout and handler stay as they were at creation.
            if (_httpClient != null)
            {
                SetHeaders(noAuth);
                return _httpClient;
            }

            // A null or empty PROXYURL selects a direct client with the gzip and deflate
            // compression handler; otherwise requests go through the proxy without that handler.
            if (string.IsNullOrEmpty(ConfigSettings.PROXYURL))
            {
                ClientCompressionHandler compressionHandler = new ClientCompressionHandler(new GZipCompressor(), new DeflateCompressor());
                _httpClient = new HttpClient(compressionHandler);
                _httpClient.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue(get(-1525167293)));
                _httpClient.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue(get(-1525167250)));
            }
            else
            {
                var handler = new HttpClientHandler() { };
                string uri = ConfigSettings.PROXYURL;

                // The separator from get and the port are appended only when PROXYPORT is set;
                // otherwise PROXYURL is used whole.
                if (!string.IsNullOrEmpty(ConfigSettings.PROXYPORT))
                {
                    uri += get(-1525167268) + ConfigSettings.PROXYPORT;
                }

                var proxyCredentials = new NetworkCredential(ConfigSettings.PROXYUSER, ConfigSettings.PROXYPASSWORD);
                var proxy = new OBMETROWebProxy
                {
                    ProxyURL = uri,
                    Credentials = proxyCredentials,
                };

                handler.PreAuthenticate = true;
                handler.UseDefaultCredentials = false;
                handler.UseProxy = true;
                handler.Proxy = proxy;
                _httpClient = new HttpClient(handler);
            }

            // Added once, at creation; a null _apiVersion leaves this header off for the client's
            // whole lifetime.
            if (_apiVersion != null)
            {
                _httpClient.DefaultRequestHeaders.Add(get(-1525167260), _apiVersion);
            }
            //Set default timeout 300 seconds.
            _httpClient.Timeout = new TimeSpan(300 * TimeSpan.TicksPerSecond);

            SetHeaders(noAuth);
            return _httpClient;
        }

        /// <summary>
        /// With noAuth false, an app id selects one scheme and otherwise an API key another; when
        /// both are null or noAuth is true, any Authorization header already set stays rather than
        /// being cleared.
        /// </summary>
        private void SetHeaders(bool noAuth)
        {
            if (!noAuth)
            {
                if (_appId != null)
                {
                    _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(get(-1525167210),
                        _appId);
                }
                else if (_apiKey != null)
                {
                    _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(get(-1525167232),
                        _apiKey);
                }
            }
        }

        /// <summary>
        /// Sends a null body typed as object through the two-type overload.
        /// </summary>
        protected async Task<TResponse> JsonPostAsync<TResponse>(Uri address, bool noAuth = false)
        {
            return await JsonPostAsync<object, TResponse>(address, null, noAuth);
        }

        protected async Task<TResponse> JsonPostAsync<TRequest, TResponse>(Uri address, TRequest request, bool noAuth = false)
        {
            // PostAsJsonAsync serializes the request as JSON; a success status is read back as
            // TResponse, and any other status throws with the address in the message.
            var response = await GetHttpClient(noAuth).PostAsJsonAsync(address, request);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<TResponse>();
            }
            else
            {
                string responseString = await GetResponseString(response);
                throw new HTTPErrorException(String.Format(get(-1525166393) , address.ToString()), response.StatusCode, responseString);
            }
        }

        protected async Task<TResponse> GetAsync<TResponse>(Uri address)
        {
            var response = await GetHttpClient().GetAsync(address);
            if (response.IsSuccessStatusCode)
            {
                TResponse responseObject;

                // Strings are read raw rather than passed to ReadAsAsync's formatter; ChangeType
                // only restates the type for the generic return.
                if (typeof(TResponse) == typeof(string))
                {
                    responseObject = (TResponse)Convert.ChangeType(await response.Content.ReadAsStringAsync(),
                        typeof(TResponse));
                }
                else
                {
                    responseObject = await response.Content.ReadAsAsync<TResponse>();
                }

                return responseObject;
            }
            else
            {
                string responseString = await GetResponseString(response);
                throw new HTTPErrorException(String.Format(get(-1525166401), address.ToString(), response.StatusCode), response.StatusCode, responseString);
            }
        }

        /// <summary>
        /// On success no body is read; only a failure is inspected.
        /// </summary>
        protected async Task JsonPutAsync<TRequest>(Uri address, TRequest request, bool noAuth = false)
        {
            var response = await GetHttpClient(noAuth).PutAsJsonAsync(address, request);
            if (!response.IsSuccessStatusCode)
            {
                throw new HTTPErrorException(String.Format(get(-1525166448) , address.ToString()), response.StatusCode, await GetResponseString(response));
            }
        }

        /// <summary>
        /// Yields null when there is no content or reading throws, so the error paths always reach
        /// their HTTPErrorException.
        /// </summary>
        private async Task<string> GetResponseString(HttpResponseMessage response)
        {
            string responseString = null;
            try
            {
                if (response.Content != null)
                {
                    responseString = await response.Content.ReadAsStringAsync();
                }
            }
            catch (Exception)
            {
                //Do nothing if there's an exception trying to read response.
            }

            return responseString;
        }
    }
}
