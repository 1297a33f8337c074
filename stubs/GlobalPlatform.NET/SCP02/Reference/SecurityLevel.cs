// Stand-in for the SCP02 security level enum of the outside GlobalPlatform library the SDK
// uses; the SDK casts its configured level (the P1 of EXTERNAL AUTHENTICATE) to it.
using System;

namespace GlobalPlatform.NET.SCP02.Reference
{
    [Flags]
    public enum SecurityLevel : byte
    {
        /// <summary>Every command after EXTERNAL AUTHENTICATE carries a C-MAC.</summary>
        CMac = 0x01,
    }
}
