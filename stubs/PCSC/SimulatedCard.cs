// Stand-in for a physical smart card (a JavaCard with GlobalPlatform SCP02 applets), loaded from
// a card file (JSON: ATR, UID, CPLC, card manager AID, applets with AID, static SCP02 keys and data
// stores). It answers each command APDU the way such a card does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace PCSC
{
    /// <summary>A simulated card: its file data and its session state (selection, secure channel).</summary>
    public class SimulatedCard
    {
        private const int BlockSize = 254;

        private readonly object _lock = new object();
        private int _sequenceCounter;
        private SimulatedApplet _selected;
        private bool _cardManagerSelected;
        // Secure channel of the selected applet: S-ENC key and challenges of the last INITIALIZE UPDATE
        private byte[] _sessionEnc;
        private byte[] _hostChallenge;
        private byte[] _cardChallenge;
        private byte[] _sequence;
        private bool _authenticated;
        private byte _securityLevel;
        // T=0: answer waiting for GET RESPONSE
        private byte[] _pending;

        public byte[] Atr { get; private set; }
        public byte[] Uid { get; private set; }
        public byte[] Cplc { get; private set; }
        public byte[] CardManagerAid { get; private set; }
        public byte[] DiversificationData { get; private set; }
        public SCardProtocol Protocol { get; private set; }
        public List<SimulatedApplet> Applets { get; private set; }

        /// <summary>Reads a card file.</summary>
        public static SimulatedCard Load(string path)
        {
            var file = JsonSerializer.Deserialize<CardFile>(File.ReadAllText(path), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            return new SimulatedCard
            {
                Atr = Hex(file.Atr),
                Uid = Hex(file.Uid),
                Cplc = Hex(file.Cplc),
                CardManagerAid = Hex(file.CardManagerAid),
                DiversificationData = file.DiversificationData == null ? new byte[10] : Hex(file.DiversificationData),
                Protocol = file.Protocol == "T0" ? SCardProtocol.T0 : SCardProtocol.T1,
                _sequenceCounter = file.SequenceCounter,
                Applets = (file.Applets ?? new List<AppletFile>()).Select(a => new SimulatedApplet
                {
                    Name = a.Name,
                    Aid = Hex(a.Aid),
                    KeyVersion = (byte)a.KeyVersion,
                    EncKey = Hex(a.EncKey),
                    MacKey = Hex(a.MacKey),
                    DekKey = Hex(a.DekKey),
                    DataStores = (a.DataStores ?? new List<DataStoreFile>()).Select(d => new SimulatedDataStore
                    {
                        Id = d.Id,
                        Status = Hex(d.Status),
                        Data = d.Text != null ? Encoding.ASCII.GetBytes(d.Text) : Convert.FromBase64String(d.Base64 ?? "")
                    }).ToList()
                }).ToList()
            };
        }

        /// <summary>Power-on state: nothing selected, no secure channel.</summary>
        public void Reset()
        {
            lock (_lock)
            {
                _selected = null;
                _cardManagerSelected = false;
                CloseChannel();
                _pending = null;
            }
        }

        /// <summary>Answers one command APDU with data and SW1 SW2.</summary>
        public byte[] Process(byte[] apdu)
        {
            lock (_lock)
            {
                if (apdu == null || apdu.Length < 4)
                {
                    return Sw(0x6700);
                }
                byte cla = apdu[0], ins = apdu[1], p1 = apdu[2], p2 = apdu[3];
                var data = new byte[0];
                int? le = null;
                if (apdu.Length == 5)
                {
                    le = apdu[4];
                }
                else if (apdu.Length > 5)
                {
                    int lc = apdu[4];
                    if (apdu.Length < 5 + lc)
                    {
                        return Sw(0x6700);
                    }
                    data = apdu.Skip(5).Take(lc).ToArray();
                    if (apdu.Length > 5 + lc)
                    {
                        le = apdu[5 + lc];
                    }
                }

                if (ins == 0xC0 && cla == 0x00)
                {
                    return GetResponse(le ?? 0);
                }
                _pending = null;

                // A C-MAC'd command (CLA bit 0x04) in an open channel carries its 8-byte MAC after the data
                if ((cla & 0x04) != 0 && ins != 0x82 && _authenticated && (_securityLevel & 0x01) != 0 && data.Length >= 8)
                {
                    data = data.Take(data.Length - 8).ToArray();
                }

                var answer = Answer(cla, ins, p1, p2, data);
                return ForProtocol(answer, data.Length > 0, le);
            }
        }

        private byte[] Answer(byte cla, byte ins, byte p1, byte p2, byte[] data)
        {
            if (cla == 0xFF)
            {
                // Reader pseudo-APDU: GET DATA of the contactless UID
                return ins == 0xCA && p1 == 0x00 ? Ok(Uid) : Sw(0x6A81);
            }
            switch (ins)
            {
                case 0xA4:
                    return Select(p1, p2, data);
                case 0xCA:
                    // GET DATA: tag 9F7F is the CPLC, answered as a TLV (9F 7F length data)
                    return p1 == 0x9F && p2 == 0x7F ? Ok(Concat(new byte[] { 0x9F, 0x7F, (byte)Cplc.Length }, Cplc)) : Sw(0x6A88);
                case 0x50:
                    return InitializeUpdate(data);
                case 0x82:
                    return ExternalAuthenticate(p1, data);
                case 0x83:
                    return DataStoreInfo(p1, p2);
                case 0x81:
                    return ReadBlock(p1, p2);
                case 0x24:
                    // Name of the selected applet
                    return _selected == null ? Sw(0x6985) : Ok(Encoding.ASCII.GetBytes(_selected.Name ?? ""));
                default:
                    return Sw(0x6D00);
            }
        }

        /// <summary>SELECT by (partial) AID: P2 00 first occurrence, P2 02 next occurrence; no AID selects the card manager.</summary>
        private byte[] Select(byte p1, byte p2, byte[] aid)
        {
            if (p1 != 0x04)
            {
                return Sw(0x6A86);
            }
            if (aid.Length == 0 || (CardManagerAid != null && aid.SequenceEqual(CardManagerAid)))
            {
                CloseChannel();
                _selected = null;
                _cardManagerSelected = true;
                return Sw(0x9000);
            }
            var matching = Applets.Where(a => a.Aid.Length >= aid.Length && a.Aid.Take(aid.Length).SequenceEqual(aid)).ToList();
            var next = (p2 & 0x02) != 0 && _selected != null && matching.Contains(_selected)
                ? matching.SkipWhile(a => a != _selected).Skip(1).FirstOrDefault()
                : matching.FirstOrDefault();
            if (next == null)
            {
                return Sw(0x6A82);
            }
            CloseChannel();
            _selected = next;
            _cardManagerSelected = false;
            return Sw(0x9000);
        }

        /// <summary>
        /// INITIALIZE UPDATE: opens an SCP02 session on the selected applet and answers
        /// diversification data(10) key info(2) sequence counter(2) card challenge(6) card cryptogram(8).
        /// </summary>
        private byte[] InitializeUpdate(byte[] hostChallenge)
        {
            CloseChannel();
            if (_selected?.EncKey == null)
            {
                return Sw(0x6985);
            }
            if (hostChallenge.Length != 8)
            {
                return Sw(0x6700);
            }
            _sequence = new[] { (byte)(_sequenceCounter >> 8), (byte)_sequenceCounter };
            _sequenceCounter = (_sequenceCounter + 1) & 0xFFFF;
            _cardChallenge = RandomNumberGenerator.GetBytes(6);
            _hostChallenge = hostChallenge;
            _sessionEnc = SessionKey(_selected.EncKey, 0x82, _sequence);
            var cryptogram = Mac(_sessionEnc, Concat(_hostChallenge, _sequence, _cardChallenge));
            return Ok(Concat(DiversificationData, new[] { _selected.KeyVersion, (byte)0x02 }, _sequence, _cardChallenge, cryptogram));
        }

        /// <summary>EXTERNAL AUTHENTICATE: checks the host cryptogram of the session and opens the channel.</summary>
        private byte[] ExternalAuthenticate(byte securityLevel, byte[] data)
        {
            if (_sessionEnc == null || _authenticated)
            {
                return Sw(0x6985);
            }
            var expected = Mac(_sessionEnc, Concat(_sequence, _cardChallenge, _hostChallenge));
            if (data.Length < 8 || !data.Take(8).SequenceEqual(expected))
            {
                CloseChannel();
                return Sw(0x6300);
            }
            _authenticated = true;
            _securityLevel = securityLevel;
            return Sw(0x9000);
        }

        /// <summary>Data store status (P2 01) or block map (P2 02: one non-zero byte per used block, then 00).</summary>
        private byte[] DataStoreInfo(byte id, byte what)
        {
            var store = AuthenticatedStore(id, out var error);
            if (store == null)
            {
                return error;
            }
            if (what == 0x01)
            {
                return Ok(store.Status);
            }
            if (what == 0x02)
            {
                var blocks = (store.Data.Length + BlockSize - 1) / BlockSize;
                var map = new byte[blocks + 1];
                for (var i = 0; i < blocks; i++)
                {
                    map[i] = 0x01;
                }
                return Ok(map);
            }
            return Sw(0x6A86);
        }

        /// <summary>Reads one block (up to 254 bytes) of a data store.</summary>
        private byte[] ReadBlock(byte id, byte block)
        {
            var store = AuthenticatedStore(id, out var error);
            if (store == null)
            {
                return error;
            }
            var offset = block * BlockSize;
            if (offset >= store.Data.Length)
            {
                return Sw(0x6A83);
            }
            return Ok(store.Data.Skip(offset).Take(BlockSize).ToArray());
        }

        private SimulatedDataStore AuthenticatedStore(byte id, out byte[] error)
        {
            error = null;
            if (_selected == null || !_authenticated)
            {
                error = Sw(0x6982);
                return null;
            }
            var store = _selected.DataStores.FirstOrDefault(d => d.Id == id);
            if (store == null)
            {
                error = Sw(0x6A88);
            }
            return store;
        }

        /// <summary>
        /// T=0: a case 4 answer with data waits for GET RESPONSE (61xx); a case 2 command with the
        /// wrong Le is told the right one (6Cxx).
        /// </summary>
        private byte[] ForProtocol(byte[] answer, bool hasData, int? le)
        {
            if (Protocol != SCardProtocol.T0 || answer.Length <= 2)
            {
                return answer;
            }
            var length = answer.Length - 2;
            if (hasData)
            {
                _pending = answer;
                return new byte[] { 0x61, (byte)length };
            }
            if (le.HasValue && (le.Value == 0 ? 256 : le.Value) != length)
            {
                return new byte[] { 0x6C, (byte)length };
            }
            return answer;
        }

        private byte[] GetResponse(int le)
        {
            if (_pending == null)
            {
                return Sw(0x6985);
            }
            var answer = _pending;
            _pending = null;
            var length = answer.Length - 2;
            if (le != 0 && le != length)
            {
                _pending = answer;
                return new byte[] { 0x6C, (byte)length };
            }
            return answer;
        }

        private void CloseChannel()
        {
            _sessionEnc = null;
            _hostChallenge = null;
            _cardChallenge = null;
            _sequence = null;
            _authenticated = false;
            _securityLevel = 0;
        }

        /// <summary>SCP02 session key: 3DES-CBC (zero IV) of 01 type seq 00x12 under the static key.</summary>
        private static byte[] SessionKey(byte[] staticKey, byte type, byte[] sequence)
        {
            var derivation = new byte[16];
            derivation[0] = 0x01;
            derivation[1] = type;
            derivation[2] = sequence[0];
            derivation[3] = sequence[1];
            using (var des = TripleDES.Create())
            {
                des.Key = Key24(staticKey);
                return des.EncryptCbc(derivation, new byte[8], PaddingMode.None);
            }
        }

        /// <summary>SCP02 cryptogram: last block of 3DES-CBC (zero IV) with ISO 9797-1 method 2 padding.</summary>
        private static byte[] Mac(byte[] key, byte[] data)
        {
            using (var des = TripleDES.Create())
            {
                des.Key = Key24(key);
                var padded = new byte[(data.Length / 8 + 1) * 8];
                Array.Copy(data, padded, data.Length);
                padded[data.Length] = 0x80;
                var encrypted = des.EncryptCbc(padded, new byte[8], PaddingMode.None);
                return encrypted.Skip(encrypted.Length - 8).ToArray();
            }
        }

        /// <summary>A two-key 3DES key as K1 K2 K1 (the OpenSSL backend takes 24-byte keys only).</summary>
        private static byte[] Key24(byte[] key)
        {
            return key.Length == 16 ? Concat(key, key.Take(8).ToArray()) : key;
        }

        private static byte[] Concat(params byte[][] parts)
        {
            return parts.SelectMany(p => p).ToArray();
        }

        private static byte[] Ok(byte[] data)
        {
            return Concat(data ?? new byte[0], new byte[] { 0x90, 0x00 });
        }

        private static byte[] Sw(int sw)
        {
            return new[] { (byte)(sw >> 8), (byte)sw };
        }

        private static byte[] Hex(string hex)
        {
            return hex == null ? null : Convert.FromHexString(hex.Replace(" ", ""));
        }

        private class CardFile
        {
            public string Atr { get; set; }
            public string Uid { get; set; }
            public string Protocol { get; set; }
            public string Cplc { get; set; }
            public string CardManagerAid { get; set; }
            public string DiversificationData { get; set; }
            public int SequenceCounter { get; set; }
            public List<AppletFile> Applets { get; set; }
        }

        private class AppletFile
        {
            public string Name { get; set; }
            public string Aid { get; set; }
            public int KeyVersion { get; set; }
            public string EncKey { get; set; }
            public string MacKey { get; set; }
            public string DekKey { get; set; }
            public List<DataStoreFile> DataStores { get; set; }
        }

        private class DataStoreFile
        {
            public int Id { get; set; }
            public string Status { get; set; }
            public string Text { get; set; }
            public string Base64 { get; set; }
        }
    }

    /// <summary>An applet of the simulated card with its static SCP02 keys and data stores.</summary>
    public class SimulatedApplet
    {
        public string Name { get; set; }
        public byte[] Aid { get; set; }
        public byte KeyVersion { get; set; }
        public byte[] EncKey { get; set; }
        public byte[] MacKey { get; set; }
        public byte[] DekKey { get; set; }
        public List<SimulatedDataStore> DataStores { get; set; }
    }

    /// <summary>A data store of an applet: its status bytes and its content, read in 254-byte blocks.</summary>
    public class SimulatedDataStore
    {
        public int Id { get; set; }
        public byte[] Status { get; set; }
        public byte[] Data { get; set; }
    }
}
