/*
 * Stores the render elements for one scheme in a single LiteDB document keyed by SchemeId,
 * together with a delta token string.
 */
using System.Collections.Generic;

using LiteDB;

namespace OBMETRO.SmartcardSDK.Services.Storage.Models
{
    class DBSchemeRenderData
    {
        private string _SchemeId = null;
        private List<RenderElement> _Data = null;
        /// <summary>
        /// Stored as an opaque string next to the element list.
        /// </summary>
        private string _DeltaToken = null;


        public DBSchemeRenderData()
        {
        }

        [BsonId]
        public string SchemeId { get => _SchemeId; set => _SchemeId = value; }
        public List<RenderElement> Data { get => _Data; set => _Data = value; }
        public string DeltaToken { get => _DeltaToken; set => _DeltaToken = value; }
        
    }

}
