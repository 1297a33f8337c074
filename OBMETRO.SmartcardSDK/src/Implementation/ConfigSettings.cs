/*
 * Holds process-wide settings as mutable static fields behind public properties: the selected
 * environment, the management service URL and API version, a second service URL and API key, the
 * QR expiry, route paths and proxy details. SetEnvironment rewrites the environment, both URLs and
 * the API version together from one name, so values set directly before it can be overwritten. The
 * API key, expiry and proxy values change only through their setters.
 */
using System;

namespace OBMETRO.SmartcardSDK.Implementation
{
    class ConfigSettings
    {
        /// <summary>
        /// The field starts as RELEASE without any URL being filled in, so MS_URL stays empty until
        /// SetEnvironment or its setter runs.
        /// </summary>
        public static environmentType Environment = environmentType.RELEASE;
        public enum environmentType { LOCAL = 0, ALPHA = 1, BETA = 2, RELEASE = 3 }; // select environment

        static String msurl = String.Empty;
        public static String MS_URL
        {
            get { return msurl; }
            set { msurl = value; }
        }

        static String msapiversion = "v4";
        public static String MS_API_VERSION
        {
            get { return msapiversion; }
            set { msapiversion = value; }
        }

        static String dalradexurl = "https://api.cardservice.example";
        public static String DALRADEX_URL
        {
            get { return dalradexurl; }
            set { dalradexurl = value; }
        }

        static String dalradexapikey = "YOUR_API_KEY";
        public static String DALRADEX_APIKEY
        {
            get { return dalradexapikey; }
            set { dalradexapikey = value; }
        }

        /// <summary>
        /// The value is in seconds, and the default of 600 is ten minutes.
        /// </summary>
        static long qrExpirySecs = 600;
        public static long QR_EXPIRY_SECS
        {
            get { return qrExpirySecs; }
            set { qrExpirySecs = value; }
        }

        /// <summary>
        /// Management service routes, appended to MS_URL.
        /// </summary>
        public const String MS_HELLO_ROUTE = "/hello";
        public const String MS_APP_METADATA_ROUTE = "/apps/";
        public const String MS_APP_REGISTRATION_ROUTE = "/registration";
        public const String MS_SCHEMES_ROUTE = "/schemes";
        public const String MS_INTEGRATIONS_ROUTE = "/integrations";
        public const String MS_RENDER_DATA_ROUTE = "/renderdata";
        public const String MS_SYNC_CARD_ROUTE = "/smartcards/sync";
        /// <summary>
        /// The {0} placeholder has to be filled, for example with string.Format, before the route
        /// is used.
        /// </summary>
        public const String MS_PICC_DATA_ROUTE = "/smartcards/piccdata/{0}";
        public const String MS_PRE_COMPLETION_ROUTE = "/smartcards/precompletion";
        public const String MS_STATIC_QR_ROUTE = "/smartcards/staticqr";
        public const String MS_CARD_SEARCH_ROUTE = "/smartcards/search";
        public const String MS_CARD_INTEGRATION_SEARCH_ROUTE = "/smartcards/integrationsearch";

        /// <summary>
        /// The proxy settings default to empty strings, and the port is kept as text rather than as
        /// a number.
        /// </summary>
        static String proxyURL = String.Empty;
        public static String PROXYURL
        {
            get { return proxyURL; }
            set { proxyURL = value; }
        }

        static String proxyPort = String.Empty;
        public static String PROXYPORT
        {
            get { return proxyPort; }
            set { proxyPort = value; }
        }

        static String proxyUser = String.Empty;
        public static String PROXYUSER
        {
            get { return proxyUser; }
            set { proxyUser = value; }
        }

        static String proxyPassword = String.Empty;
        public static String PROXYPASSWORD
        {
            get { return proxyPassword; }
            set { proxyPassword = value; }
        }

        /// <summary>
        /// Matching ignores case and surrounding whitespace, so " Beta " selects BETA. Null, blank
        /// or "prod" select RELEASE. Any other value matches no branch and leaves every setting as
        /// it was.
        /// </summary>
        public static void SetEnvironment(String env)
        {
            if (String.IsNullOrWhiteSpace(env) || "prod".Equals(env.Trim().ToLower()))
            {
                ConfigSettings.Environment = environmentType.RELEASE;
                MS_URL = "{{VKR_API_HOST}}";
                MS_API_VERSION = "v4";
                DALRADEX_URL = "https://api.cardservice.example";
            }
            else if ("local".Equals(env.Trim().ToLower()))
            {
                ConfigSettings.Environment = environmentType.LOCAL;
                MS_URL = "http://localhost:5100";
                MS_API_VERSION = "v4";
                DALRADEX_URL = "http://dev-api.cardservice.example:8080";
            }
            else if ("alpha".Equals(env.Trim().ToLower()))
            {
                ConfigSettings.Environment = environmentType.ALPHA;
                MS_URL = "https://alpha-ms.cardservice.example";
                MS_API_VERSION = "v4";
                DALRADEX_URL = "http://dev-api.cardservice.example:8080";
            }
            else if ("beta".Equals(env.Trim().ToLower()))
            {
                // BETA shares its DALRADEX host with LOCAL and ALPHA but uses a different port.
                ConfigSettings.Environment = environmentType.BETA;
                MS_URL = "https://beta-ms.cardservice.example";
                MS_API_VERSION = "v4";
                DALRADEX_URL = "http://dev-api.cardservice.example:8081";
            }
        }
    }
}
