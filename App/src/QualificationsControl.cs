using System.Windows.Controls;
using CalleTec.Model;

/// <summary>
/// The qualifications tab of the card details: lists the card's qualifications.
/// </summary>
public sealed class QualificationsControl : UserControl
{
    private readonly ItemsControl qualificationList = new ItemsControl() { DisplayMemberPath = nameof(CardQualification.Text) };

    private BRARIVELAppletData cardData;

    public QualificationsControl()
    {
        Content = new ScrollViewer() { Content = qualificationList };
    }

    public BRARIVELAppletData CardData
    {
        get { return cardData; }
        set
        {
            cardData = value;
            qualificationList.ItemsSource = value?.CardQualifications;
        }
    }
}
