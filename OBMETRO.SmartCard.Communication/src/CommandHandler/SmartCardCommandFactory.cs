/*
 * Builds the APDU commands sent to the card. Each method returns a fresh ApduCommandData holding
 * the class, instruction, two parameters, outgoing data with its length, and the expected response
 * length. Most methods are fixed templates; a few take a datastore ID, block number, applet AID or
 * host challenge. The two handshake methods must run in order: InitialiseUpdate sends an 8-byte
 * host challenge, and the card's reply goes into AuthenticationStage2 together with the same
 * challenge and the static keys. AuthenticationStage2 then derives session keys, checks the card's
 * cryptogram and returns the external authenticate command.
 */
using System;
using System.Linq;
using OBMETRO.SmartCard.Communication.API;
using System.Security.Cryptography;

namespace OBMETRO.SmartCard.Communication.CommandHandler
{
    /// <summary>
    /// Factory class that build the commands being send to the smart card.
    /// </summary>
    internal static class SmartCardCommandFactory
    {
        /// <summary>
        /// Selects the card manager by AID (P1 0x04), and javaCard3 picks which CardMetadata AID to
        /// send. LengthIn is fixed at 8, so it matches the data only when the chosen AID is 8 bytes
        /// long.
        /// </summary>
        public static ApduCommandData SelectCardManager(bool javaCard3)
        {
            ApduCommandData ret = new ApduCommandData();
            ret.Class = 0x00;
            ret.Instruction = 0xA4; //select instruction
            ret.Parameter1 = 0x04;
            ret.Parameter2 = 0x00;
            ret.LengthIn = 0x08; //length 8 
            ret.TXData = javaCard3 ? CardMetadata.JavaCard3CardManagerAID : CardMetadata.JavaCard2CardManagerAID; //aid icc
            ret.LengthExpected = 0x00;

            return ret;
        }

        /// <summary>
        /// Sends GET DATA with P1 and P2 together forming the tag 9F7F, and no command data.
        /// </summary>
        public static ApduCommandData GetCPLC()
        {
            ApduCommandData ret = new ApduCommandData();
            ret.Class = 0x80;
            ret.Instruction = 0xCA; //get data instruction
            ret.Parameter1 = 0x9f;
            ret.Parameter2 = 0x7f;
            ret.LengthIn = 0;
            ret.TXData = null;
            ret.LengthExpected = 0;

            return ret;
        }

        /// <summary>
        /// Uses the same instruction as GetCPLC, but with class 0xFF, both parameters zero and no
        /// data.
        /// </summary>
        public static ApduCommandData GetMiFareID()
        {
            ApduCommandData ret = new ApduCommandData();
            ret.Class = 0xFF;
            ret.Instruction = 0xCA; //get data instruction
            ret.Parameter1 = 0x00;
            ret.Parameter2 = 0x00;
            ret.LengthIn = 0;
            ret.TXData = null;
            ret.LengthExpected = 0;

            return ret;
        }

        public static ApduCommandData GetAppletName()
        {
            ApduCommandData ret = new ApduCommandData();
            ret.Class = 0x80;
            ret.Instruction = 0x24;
            ret.Parameter1 = 0x00;
            ret.Parameter2 = 0x00;
            ret.LengthIn = 0;
            ret.TXData = null;
            ret.LengthExpected = 0;

            return ret;
        }

        /// <summary>
        /// LengthIn comes from the AID itself, so any AID up to 255 bytes gets a matching length.
        /// The byte cast keeps only the low 8 bits.
        /// </summary>
        public static ApduCommandData SelectApplet(AppletMetadata appletMetadata)
        {
            ApduCommandData ret = new ApduCommandData();
            ret.Class = 0x00;
            ret.Instruction = 0xA4; //select instruction
            ret.Parameter1 = 0x04;
            ret.Parameter2 = 0x00;
            ret.LengthIn = (byte)appletMetadata.AID.Length;
            ret.TXData = appletMetadata.AID; //aid icc
            ret.LengthExpected = 0x00;

            return ret;
        }

        /// <summary>
        /// Starts the handshake. The card's reply to this command is what AuthenticationStage2
        /// takes as initialiseUpdateData. LengthIn is fixed at 8, so hostChallenge should be 8
        /// bytes.
        /// </summary>
        public static ApduCommandData InitialiseUpdate(byte[] hostChallenge)
        {
            ApduCommandData ret = new ApduCommandData();
            ret.Class = 0x80;
            ret.Instruction = 0x50; //InitializeUpdate Command
            ret.Parameter1 = 0x03;
            ret.Parameter2 = 0x00;
            ret.LengthIn = 0x08;
            ret.TXData = hostChallenge; //host challenge hex bytes
            ret.LengthExpected = 0x00;

            return ret;
        }

        /// <summary>
        /// Runs the host side of the secure-channel handshake and returns the external authenticate
        /// command. initialiseUpdateData must hold at least 28 bytes and hostChallenge at least 8, or
        /// Array.Copy throws. Throws CryptographicException when the card's cryptogram does not
        /// match.
        /// </summary>
        public static ApduCommandData AuthenticationStage2(byte[] hostChallenge, byte[] initialiseUpdateData, byte[] sessionTDESKey, byte[] kMAC)
        {
            byte[] key_diver_data = new byte[10];
            byte[] key_info = new byte[2];
            byte[] sequence_counter = new byte[2];
            byte[] card_challenge = new byte[6];
            byte[] card_cryptogram = new byte[8];

            // Splits the first 28 bytes of the reply into fields: diversification data at 0, key
            // info at 10, sequence counter at 12, card challenge at 14 and card cryptogram at 20.
            // Any bytes past 28 are ignored.
            Array.Copy(initialiseUpdateData, 0, key_diver_data, 0, 10);
            Array.Copy(initialiseUpdateData, 10, key_info, 0, 2);
            Array.Copy(initialiseUpdateData, 12, sequence_counter, 0, 2);
            Array.Copy(initialiseUpdateData, 14, card_challenge, 0, 6);
            Array.Copy(initialiseUpdateData, 20, card_cryptogram, 0, 8);

            ///////////////////////////
            // Deriving session keys //
            ///////////////////////////

            // Step 1 - Prepare derivation data for Key ENC
            byte[] deriv_data_enc = new byte[16];
            // The derivation block is 01 82, then the 2-byte sequence counter, then 12 zero bytes.
            // Because the counter is included, each counter value gives different session keys.
            deriv_data_enc[0] = 0x01;
            deriv_data_enc[1] = 0x82;
            Array.Copy(sequence_counter, 0, deriv_data_enc, 2, 2);
            for (int i = 4; i < 16; i++)
            {
                deriv_data_enc[i] = 0x00;
            }

            // Step 2 - Encrypting derivation data with 3DES-CBC and zero IV
            byte[] session_enc_key = null;
            {
                TripleDES des3_cbc = TripleDES.Create();
                des3_cbc.Mode = CipherMode.CBC;
                des3_cbc.Padding = PaddingMode.None;  // This must be none!
                // sessionTDESKey must be a length TripleDES accepts, or CreateEncryptor throws.
                // With no padding, the 16-byte input yields exactly two CBC blocks; with padding
                // on, an extra block would make the output 24 bytes.
                session_enc_key = des3_cbc.CreateEncryptor(sessionTDESKey, new byte[8]).TransformFinalBlock(deriv_data_enc, 0, deriv_data_enc.Length);
            }

            // Step 3 - Making a 3DES ECB key for ENC
            byte[] key_ENC_3DES_ECB = new byte[24];
            if (session_enc_key != null)
            {
                // Expands the 16-byte result K1|K2 to 24 bytes K1|K2|K1 by repeating its first 8
                // bytes.
                Array.Copy(session_enc_key, 0, key_ENC_3DES_ECB, 0, 16);
                Array.Copy(session_enc_key, 0, key_ENC_3DES_ECB, 16, 8);
            }

            // Step 4 - Prepare derivation data for Key MAC
            deriv_data_enc[1] = 0x01;

            // Step 5 - Encrypting derivation data for Key MAC
            byte[] session_mac_key = null;
            {
                TripleDES des3_cbc = TripleDES.Create();
                des3_cbc.Mode = CipherMode.CBC;
                des3_cbc.Padding = PaddingMode.None;  // This must be none!
                // The ENC derivation block is reused with byte 1 changed to 0x01, so the counter
                // and the zero tail stay the same. kMAC takes the place of sessionTDESKey as the
                // key.
                session_mac_key = des3_cbc.CreateEncryptor(kMAC, new byte[8]).TransformFinalBlock(deriv_data_enc, 0, deriv_data_enc.Length);
            }

            // Step 6 - Making a 3DES ECB key for MAC
            byte[] key_MAC_3DES_ECB = new byte[24];
            if (session_mac_key != null)
            {
                Array.Copy(session_mac_key, 0, key_MAC_3DES_ECB, 0, 16);
                Array.Copy(session_mac_key, 0, key_MAC_3DES_ECB, 16, 8);
            }

            // Step 7 - Encrypting derivation data for Host Cryptogram
            byte[] host_crypt_data = new byte[24];

            // This full padding block (0x80 followed by zeros) brings the 16 data bytes to 24, a
            // whole number of 8-byte blocks, so PaddingMode.None can be used.
            byte[] data_end = new byte[8] { 0x80, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            // The host input is the counter and card challenge (8 bytes together), then the host
            // challenge, then the padding.
            Array.Copy(sequence_counter, 0, host_crypt_data, 0, 2);
            Array.Copy(card_challenge, 0, host_crypt_data, 2, 6);
            Array.Copy(hostChallenge, 0, host_crypt_data, 8, 8);
            Array.Copy(data_end, 0, host_crypt_data, 16, 8);

            {
                TripleDES des3_cbc = TripleDES.Create();
                des3_cbc.Mode = CipherMode.CBC;
                des3_cbc.Padding = PaddingMode.None;  // This must be none!
                // Only the last 8-byte block of this output is kept as the host cryptogram. Under
                // CBC, that block depends on every input block.
                host_crypt_data = des3_cbc.CreateEncryptor(key_ENC_3DES_ECB, new byte[8]).TransformFinalBlock(host_crypt_data, 0, host_crypt_data.Length);
            }

            // Verifying the cryptogram returned by the card
            byte[] card_crypt_data = new byte[24];
            // The card input uses the same pieces in a different order: host challenge first, then
            // counter and card challenge.
            Array.Copy(hostChallenge, 0, card_crypt_data, 0, 8);
            Array.Copy(sequence_counter, 0, card_crypt_data, 8, 2);
            Array.Copy(card_challenge, 0, card_crypt_data, 10, 6);
            Array.Copy(data_end, 0, card_crypt_data, 16, 8);
            {
                TripleDES des3_cbc = TripleDES.Create();
                des3_cbc.Mode = CipherMode.CBC;
                des3_cbc.Padding = PaddingMode.None;  // This must be none!
                card_crypt_data = des3_cbc.CreateEncryptor(key_ENC_3DES_ECB, new byte[8]).TransformFinalBlock(card_crypt_data, 0, card_crypt_data.Length);
            }
            // Compares the last CBC block (bytes 16 to 23) with the cryptogram the card sent. A
            // mismatch throws before any command is built.
            if (!card_crypt_data.Skip(16).Take(8).SequenceEqual(card_cryptogram))
            {
                throw new CryptographicException("Card cryptogram does not match.");
            }

            // Final Host Cryptogram
            byte[] host_cryptogram = new byte[8];
            Array.Copy(host_crypt_data, 16, host_cryptogram, 0, 8);

            // Calculating Host Cryptogram

            byte[] data_f = new byte[16]; // final data
            // The MAC input is the external authenticate header (class, instruction, P1, P2,
            // length 0x10) followed by the host cryptogram. That is 5 + 8 = 13 bytes, padded with
            // 0x80 and two zeros to 16.
            data_f[0] = 0x84;
            data_f[1] = 0x82;
            data_f[2] = 0x01;
            data_f[3] = 0x00;
            data_f[4] = 0x10;
            Array.Copy(host_cryptogram, 0, data_f, 5, 8);
            data_f[13] = 0x80;
            data_f[14] = 0x00;
            data_f[15] = 0x00;

            // Calculate MAC: single DES - CBC - None on the first block
            byte[] data_f_pad = new byte[8];
            // The first 8-byte block is encrypted with single DES under K1, the first 8 bytes of
            // the MAC session key.
            Array.Copy(data_f, 0, data_f_pad, 0, 8);
            {
                DES des = DES.Create();
                byte[] k_mac_1 = key_MAC_3DES_ECB.Take(8).ToArray();
                des.Key = k_mac_1;
                byte[] iv_zero = new byte[8]; //default to CBC anyways, but this way, it's irrespective of the system defaults
                des.IV = iv_zero;
                des.Padding = PaddingMode.None; //we padded manually to 8 bytes in conformance to ISO 9797-1 method 2

                data_f_pad = des.CreateEncryptor().TransformFinalBlock(data_f_pad, 0, data_f_pad.Length);
            }

            byte[] data_f_3 = new byte[8];
            // This is the second block of the MAC input, bytes 8 to 15.
            Array.Copy(data_f, 8, data_f_3, 0, 8);

            // Then Based on what we had before
            byte[] data_f_encd = null;
            {
                TripleDES des3_cbc = TripleDES.Create();
                des3_cbc.Mode = CipherMode.CBC;
                des3_cbc.Padding = PaddingMode.None;  // This must be none!
                // Passing the single-DES result as the IV makes this 3DES-CBC step XOR it into the
                // second block before encrypting, which chains the two blocks. The 8-byte output
                // is the MAC.
                data_f_encd = des3_cbc.CreateEncryptor(key_MAC_3DES_ECB, data_f_pad).TransformFinalBlock(data_f_3, 0, data_f_3.Length);
            }

            byte[] command_data = new byte[16];
            // The command data is the host cryptogram at bytes 0 to 7 and the MAC at bytes 8 to
            // 15. These 16 bytes match LengthIn 0x10 and the length byte inside data_f.
            Array.Copy(host_cryptogram, 0, command_data, 0, 8);
            if (data_f_encd != null)
            {
                Array.Copy(data_f_encd, 0, command_data, 8, 8);
            }

            ApduCommandData ret = new ApduCommandData();
            // 0x84 marks a secure-messaging class, which the MAC header above (data_f) also uses.
            ret.Class = 0x84;
            ret.Instruction = 0x82; //External Authenticate Command
            ret.Parameter1 = 0x01;
            ret.Parameter2 = 0x00;
            ret.LengthIn = 0x10;
            ret.TXData = command_data;
            ret.LengthExpected = 0x02;

            return ret;
        }

        public static ApduCommandData ExecuteGarbageCollector()
        {
            ApduCommandData ret = new ApduCommandData();
            ret.Class = 0x80;
            ret.Instruction = 0x26;
            ret.Parameter1 = 0x00;
            ret.Parameter2 = 0x00;
            ret.LengthIn = 0x00;
            ret.TXData = null;
            ret.LengthExpected = 0x00;

            return ret;
        }

        /// <summary>
        /// This and GetDatastoreSize share instruction 0x83 and differ only in P2 (0x01 here, 0x02
        /// there). The byte cast of datastoreID keeps its low 8 bits, so 257 becomes 0x01.
        /// </summary>
        public static ApduCommandData GetDatastoreStatus(int datastoreID)
        {
            ApduCommandData ret = new ApduCommandData();
            ret.Class = 0x80;
            ret.Instruction = 0x83;
            ret.Parameter1 = (byte)datastoreID;
            ret.Parameter2 = 0x01;
            ret.LengthIn = 0x00;
            ret.TXData = null;
            ret.LengthExpected = 0x00;

            return ret;
        }

        public static ApduCommandData GetDatastoreSize(int datastoreID)
        {
            ApduCommandData ret = new ApduCommandData();
            ret.Class = 0x80;
            ret.Instruction = 0x83;
            ret.Parameter1 = (byte)datastoreID;
            ret.Parameter2 = 0x02;
            ret.LengthIn = 0x00;
            ret.TXData = null;
            ret.LengthExpected = 0x00;

            return ret;
        }

        /// <summary>
        /// Reads one block, with the datastore in P1, the block number in P2, and no command data.
        /// </summary>
        public static ApduCommandData ReadData(int datastoreID, byte block)
        {
            ApduCommandData ret = new ApduCommandData();
            ret.Class = 0x80;
            ret.Instruction = 0x81;
            ret.Parameter1 = (byte)datastoreID;
            ret.Parameter2 = block;
            ret.LengthIn = 0x00;
            ret.TXData = null;
            ret.LengthExpected = 0x00;

            return ret;
        }

        /// <summary>
        /// P2 0x02 asks the select for the next occurrence, so repeated calls step through applets
        /// whose AID starts with the 7-byte prefix below.
        /// </summary>
        public static ApduCommandData SelectNextThirdPartyApplet()
        {
            ApduCommandData ret = new ApduCommandData();
            ret.Class = 0x00;
            ret.Instruction = 0xA4; //select instruction
            ret.Parameter1 = 0x04;
            ret.Parameter2 = 0x02;
            ret.LengthIn = 0x07;
            ret.TXData = new byte[] { 0xA0, 0x00, 0x00, 0x03, 0x75, 0x00, 0x01 }; //A0000003750001 Kona java card ID for third party apps
            ret.LengthExpected = 0x00;

            return ret;
        }

    }
}
