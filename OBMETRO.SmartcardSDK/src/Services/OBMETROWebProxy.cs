/*
 * Routes every web request through the one URL in ProxyURL: GetProxy ignores the destination, and
 * IsBypassed returns false for any host.
 */
using System;
using System.Net;

namespace OBMETRO.SmartcardSDK.Services
{
    internal class OBMETROWebProxy : IWebProxy
    {
        public ICredentials Credentials { get; set; }

        public string ProxyURL { get; set; }


        public Uri GetProxy(Uri destination)
        {
            // The Uri constructor throws if ProxyURL is null or not a valid absolute URI.
            return new Uri(ProxyURL);
        }

        public bool IsBypassed(Uri host)
        {
            return false;
        }
    }
}
