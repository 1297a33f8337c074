/*
 * Describes one applet by its AID, load name and applet name, with separate lists of image and XML
 * data stores; the constructor creates both lists empty so a new instance can take entries
 * straight away.
 */
using System.Collections.Generic;

namespace OBMETRO.SchemeMemberServiceAPI.Public.Models
{
    public class MemberCardDataApplet
    {
        public MemberCardDataApplet()
        {
            xmlDataStores = new List<MemberCardDataAppletDataStore>();
            imageDataStores = new List<MemberCardDataAppletDataStore>();
        }
        public string AID { get; set; }

        public string AppletLoadName { get; set; }

        public string AppletName { get; set; }

        public List<MemberCardDataAppletDataStore> imageDataStores { get; set; }

        public List<MemberCardDataAppletDataStore> xmlDataStores { get; set; }
    }
}
