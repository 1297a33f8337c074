/*
 * Lists the fixed names of runtime config values. LocalStorage saves each value under the member's
 * name as text, in one row per key, and reads it back through typed getters.
 */
namespace OBMETRO.SmartcardSDK.Services.Storage
{
    //contains predefined runtime config key
    internal partial class LocalStorage
    {
        public enum ConfigKey
        {
            /// <summary>
            /// Renaming a member changes its stored name, so values saved under the old name are no
            /// longer found through the new one.
            /// </summary>
            APIKEY,
            APPIDENTIFIERNAME,
            APPVERSION,
            APPINSTANCEID,
            FRIENDLYNAME,
            DEVICEID,
            RSAKEY,
            RSAPUBLICKEY,

            RENDER_DELTATOKEN,
            RENDER_SCHEME_DELTATOKEN,
            RENDER_LASTUPDATEERROR,

            SCHEMES_DATELASTUPDATED,
            /// <summary>
            /// record last sync attempt
            /// </summary>
            LASTSYNC_ATTEMPTTIME,
            LASTSYNC_ERRORCODE,
            _SCHEME_SYNC_ERRORCODE,
            _SCHEME_SYNC_ERRORMSG,
            _INTEGRATION_SYNC_ERRORCODE,
            _INTEGRATION_SYNC_ERRORMSG,
            INTS_DATELASTUPDATED,
            LAST_SERVER_HELLO_TIME,
        }
    }
}
