/*
 * Two reader kinds, Mobile and Desktop, with no other values.
 */
namespace OBMETRO.SmartcardSDK.Public
{
    public enum enumReaderType
    {
        Mobile,
        Desktop
    }
}
