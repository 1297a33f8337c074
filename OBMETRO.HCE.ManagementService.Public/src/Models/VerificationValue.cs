/*
 * One extra field the server asks for during member verification, listed in
 * VerifySchemeMemberResponseV2.MissingVerificationValues, with label, hint, data type, regex
 * check, error text and display order.
 */
namespace OBMETRO.HCE.ManagementService.Public.Models
{
    public class VerificationValue
    {
        public string Name { get; set; }
        public string UILabel { get; set; }
        public string UIHint { get; set; }
        public string DataType { get; set; }
        public string RegExValidation { get; set; }
        public string RegExErrorMessage { get; set; }
        public int DisplayOrder { get; set; }
    }
}
