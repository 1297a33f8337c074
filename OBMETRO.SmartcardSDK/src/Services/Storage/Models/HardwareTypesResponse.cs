/*
 * Holds a named list of DBHardwareType entries with a last-updated time. It has no BsonId; when
 * the entries are mapped, their Metadata and Atrs are not stored.
 */
using System;
using System.Collections.Generic;


namespace OBMETRO.SmartcardSDK.Services.Storage.Models
{
    class HardwareTypesResponse
    {

        private string _Name = null;
        private string _Identifier = null;
        private List<DBHardwareType> _HardwareTypes = null;
        /// <summary>
        /// DateTime.MinValue until it is set, so it compares as earlier than any real time.
        /// </summary>
        private DateTime _DateLastUpdated = DateTime.MinValue;


        public HardwareTypesResponse()
        {

        }

        public string Name { get => _Name; set => _Name = value; }
        public string Identifier { get => _Identifier; set => _Identifier = value; }
        public List<DBHardwareType> HardwareTypes { get => _HardwareTypes; set => _HardwareTypes = value; }
        public DateTime DateLastUpdated { get => _DateLastUpdated; set => _DateLastUpdated = value; }

    }

}
