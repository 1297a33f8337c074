/*
 * A process-wide static registry of supported applets, keyed by ID with their metadata, plus
 * scheme resolvers mapped to scheme IDs. Next to each dictionary sits a list that records its keys
 * in insertion order. Each add writes to both, and clearCache empties all four collections.
 */
using System;
using System.Collections.Generic;

namespace OBMETRO.SmartcardSDK.NFC
{
    static class JCOPSchemeLookups
    {

        private static Dictionary<string, Models.JCOPMetadata> supportedApplets = new Dictionary<string, Models.JCOPMetadata>();
        private static List<string> appletIDs = new List<string>();

        private static Dictionary<string, string> schemeResolvers = new Dictionary<string, string>();
        private static List<string> schemeResolverIDs = new List<string>();

        public static bool isSupportedApplet(string key)
        {
            return supportedApplets.ContainsKey(key);
        }

        public static void addApplet(String key, Models.JCOPMetadata metadata)
        {
            // Dictionary.Add throws on a duplicate key before the list is touched, so the list and
            // the dictionary keep the same keys.
            supportedApplets.Add(key, metadata);

            appletIDs.Add(key);

        }

        /// <summary>
        /// The live list is returned rather than a copy, so any change the caller makes alters the
        /// registry.
        /// </summary>
        public static List<string> getSupportedAppletIDs()
        {
            return appletIDs;
        }

        /// <summary>
        /// An unknown key gives null instead of throwing.
        /// </summary>
        public static Models.JCOPMetadata getAppletMetadata(string key)
        {
            Models.JCOPMetadata val = null;
            supportedApplets.TryGetValue(key, out val);
            return val;

        }


        /// <summary>
        /// The arguments are the scheme ID then its resolver; a duplicate resolver throws.
        /// </summary>
        public static void addSchemeResolver(String schemeID, string resolver)
        {
            // The resolver is the dictionary key and the scheme ID its value, the reverse of the
            // argument order.
            schemeResolvers.Add(resolver, schemeID);

            schemeResolverIDs.Add(resolver);
        }

        /// <summary>
        /// This also returns the live list, so it follows later adds and clearCache.
        /// </summary>
        public static List<string> getSchemeResolvers()
        {
            return schemeResolverIDs;
        }

        public static string getSchemeID(string resolver)
        {
            string val = null;
            schemeResolvers.TryGetValue(resolver, out val);
            return val;
        }

        internal static void clearCache()
        {
            supportedApplets.Clear();
            appletIDs.Clear();
            schemeResolvers.Clear();
            schemeResolverIDs.Clear();
        }
    }

    
}
