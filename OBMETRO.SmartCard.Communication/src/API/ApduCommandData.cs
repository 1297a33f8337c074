/*
 * Holds the parts of an APDU command and turns them into a flat byte array and back. The array
 * layout is the same everywhere: bytes 0 to 3 are Class, Instruction, Parameter1 and Parameter2,
 * byte 4 is LengthIn or LengthExpected depending on the flag, and the remaining bytes are TXData.
 * The static ToByteArray and FromByteArray do the same work as the instance GetBytes and
 * FromBytes. The instance pair also tolerates a null TXData and an input that has no data bytes.
 */
using System;
using System.Collections.Generic;

namespace OBMETRO.SmartCard.Communication.API
{
    public class ApduCommandData 
    {
        /// <summary>
        /// Starting with empty arrays lets ToByteArray and GetBytes build a 5-byte header without a
        /// null check.
        /// </summary>
        public ApduCommandData()
        {
            RXData = new byte[0];
            TXData = new byte[0];
        }

        public Byte Class { get; set; }
        public Byte Instruction { get; set; }
        public Byte Parameter1 { get; set; }
        public Byte Parameter2 { get; set; }
        public Byte LengthIn { get; set; }
        public Byte LengthExpected { get; set; }
        public Byte[] TXData { get; set; }
        public Byte[] RXData { get; set; }

        public Int32 NumReturnBytes{ get; set; }

        public Byte[][] PositiveReturnValues { get; set; }

        /// <summary>
        /// TXData must not be null here. For example, a 3-byte TXData with useLengthIn true gives 8
        /// bytes: Class, Instruction, P1, P2, LengthIn, then the three data bytes.
        /// </summary>
        public static byte[] ToByteArray(ApduCommandData apdu, bool useLengthIn)
        {
            byte[] array = new byte[5 + apdu.TXData.Length];
            array[0] = apdu.Class;
            array[1] = apdu.Instruction;
            array[2] = apdu.Parameter1;
            array[3] = apdu.Parameter2;

            if (useLengthIn)
            {
                array[4] = apdu.LengthIn;
            }
            else
            {
                array[4] = apdu.LengthExpected;
            }
            
            Array.Copy(apdu.TXData, 0, array, 5, apdu.TXData.Length);

            return array;
        }

        /// <summary>
        /// The input must be at least 5 bytes long. Whichever length byte the flag does not pick
        /// stays 0, and exactly 5 input bytes give an empty TXData.
        /// </summary>
        public static ApduCommandData FromByteArray(byte[] inArray,bool useLengthIn)
        {
            ApduCommandData command = new ApduCommandData {
                Class = inArray[0],
                Instruction = inArray[1],
                Parameter1 = inArray[2],
                Parameter2 = inArray[3] };

            if (useLengthIn)
            {
                command.LengthIn = inArray[4];
            }
            else
            {
                command.LengthExpected = inArray[4];
            }
            command.TXData = new byte[inArray.Length - 5];

            Array.Copy(inArray, 5, command.TXData, 0, inArray.Length - 5);
            return command;
        }

        /// <summary>
        /// A null TXData gives just the 5-byte header.
        /// </summary>
        public byte[] GetBytes(bool useLi)
        {
            Int32 arrayLength = 5;

            if (TXData != null)
            {
                arrayLength = arrayLength + TXData.Length;
            }

            byte[] array = new byte[arrayLength];
            array[0] = Class;
            array[1] = Instruction;
            array[2] = Parameter1;
            array[3] = Parameter2;

            if (useLi)
            {
                array[4] = LengthIn;
            }
            else
            {
                array[4] = LengthExpected;
            }

            if (TXData != null)
            {
                TXData.CopyTo(array, 5);
            }

            return array;
        }

        /// <summary>
        /// Unlike FromByteArray, this fills the current instance. With exactly 5 bytes, TXData
        /// keeps whatever value it held before.
        /// </summary>
        public void FromBytes(byte[] bytes, bool useLi)
        {
            Class = bytes[0];
            Instruction = bytes[1];
            Parameter1 = bytes[2];
            Parameter2 = bytes[3];

            if (useLi)
            {
                LengthIn = bytes[4];
            }
            else
            {
                LengthExpected = bytes[4];
            }
            if (bytes.Length > 5)
            {
                TXData = new byte[bytes.Length - 5];

                for (int i = 5; i < bytes.Length; i++)
                {
                    TXData[i - 5] = bytes[i];
                }
            }
        }
    }
}
