// Stand-in for the SCP02 secure channel setup of the outside GlobalPlatform library the SDK
// uses: option i=15 (three keys, explicit initiation, C-MAC on the modified APDU, encrypted ICV).
using System;
using System.Linq;
using System.Security.Cryptography;
using GlobalPlatform.NET.Crypto;
using GlobalPlatform.NET.SCP02.Interfaces;
using GlobalPlatform.NET.SCP02.Reference;

namespace GlobalPlatform.NET.SCP02
{
    public class Scp02SecureChannelSetup
    {
        private SecurityLevel securityLevel;
        private byte[] encryptionKey;
        private byte[] macKey;
        private byte[] dataEncryptionKey;
        private byte[] hostChallenge;
        private byte[] initializeUpdateResponse;

        public Scp02SecureChannelSetup Option15()
        {
            return this;
        }

        public Scp02SecureChannelSetup ChangeSecurityLevelTo(SecurityLevel securityLevel)
        {
            this.securityLevel = securityLevel;
            return this;
        }

        public Scp02SecureChannelSetup UsingEncryptionKey(byte[] key)
        {
            encryptionKey = key;
            return this;
        }

        public Scp02SecureChannelSetup AndMacKey(byte[] key)
        {
            macKey = key;
            return this;
        }

        /// <summary>
        /// Taken for completeness of the key set; no command the SDK sends uses the data encryption key.
        /// </summary>
        public Scp02SecureChannelSetup AndDataEncryptionKey(byte[] key)
        {
            dataEncryptionKey = key;
            return this;
        }

        public Scp02SecureChannelSetup WithHostChallenge(byte[] hostChallenge)
        {
            this.hostChallenge = hostChallenge;
            return this;
        }

        /// <summary>
        /// The INITIALIZE UPDATE answer: diversification data (10), key information (2), sequence
        /// counter (2), card challenge (6), card cryptogram (8); the status word after it is ignored.
        /// </summary>
        public Scp02SecureChannelSetup AndInitializeUpdateResponse(byte[] response)
        {
            initializeUpdateResponse = response;
            return this;
        }

        /// <summary>
        /// Derives the S-ENC and C-MAC session keys, checks the card cryptogram and computes the host
        /// cryptogram. Throws a CryptographicException when the card cryptogram does not match.
        /// </summary>
        public IScp02SecureChannelSession Establish()
        {
            byte[] sequenceCounter = initializeUpdateResponse.Skip(12).Take(2).ToArray();
            byte[] cardChallenge = initializeUpdateResponse.Skip(14).Take(6).ToArray();
            byte[] cardCryptogram = initializeUpdateResponse.Skip(20).Take(8).ToArray();

            byte[] sessionEncKey = Scp02Cryptography.DeriveSessionKey(encryptionKey, 0x82, sequenceCounter);
            byte[] sessionMacKey = Scp02Cryptography.DeriveSessionKey(macKey, 0x01, sequenceCounter);

            byte[] expected = Scp02Cryptography.FullTripleDesMac(sessionEncKey, hostChallenge.Concat(sequenceCounter).Concat(cardChallenge).ToArray());
            if (!expected.SequenceEqual(cardCryptogram))
            {
                throw new CryptographicException("SCP02: the card cryptogram does not match the keys and challenges");
            }
            byte[] hostCryptogram = Scp02Cryptography.FullTripleDesMac(sessionEncKey, sequenceCounter.Concat(cardChallenge).Concat(hostChallenge).ToArray());
            return new Scp02SecureChannelSession(securityLevel, sessionMacKey, hostCryptogram);
        }
    }
}
