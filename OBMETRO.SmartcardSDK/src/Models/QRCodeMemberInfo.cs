using System.Linq;

namespace OBMETRO.SmartcardSDK.Models
{
    /// <summary>
    /// Class containing information about a member
    /// Returned from the method <see cref="UID.MemberProfileFromMasm(string)"/>
    /// </summary>
    public class QRCodeMemberInfo
    {
        /// <summary>
        /// Plain holder filled with member details; every field may be null.
        /// </summary>
        string schemeNumber;
        string scheme;
        string fullName;

        /// <summary>
        ///     The membership number of the member   
        /// </summary>
        public string SchemeNumber { get => schemeNumber; set => schemeNumber = value; }

        /// <summary>
        ///     The name of the scheme the member is member of   
        /// </summary>
        public string Scheme { get => scheme; set => scheme = value; }

        /// <summary>
        ///     The name of the member 
        /// </summary>
        public string FullName { get => fullName; set => fullName = value; }
    }
}
