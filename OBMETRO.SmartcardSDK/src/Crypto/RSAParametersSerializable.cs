/*
 * RSAParametersSerializable holds the eight RSAParameters arrays as plain properties that Json.NET
 * writes and reads, and its RSAParameters property converts to and from the struct.
 */
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace OBMETRO.SmartcardSDK.Crypto
{
    /// <summary>
    /// RSAParameters in a form Json.NET can write and read back, so a key pair can be kept as text.
    /// </summary>
    internal class RSAParametersSerializable
    {
        /// <summary>
        /// The parameterless constructor lets Json.NET create the object and then fill its
        /// properties.
        /// </summary>
        public RSAParametersSerializable() { }

        public RSAParametersSerializable(RSAParameters parameters)
        {
            RSAParameters = parameters;
        }

        public byte[] Modulus { get; set; }
        public byte[] Exponent { get; set; }
        public byte[] D { get; set; }
        public byte[] P { get; set; }
        public byte[] Q { get; set; }
        public byte[] DP { get; set; }
        public byte[] DQ { get; set; }
        public byte[] InverseQ { get; set; }

        /// <summary>
        /// JsonIgnore keeps the struct out of the JSON, so each array is written once; the getter
        /// and setter pass the array references across without copying them.
        /// </summary>
        [JsonIgnore]
        public RSAParameters RSAParameters
        {
            get
            {
                return new RSAParameters() { Modulus = Modulus, Exponent = Exponent, D = D, P = P, Q = Q, DP = DP, DQ = DQ, InverseQ = InverseQ };
            }
            set
            {
                Modulus = value.Modulus; Exponent = value.Exponent; D = value.D; P = value.P;
                Q = value.Q; DP = value.DP; DQ = value.DQ; InverseQ = value.InverseQ;
            }
        }
    }
}
