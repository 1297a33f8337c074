/*
 * Inserts the simulated card, connects a PC/SC reader to it in shared mode, and passes that one
 * reader to three SDK calls in turn. ValidateCard runs first, and GetValidatedCardData runs only
 * when it succeeds, taking its result. ReadCard with SYNC runs either way. Card data from either
 * path is printed through PrintCard, which gets the fields from the shared Fields helper.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using OBMETRO.SmartcardSDK.Public;
using PCSC;

namespace SmartcardSDKExample
{
    public static partial class Program
    {
        /// <summary>
        /// Card reads over the simulated PC/SC reader: puts the card of the simulated reader's card
        /// file in (SIMULATED_CARD_FILE, default stubs/PCSC/cards/card.json: member M1001's TRADES
        /// card), then ValidateCard, GetValidatedCardData and ReadCard with SYNC.
        /// </summary>
        private static async Task ReadSmartcard()
        {
            var card = SimulatedReader.Insert();
            var reader = new SCardReader(ContextFactory.Instance.Establish(SCardScope.System));
            // The result code of Connect is printed but not checked, so the SDK calls below run
            // whatever it returned.
            Console.WriteLine($"Card in {SimulatedReader.ReaderName}: ATR {Convert.ToHexString(card.Atr)}, connect {reader.Connect(SimulatedReader.ReaderName, SCardShareMode.Shared, SCardProtocol.Any)}");

            var validated = await SmartcardClient.ValidateCard(reader);
            Console.WriteLine($"ValidateCard: {Describe(validated)} valid {validated.Result?.IsValid}, applet {validated.Result?.AID}, CPLC {(validated.Result?.CPLC == null ? "" : Convert.ToHexString(validated.Result.CPLC))}, {validated.Result?.AppletCheckSums?.Count} applet checksums");
            // GetValidatedCardData needs the result of a successful validation, so it is skipped
            // when validation failed.
            if (validated.Success)
            {
                var data = await SmartcardClient.GetValidatedCardData(validated.Result);
                Console.WriteLine($"GetValidatedCardData: {Describe(data)}");
                PrintCard(data.Result?.CardData);
            }

            var read = await SmartcardClient.ReadCard(reader, SmartcardClient.SyncOptions.SYNC);
            Console.WriteLine($"ReadCard (SYNC): {Describe(read)} synced {read.Result?.CardSynced}");
            PrintCard(read.Result?.CardData);

            // Leave disconnects without resetting or ejecting the card, and the simulated card is
            // then removed.
            reader.Disconnect(SCardReaderDisposition.Leave);
            SimulatedReader.Remove();
        }

        private static void PrintCard(OBMETRO.SmartcardSDK.Public.Models.CardData card)
        {
            // Card is null whenever the call before it failed, because the callers pass
            // Result?.CardData.
            if (card == null)
                return;
            var fields = Fields(card);
            // The photo entry is printed only as its length, because Fields stores it as a Base64
            // string rather than readable text.
            Console.WriteLine($"  {card.Scheme.Identifier}: " + string.Join(", ", fields.Where(f => f.Key != "photo").Select(f => $"{f.Key} {f.Value}")) + $", photo {fields["photo"].Length} Base64 chars");
            foreach (var integration in card.Integrations)
                Console.WriteLine($"  integration {integration.Identifier}: {integration.DataBlocks.Count} data blocks");
        }
    }
}
