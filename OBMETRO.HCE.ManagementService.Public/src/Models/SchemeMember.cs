namespace OBMETRO.HCE.ManagementService.Public.Models
{
    /// <summary>
    /// Has no string converter, so it is sent as a number. Inserting a member before BRARIVELNumber
    /// would change its value.
    /// </summary>
    public enum enumSkillSightCardScheme
    {
        BRARIVELNumber
    }

    /// <summary>
    /// Identifies a member affected by a data change notification.
    /// </summary>
    public class SchemeMember
    {
        public enumSkillSightCardScheme? Scheme { get; set; }
        public string CardNumber { get; set; }
    }
}
