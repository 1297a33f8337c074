/*
 * Events that change a member's SkillSight data: memberships added or removed, qualifications
 * added, updated or removed, and certificates added or deleted.
 */
namespace OBMETRO.HCE.ManagementService.Public.Enumerations
{
    public enum enumSkillSightMemberDataChangedEvent
    {
        MembershipAdded,
        MembershipRemoved,
        QualificationAdded,
        QualificationUpdated,
        QualificationRemoved,
        QualificationCertificateAdded,
        QualificationCertificateDeleted
    }
}
