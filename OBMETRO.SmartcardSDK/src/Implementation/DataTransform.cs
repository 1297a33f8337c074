/*
 * Builds the CardData handed to SDK consumers from raw card blocks. Each block description in a
 * schema picks a byte array by its Index and stores it Base64-encoded, together with that index
 * and type. The scheme is transformed first, and then each integration in the optional dictionary
 * is handled the same way against its own block list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Iso7816;
using OBMETRO.SmartcardSDK.Models;
using OBMETRO.SmartcardSDK.Public;
using OBMETRO.SmartcardSDK.Public.Models;
using OBMETRO.SmartcardSDK.Services.Storage.Models;

namespace OBMETRO.SmartcardSDK.Implementation
{
    /**
     * Handles transformation of card data obtains from client side and provided to the application that a consuming the SDK.
     */
    class DataTransform
    {
        /// <summary>
        /// The data list, and each integration's list, must hold an element at every index its
        /// schema names, or the List indexer throws ArgumentOutOfRangeException; elements no schema
        /// names are ignored. When resolverId is given, it replaces the scheme's own identifier.
        /// </summary>
        public static CardData TransformCardData(DBSchemeInfo cardScheme, List<byte[]> data, Dictionary<DBIntegrationInfo, List<byte[]>> integrationData = null, string resolverId = null)
        {
            var cardData = new CardData
            {
                Integrations = new List<CardDataIntegration>(),
                Scheme = new CardDataScheme
                {
                    Identifier = resolverId ?? cardScheme.Identifier,
                    DataBlocks = new List<CardDataBlock>()
                }
            };

            foreach (var dataBlockInfo in cardScheme.DataSchema.DataBlocks)
            {
                // For example, Index 2 with data[2] = {0x01, 0x02} yields Data "AQI=".
                var block = new CardDataBlock
                {
                    Index = dataBlockInfo.Index,
                    Type = dataBlockInfo.Type,
                    Data = Convert.ToBase64String(data[dataBlockInfo.Index])
                };

                cardData.Scheme.DataBlocks.Add(block);
            }

            //================= Transform Integration Data ==========================
            if (integrationData != null)
            {
                CardDataIntegration cardDataIntegration;
                List<byte[]> integrationBlocks;
                CardDataBlock integrationBlock;
                // Integrations are emitted in the order the dictionary enumerates its keys.
                foreach (var integration in integrationData.Keys)
                {
                    cardDataIntegration = new CardDataIntegration()
                    {
                        Identifier = integration.Identifier,
                        DataBlocks = new List<CardDataBlock>(),
                    };

                    integrationBlocks = integrationData[integration];

                    // An integration without a DataSchema is left out of Integrations altogether,
                    // while one with a schema but no blocks is still added with an empty list.
                    if (integration.DataSchema != null)
                    {
                        foreach (var dataBlockInfo in integration.DataSchema.DataBlocks)
                        {
                            integrationBlock = new CardDataBlock
                            {
                                Index = dataBlockInfo.Index,
                                Type = dataBlockInfo.Type,
                                Data = Convert.ToBase64String(integrationBlocks[dataBlockInfo.Index])
                            };
                            cardDataIntegration.DataBlocks.Add(integrationBlock);
                        }
                        cardData.Integrations.Add(cardDataIntegration);
                    }
                }
            }
            return cardData;
        }
    }
}
