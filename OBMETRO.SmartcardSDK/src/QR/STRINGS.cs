/*
 * STRINGS holds text constants for the QR processor and one formatting method. Each constant is
 * built with nameof, so its value is exactly its own identifier, and renaming a constant changes
 * the text its callers get. The method builds its result from its own name and its two arguments,
 * which makes every returned string show which entry produced it.
 */
namespace OBMETRO.SmartcardSDK.QR
{
    /// <summary>
    /// Stands in for the hidden string table of the QR processor: each entry returns its own key as text.
    /// </summary>
    internal static class STRINGS
    {
        /// <summary>
        /// Because the value comes from nameof, it is a compile-time constant that can be used in
        /// switch cases and attributes, and it always matches the identifier.
        /// </summary>
        public const string STR_04bf15761a35fe353e91e3672a5b6be8 = nameof(STR_04bf15761a35fe353e91e3672a5b6be8);
        public const string STR_063601ad3a18f917550ce04b52cdc5c9 = nameof(STR_063601ad3a18f917550ce04b52cdc5c9);
        public const string STR_0a8920bbb083a06e7d9ee6b448436bec = nameof(STR_0a8920bbb083a06e7d9ee6b448436bec);
        public const string STR_14b2b42bf1403388e950ebd09142322e = nameof(STR_14b2b42bf1403388e950ebd09142322e);
        public const string STR_1ee0d5d9fc7911448d94a73d7794bbf2 = nameof(STR_1ee0d5d9fc7911448d94a73d7794bbf2);
        public const string STR_20dfbe1031565dfcd80b951e4f43b14c = nameof(STR_20dfbe1031565dfcd80b951e4f43b14c);
        public const string STR_360ff231978f71e6af796d0c0926f6ca = nameof(STR_360ff231978f71e6af796d0c0926f6ca);
        public const string STR_4b29f29d55832e6bd0a0b894f56b4311 = nameof(STR_4b29f29d55832e6bd0a0b894f56b4311);
        public const string STR_4bbba013847e9f32f08f259f3173766a = nameof(STR_4bbba013847e9f32f08f259f3173766a);
        public const string STR_5a36cda08fd0528b4cbaf8debd8114db = nameof(STR_5a36cda08fd0528b4cbaf8debd8114db);
        public const string STR_733ba0a51130444fcc9bd514b8a53e37 = nameof(STR_733ba0a51130444fcc9bd514b8a53e37);
        public const string STR_73fee310b896d1d96128ffd7fe831bbd = nameof(STR_73fee310b896d1d96128ffd7fe831bbd);
        public const string STR_76ee32e7885b79f630cef5ff75c30542 = nameof(STR_76ee32e7885b79f630cef5ff75c30542);
        public const string STR_82e5043b104d6f08ce72e0fe5adb8df1 = nameof(STR_82e5043b104d6f08ce72e0fe5adb8df1);
        public const string STR_8c44e211830ae191334089dedeca5388 = nameof(STR_8c44e211830ae191334089dedeca5388);
        public const string STR_9cd4e4b7a9bb608b06f606ab195e4eb0 = nameof(STR_9cd4e4b7a9bb608b06f606ab195e4eb0);
        public const string STR_a25f54e9ea69ab0aa53db2f33c68e218 = nameof(STR_a25f54e9ea69ab0aa53db2f33c68e218);
        public const string STR_a4e2d67ffb98d8f7e5c63fd90558d7bd = nameof(STR_a4e2d67ffb98d8f7e5c63fd90558d7bd);
        public const string STR_b6f49e9c9aeb42d3d93df0028c3ebb88 = nameof(STR_b6f49e9c9aeb42d3d93df0028c3ebb88);
        public const string STR_b9ee66f9b07983b69d690f5c6777dd09 = nameof(STR_b9ee66f9b07983b69d690f5c6777dd09);
        public const string STR_d363586a114002add0c5c87ce86cd28c = nameof(STR_d363586a114002add0c5c87ce86cd28c);
        public const string STR_d760f33a0ad343df4c1a3b28f3b532e4 = nameof(STR_d760f33a0ad343df4c1a3b28f3b532e4);
        public const string STR_d8c86ab54206bed90de2c636a307d3b3 = nameof(STR_d8c86ab54206bed90de2c636a307d3b3);

        /// <summary>
        /// The result is the method's own name, then arg0, then arg1, each separated by a single
        /// space: arguments "a" and "b" give the name followed by " a b".
        /// </summary>
        public static string resorStr_b8c46711dba60d0c30f9cb5a8680d01b_4(string arg0, string arg1)
        {
            // string.Join treats a null argument as empty, so a null arg0 leaves two spaces
            // between the name and arg1 instead of throwing.
            return string.Join(" ", nameof(resorStr_b8c46711dba60d0c30f9cb5a8680d01b_4), arg0, arg1);
        }
    }
}
