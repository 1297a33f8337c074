/*
 * Describes one card by serial number as one primary applet plus secondary and third-party applet
 * lists; the constructor creates both lists empty, while PrimaryApplet starts as null.
 */
using System.Collections.Generic;

namespace OBMETRO.SchemeMemberServiceAPI.Public.Models
{
    public class MemberCardData
    {
        public MemberCardData()
        {
            SecondaryApplets = new List<MemberCardDataApplet>();
            ThirdPartyApplets = new List<MemberCardDataApplet>();
        }

        public string SerialNumber { get; set; }

        public MemberCardDataApplet PrimaryApplet { get; set; }

        public List<MemberCardDataApplet> SecondaryApplets { get; set; }

        public List<MemberCardDataApplet> ThirdPartyApplets { get; set; }
    }
}
