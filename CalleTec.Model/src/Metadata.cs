/*
 * Holds shared constants: two nine-byte sequences named as ATR values, and the registry location.
 * RegistryKeyPath equals ParentRegistryKeyPath plus RegistrySubKeyName and a trailing backslash,
 * the same path ConfigSettings writes to.
 */
namespace CalleTec.Model
{
    public static class Metadata
    {
        #region Constants
        public static readonly byte[] BRARIVELAtr = { 0x32, 0x33, 0x32, 0x43, 0x53, 0x43, 0x53, 0x33, 0x36 };
        public static readonly byte[] BRARIVELAdminAtr = { 0x32, 0x33, 0x32, 0x4D, 0x47, 0x4D, 0x54, 0x33, 0x36 };
        public const string ParentRegistryKeyPath = "HKEY_CURRENT_USER\\Software\\Example Vendor\\";
        public const string RegistrySubKeyName = "Go Smart";
        public const string RegistryKeyPath = "HKEY_CURRENT_USER\\Software\\Example Vendor\\Go Smart\\";
        #endregion
    }
}
