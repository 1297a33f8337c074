/*
 * Describes one data block by an integer index, an integer size and a type name string; index and
 * size start at 0.
 */
using System;


namespace OBMETRO.SmartcardSDK.Services.Storage.Models
{
    class DataBlockInfo
    {
        private int _Index = 0;
        private int _Size = 0;
        private string _Type = null;


        public DataBlockInfo()
        {

        }

        public int Index { get => _Index; set => _Index = value; }
        public int Size { get => _Size; set => _Size = value; }
        public string Type { get => _Type; set => _Type = value; }

    }

}
