/*
 * Models a render resource stored in LiteDB, with [BsonId] making Id its document key, and exposes
 * it as an ICardRenderImage.
 */
using OBMETRO.CardRender.Interfaces;
using System;
using LiteDB;

namespace OBMETRO.SmartcardSDK.Services.Storage
{
    internal class DBRenderResource : ICardRenderImage
    {
        [BsonId]
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Data { get; set; }
    }
}
