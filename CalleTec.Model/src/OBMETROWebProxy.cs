/*
 * Routes every request through one fixed proxy: GetProxy ignores the destination and returns
 * ProxyURL as a Uri, and IsBypassed returns false for every host. A null or malformed ProxyURL
 * makes GetProxy throw from the Uri constructor.
 */
using System;
using System.Net;

namespace CalleTec.Model
{
    public class OBMETROWebProxy : IWebProxy
    {
        #region Properties
        public ICredentials Credentials
        {
            get { return credentials; }
            set { credentials = value; }
        }

        public string ProxyURL
        {
            get { return proxyURL; }
            set { proxyURL = value; }
        }

        #endregion

        public Uri GetProxy(Uri destination)
        {
            return new Uri(ProxyURL);
        }

        public bool IsBypassed(Uri host)
        {
            return false;
        }

        #region Backing Fields
        private ICredentials credentials;
        private string proxyURL;
        #endregion
    }
}
