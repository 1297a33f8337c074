/*
 * Defines the data models the smartcard SDK passes around. An error pairs an error type with an
 * optional exception, and a generic result wrapper decides success only by whether an error is
 * present. Other types hold task progress, user identity and card-validation output. The QR
 * namespaces hold property bags for card data responses (a serial number plus primary, secondary
 * and third-party applets, each with XML and image data stores), key material and QR JSON values,
 * plus a QR-specific exception. Most types expose public setters with no validation;
 * CardDataResponse.isValid is the one method that inspects content.
 */
using System;
using System.Collections.Generic;

namespace OBMETRO.SmartcardSDK.Public
{
    ///<summary>Model for Smartcard SDK error</summary>
    public class SmartcardClientError
    {
        private SmartcardClientException exception;
        private SmartcardClientErrorType errorType;

        /// <summary>
        /// Leaves ErrorType at the enum default, its first member SDK_NOT_INITIALISED (value 0),
        /// and Exception null.
        /// </summary>
        public SmartcardClientError() { }


        ///<summary>An error for the Smartcard SDK</summary>
        ///<param name="errorType">The type of error</param>
        ///<param name="exception">The exception that occured</param>
        public SmartcardClientError(SmartcardClientErrorType errorType, SmartcardClientException exception = null)
        {
            this.ErrorType = errorType;
            this.Exception = exception;
        }

        ///<summary>An error for the Smartcard SDK</summary>
        ///<param name="errorType">The type of error</param>
        ///<param name="exceptionMessage">The exception message that occured</param>
        public SmartcardClientError(SmartcardClientErrorType errorType, string exceptionMessage)
        {
            this.ErrorType = errorType;
            // The message is wrapped in a new SmartcardClientException that has no inner
            // exception.
            this.Exception = new SmartcardClientException(exceptionMessage);
        }


        /// <summary>
        /// Can be set to null at any time; code reading an error must not assume an exception is
        /// attached.
        /// </summary>
        public SmartcardClientException Exception
        {
            get { return this.exception; }
            set { this.exception = value; }
        }

        public SmartcardClientErrorType ErrorType
        {
            get { return this.errorType; }
            set { this.errorType = value; }
        }

        /// <summary>
        /// Members take implicit values in declaration order from 0, for example
        /// SDK_NOT_INITIALISED is 0, READ_CARD_ERROR is 10, UNKNOWN_SCHEME is 19 and
        /// SDKMisconfigured is 21; inserting a member anywhere but the end shifts every later
        /// value.
        /// </summary>
        public enum SmartcardClientErrorType
        {
            // General errors
            SDK_NOT_INITIALISED,
            INTERNAL_ERROR,
            MISSING_OR_BAD_PARAMETERS,
            OFFLINE,
            PROXY_AUTH_REQUIRED,
            UNAUTHORISED,
            SERVER_ERROR,
            SERVER_TIMEOUT,
            SERVER_REJECTED,

            INIT_APP_VERSION_IS_OUT_OF_DATE,
            
            // ReadCard errors
            READ_CARD_ERROR, // fallback
            READ_CARD_UNKNOWN_CARD,
            READ_CARD_UNKNOWN_SCHEME,
            READ_CARD_NOT_SUPPORTED,
            READ_CARD_SCHEME_CONFIGURATION_ERROR,
            
            // QR Code errors
            QRCODE_UNKNOWN,
            QRCODE_UNKNOWN_SCHEME,
            QR_CODE_SCHEME_CONFIGURATION_ERROR,

            // UpdateSchemeConfig errors
            SCHEME_CONFIG_ERROR,
            UNKNOWN_SCHEME,

            // Named by the desktop program; added last so the numbers above keep their values.
            DeviceDisconnected,
            SDKMisconfigured
        }
    }

    /// <summary>Smartcard SDK exception</summary>
    public class SmartcardClientException:Exception
    {
        public SmartcardClientException(string message):base(message)
        { }

        public SmartcardClientException(string message, Exception innerException) : base(message, innerException)
        { }

        /// <summary>
        /// Only the inner exception comes from the caller; the message is taken from e.di with a
        /// fixed argument.
        /// </summary>
        public SmartcardClientException(Exception innerException) : base(e.di(1051572594), innerException)
        { }

    }

    /// <summary>Model for a Smartcard SDK result</summary>
    public class SmartcardClientResult<T>
    {
        private SmartcardClientError error;
        private T result;

        /// <summary>
        /// Error defaults to null, so a result built from a value alone counts as successful; both
        /// parts are stored only here, through the private setters.
        /// </summary>
        public SmartcardClientResult(T result, SmartcardClientError error = null)
        {
            this.setError(error);
            this.setResult(result);
        }

        public bool Success
        {
            // Success looks only at Error: a null or default Result with no error is still a
            // success, and a non-null Result alongside an error is a failure.
            get { return this.Error == null; }
        }

        public SmartcardClientError Error
        {
            get { return this.error; }
        }

        private void setError(SmartcardClientError error)
        {
            this.error = error;
        }

        public T Result
        {
            get { return this.result; }
        }

        private void setResult(T result)
        {
            this.result = result;
        }
    }

    /// <summary>
    /// Holds one free-text status string that can be replaced after construction.
    /// </summary>
    public class TaskProgress
    {
        private string status;

        public TaskProgress(string status)
        {
            this.Status = status;
        }


        public string Status
        {
            get
            {
                return this.status;
            }
            set
            {
                this.status = value;
            }
        }

    }


    /// <summary>
    /// Has no members beyond a parameterless constructor, so an instance carries no data.
    /// </summary>
    public class UpdateSchemeConfigResult
    {


        public UpdateSchemeConfigResult()
        { }
    }

    public class UserIdentity
    {
        private string userId;

        public UserIdentity()
        { }


        public string UserID
        {
            get
            {
                return this.userId;
            }
            set
            {
                this.userId = value;
            }
        }
    }

    /// <summary>
    /// Until a caller sets them, IsValid is false and every reference property is null; a
    /// validation failure is stored in CardValidationException rather than thrown.
    /// </summary>
    public class ValidateCardResult
    {
        private bool isValid;
        private byte[] cplc;
        /// <summary>
        /// A list of byte arrays, null until assigned; nothing here ties its entries to the CPLC or
        /// AID values.
        /// </summary>
        private List<byte[]> appletCheckSums;
        private string aid;
        private SmartcardClientException cardValidationException;

        public ValidateCardResult() { }


        public bool IsValid
        {
            get { return this.isValid; }
            set { this.isValid = value; }
        }


        public byte[] CPLC
        {
            get { return this.cplc; }
            set { this.cplc = value; }
        }

        public List<byte[]> AppletCheckSums
        {
            get { return this.appletCheckSums; }
            set { this.appletCheckSums = value; }
        }

        public string AID
        {
            get { return this.aid; }
            set { this.aid = value; }
        }

        public SmartcardClientException CardValidationException
        {
            get { return this.cardValidationException; }
            set { this.cardValidationException = value; }
        }
    }
}

namespace OBMETRO.SmartcardSDK.QR
{


    class CardDataApplet
    {
        private string _aid;
        private string _appletName;
        private string _appletLoadName;
        private List<CardDataDataStore> _xmlDataStores;
        private List<CardDataDataStore> _imageDataStores;

        /// <summary>
        /// Both store lists start empty rather than null, so a fresh applet survives null checks
        /// but still fails CardDataResponse.isValid until each list gets an entry.
        /// </summary>
        public CardDataApplet()
        {
            this.xmlDataStores = new List<CardDataDataStore>();
            this.imageDataStores = new List<CardDataDataStore>();
        }

        public string aid
        {
            get { return this._aid; }
            set { this._aid = value; }
        }

        public string appletName
        {
            get { return this._appletName; }
            set { this._appletName = value; }
        }

        public string appletLoadName
        {
            get { return this._appletLoadName; }
            set { this._appletLoadName = value; }
        }

        /// <summary>
        /// The setter accepts null, which is why isValid checks for null before it reads Count.
        /// </summary>
        public List<CardDataDataStore> xmlDataStores
        {
            get { return this._xmlDataStores; }
            set { this._xmlDataStores = value; }
        }

        public List<CardDataDataStore> imageDataStores
        {
            get { return this._imageDataStores; }
            set { this._imageDataStores = value; }
        }
    }

    /// <summary>
    /// Pairs an integer index with a string payload; nothing checks that indexes are unique or
    /// ordered.
    /// </summary>
    class CardDataDataStore
    {
        private int _index;
        private string _dataStore;

        public CardDataDataStore() { }

        public int index
        {
            get { return this._index; }
            set { this._index = value; }
        }


        public string dataStore
        {
            get { return this._dataStore; }
            set { this._dataStore = value; }
        }
    }

    /// <summary>
    /// Unlike CardDataApplet, the constructor creates no lists, so secondaryApplets and
    /// thirdPartyApplets stay null until set.
    /// </summary>
    class CardDataResponse
    {
        private string _serialNumber;
        private CardDataApplet _primaryApplet;
        private List<CardDataApplet> _secondaryApplets;
        private List<CardDataApplet> _thirdPartyApplets;
        private string _registeredToAppID;

        public CardDataResponse() { }

        public string serialNumber
        {
            get { return this._serialNumber; }
            set { this._serialNumber = value; }
        }

        public CardDataApplet primaryApplet
        {
            get { return this._primaryApplet; }
            set { this._primaryApplet = value; }
        }

        public List<CardDataApplet> secondaryApplets
        {
            get { return this._secondaryApplets; }
            set { this._secondaryApplets = value; }
        }

        public List<CardDataApplet> thirdPartyApplets
        {
            get { return this._thirdPartyApplets; }
            set { this._thirdPartyApplets = value; }
        }


        public string registeredToAppID
        {
            get { return this._registeredToAppID; }
            set { this._registeredToAppID = value; }
        }


        /// <summary>
        /// Only the primary applet is checked: it must exist and have at least one XML store and
        /// one image store. The serial number, registeredToAppID and the other applet lists are
        /// ignored. For example, a primary applet fresh from its constructor gives false because
        /// both lists are empty; adding one store to each list makes it true. The &amp;&amp; chain
        /// stops at the first failing test, so a null primaryApplet never has its lists read.
        /// </summary>
        public bool isValid()
        {
            return primaryApplet != null &&
                   primaryApplet.xmlDataStores != null && primaryApplet.xmlDataStores.Count > 0 &&
                   primaryApplet.imageDataStores != null && primaryApplet.imageDataStores.Count > 0;
        }
    }
}


namespace OBMETRO.SmartcardSDK.QR.Models
{
    using OBMETRO.SmartcardSDK.QR;

    class Key
    {
        private string name;
        private string keyType;
        private KeyData data;

        public Key() { }

        /// <summary>
        /// "ExponentModulus", "AESKeyEncrypted" or "AESKeyPayload"; falls back to the Type of its data.
        /// </summary>
        public string KeyType
        {
            // An explicitly set keyType takes precedence; only when it is null does the getter use
            // Data.Type, and the null-conditional yields null when Data is also null. For example,
            // with keyType unset and Data.Type "AESKeyPayload", KeyType returns "AESKeyPayload".
            get { return this.keyType ?? this.data?.Type; }
            set { this.keyType = value; }
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }


        public KeyData Data
        {
            get { return this.data; }
            set { this.data = value; }
        }
    }

    /// <summary>
    /// One class holds both a Modulus/Exponent pair and a Key/IV pair; nothing here enforces which
    /// of them are filled for a given Type.
    /// </summary>
    class KeyData
    {
        private string type;
        private string modulus;
        private string exponent;
        private string key;
        private string iv;

        public KeyData() { }

        public string Type
        {
            get { return this.type; }
            set { this.type = value; }
        }


        public string Modulus
        {
            get { return this.modulus; }
            set { this.modulus = value; }
        }


        public string Exponent
        {
            get { return this.exponent; }
            set { this.exponent = value; }
        }


        public string Key
        {
            get { return this.key; }
            set { this.key = value; }
        }
        public string IV
        {
            get { return this.iv; }
            set { this.iv = value; }
        }
    }

    /// <summary>
    /// Keys stays null until assigned, so callers must check for null before they iterate.
    /// </summary>
    class VirtualMetadata
    {
        private List<Key> keys;

        public VirtualMetadata() { }

        public List<Key> Keys
        {
            get { return this.keys; }
            set { this.keys = value; }
        }
    }
}


namespace OBMETRO.SmartcardSDK.QR
{
    /// <summary>
    /// Six string properties that are all null until set, with no parsing or validation in this
    /// class.
    /// </summary>
    class QRCodeJSONValues
    {
        private string _ts;
        private string _cs;
        private string _cn;
        private string _us;
        private string _st;
        private string _id;

        public QRCodeJSONValues() { }


        public string ts
        {
            get { return this._ts; }
            set { this._ts = value; }
        }
        public string cs
        {
            get { return this._cs; }
            set { this._cs = value; }
        }
        public string cn
        {
            get { return this._cn; }
            set { this._cn = value; }
        }
        public string us
        {
            get { return this._us; }
            set { this._us = value; }
        }
        public string st
        {
            get { return this._st; }
            set { this._st = value; }
        }
        public string id
        {
            get { return this._id; }
            set { this._id = value; }
        }
    }


    ///<summary>Model for QR process exceptions</summary>
    class QRFormatException:Public.SmartcardClientException
    {
        /// <summary>
        /// Both constructors pass the same e.di argument, so the plain and wrapping forms carry the
        /// same message; as a SmartcardClientException subclass, it is also caught by handlers for
        /// that base type.
        /// </summary>
        public QRFormatException() : base(e.di(1051572524))
        { }

        public QRFormatException(Exception innerException) : base(e.di(1051572524), innerException)
        { }
    }
}
