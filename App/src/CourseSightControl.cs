using System.Linq;
using System.Windows.Controls;
using CalleTec.Model;

/// <summary>
/// The CourseSight tab of the card details: lists the details of the card's third-party applets
/// other than the CITB one.
/// </summary>
public sealed class CourseSightControl : UserControl
{
    private readonly ItemsControl appletList = new ItemsControl() { DisplayMemberPath = nameof(ThirdPartyAppletData.Details) };

    private BRARIVELAppletData cardData;

    public CourseSightControl()
    {
        Content = new ScrollViewer() { Content = appletList };
    }

    public BRARIVELAppletData CardData
    {
        get { return cardData; }
        set
        {
            cardData = value;
            appletList.ItemsSource = value?.ThirdPartyAppletsData?.Where(a => a.AppletName != CardDataParser.SMART_CitbApplicationName).ToList();
        }
    }
}
