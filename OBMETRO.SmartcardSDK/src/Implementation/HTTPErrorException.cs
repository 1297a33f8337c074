/*
 * Exception for a failed HTTP call that keeps the status code and the response body and appends
 * both to its message.
 */
using System;
using System.Net;

namespace OBMETRO.SmartcardSDK.Implementation
{
    class HTTPErrorException : Exception
    {
        readonly HttpStatusCode? httpStatus;
        readonly string responseText;

        public HTTPErrorException(string message, HttpStatusCode httpStatus, string responseText) : base(message)
        {
            this.httpStatus = httpStatus;
            this.responseText = responseText;
        }

        public HttpStatusCode? HTTPStatus
        {
            get { return this.httpStatus; }
        }

        public string ResponseText
        {
            get { return this.responseText; }
        }

        /// <summary>
        /// The message is the base message, two spaces, then for example "Status [NotFound],
        /// ResponseBody [...]", because string.Format prints a defined status code by its enum
        /// name.
        /// </summary>
        public override string Message
        {
            get
            {
                return base.Message + string.Format("  Status [{0}], ResponseBody [{1}]", HTTPStatus, ResponseText);
            }
        }
    }
}
