/*
 * Card schemes named by V1 requests; SchemeConfig writes them by name.
 */
namespace OBMETRO.HCE.ManagementService.Public.Enumerations
{
    public enum enumCardScheme
    {
        BRARIVEL,
        OpenDoors,
        PremierLeague
    }
}
