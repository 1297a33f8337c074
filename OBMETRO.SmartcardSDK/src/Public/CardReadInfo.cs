/*
 * Carries the details of one card swipe: a data tag, a reader name, a location name with latitude
 * and longitude, and an optional swipe time. Each property just stores and returns its backing
 * field, with no validation.
 */
using System;

namespace OBMETRO.SmartcardSDK.Public
{
    public class CardReadInfo
    {
        private string _DataTag;
        /// <summary>
        /// Coordinates are plain doubles with no range check. An unset one reads as 0, the same as
        /// a real 0.
        /// </summary>
        private double _Latitude;
        private string _LocationName;
        private double _Longitude;
        private string _ReaderName;
        /// <summary>
        /// Nullable, so an unset swipe time reads as null rather than DateTime.MinValue.
        /// </summary>
        private DateTime? _SwipeDateTime;
        /// <summary>
        /// Every field starts at its default: strings null, coordinates 0, time null.
        /// </summary>
        public CardReadInfo()
        {
        }

        public string DataTag
        {
            get
            {
                return _DataTag;
            }
            set
            {
                _DataTag = value;
            }
        }

        /// <summary>
        /// latitude value for swipe
        /// </summary>
        public double Latitude
        {
            get
            {
                return _Latitude;
            }
            set
            {
                _Latitude = value;
            }
        }

        /// <summary>
        /// location name for swipe
        /// </summary>
        public string LocationName
        {
            get
            {
                return _LocationName;
            }
            set
            {
                _LocationName = value;
            }
        }

        /// <summary>
        /// longitude value for swipe
        /// </summary>
        public double Longitude
        {
            get
            {
                return _Longitude;
            }
            set
            {
                _Longitude = value;
            }
        }

        /// <summary>
        /// name of reader
        /// </summary>
        public string ReaderName
        {
            get
            {
                return _ReaderName;
            }
            set
            {
                _ReaderName = value;
            }
        }

        /// <summary>
        /// date of swipe
        /// </summary>
        public DateTime? SwipeDateTime
        {
            get
            {
                return _SwipeDateTime;
            }
            set
            {
                _SwipeDateTime = value;
            }
        }
    }
}
