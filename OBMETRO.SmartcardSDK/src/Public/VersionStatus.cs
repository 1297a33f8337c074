/*
 * Three version levels, from OK to a required upgrade.
 */
namespace OBMETRO.SmartcardSDK.Public
{
    public enum VersionStatus
    {
        OK,
        SHOULD_UPGRADE,
        MUST_UPGRADE
    }
}
