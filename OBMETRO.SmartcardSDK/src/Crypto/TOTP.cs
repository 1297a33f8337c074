using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Security.Cryptography;

namespace OBMETRO.SmartcardSDK.Crypto
{
    /// <summary>
    ///     Time based one time password.
    /// </summary>
    public sealed class TOTP
    {
        /// <summary>
        /// Counters count whole duration steps since this UTC epoch, so every caller must pass UTC
        /// time.
        /// </summary>
        static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        static readonly Encoding modifierEncoding = new ASCIIEncoding();

        readonly int length;
        readonly TimeSpan duration;

        /// <summary>
        /// Length is the number of decimal digits in a code; duration is the step size in seconds.
        /// </summary>
        public TOTP(int length, int duration = 30)
        {
            this.length = length;
            this.duration = TimeSpan.FromSeconds(duration);
        }

        /// <summary>
        /// Integer division floors to the step start, e.g. 95 seconds past the epoch with a 30
        /// second step gives counter 3.
        /// </summary>
        ulong GetCounter(DateTime now)
        {
            var epoch = now - TOTP.epoch;
            var steps = epoch.Ticks / duration.Ticks;
            return (ulong)steps;
        }

        /// <summary>
        /// Uses this instance's step duration, so generator and validator must agree on length and
        /// duration.
        /// </summary>
        public int Generate(byte[] securityToken, DateTime currentTimeUTC, string modifier = null)
        {
            if (securityToken == null)
            {
                throw new ArgumentNullException("securityToken is not set");
            }

            using (var hmac = new HMACSHA1(securityToken)) {
                var counter = GetCounter(currentTimeUTC);
                return Generate(hmac, counter, modifier);
            }
        }

        /// <summary>
        /// Validate a token with a specific number of time steps (30s per step).
        /// </summary>
        /// <param name="code">The code you want to validate.</param>
        /// <param name="securityToken">Your secret key.</param>
        /// <param name="timeSteps">Number of time steps to either side of the current one.</param>
        /// <param name="currentTimeUTC">The current UTC time.</param>
        /// <param name="channel">The optional communication channel for this token.</param>
        /// <returns>If the code is valid according to the secret token.</returns>
        public bool Validate(int code, byte[] securityToken, int timeSteps, DateTime currentTimeUTC, string channel = null)
        {
            if (securityToken == null)
            {
                throw new ArgumentNullException("securityToken is not set");
            }

            // One HMAC instance is reused for every candidate counter in the window.
            using (var hmac = new HMACSHA1(securityToken))
            {
                long min = -timeSteps;
                long max = timeSteps;

                // These counters represent just a slight adjustment on either
                // side of the current time, We'd test codes that are a minute or two
                // out to account for clock skew or very generous network delay.
                for (long i = min; i <= max; i++) {
                    // A negative offset wraps through the unsigned cast and addition, which lands
                    // back on the earlier counter.
                    var counter = GetCounter(currentTimeUTC) + (ulong)i;
                    // The channel must match the modifier used when generating, or no step in the
                    // window will match.
                    if (Generate(hmac, counter, channel) == code)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Append the modifier encoded in ASCII (with no line terminator) to
        /// the security token and return the byte array.
        /// </summary>
        /// <param name="securityToken">Secret key.</param>
        /// <param name="modifier">Channel modifier</param>
        /// <returns>The concatenated byte arrays.</returns>
        static byte[] ConcatModifier(byte[] securityToken, string modifier)
        {
            if (string.IsNullOrEmpty(modifier))
            {
                return securityToken;
            }

            var extraBits = modifierEncoding.GetBytes(modifier);
            var bits = securityToken.Concat(extraBits);

            return bits.ToArray();
        }

        /// <summary>
        /// Generate a TOTP value.
        /// </summary>
        /// <param name="hashAlgorithm">The crypto hash algorithm.</param>
        /// <param name="counter">The current, synced counter.</param>
        /// <param name="modifier">An optional modifier for the channel (e.g. financial).</param>
        /// <returns>The TOTP value.</returns>
        int Generate(HashAlgorithm hashAlgorithm, ulong counter, string modifier = null)
        {
            // The counter is written as eight big-endian bytes regardless of host byte order.
            var counterBits = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((long)counter));
            var hash = hashAlgorithm.ComputeHash(ConcatModifier(counterBits, modifier));

            // The low nibble of the last hash byte picks an offset from 0 to 15, so four bytes
            // from it always fit in a 20 byte SHA-1 hash.
            int start = hash[hash.Length - 1] & 0xF;
            // Masking the top bit keeps the 31-bit value non-negative before the modulo, e.g.
            // length 6 keeps the last six digits.
            int otp = (

                // First byte, mask the most significant bit
                ((hash[start + 0] & 0x7f) << 24)                     |

                // Reset of the bytes are normal
                ((hash[start + 1] & 0xff) << 16)                     | 
                ((hash[start + 2] & 0xff) << 8)                      | 
                ((hash[start + 3] & 0xff) << 0)
            ) % (int)Math.Pow(10, this.length);

            return otp;
        }
    }
}
