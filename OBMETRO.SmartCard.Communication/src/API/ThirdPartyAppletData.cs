/*
 * Pairs a third-party applet's name with its list of XML strings.
 */
using System.Collections.Generic;

namespace OBMETRO.SmartCard.Communication.API
{
    public class ThirdPartyAppletData
    {
        public string AppletName;
        public List<string> XMLs;
    }
}
