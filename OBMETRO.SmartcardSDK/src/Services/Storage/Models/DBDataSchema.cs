/*
 * Wraps the list of data block descriptions; the list is null, not empty, until it is assigned.
 */
using System.Collections.Generic;


namespace OBMETRO.SmartcardSDK.Services.Storage.Models
{
    class DBDataSchema
    {
        private List<DataBlockInfo> _DataBlocks = null;


        public DBDataSchema()
        {

        }


        public List<DataBlockInfo> DataBlocks { get => _DataBlocks; set => _DataBlocks = value; }

    }

}
