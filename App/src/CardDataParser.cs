/*
 * Turns a card's base64 data blocks into an applet data object, and then into a dictionary of
 * placeholder values for rendering. ParseCardData decodes the personal information block to text
 * and reads each field with ExtractValue. It parses dates with DateTryParse, gathers
 * qualifications, tests, custom fields, the photo and chosen integrations, and builds a
 * verification key. It then calls BuildRenderData, which reads the properties just set, so parsing
 * must come first. CreateAppletData wraps ParseCardData and drops the key, while
 * CreateQrAppletData fills only the QR fields. The other methods are separate helpers: a
 * connectivity check, byte search, hex decoding, a registry flag, mark removal, a prefix check, a
 * folder picker and an error-message match.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Configuration;
using System.Collections.Generic;
using System.Security.Cryptography;
using CalleTec.Model;
using CalleTec.Services.Utils;
using OBMETRO.SmartcardSDK.Models;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.Win32;
using System.Globalization;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

using OBMETRO.SmartcardSDK.Public.Models;


static partial class CardDataParser
{
    /// <summary>
    /// Windows Internet API import; the first argument receives connection flags and the second is
    /// reserved and passed as zero.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("wininet.dll")]
    private extern static bool InternetGetConnectedState(out int Description, int ReservedValue);

    /// <summary>
    /// checks if the machine is connected to internet
    /// </summary>
    /// <returns>valud indicate if the machine is connected to internet</returns>
    public static bool IsInternetConnected()
    {
        int desc;
        // The flags in desc are discarded; only the boolean result is returned.
        return InternetGetConnectedState(out desc, 0);
    }

    /// <summary>
    /// A public, non-readonly static, so any code can change it, and that changes every later
    /// StartsWithExpectedPrefix result.
    /// </summary>
    public static string ExpectedPrefix = "PRIVERIO4";


    /// <summary>
    /// Constructs the applet data object from a scanned QR code.
    /// </summary>
    /// <param name="qr">The QR code member info.</param>
    /// <param name="qrText">The QR code text.</param>
    /// <param name="cardScanStatus">The scan status.</param>
    /// <returns></returns>
    public static BRARIVELAppletData CreateQrAppletData(QRCodeMemberInfo qr, string qrText, CardScanStatus cardScanStatus)
    {
        // Only the QR fields and status are set; card fields, SchemeId and RenderData keep their
        // defaults because BuildRenderData is not called here.
        return new BRARIVELAppletData
        {
            QRText = qrText,
            QRInfo = qr,
            CardScanStatus = cardScanStatus
        };
   
    }

    /// <summary>
    /// Gives the same object as ParseCardData for callers that do not need the verification key.
    /// </summary>
    public static BRARIVELAppletData CreateAppletData(CardData card, string qrText, CardScanStatus cardScanStatus)
    {
        string verificationKey;
        return ParseCardData(card, qrText, cardScanStatus, out verificationKey);
    }
   
    /// <summary>
    /// Builds the applet data from the card blocks; verificationKey receives the base64 of the
    /// personal text (without the print-date field) followed by the trimmed photo base64, in that
    /// order.
    /// </summary>
    public static BRARIVELAppletData ParseCardData(CardData card, string qrText, CardScanStatus cardScanStatus, out string verificationKey)
    {
        // Stays empty if the card has neither a personal information block nor a photo block.
        verificationKey = string.Empty;
        BRARIVELAppletData brariVelAppletData = new BRARIVELAppletData();

        // card.Scheme is read before anything else, so a card without a scheme fails here instead
        // of returning an empty object.
        brariVelAppletData.SchemeId = card.Scheme.Identifier;
        string plainText, fullPlainText, temp, fieldName;

        string[] pair;


        {
            // Only the first block whose Type matches exactly, with case counted, is used. Without
            // it, CardScanStatus and QRText are never set, because they are assigned only inside
            // this branch.
            CardDataBlock datablock = card.Scheme.DataBlocks.FirstOrDefault(block => block.Type == "Personal Information");
            {


                if (datablock != null)
                {
                    var dictList = new Dictionary<string, string>();

                    // Data that is not valid base64 throws FormatException out of ParseCardData.
                    byte[] byteArray = Convert.FromBase64String(datablock.Data);

                    plainText = System.Text.UTF8Encoding.UTF8.GetString(byteArray);

                    brariVelAppletData.CardScanStatus = cardScanStatus;
                    brariVelAppletData.QRText = qrText ?? string.Empty;

                    // ExtractValue with true reads up to the field separator. It gives an empty
                    // string when the field is absent and null when its end marker is not found.
                    brariVelAppletData.RegNo = ExtractValue(plainText, SMART_RegisterNumber, true);
                    brariVelAppletData.Title = ExtractValue(plainText, SMART_MemberTitle, true);
                    brariVelAppletData.Initial = ExtractValue(plainText, SMART_Initials, true);
                    brariVelAppletData.Surname = ExtractValue(plainText, SMART_Surname, true);
                    brariVelAppletData.Firstname = ExtractValue(plainText, SMART_Firstname, true);

                    brariVelAppletData.LogoID = ExtractValue(plainText, SMART_EmployerLogo, true);
                    brariVelAppletData.ExpiryDateStr = ExtractValue(plainText, SMART_ExpiryDate, true);

                    DateTime expiryDate = DateTime.MinValue;
                    var isExactDate = false;
                    // Formats with a day keep the day. A month-year value becomes the last day of
                    // its month: "03/2024" parses as 1 March 2024, AddMonths(1) gives 1 April, and
                    // AddDays(-1) gives 31 March 2024. Unparsed text leaves ExpiryDate unset, and
                    // BuildRenderData then falls back to ExpiryDateStr.
                    if (DateTryParse(brariVelAppletData.ExpiryDateStr, out expiryDate, out isExactDate))
                    {
                        if (isExactDate)
                        {
                            brariVelAppletData.ExpiryDate = expiryDate;
                        }
                        else
                        {
                            brariVelAppletData.ExpiryDate = new DateTime(expiryDate.Year, expiryDate.Month, 1).AddMonths(1).AddDays(-1);
                        }

                    }


                    // These are kept only as text; BuildRenderData checks only whether they are
                    // empty.
                    brariVelAppletData.CancelledDateStr = ExtractValue(plainText, SMART_CancelledDate, true);
                    brariVelAppletData.SuspendedDateStr = ExtractValue(plainText, SMART_SuspendedDate, true);


                    brariVelAppletData.Colour = ExtractValue(plainText, SMART_CardColour, true);
                    brariVelAppletData.Scheme = ExtractValue(plainText, SMART_CardScheme, true);

                    brariVelAppletData.Type = ExtractValue(plainText, SMART_MemberType, true);
                    brariVelAppletData.IssuedBy = ExtractValue(plainText, SMART_CardIssuedBy, true);
                    brariVelAppletData.Foil = ExtractValue(plainText, SMART_FoilNumber, true);
                    brariVelAppletData.Top = ExtractValue(plainText, SMART_PrintedTop, true);
                    brariVelAppletData.Bottom = ExtractValue(plainText, SMART_PrintedBottom, true);
                    // PrintDateStr is needed again below to strip the print-date field from the
                    // verification text, so it must be read first.
                    brariVelAppletData.PrintDateStr = ExtractValue(plainText, SMART_PrintDate, true);

                    DateTime printDate = DateTime.MinValue;


                    // Unlike the expiry date, a month-year print date is stored as the first of
                    // its month, and isExactDate is ignored.
                    if (DateTryParse(brariVelAppletData.PrintDateStr, out printDate, out isExactDate))
                    {
                        { brariVelAppletData.PrintDate = printDate; }
                    }

                    // With false the value runs to the field's closing marker, so it can hold
                    // several items joined by "||".
                    temp = ExtractValue(plainText, SMART_CardQualifications, false);
                    brariVelAppletData.CardQualifications = new List<CardQualification>();
                    if (temp != null)
                    {
                        foreach (var item in temp.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            // Only Text is set; each qualification's ExpiryDate is left unset
                            // here.
                            brariVelAppletData.CardQualifications.Add(new CardQualification { Text = item.Replace("<Qualification>", string.Empty) });
                        }
                    }

                    brariVelAppletData.Tests = new List<string>();
                    temp = ExtractValue(plainText, SMART_Test, false);
                    if (temp != null)
                    {
                        foreach (var item in temp.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            try
                            {
                                // The item is trimmed and its first six characters dropped, so
                                // "ABCDEFxyz" gives "xyz". Items shorter than six characters throw
                                // ArgumentOutOfRangeException and are skipped by the empty catch.
                                brariVelAppletData.Tests.Add(item.Trim().Substring(6));
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }

                    #region Custom Fields

                    // A null result from ExtractValue becomes an empty string, which gives no
                    // fields.
                    string[] fields = (ExtractValue(plainText, SMART_Custom_Fields, false) ?? string.Empty).Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries);

                    // A 1-based counter that numbers each field, so two fields with the same name
                    // still get distinct keys.
                    int icount = 1;

                    foreach (var item in fields)
                    {
                        // After the prefix is removed, the item is split on single '|': "Grade|A"
                        // gives name "Grade" and value "A". A missing value becomes an empty
                        // string.
                        pair = item.Replace(SMART_CustomField_Prefix, string.Empty).Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

                        // Only the key uses the accent-stripped, lower-cased name; the stored name
                        // value keeps the original text.
                        fieldName = RemoveCombiningMarks(pair[0]).ToLower();

                        // For a first field "Grade|A", the keys are the prefix followed by
                        // "1_grade_name" (value "Grade") and by "1_grade_val" (value "A").
                        dictList.Add(string.Format(SMART_CustomField_Prefix + "{0}_{1}_name", icount, fieldName), pair[0]);


                        dictList.Add(string.Format(SMART_CustomField_Prefix + "{0}_{1}_val", icount, fieldName), pair.Length < 2 ? string.Empty : pair[1]);


                        icount++;

                    }
                    brariVelAppletData.CustomDataFields = dictList;

                    #endregion

                    brariVelAppletData.Env = ExtractValue(plainText, SMART_Env, true);

                    
                    #region card verification

                    // Get Full Plain Text for Verification

                    fullPlainText = plainText.Replace(SMART_DataFieldStartCharacter + SMART_PrintDate + SMART_Seperator + brariVelAppletData.PrintDateStr + SMART_DataFieldSeperator, string.Empty);
                    // Before encoding, the whole print-date field is removed from the text: start
                    // character, name, separator, value and trailing separator. The key therefore
                    // does not depend on the print date. If that exact sequence is absent, the
                    // text is encoded unchanged.
                    verificationKey = verificationKey + Convert.ToBase64String(Encoding.UTF8.GetBytes(fullPlainText));

                    #endregion

                }
            }
       

            // The photo block is looked up whether or not personal data was found, so a card with
            // only a photo gets a key made of the photo base64 alone.
            var photoBlock = card.Scheme.DataBlocks.FirstOrDefault(block => block.Type == SMART_Photo);


            if (photoBlock != null)
            {
                brariVelAppletData.PhotoBytes = Convert.FromBase64String(photoBlock.Data);
                // The key gets the trimmed base64 string as stored, not the decoded bytes
                // re-encoded.
                verificationKey = verificationKey + photoBlock.Data.Trim();
            }


            #region Tier 3 Applets
            // ThirdPartyAppletsData stays null when the card has no integrations.
            if (card.Integrations.Count > 0)
            {
                brariVelAppletData.ThirdPartyAppletsData = new List<ThirdPartyAppletData>();

                foreach (var integration in card.Integrations)
                {
                    try
                    {
                        // Only these two identifiers are kept, compared exactly with case counted.
                        // Any exception in this block, including from First() on an empty block
                        // list, is logged and skips only that integration.
                        if (integration.Identifier.Equals(SMART_CitbApplicationName) || integration.Identifier.Equals(SMART_TicketServicesApplicationName))
                        {
                            string val = string.Empty;
                            if (integration.DataBlocks != null)
                            {
                                var block = integration.DataBlocks.First();
                                val = Encoding.UTF8.GetString(Convert.FromBase64String(block.Data));
                            }
                            brariVelAppletData.ThirdPartyAppletsData.Add(new ThirdPartyAppletData { AppletName = integration.Identifier, Details = val });
                        }
                    }
                    catch (Exception)
                    {
                        Logger.WriteLog("failed to add applet with identifier " + integration.Identifier, null);
                    }
                }
            }

            #endregion


            // Runs last because it reads every property set above, and it runs even when neither
            // block was found.
            BuildRenderData(ref brariVelAppletData);




        }

        return brariVelAppletData;

    }

    /// <summary>
    /// Tries the formats in order and takes the first match, using the current culture for month
    /// names. "03/04/2024" matches MM/dd/yyyy first and gives 4 March, never 3 April. "13/04/2024"
    /// fails that format and gives 13 April through dd/MM/yyyy. Null or unmatched input returns
    /// false.
    /// </summary>
    private static bool DateTryParse(string input, out DateTime date, out bool isExactDate)
    {

        var dateFormats = new List<string> {
           "yyyy-MM-dd",
            "MM/dd/yyyy" ,
            "dd/MM/yyyy",
            "dd MMM yyyy",
            "d MMM yyyy",
            "d MMMM yyyy",
            "dd MMMM yyyy",
            "MM/yyyy"
        };



        foreach (var item in dateFormats)
        {

            if (DateTime.TryParseExact(input, item, null, DateTimeStyles.None, out date))
            {
                // Each format except "MM/yyyy" contains 'd', so only a month-year match reports a
                // non-exact date.
                isExactDate = item.Contains("d");
                return true;
            }

        }

        isExactDate = false;
        date = DateTime.MinValue;
        return false;



    }

    /// <summary>
    /// Set the render data for applet data
    /// </summary>
    /// <param name="brariVelAppletData">The Applet data object to set</param>
    public static void BuildRenderData(ref BRARIVELAppletData brariVelAppletData)
    {
        // Dictionary.Add throws on a repeated key; custom fields are added last under their own
        // prefix. The renderer looks fields up in lower case, so the keys ignore case.
        brariVelAppletData.RenderData = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        // AppSettings returns null for a missing key, and the null is stored as the value.
        brariVelAppletData.RenderData.Add("$ClientName", ConfigurationManager.AppSettings[ApplicationCCClientName]);
        brariVelAppletData.RenderData.Add("$DatePrinted", brariVelAppletData.PrintDateStr);

        // Top is null when the card has no personal information block.
        brariVelAppletData.RenderData.Add("$printedTop", brariVelAppletData.Top?.ToUpper());
        // Title, initials and surname are upper-cased and joined with single spaces, skipping
        // empty parts: "mr", "j", "smith" gives "MR J SMITH".
        brariVelAppletData.RenderData.Add("$FullName", ((!string.IsNullOrEmpty(brariVelAppletData.Title) ? brariVelAppletData.Title.ToUpper() + " " : string.Empty) + (!string.IsNullOrEmpty(brariVelAppletData.Initial) ? brariVelAppletData.Initial.ToUpper() + " " : string.Empty) + (!string.IsNullOrEmpty(brariVelAppletData.Surname) ? brariVelAppletData.Surname.ToUpper() + " " : string.Empty)).Trim());
        brariVelAppletData.RenderData.Add("$InitSurname", ((!string.IsNullOrEmpty(brariVelAppletData.Initial) ? brariVelAppletData.Initial.ToUpper() + " " : string.Empty) + (!string.IsNullOrEmpty(brariVelAppletData.Surname) ? brariVelAppletData.Surname.ToUpper() + " " : string.Empty)).Trim());
        brariVelAppletData.RenderData.Add("$FirstnameSurname", ((!string.IsNullOrEmpty(brariVelAppletData.Firstname) ? brariVelAppletData.Firstname.ToUpper() + " " : string.Empty) + (!string.IsNullOrEmpty(brariVelAppletData.Surname) ? brariVelAppletData.Surname.ToUpper() + " " : string.Empty)).Trim());
        brariVelAppletData.RenderData.Add("$RegNo", brariVelAppletData.RegNo);
        brariVelAppletData.RenderData.Add("$CardColour", brariVelAppletData.Colour);
        brariVelAppletData.RenderData.Add("$printedBottom", brariVelAppletData.Bottom);
        // A parsed expiry of 31 March 2024 gives "31 Mar 2024" (month name from the current
        // culture) here, "2024-03-31" on the next line and "31/03/2024" on the line after.
        brariVelAppletData.RenderData.Add("$ExpDate", brariVelAppletData.ExpiryDate?.ToString("dd MMM yyyy") ?? brariVelAppletData.ExpiryDateStr);
        brariVelAppletData.RenderData.Add("$ExpDateLong", brariVelAppletData.ExpiryDate?.ToString("yyyy-MM-dd") ?? brariVelAppletData.ExpiryDateStr);
        brariVelAppletData.RenderData.Add("$ExpDateMonthYear", brariVelAppletData.ExpiryDate?.ToString("dd/MM/yyyy") ?? brariVelAppletData.ExpiryDateStr);
        // A card without a photo block has no PhotoBytes and gets an empty photo.
        brariVelAppletData.RenderData.Add("$Photo", Convert.ToBase64String(brariVelAppletData.PhotoBytes ?? new byte[0]));
        // The card-scheme field is stored under this key.
        brariVelAppletData.RenderData.Add("$Gender", brariVelAppletData.Scheme);

        brariVelAppletData.RenderData.Add("$Foil", brariVelAppletData.Foil);

        // $LogoID is always present and is an empty string when the card has no logo value.
        if (!string.IsNullOrEmpty(brariVelAppletData.LogoID))
        {
            brariVelAppletData.RenderData.Add("$LogoID", brariVelAppletData.LogoID);
        }
        else
        {
            brariVelAppletData.RenderData.Add("$LogoID", string.Empty);
        }

        // The three qualification keys are added only when at least one qualification exists;
        // otherwise they are absent.
        if (brariVelAppletData.CardQualifications != null)
        {
            if (brariVelAppletData.CardQualifications.Count > 0)
            {
                StringBuilder qualificationBuilder = new StringBuilder();
                StringBuilder expiryBuilder = new StringBuilder();
                StringBuilder longExpiryBuilder = new StringBuilder();

                qualificationBuilder.Append('[');
                expiryBuilder.Append('[');
                longExpiryBuilder.Append('[');

                foreach (CardQualification qualification in brariVelAppletData.CardQualifications)
                {
                    // Texts are joined with no separator, so "A" and "B" give "[AB]". Unset expiry
                    // dates add nothing, giving "[]".
                    qualificationBuilder.Append("" + qualification.Text + "");
                    expiryBuilder.Append("" + qualification.ExpiryDate?.ToString("dd/MM/yy") + "");
                    longExpiryBuilder.Append("" + qualification.ExpiryDate?.ToString("dd/MM/yyyy") + "");
                }


                qualificationBuilder.Append(']');
                expiryBuilder.Append(']');
                longExpiryBuilder.Append(']');

                brariVelAppletData.RenderData.Add("$Qualification", qualificationBuilder.ToString());
                brariVelAppletData.RenderData.Add("$QualificationExpiryDate", expiryBuilder.ToString());
                brariVelAppletData.RenderData.Add("$QualificationExpiryDateLong", longExpiryBuilder.ToString());
            }
        }

        // Each branch adds all three label keys, so they exist whatever the cancelled and
        // suspended values are.
        if (!string.IsNullOrEmpty(brariVelAppletData.CancelledDateStr))
        {
            brariVelAppletData.RenderData.Add("$IsCancelledCardLabel", "inherit");
            brariVelAppletData.RenderData.Add("$IsSuspendedCardLabel", "inherit");
            brariVelAppletData.RenderData.Add("$IsExpiredCardLabel", "inherit");
        }
        else if (!string.IsNullOrEmpty(brariVelAppletData.SuspendedDateStr))
        {
            brariVelAppletData.RenderData.Add("$IsCancelledCardLabel", "inherit");
            brariVelAppletData.RenderData.Add("$IsSuspendedCardLabel", "inherit");
            brariVelAppletData.RenderData.Add("$IsExpiredCardLabel", "inherit");
        }
        else
        {
            brariVelAppletData.RenderData.Add("$IsCancelledCardLabel", "inherit");
            brariVelAppletData.RenderData.Add("$IsSuspendedCardLabel", "inherit");

            // With a null ExpiryDate the lifted comparison is false, so the else branch runs.
            if (brariVelAppletData.ExpiryDate <= DateTime.Now)
            {
                brariVelAppletData.RenderData.Add("$IsExpiredCardLabel", "inherit");
            }
            else
            {
                brariVelAppletData.RenderData.Add("$IsExpiredCardLabel", "inherit");
            }
        }


        brariVelAppletData.RenderData.Add("$ClientLogo", "inherit");
        brariVelAppletData.RenderData.Add("$CardEnv", brariVelAppletData.Env);


        if (brariVelAppletData.CustomDataFields != null)
        {
            foreach (var item in brariVelAppletData.CustomDataFields)
            {
                brariVelAppletData.RenderData.Add(item.Key, item.Value);
            }
        }
       
    }

    /// <summary>
    /// Extracts the value of a data field
    /// </summary>
    /// <param name="plainText">The entire data block</param>
    /// <param name="fieldname">The field name</param>
    /// <param name="stopAtDataSeperator">flag to stop at data field seperator or not</param>
    /// <returns>the value of the field</returns>
    private static string ExtractValue(string plainText, string fieldname, bool stopAtDataSeperator)
    {
        // A field is the start character, its name and the separator, then the value. The value
        // ends at the data separator when stopAtDataSeperator is true, and otherwise at the end
        // character followed by the name and separator. Only the first start marker is used. A
        // missing start marker gives an empty string. If the end marker is missing, IndexOf
        // returns -1, the length goes negative, Substring throws, and null is returned; null
        // plainText also gives null.
        try
        {
            string tempStartString = SMART_DataFieldStartCharacter + fieldname + SMART_Seperator;
            var tempEndString = stopAtDataSeperator ? SMART_DataFieldSeperator : SMART_DataFieldEndCharacter + fieldname + SMART_Seperator;

            if (plainText.IndexOf(tempStartString) == -1)
            {
                return string.Empty;
            }

            return plainText.Substring(
                plainText.IndexOf(tempStartString) + (tempStartString).Length,
                plainText.IndexOf(tempEndString, plainText.IndexOf(tempStartString) + (tempStartString).Length) -
                (plainText.IndexOf(tempStartString) + tempStartString.Length));
        }
        catch (Exception)
        {
            return null;
        }

    }
    /// <summary>
    /// Searches for pattern at any position from offset onward, not only at offset. It starts at
    /// the first occurrence of pattern[0] and then tests every later position one by one. Example:
    /// data {1,2,3,2,3}, pattern {2,3}, offset 2 gives a first candidate of 3, which matches. The
    /// pattern must be non-empty, and offset must not exceed data.Length.
    /// </summary>
    public static bool ContainsBytesAt(byte[] data, byte[] pattern, int offset)
    {

        for (int first = Array.IndexOf(data, pattern[0], offset); first >= 0 && first <= data.Length - pattern.Length; first = first + 1)
        {
            // A fresh buffer holds the candidate slice for each position tested.
            byte[] nextToView = new byte[pattern.Length];
            Buffer.BlockCopy(data, first, nextToView, 0, pattern.Length);
            if (nextToView.SequenceEqual(pattern))
                return true;
        }
        return false;
    }
    /// <summary>
    /// Converts hex string to byte array
    /// </summary>
    /// <param name="hex">hex string</param>
    /// <returns>byte array representation of hex string</returns>
    public static byte[] HexToBytes(string hex)
    {
        List<byte> array = new List<byte>();
        // Odd-length input returns an empty array instead of throwing; an empty string also
        // returns an empty array.
        if (hex.Length % 2 != 0)
        {
            return array.ToArray();
        }
        for (int index = 0; index < hex.Length; index += 2)
        {
            // Each pair of characters, upper or lower case, becomes one byte: "0AFF" gives {0x0A,
            // 0xFF}. A non-hex pair throws FormatException.
            byte b = byte.Parse(hex.Substring(index, 2), NumberStyles.HexNumber);
            array.Add(b);
        }
        return array.ToArray();

    }

    /// <summary>
    /// checks if security exception has occured previously and is permanently cached
    /// </summary>
    /// <returns>Returns if security exception has occured previously</returns>
    public static bool ReadRegistryFlag()
    {
        try
        {
            // If the key exists but the value does not, the default "false" is used. A missing key
            // makes GetValue return null, so ToString throws. That, or any text other than true or
            // false in any case, falls to the catch and returns false.
            return bool.Parse(Registry.GetValue(@"HKEY_CURRENT_USER\Software\MSCrytpoSpoof", "ForceMSCrytpoSpoofDll", "false").ToString());
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Removes all accented characters
    /// </summary>
    /// <param name="inputString">The input string</param>
    /// <returns>non-accented string</returns>
    public static string RemoveCombiningMarks(string inputString)
    {

        // Removes only separate characters in the combining diacritical marks block. A letter
        // stored as one precomposed code point, such as "é", is left unchanged unless the text was
        // decomposed first. Null input throws.
        Regex regex = new Regex(@"\p{IsCombiningDiacriticalMarks}+");
        return regex.Replace(inputString, string.Empty);
    }

    /// <summary>
    /// Checks if a string value is an authentic security code
    /// </summary>
    /// <param name="code">A string to check</param>
    /// <returns>return true if the string is security code, false otherwise</returns>
    public static bool StartsWithExpectedPrefix(string code)
    {
        // A null code counts as a match. Otherwise all hyphens are removed first, so "PRIVE-RIO4X"
        // becomes "PRIVERIO4X" and matches.
        if (code == null|| code.Replace("-", string.Empty).StartsWith(ExpectedPrefix))
            return true;

        return false;
    }

    /// <summary>
    /// Lets user select a directory and return the selected directory path
    /// </summary>
    /// <returns>the selected directory path</returns>
    public static bool TryPickFolder(string path , out string directoryPath)
    {
        // Starts in the user's Documents folder unless path can be read.
        string dir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        try
        {
            // Throws for a null, missing or unreadable path; the empty catch then keeps the
            // Documents default.
            new DirectoryInfo(path).GetAccessControl();
            dir = path;
        }
        catch(Exception)
        {
            
        }
        // The dialog is disposed after use, and ShowDialog blocks until the user closes it.
        using (var dialog = new CommonOpenFileDialog() { IsFolderPicker = true, InitialDirectory = dir })
        {
            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                // In folder-picker mode FileName holds the chosen folder.
                directoryPath = dialog.FileName;
                return true;
            }
        }

        // Cancelling or closing the dialog returns false with a null path.
        directoryPath = null;
        return false;
    }

    /// <summary>
    /// Checks if an exception is a card reader problem
    /// </summary>
    /// <param name="exceptionMessage">Exception message to check</param>
    /// <returns>true if it's a card reader problem, false if not</returns>
    public static bool ContainsStatusKeyword(string exceptionMessage)
    {
        // The first phrase must match exactly, case included; the second is matched
        // case-insensitively by lower-casing. A null message throws.
        if (exceptionMessage.Contains("The smart card reader is not connected.") || exceptionMessage.ToLower().Contains("no such device"))
            return true;
        return false;
    }
}
