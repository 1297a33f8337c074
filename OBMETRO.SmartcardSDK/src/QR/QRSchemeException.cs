/*
 * Exception for QR scheme failures, built on SmartcardClientException with a fixed message from
 * get and an optional inner exception.
 */
using System;
using OBMETRO.SmartcardSDK.Public;
using static System.RuntimeFutureTokens;

namespace OBMETRO.SmartcardSDK.QR
{
    internal class QRSchemeException : SmartcardClientException
    {
        public QRSchemeException() : base(
  get(-1525165363))
        {
        }

        public QRSchemeException(Exception inner) : base(
  get(-1525165363), inner)
        {
        }
    }
}
