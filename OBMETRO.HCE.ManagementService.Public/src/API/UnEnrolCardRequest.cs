/*
 * Unenrols several cards at once, each with its serial number and reason.
 */
using OBMETRO.HCE.ManagementService.Public.Models;
using System.Collections.Generic;

namespace OBMETRO.HCE.ManagementService.Public.API
{
    public class UnEnrolCardRequest
    {
        public List<CardToUnEnrol> CardsToUnEnrol { get; set; }
    }
}
