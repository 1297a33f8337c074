/*
 * States an external service or connection can be in. Where present, the Description attribute
 * gives readable text with spaces; Offline, Online, ProxyNotAuthenticated, Pending and Overridden
 * have none, so a DescriptionAttribute lookup finds nothing for them.
 */
using System.ComponentModel;

namespace CalleTec.Model
{
    public enum ServiceStatus
    {
        [Description("Not Configured")]
        NotConfigured,
        [Description("Cannot Contact")]
        CannotContact,
        [Description("Connection Refused")]
        ConnectionRefused,
        Offline,
        Online,
        [Description("Proxy Not Useable")]
        ProxyNotUseable,
        ProxyNotAuthenticated,
        [Description("Offline Mode Enabled")]
        OfflineModeEnabled,
        [Description("None Available")]
        NoneAvailable,
        Pending,
        Overridden,
        [Description("Internet Disconnected")]
        InternetDisconnected
    }
}
