/// <summary>
/// The other half of CardDataParser: the names it reads from a card. The personal information
/// block is XML text, each field an element such as &lt;Surname&gt;Baker&lt;/Surname&gt;; a list field
/// holds its entries separated by "||", each entry starting with its own tag (&lt;Test&gt;,
/// &lt;Qualification&gt;, &lt;CustomField&gt;name|value).
/// </summary>
static partial class CardDataParser
{
    /// <summary>
    /// The appSettings key of the client name printed on rendered cards.
    /// </summary>
    public const string ApplicationCCClientName = "ClientName";

    // Markup around each field: <Name>value</Name>.
    public const string SMART_DataFieldStartCharacter = "<";
    public const string SMART_Seperator = ">";
    public const string SMART_DataFieldEndCharacter = "</";
    public const string SMART_DataFieldSeperator = "</";

    // Field (element) names of the personal information block.
    public const string SMART_RegisterNumber = "RegNo";
    public const string SMART_MemberTitle = "Title";
    public const string SMART_Initials = "Initials";
    public const string SMART_Surname = "Surname";
    public const string SMART_Firstname = "Forename";
    public const string SMART_EmployerLogo = "EmployerLogo";
    public const string SMART_ExpiryDate = "ExpiryDate";
    public const string SMART_CancelledDate = "CancelledDate";
    public const string SMART_SuspendedDate = "SuspendedDate";
    public const string SMART_CardColour = "CardColour";
    public const string SMART_CardScheme = "CardScheme";
    public const string SMART_MemberType = "MemberType";
    public const string SMART_CardIssuedBy = "CardIssuedBy";
    public const string SMART_FoilNumber = "FoilNumber";
    public const string SMART_PrintedTop = "PrintedTop";
    public const string SMART_PrintedBottom = "PrintedBottom";
    public const string SMART_PrintDate = "PrintDate";
    public const string SMART_CardQualifications = "CardQualifications";
    public const string SMART_Test = "Test";
    public const string SMART_Custom_Fields = "CustomFields";
    public const string SMART_CustomField_Prefix = "<CustomField>";
    public const string SMART_Env = "Env";

    /// <summary>
    /// The data block type of the card photo.
    /// </summary>
    public const string SMART_Photo = "IMAGE";

    // Identifiers of the integrations kept as third-party applet data: the CITB course results and
    // the ticket services applet.
    public const string SMART_CitbApplicationName = "CTB";
    public const string SMART_TicketServicesApplicationName = "TicketServices";
}
