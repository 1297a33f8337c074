
/*
 * Pairs a string of historic bytes with an integer weight; a new instance has null and 0.
 */
using LiteDB;

namespace OBMETRO.SmartcardSDK.Services.Storage.Models
{
    class Atr
    {
        private string _HistoricBytes = null;
        private int _Weight = 0;


        public Atr()
        {
        }

        public string HistoricBytes { get => _HistoricBytes; set => _HistoricBytes = value; }
        public int Weight { get => _Weight; set => _Weight = value; }
    }

}
