/*
 * One recorded card swipe as returned in GetSwipesResponse: card serial, swipe type code, time,
 * reader and location names, coordinates, and the global scheme ID.
 */
using System;

namespace OBMETRO.HCE.ManagementService.Public.Models
{
    public class ClientSwipe
    {
        public string cardSerialNumber { get; set; }
        public string swipeTypeCode { get; set; }
        public DateTime swipeDateTime { get; set; }
        public string locationName { get; set; }
        public string readerName { get; set; }
        public double longitude { get; set; }
        public double latitude { get; set; }
        public string globalSchemeID { get; set; }
    }
}
