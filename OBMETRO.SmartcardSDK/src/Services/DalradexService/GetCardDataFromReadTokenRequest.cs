/*
 * Holds the details of one card read, which a later card-data lookup can refer to. A token GUID
 * and a payload GUID identify the read, and the other fields record when it happened, the swipe
 * type and method, the reader and location, a data tag, coordinates, an IV key and a no-card-data
 * flag. It has no logic of its own: callers build it with the empty constructor and then set each
 * property they need.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;


using OBMETRO.SmartcardSDK.Public;

using Newtonsoft.Json;

namespace OBMETRO.SmartcardSDK.Services.DalradexService
{
    class GetCardDataFromReadTokenRequest
    {

        /// <summary>
        /// The three channels a read can arrive through; the matching field is nullable so that
        /// "not given" is different from QRCODE, the zero member.
        /// </summary>
        public enum enumCardReadSwipeMethod
        {
            QRCODE,
            BLE,
            NFC
        }
        /// <summary>
        /// Guid.Empty until a caller sets it, and nothing here rejects the empty value.
        /// </summary>
        private Guid _CardReadToken = Guid.Empty;
        private Guid _PayloadUniqueID = Guid.Empty;
        /// <summary>
        /// Null means no read time was supplied; a value here is stored exactly as given, with no
        /// conversion to UTC.
        /// </summary>
        private DateTime? _CardReadDateTime = null;
        /// <summary>
        /// Not nullable, so an unset swipe type reads as default(enumSwipeType) and cannot be told
        /// apart from a deliberate choice of that value.
        /// </summary>
        private enumSwipeType _CardReadSwipeType;
        private enumCardReadSwipeMethod? _CardReadSwipeMethod = null;
        private string _ReaderName = null;
        private string _LocationName = null;
        private string _DataTag = null;
        /// <summary>
        /// Longitude and latitude both start at 0.0, so a request with no position looks the same
        /// as a real position of 0,0.
        /// </summary>
        private double _Longitude = 0.0;
        private double _Latitude = 0.0;
        private string _IVKey = null;
        /// <summary>
        /// Defaults to false unless a caller sets it.
        /// </summary>
        private bool _NoCardData = false;



        /// <summary>
        /// Leaves every field at its default; callers fill the request through the setters.
        /// </summary>
        public GetCardDataFromReadTokenRequest()
        {

        }




        public Guid CardReadToken
        {
            get => _CardReadToken;
            set => _CardReadToken = value;
        }
        public Guid PayloadUniqueID
        {
            get => _PayloadUniqueID;
            set => _PayloadUniqueID = value;
        }
        public DateTime? CardReadDateTime
        {
            get => _CardReadDateTime;
            set => _CardReadDateTime = value;
        }
        public enumSwipeType CardReadSwipeType
        {
            get => _CardReadSwipeType;
            set => _CardReadSwipeType = value;
        }
        public enumCardReadSwipeMethod? CardReadSwipeMethod
        {
            get => _CardReadSwipeMethod;
            set => _CardReadSwipeMethod = value;
        }
        public string ReaderName
        {
            get => _ReaderName;
            set => _ReaderName = value;
        }
        public string LocationName
        {
            get => _LocationName;
            set => _LocationName = value;
        }
        public string DataTag
        {
            get => _DataTag;
            set => _DataTag = value;
        }
        public double Longitude
        {
            get => _Longitude;
            set => _Longitude = value;
        }
        public double Latitude
        {
            get => _Latitude;
            set => _Latitude = value;
        }
        public string IVKey
        {
            get => _IVKey;
            set => _IVKey = value;
        }
        public bool NoCardData
        {
            get => _NoCardData;
            set => _NoCardData = value;
        }
    }

}
