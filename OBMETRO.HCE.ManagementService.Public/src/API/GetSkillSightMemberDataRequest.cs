/*
 * Request type with no properties, so it serialises as an empty object.
 */
namespace OBMETRO.HCE.ManagementService.Public.API
{
    public class GetSkillSightMemberDataRequest
    {
    }
}
