/*
 * Shows data read from a card applet and fetches the card holder's course results for it. Setting
 * CardData pushes the registration number, scheme and surname into the CITBViewModel, which must
 * be the DataContext. The search button then sends a card integration search, decodes the returned
 * block and hands the text to the view model's course list. While the search runs, a single
 * loading window is kept in authentWindow and closed by CloseMessage. The remaining handlers are
 * view logic: wheel scrolling, and toggling a course row between its name and its results.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CalleTec.Model;
using CalleTec.ViewModels.Windows;
using CalleTec.Services.Clients.ECPhoto;
using CalleTec.Services.Utils;
using OBMETRO.SmartcardSDK.Public;
using static OBMETRO.SmartcardSDK.Public.SmartcardClient;
using Newtonsoft.Json;

namespace App.Views
{
    /// <summary>
    /// Interaction logic for CardAppletControl.xaml
    /// </summary>
    public partial class CardAppletControl : UserControl
    {
        /// <summary>
        /// The one message window currently open, or null; ShowMessage replaces it and CloseMessage
        /// clears it.
        /// </summary>
        private Window authentWindow = null;

        public CardAppletControl()
        {
            InitializeComponent();


        }

        #region Public methods
        #region Properties
        /// <summary>
        /// No change callback is registered, so ApplyCardData runs only through the CardData setter
        /// below; a value set by a binding or by SetValue directly does not update the view model.
        /// </summary>
        public static readonly DependencyProperty CardDataProperty = DependencyProperty.Register("CardData", typeof(BRARIVELAppletData), typeof(CardAppletControl), new PropertyMetadata(null));
        /// <summary>
        /// The cast happens on each use, so the DataContext must already be a CITBViewModel when
        /// card data or a search result is applied.
        /// </summary>
        CITBViewModel CITBViewModel => (CITBViewModel)DataContext;
        public BRARIVELAppletData CardData
        {
            get { return (BRARIVELAppletData)GetValue(CardDataProperty); }
            set
            {
                SetValue(CardDataProperty, value);
                ApplyCardData(value);
            }
        }
        #endregion

        /// <summary>
        /// Clears the previous card's course list and hides the no-courses text, so nothing from an
        /// earlier card stays on screen until a new search runs.
        /// </summary>
        public void ApplyCardData(BRARIVELAppletData cardData)
        {
            CITBViewModel.CardNumber = cardData.RegNo;
            CITBViewModel.SchemeID = cardData.SchemeId;
            CITBViewModel.Surname = cardData.Surname;
            CITBViewModel.ClearCourseList();
            noCoursesText.Visibility = Visibility.Collapsed;
        }
        #endregion
        public void ShowMessage(string message, string iconPath, string cardIconPath)
        {
            #region Card verification notification window

            // Closing the old window first keeps at most one loading window open when messages
            // follow each other.
            if (authentWindow != null)
                authentWindow.Close();

            // The window is owned by the window that hosts this control and is shown modeless, so
            // the awaited search below keeps running.
            authentWindow = new MessageWindow(Window.GetWindow(this), message, NotificationTypes.NotificationLevel.Loading, iconPath, cardIconPath);
            authentWindow.Show();

            #endregion
        }

        public void CloseMessage()
        {
            if (authentWindow != null)
                authentWindow.Close();

            // Cleared so that a second call does not close the same window again.
            authentWindow = null;
        }
        private async void SearchButton_Click(object sender, RoutedEventArgs e)
        {
                try
                {
                    // The search keys are the card's registration number and ID, sent with the
                    // card's scheme and the "CTB" integration.
                    var searchFields = new Dictionary<string,string>();
                    searchFields.Add("RegNo", CardData.RegNo);
                    searchFields.Add("ID", CardData.ID);
                    CardIntegrationSearchParams cardIntegrationSearchParams = new CardIntegrationSearchParams();
                    cardIntegrationSearchParams.CardSchemeId = CardData.SchemeId;
                    cardIntegrationSearchParams.IntegrationId = "CTB";
                cardIntegrationSearchParams.SearchFields = searchFields;
                this.ShowMessage("Loading...", null, null);
                var searchResult = await SmartcardClient.CardIntegrationSearch(cardIntegrationSearchParams);
                Logger.WriteLog(searchResult.Success.ToString());
                // Closed before the result is checked, so the loading window goes away on success
                // and on failure; a failed search changes nothing else on screen.
                CloseMessage();
                if (searchResult.Success)
                    {
                        var testResults = "";
                        try
                        {
                            // The first integration named "CTB" is used, and its first data block
                            // is read as Base64 holding UTF-8 text; with no such entry the text
                            // stays empty and the no-courses message is shown.
                            foreach (var entry in searchResult.Result.SearchResult.Integrations)
                            {
                                if (entry.Identifier.Equals("CTB"))
                                {
                                    testResults = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(entry.DataBlocks[0].Data));
                                    break;
                                }
                            }
                        if (String.IsNullOrEmpty(testResults))
                        {
                            courseList.Visibility = Visibility.Collapsed;
                            noCoursesText.Visibility = Visibility.Visible;

                        }
                        else
                        {
                            courseList.Visibility = Visibility.Visible;
                            noCoursesText.Visibility = Visibility.Collapsed;
                            CITBViewModel.LoadCourseList(testResults);
                        }
                      
                    }
                    catch (Exception ex)
                        {
                            // Decoding or loading errors are only logged, because the loading
                            // window is already closed by this point.
                            Logger.WriteLog(ex.Message);
                        }
                }
            }
                catch (Exception ex)
                {
                    // This catch covers failures of the search call itself, which happen before
                    // the loading window is closed, so it is closed here.
                    CloseMessage();
                    Logger.WriteLog(ex.Message);
                }
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // e.Delta is positive when the wheel turns away from the user, so a Delta of 120 moves
            // the offset up by 120 pixels.
            ScrollViewer scrollViewer = (ScrollViewer)sender;

            // perform vertical scrolling instead...
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
            e.Handled = true; // prevent double scrolling
        }

        private void PlateNumbers_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only direct visual children are checked; each one that is a Button is toggled as if
            // clicked, with null event args, which Button_Click never reads.
            var countColumns = VisualTreeHelper.GetChildrenCount((DependencyObject)sender);
            for (int i = 0; i < countColumns; i++)
            {
                var result = VisualTreeHelper.GetChild((DependencyObject)sender, i) as Button;
                if (result != null)
                {
                    Button_Click(result, null);
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            var buttonParent = VisualTreeHelper.GetParent(button);
            // Climbs from the button to the nearest ancestor named SlideOutParameters; if there is
            // none, the click has no effect.
            while (buttonParent != null && !((string)buttonParent.GetValue(FrameworkElement.NameProperty)).Equals("SlideOutParameters"))
                buttonParent = VisualTreeHelper.GetParent(buttonParent);

            if (buttonParent != null)
            {
                var buttonParentCount = VisualTreeHelper.GetChildrenCount(buttonParent);
                bool currentvisibility = true;
                for (int i = 0; i < buttonParentCount; i++)
                {
                    var child = VisualTreeHelper.GetChild(buttonParent, i);
                    var childName = (string)child.GetValue(FrameworkElement.NameProperty);
                    // Only direct children named CourseName or Results are toggled: Visible
                    // becomes Collapsed and any other state becomes Visible, set through
                    // SetCurrentValue so bindings on Visibility stay in place.
                    if (childName.Equals("CourseName") || childName.Equals("Results"))
                    {
                        var currentVis = (Visibility)child.GetValue(FrameworkElement.VisibilityProperty);

                        if (childName.Equals("CourseName") && currentVis.Equals(Visibility.Visible))
                        {
                            currentvisibility = false;
                        }
                        child.SetCurrentValue(FrameworkElement.VisibilityProperty, currentVis.Equals(Visibility.Visible) ? Visibility.Collapsed : Visibility.Visible);
                    }
                }

                // The style follows CourseName's new state: if it was Visible and is now
                // collapsed, the button shows as selected; otherwise it shows as unselected, which
                // includes the case where no CourseName child exists.
                if (currentvisibility)
                {
                    button.Style = (Style)FindResource("CopyBtnUnselected");
                }
                else
                {
                    button.Style = (Style)FindResource("CopyBtnSelected");
                }
            }
        }

    }
}
