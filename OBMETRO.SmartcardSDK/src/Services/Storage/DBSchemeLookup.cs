/*
 * Holds an integer id and weight plus four strings in a mutable record whose properties read and
 * write private backing fields with no checks.
 */
namespace OBMETRO.SmartcardSDK.Services.Storage
{
    /// <summary>
    /// Has no access modifier, so it is internal to its assembly.
    /// </summary>
    class DBSchemeLookup
    {
        private int id;
        private string schemeIdentifier;
        private string hardwareTypeId;
        private string historicBytes;
        private int weight;
        private string resolver;
        /// <summary>
        /// Strings start null and integers zero until set.
        /// </summary>
        public DBSchemeLookup() { }

        public int Id { get => id; set => id = value; }
        public string SchemeIdentifier { get => schemeIdentifier; set => schemeIdentifier = value; }
        public string HardwareTypeId { get => hardwareTypeId; set => hardwareTypeId = value; }
        public string HistoricBytes { get => historicBytes; set => historicBytes = value; }
        public int Weight { get => weight; set => weight = value; }
        public string Resolver { get => resolver; set => resolver = value; }
    }
}
