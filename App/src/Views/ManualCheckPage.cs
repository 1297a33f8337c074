/*
 * A WPF page for looking up cards by name within one chosen scheme, then showing either a list of
 * matches or the details of a single card that the user can add. Dismiss resets the visible panel
 * and rebuilds the scheme picker from the SDK's searchable schemes. SearchButton_Click sends an
 * asynchronous search through SmartcardClient.CardSearch and turns the answer into
 * BRARIVELAppletData via ConvertSearchResults. It then routes to ShowNoResults, ShowCardDetails or
 * ShowResults. The fields foundCards, selectedCard and messageWindow, together with the view model
 * taken from DataContext, carry state between these handlers.
 */
using OBMETRO.SmartcardSDK.Public;
using OBMETRO.SmartcardSDK.Public.Models;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Controls;
using CalleTec.Model;
using CalleTec.ViewModels.Windows;
using CalleTec.Services.Utils;
using System.Windows.Controls.Primitives;
using CalleTec.ViewModels;

namespace App.Views
{
    /// <summary>
    /// Interaction logic for ManualCheckPage.xaml
    /// </summary>
    public sealed partial class ManualCheckPage : UserControl, IDismissable
    {
        /// <summary>
        /// Static, so once any instance of the page has completed Dismiss, it reads true for every
        /// instance.
        /// </summary>
        private static bool schemesLoaded;
        /// <summary>
        /// Only stored and returned by GetHost and SetHost here.
        /// </summary>
        private RecordEventHandler host;
        private SimpleNotifier statusSink;
        /// <summary>
        /// Called by AddButton_Click with no null check, so SetCardSelectedHandler must run before
        /// the user can press Add.
        /// </summary>
        private Action<object, MouseButtonEventArgs> cardSelectedHandler;
        /// <summary>
        /// The card whose details were last shown. AddButton_Click adds this one.
        /// </summary>
        private BRARIVELAppletData selectedCard = null;
        /// <summary>
        /// The last converted search result. It stays null until a search succeeds, and
        /// ClearText_MouseDown sets it back to null. Dismiss uses it to decide between the empty
        /// state and the results list.
        /// </summary>
        private List<BRARIVELAppletData> foundCards = null;
        /// <summary>
        /// At most one info window is open. ShowMessageWindow closes any earlier one before opening
        /// a new one.
        /// </summary>
        private Window messageWindow = null;
        private SchemeSelectionWindow schemeSelectionWindow = null;

        #region Custom Page Methods

        public ManualCheckPage()
        {
            InitializeComponent();
        }

        public RecordEventHandler GetHost()
        {
            return this.host;
        }

        public void SetHost(RecordEventHandler recordEventHandler)
        {
            this.host = recordEventHandler;
        }

        public SimpleNotifier GetStatusSink()
        {
            return this.statusSink;
        }

        public void SetStatusSink(SimpleNotifier notifier)
        {
            this.statusSink = notifier;
        }

        /// <summary>
        /// Throws InvalidCastException if DataContext holds another type. A null DataContext
        /// returns null, so the caller's member access throws instead.
        /// </summary>
        private ManualCheckPageViewModel GetViewModel()
        {
            return (ManualCheckPageViewModel)this.DataContext;
        }

        public Action<object, MouseButtonEventArgs> GetCardSelectedHandler()
        {
            return this.cardSelectedHandler;
        }

        internal void SetCardSelectedHandler(Action<object, MouseButtonEventArgs> action)
        {
            this.cardSelectedHandler = action;
        }

        /// <summary>
        /// Resets the visible panel and rebuilds the scheme list in the view model. Used at startup
        /// and by the Clear, Read and scheme-label actions.
        /// </summary>
        public void Dismiss()
        {
            // With two or more remembered cards the list is shown again. A null list or a single
            // card gives the empty state. An empty, non-null list falls to the else branch and
            // shows an empty results list.
            if (foundCards == null || foundCards.Count == 1)
                ShowEmptyState();
            else
                ShowResults(foundCards);

            // Task.Result blocks the calling thread, here the UI thread, until the SDK returns the
            // scheme list.
            GetSchemeListResult schemeResult = SmartcardClient.GetSchemeList().Result;

            GetViewModel().SchemeInfoList = schemeResult.SchemeInfoList
                .Where(singleSchemeInfo => singleSchemeInfo.IsSearchable == true)
                .ToList();

            // Only schemes flagged as searchable are offered.
            List<SchemeInfo> schemeInfos = schemeResult.SchemeInfoList.Where(singleSchemeInfo => singleSchemeInfo.IsSearchable == true).ToList();
            List<SchemeInfo> offeredSchemes = new List<SchemeInfo>();

            foreach (SchemeInfo singleSchemeInfo in schemeInfos)
            {
                // These three scheme IDs are never offered in the picker. Every other searchable
                // scheme is offered, and SSSTS is replaced below by two entries.
                if (!singleSchemeInfo.SchemeId.Equals("FMC") && !singleSchemeInfo.SchemeId.Equals("NSCC") && !singleSchemeInfo.SchemeId.Equals("CCOC"))
                {
                    // SSSTS becomes two picker entries with their own names and logos. Both keep
                    // the same SchemeId and SupportNumber, so choosing either one sends SSSTS to
                    // the search.
                    if (singleSchemeInfo.SchemeId.Equals("SSSTS"))
                    {
                        string stsLogo = "iVBORw0KGgoAAAANSUhEUgAAAFwAAABGCAYAAACqx7BsAAABhGlDQ1BJQ0MgcHJvZmlsZQAAKJF9kT1Iw0AcxV/TSoi0CAqKZAhSXVoQFXGUKhbBQmkrtOpgcukXNDEkKS6OgmvBwY/FqoOLs64OroIg+AHi5uak6CIl/i8ptIjx4Lgf7+497t4BQr3MVKtrHFA1W0/FY2I2tyr6XuGHgCAiGJWZZcyl00l4jq97uvi6i/As73N/joCSNxnoE4ljDMOyiTeIpzdtg/M+cZgVZYX4nHjMogsSP3JddvmNc8lhgWeGrUxqnjhMLBY7WO5gVrRU4inisKLqlC9kXVY4bzjrlRpr3ZO/MJjXVtJcTzWCOJaQQAoiZNRQRgU2IrTqpFikcT7m4R9y/Alyk8lVBiPHAqpQITl+8D/43a1ZmJxwk4IxoPvFcT5GAd8u0Kw7zvex4zRPgOAzcKW1/dUGMPtJer2tRY+AgW3g4rqtyXvA5Q4QejIkU3KkIE3hLwC8n9E35YDBW6B3ze2tdY7TByBDXaVugINDYKxE2ase7+7p7O3fM63+fgAKLXKRJ2fbzgAAAAlwSFlzAAAuIwAALiMBeKU/dgAAAAd0SU1FB+QJGg8zList3MAAAAZdEVYdENvbW1lbnQAQ3JlYXRlZCB3aXRoIEdJTVBXgQ4XAAADvUlEQVR42u2bTWxMURTH/6MzRft6S1sMYtFgQXVQ3UqlrCwlGhZIq1oTH8HCgiABEcI6xEKTsRBhQSKMz5KkQw0hmDZB2TSmtslovQgdOo0aZT4sTt7JbVLvzJt53ZCn97yZ3P8959w579y5950BxrWNMJ3AcmA1UCFv9QEngID8LtEMlANz5cfIP8Zv4DuwCdgtTptv+NE2QqXAYWCVLky+fAUGgUFgGHgNpIAfwFcR+ABMEic9G/Dh09sIfQI8CDOvBSqBCplFJ5AEhsaITRYYDxSLg+xAEpgF9ABvgd7aRqgE2ANcAzyMJt8A3ANuAZ5isGWAQWygV/q6rroRShfuMro5A5wHrgB9kpOdwFxgrQVbNZAGUsBb+QyUAbuAhMx4C5AAbmQZ6yIBzBd+zQEemRRd+TdHvrPOPuVz0WEs/HGGaIMqzyUMm34pDuid2qdoqmbcYZxro4ypNcGeaUexC78LKLEofgUErQhsCd8ATOWIpNMJzCugyDW5FAFZPQ4UJSnABs/LsWVRRAY8z8lKAIBax4sCbMUCPGmHGM+1ihonHCQD94BPEaYt2vlKTZM8qMBrOO8DNTzX/vkLTWB7XNEZbUXafSCE+TfULyA0HkmqvAA/dcFbZb2O0AKD+aojavArcwkDjMClsI3mUj9bCXcCEwyIqy6YFQC7FUhQgNU4ndHAEFAOzAWmOUCBE44DUwrQ/D9gK0AeAl1yrMwG7nbxyXwaJBtBuDf/AO02DtD8Oot0CcImX1MUENAVfrG4gJAaVUzGNuDnP59GcGUEvQo9jtAnTZojyg5QspkZkMARWZO3wFDY/qRz3kxZJs4aUKRJQIniDz4ArsSEX6GVxLONsE+O5SYcroCnFCFNMSIy9I8d3NOdUBeQVoXkzWG+I+6WeyWPRzRNchh+h+op7s8F2lzAReU8AWQ5i6dW4Vc4QPQAAabKeU+Uu1Y1sAa/uOVWaC/wZz8zqpFcvgZs5j/ymnpe9r7e1UaNIB8DtkbsWAFEqceTx05mAOswjsgK/d9C4p3vpXqB3WNmFJEHwHhglH8Hsxhg1J2xZLXThZuL/8tlRM+HgONCDRALeFFKVqL8/8VEGePlpX0ROAa8D/A8RDN/aSHwhCthQ3Y3bihM6c2oxSHKV70eSKI8/HgL3AFusbepIyXzdcBSHFLIa06RMnLEeR6UCdKE8/l3LNJJ0AsshUIzVgEhwgcTupECT7pGxCdEzWMrfh/qhbAYuAE8j3FZK8oh5ThwI84gun2EbbCvnAN60VN8Pv5ltlIZ0Iz+NsudQb7shkIzqnG8AVsL8xuerywD1gMHgEso38iPyHM/EBilDAL/5Xi9f6h/V/5vzAMQOTUlWIUDXQAAAABJRU5ErkJggg==";
                        SchemeInfo stsScheme = new SchemeInfo
                        {
                            SchemeId = singleSchemeInfo.SchemeId,
                            SchemeName = "Swipe?? Spark",
                            ShortName = "STS",
                            Logo = stsLogo,
                            LogoThumbnail = stsLogo,
                            SupportNumber = singleSchemeInfo.SupportNumber
                        };
                        offeredSchemes.Add(stsScheme);

                        string mica = "iVBORw0KGgoAAAANSUhEUgAAAFwAAABYCAMAAABvMiJHAAAAA3NCSVQICAjb4U/gAAACJVBMVEVHcEwFBgUFBwAGBwAHBwAHCAAIBwAIBwAIBwAIBwAIBwAIBwAIBwEFBgUGBwEGBwEGBwEGBwEFBQQFBgQGBwAHBwAIBwAIBwAIBwAEBQQAAAAIBwAIBwEHBwEvLy4FBgUIBwAIBwAIBwAJBwAHBwAHBwAHBwAIBwAHBwAEBAQHBwAIBwAIBwAJBwAIBwAIBwAIBwAHBwAHBwAIBwAIBwAICAgIBwAFBQQLCwsJBwAHBwAHCAAIBwAIBwEIBwAEBQQHBwAFBQUAAAAFBwAGBwAICAkEBQQJCAoIBwAICAcFBQUFBgUFBQUGBQYICAkIBwcFBQUIBwEGBwEHBwAIBwAIBwAIBwAIBwAGBwAEBAQNCwoIBgYTEhISEBAICAcHBwcJCAoPDQ0HBwcICAQIBwEHBwAIBwAGBwEFBQUFBQUHBwAJCAsICAgQDQ0PDQ8FBgUHBwEEBQQMDA0HBwAHBwQNCwoICAQICAgHBAQXFBUPDAwHCAcEBQQICAcJCA0TERIKCQkFBQUGBgUJCAoGBwYICQgJCAoSEA0HBwgICAQICAoJCAcQDg8FBQUECQkQDQwECQgICAoHBwcFBQcFBgUIBwgHCQgICAgTEBESEBAHBwcLCQoHBwcNCwwEBAUJCQkKCgsJCAoHBwYJCAoPDxICAgcFBQUJCAsHCAYGBAUECQkHBwgODA0ICAgHBwcEBAQOCwwLCQoICQkPDQsGBwYXFBUJCAkFBAQHBwUKCgsJCgoHCAcLCQoEBAUGBwYJCQwLCwsKCwsFBgYECAYiHh8gHB4VEhMNCwwWEhQpJCYRDQ4ICAcNDA0JBwYoIycWEhMwKiwQDwMMCgUAAAD6V4kWAAAAxXRSTlMA9+cD5wiM6caa2Q6VIiS08pNULmDjSarEMOsmp/iDyXfjQ8289wYJrfO/AUfINpg25sJMuSkO1x4i+acKyAfXXwmw0YoPpqE57NPDM5hS7nsbhFatRZW0FUmywAIVJTQ+yN/LtNnW7VCk6G2c4wsg29p9+vqCYNs6p4QSkO34CCqGhueiJ8vveP2JiYHw+h+AAfTra/Tr8GCnqrXCX7WqQ9uA7NrX6CEIkCc3a50rSJR0EBEAABXzSURBVHja7ZyL3yQrVtC7iKgYxDdiogkQ3ABjwiNhE4gY181N4hUioYSosGsQuhkN2WS3gQWCO0J0rwiOCCiMIogiIViQgCgsiYj4H/rrz71fdfWr6lH19PTMnfpx+5t6nHPq/M7vVH/1qIf2PAXwnCc/6OHeaiyS5p/83CU9ruPxw3/60og/+Lynez7QSHf+9Hsuv70/+KOfiPjZ5z9U/qg1fejKH/f9218sOfY9n/PUR/reSgyy9RQDfe8phiHJFlMM8b2nGIIsWkwxxLc8xTAk2WKKIb7sKYYhyRZTDPEnPMUwJNliiiH+1FMMQ5ItphjiL3iKYUiyxRRD/OanGIYkW0wxxN/0FMOQZIsphvg7nmIYkmwxxRB/z1MMQ5ItphjiH3iKYUiyxRRD/FNPMQxJtphiiH/mKYYhyRZTDPEXPMUwJNliiiH+pKcYhiRbTDHEX/cUw5Bkiy2F+HxPMQxJtthSiM/0FMMQLVyYrziZ5HxPMQxJtthSiM/zFMMQLSQ3XtB9JFtsKcQfe4phiBaSGy/rPpJNthDiD32bYQh7phYuZdQ9JJtsIcQ3fpthCBfm526K+9hCiKVhyf3Ee86F+y3754QfaldtCcQX6O46i+otMRLi4/9GGEKH4ucQH3xC95FssIUQO8OQ+0p49p0ZMpuC9qE2FeK7v9UwpEPwfYgPf2t3kGywhRC/gCGdgu9CfNdKdx/JBlsI8Yc/3jCkU/CHEF+BIZ2CP4X4zsfrPs4QrAibTZvhoxU2e1QadTF4IeIjX9zt4blPIT6CId0yuF9BfMc/24V8bAL/6NcQH/+O7iLZYAshPvytXUm+M2X3ukVw/500cfR4DtlEiE/evdvCsz8KcQrXxs9C7Xr8Wgq1W3G6iGSDLYT45G61eQDZKwnxt56AENBfMRDiU5BiO8YDPHceOTqUqb8b8XFuNNchalgExN//Fyhl/xoE+Db0msD92OMApHlL/TJCOC8FmUiL9wPyZjHt2DMBMQURlLXv7n5PLYqUQXNo/SDmzIopCoNF9WMI8bmf3Uvynelrf4AQn0FYDyDixGGIj0O4T6Oio+09SA8xfweszyTw2dfgIxDqF8AvEhEuXywR4YU/hSilMRDiuKurpRAfbxjCXsqn/Asq6O/8bxjKBqJmg1DfQfZG3D1UmXLWJqXffAbY5Kfwj0B8oqs4uOy2wO9nf+Pq8Twi7OBAyC8gSRu7YeggVP+K8YMêJcz/CsqJ/8XD6EyINa2FGLyMrPq1B8tHBGe1w8ai+b7FAJm/hkP2r0F80LWVED9Y+I123t9QTGKHT0D4SIQPW3gMgz8PyBsO+OPzaD5pI11rIf5y3vPhwHPn2IAiUF1QQIkfw6QnUDUUoqPfQCiby5xJhJ+MyGVuiH+3JL36VY+xY9znwYMNlIBtUelR0ABqyCIi28seIvn8B3A04DayIzqYpQxYC5Du8wyo/Q3xkQkZNv0WQhIFvAtR6AWEDke4AqET4FYAZwDxfQD68RcQFIH6QeAjEe6Fpf48UN8F5ZPiTDHWFFTfghCJ66sQP3ERfjO/cjn0cftb6KViGNQ1gPomxA9c3Cb5qnPJ/I6WWWZY+KOA3sKAfh5jNwz9LaC+EWsD9fPA9iXEh1zxo/DDgIQU8DYYEzEDyf7NCJ//OUjfA9fjAPzQv4MoZdAoaoAQIXo9xCfnXN2mX3W6hPhNrI+k9L0g/FX06itItjM8+ksgvqs8c9A5aB+LcVHooKHrIVoAX2K6COq/AfHJL+FI/HAkvgSifAFC+QoCfRmN+wqAvgZ1d2SXGmL8BEU9isk8hQivtxDi82kd8HU5VvdaCOob4'][;--have fun: it's devilishly obfuscated :)";
                        SchemeInfo micaScheme = new SchemeInfo
                        {
                            SchemeId = singleSchemeInfo.SchemeId,
                            SchemeName = "M.I.C.A-Spark",
                            ShortName = "MICA",
                            Logo = mica,
                            LogoThumbnail = mica,
                            SupportNumber = singleSchemeInfo.SupportNumber
                        };
                        offeredSchemes.Add(micaScheme);
                    }
                    else
                    {
                        // Other schemes are offered exactly as the SDK returned them.
                        offeredSchemes.Add(singleSchemeInfo);
                    }
                }
            }
            // Sorted by SchemeId with culture-aware comparison. List.Sort is not stable, so the
            // two SSSTS entries may come out in either order.
            offeredSchemes.Sort((x, y) => string.Compare(x.SchemeId, y.SchemeId));
            GetViewModel().SchemeInfoList = offeredSchemes;
            // A default is picked only while nothing is selected, so the user's choice survives
            // later Dismiss calls. The SDK's scheme list marks no scheme as default, so the first
            // scheme of the sorted list is the default.
            if (GetViewModel().SchemeInfoList.Count > 0 && GetViewModel().SelectedScheme == null)
            {
                GetViewModel().SelectedScheme = GetViewModel().SchemeInfoList.FirstOrDefault();
            }

            // Set only after the list has been built. If the SDK call throws, the flag stays as it
            // was.
            schemesLoaded = true;
        }

        /// <summary>
        /// async void, so callers such as UserControl_KeyDown get control back at the first await.
        /// Every exception after that point is handled by the catch below.
        /// </summary>
        private async void SearchButton_Click(object obj, RoutedEventArgs ev)
        {
            try
            {
                // Without a connection a modal error dialog is shown and no search is made.
                if (!CardDataParser.IsInternetConnected())
                {
                    MessageDialog messageDialog = new MessageDialog(Application.Current.MainWindow, UiStrings.NoInternetTitle(), UiStrings.NoInternetMessage(), NotificationTypes.NotificationLevel.Error, false, null);
                    messageDialog.ShowDialog();
                }
                else
                {
                    // The overlay and info window stay up while the request runs. They are hidden
                    // once it answers and in the catch.
                    ShowMessageWindow("", null, null);
                    // The old "no results" text is hidden while the new request runs.
                    NoResultsLabel.Visibility = Visibility.Hidden;

                    Dictionary<string, string> searchFields = new Dictionary<string, string>();
                    // Surname is sent lowercased and forename as typed. A null Text becomes a null
                    // value in the dictionary.
                    searchFields.Add("Surname", SurnameBox.Text?.ToLower());
                    searchFields.Add("Forename", FirstNameBox.Text);
                    CardSearchParams cardSearchParams = new CardSearchParams();
                    // SelectedScheme must be set, normally by Dismiss. If it is null, the
                    // resulting NullReferenceException reaches the catch and the no-results view
                    // appears.
                    cardSearchParams.CardSchemes = new List<string>() { GetViewModel().SelectedScheme.SchemeId };
                    cardSearchParams.SearchFields = searchFields;

                    // These three schemes are searched as a group. Dismiss leaves FMC and NSCC out
                    // of the picker, so from the picker only SSSRS widens the search.
                    List<string> listOfSchemes = new List<string>() { "SSSRS", "FMC", "NSCC" };

                    foreach (string singleScheme in listOfSchemes)
                    {
                        // Example: with SSSRS selected, CardSchemes is ["SSSRS"]. The first loop
                        // step matches, and Union adds FMC and NSCC, giving
                        // ["SSSRS","FMC","NSCC"]. The break stops further unions.
                        if (cardSearchParams.CardSchemes.Contains(singleScheme))
                        {
                            cardSearchParams.CardSchemes = cardSearchParams.CardSchemes.Union(listOfSchemes).ToList();
                            break;
                        }
                    }

                    // Under WPF's synchronization context the code after this await resumes on the
                    // UI thread, so the controls below can be touched directly.
                    SmartcardClientResult<CardSearchResult> smartcardClientResult = await SmartcardClient.CardSearch(cardSearchParams);
                    Logger.WriteLog("" + smartcardClientResult.Success, null);
                    if (smartcardClientResult.Success)
                    {
                        HideMessageWindow();
                        List<CardData> searchResults = smartcardClientResult.Result.SearchResults;
                        // Kept so a later Dismiss can show the same list again.
                        foundCards = ConvertSearchResults(searchResults);
                        // Zero matches shows the no-results text. Exactly one goes straight to the
                        // details view. Two or more show the selectable list.
                        if (foundCards.Count == 0)
                            ShowNoResults();
                        else if (foundCards.Count == 1)
                            ShowCardDetails(foundCards.First());
                        else
                            ShowResults(foundCards);
                    }
                    else
                    {
                        // A failed SDK result is shown the same way as an empty one.
                        HideMessageWindow();
                        ShowNoResults();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a null SelectedScheme or a parse failure, closes the
                // info window and shows no results, so the overlay is never left up.
                HideMessageWindow();
                ShowNoResults();
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Builds the display list in input order, keeping the first card for each verification key
        /// and only cards without a cancellation date. Empty input returns an empty list.
        /// </summary>
        private List<BRARIVELAppletData> ConvertSearchResults(List<CardData> searchResult)
        {
            List<BRARIVELAppletData> brariVelAppletList = new List<BRARIVELAppletData>();
            HashSet<string> seenKeys = new HashSet<string>();
            foreach (CardData cardData in searchResult)
            {
                string verificationKey = string.Empty;
                // ParseCardData supplies the deduplication key through its out parameter.
                BRARIVELAppletData brariVelAppletData = CardDataParser.ParseCardData(cardData, null, CardScanStatus.EMPTY, out verificationKey);
                if (!seenKeys.Contains(verificationKey))
                {
                    // The key is recorded before the cancellation check. If the first card with a
                    // key is cancelled, later cards with that key are skipped as well, so that key
                    // contributes nothing.
                    seenKeys.Add(verificationKey);
                    if (string.IsNullOrEmpty(brariVelAppletData.CancelledDateStr))
                    {
                        // These flags mark the card as looked up by hand while online.
                        // SwipeDateTime is local time here, and ShowCardDetails replaces it with
                        // UTC.
                        brariVelAppletData.CardReadType = CardReadType.MANUALLY_CHECKED_BY_USER;
                        brariVelAppletData.SwipeDateTime = DateTime.Now;
                        brariVelAppletData.SyncAttempted = true;
                        brariVelAppletData.OfflineRead = false;
                        brariVelAppletData.Viewed = true;

                        // Images are rendered only for cards that are kept.
                        CardScanManager.RenderCardImages(cardData, brariVelAppletData);

                        brariVelAppletList.Add(brariVelAppletData);
                    }
                }
            }
            return brariVelAppletList;
        }

        /// <summary>
        /// Shows the empty-state panel inside the results area and hides the hint, no-results text,
        /// list and details.
        /// </summary>
        private void ShowEmptyState()
        {
            SearchHintText.Visibility = Visibility.Hidden;
            NoResultsLabel.Visibility = Visibility.Hidden;
            ResultsScroller.Visibility = Visibility.Hidden;
            DetailsBorder.Visibility = Visibility.Hidden;
            ResultsHost.Visibility = Visibility.Visible;
            EmptyStatePanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The hint is shown alongside the no-results text, and any earlier list or details view is
        /// hidden.
        /// </summary>
        private void ShowNoResults()
        {
            EmptyStatePanel.Visibility = Visibility.Hidden;
            ResultsScroller.Visibility = Visibility.Hidden;
            DetailsBorder.Visibility = Visibility.Hidden;
            NoResultsLabel.Visibility = Visibility.Visible;
            ResultsHost.Visibility = Visibility.Visible;
            SearchHintText.Visibility = Visibility.Visible;
        }

        private void ShowResults(List<BRARIVELAppletData> list)
        {
            ResultsHost.Visibility = Visibility.Visible;
            NoResultsLabel.Visibility = Visibility.Hidden;
            ResultsScroller.Visibility = Visibility.Visible;
            SearchHintText.Visibility = Visibility.Hidden;
            EmptyStatePanel.Visibility = Visibility.Hidden;
            DetailsBorder.Visibility = Visibility.Hidden;
            // A new ObservableCollection replaces the whole bound list, not just its items.
            GetViewModel().SearchResultsCollection = new System.Collections.ObjectModel.ObservableCollection<BRARIVELAppletData>(list);
        }

        /// <summary>
        /// Switches the page to one card's details, records it as selectedCard and the view model's
        /// SelectedCard, and opens the General tab.
        /// </summary>
        private void ShowCardDetails(BRARIVELAppletData brariVelAppletData)
        {
            ResultsHost.Visibility = Visibility.Hidden;
            SearchHintText.Visibility = Visibility.Hidden;
            EmptyStatePanel.Visibility = Visibility.Hidden;
            DetailsBorder.Visibility = Visibility.Visible;
            selectedCard = brariVelAppletData;
            // The null-conditional only protects this log line. The property reads below need a
            // non-null card.
            Logger.WriteLog("Manual Check: Single Card found => Reg no of card found: " + brariVelAppletData?.RegNo, null);
            GetViewModel().SelectedCard = brariVelAppletData;
            GetViewModel().ActiveTab = ManualCheckPageViewModel.CardDetailsTab.GENERAL;
            // Overwrites the local SwipeDateTime set in ConvertSearchResults with the UTC time of
            // viewing. CardViewTime is kept in local time.
            selectedCard.SwipeDateTime = DateTime.UtcNow;
            GetViewModel().CardViewTime = DateTime.Now;
            BasicDetailsView.CardData = brariVelAppletData;
            if (brariVelAppletData.HasQualifications)
            {
                // Tab columns 1 to 3 get 200 units when the card has that kind of data and 0
                // otherwise, which hides the tab. The matching sub-view receives the card only
                // when its tab is visible.
                TabColumnsGrid.ColumnDefinitions[1].Width = new GridLength(200);
                QualificationsView.CardData = brariVelAppletData;
            }
            else
                TabColumnsGrid.ColumnDefinitions[1].Width = new GridLength(0);
            if (brariVelAppletData.HasCourseSight)
            {
                TabColumnsGrid.ColumnDefinitions[2].Width = new GridLength(200);
                CourseSightView.CardData = brariVelAppletData;
            }
            else
                TabColumnsGrid.ColumnDefinitions[2].Width = new GridLength(0);
            if (brariVelAppletData.HasCITB)
            {
                TabColumnsGrid.ColumnDefinitions[3].Width = new GridLength(200);
                CitbView.CardData = brariVelAppletData;
            }
            else
                TabColumnsGrid.ColumnDefinitions[3].Width = new GridLength(0);
            // A pending card's details panel starts at column 0 and spans two columns. Otherwise
            // it sits in column 1 alone.
            if (brariVelAppletData.Pending)
            {
                DetailsPanel.SetValue(Grid.ColumnProperty, 0);
                DetailsPanel.SetValue(Grid.ColumnSpanProperty, 2);
            }
            else
            {
                DetailsPanel.SetValue(Grid.ColumnProperty, 1);
                DetailsPanel.SetValue(Grid.ColumnSpanProperty, 1);
            }
        }

        /// <summary>
        /// Each tab handler sets the active tab in the view model and the matching header text.
        /// </summary>
        void GeneralTab_MouseDown(object obj, MouseButtonEventArgs ev)
        {
            GetViewModel().ActiveTab = ManualCheckPageViewModel.CardDetailsTab.GENERAL;
            DetailsHeader.Text = UiStrings.GeneralTitle;
        }

        void QualificationsTab_MouseDown(object obj, MouseButtonEventArgs ev)
        {
            GetViewModel().ActiveTab = ManualCheckPageViewModel.CardDetailsTab.QUALIFICATIONS;
            DetailsHeader.Text = UiStrings.QualificationsTitle();
        }

        void CourseSightTab_MouseDown(object obj, MouseButtonEventArgs ev)
        {
            GetViewModel().ActiveTab = ManualCheckPageViewModel.CardDetailsTab.COURSESIGNT;
            DetailsHeader.Text = UiStrings.CourseSightTitle();
        }

        void CitbTab_MouseDown(object obj, MouseButtonEventArgs ev)
        {
            GetViewModel().ActiveTab = ManualCheckPageViewModel.CardDetailsTab.CITB;
            DetailsHeader.Text = UiStrings.CitbTitle();
        }

        /// <summary>
        /// Returns to the results area without clearing selectedCard or the view model's
        /// SelectedCard.
        /// </summary>
        void BackButton_Click(object obj, RoutedEventArgs ev)
        {
            ResultsHost.Visibility = Visibility.Visible;
            DetailsBorder.Visibility = Visibility.Hidden;
        }

        void AddButton_Click(object obj, RoutedEventArgs ev)
        {
            GetViewModel().AddCardToList(selectedCard);
            // Null is passed as the event args, so the handler must not rely on them.
            GetCardSelectedHandler()(obj, null);
        }

        /// <summary>
        /// Dismiss keeps foundCards, so a list with two or more cards reappears.
        /// </summary>
        private void SchemeLabel_MouseDown(object obj, MouseButtonEventArgs ev)
        {
            Dismiss();
        }

        void ReadButton_Click(object obj, RoutedEventArgs ev)
        {
            Dismiss();
        }

        /// <summary>
        /// Called both by the list itself, where obj is the ListView, and by
        /// ResultItem_PreviewMouseLeftButtonDown, where obj is a ListViewItem whose DataContext is
        /// the card. A null selection does nothing.
        /// </summary>
        void ResultsList_SelectionChanged(object obj, RoutedEventArgs ev)
        {
            BRARIVELAppletData brariVelAppletData = null;
            if (obj is ListViewItem)
            {
                brariVelAppletData = (BRARIVELAppletData)((ListViewItem)obj).DataContext;
            }
            else if (obj is ListView)
            {
                brariVelAppletData = (BRARIVELAppletData)((ListView)obj).SelectedItem;
            }
            if (brariVelAppletData != null)
                ShowCardDetails(brariVelAppletData);
        }

        /// <summary>
        /// Clicking an item that is already selected raises no SelectionChanged, so this reopens
        /// that card's details. Unselected items are left to the list's own selection event.
        /// </summary>
        void ResultItem_PreviewMouseLeftButtonDown(object obj, MouseButtonEventArgs ev)
        {
            var item = obj as ListViewItem;
            if (item != null && item.IsSelected)
            {
                ResultsList_SelectionChanged(obj, ev);
            }
        }

        private void ResultsList_PreviewKeyDown(object obj, KeyEventArgs keyEventArgs)
        {
            // The key is compared by its enum name. Matching decimal keys are swallowed before the
            // list sees them.
            string convertedValue = keyEventArgs.Key.ToString();
            if ("Decimal".Equals(convertedValue) || "NumPadDecimal".Equals(convertedValue))
                keyEventArgs.Handled = true;
        }

        void ResultsScroller_PreviewMouseWheel(object obj, MouseWheelEventArgs mouseEventArgs)
        {
            var scrollViewer = (ScrollViewer)obj;
            // Delta is positive when the wheel turns up, so the offset shrinks and the view moves
            // up. One standard notch (Delta 120) shifts the offset by 120. Marking the event
            // handled stops the default scrolling as well.
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - mouseEventArgs.Delta);
            mouseEventArgs.Handled = true;
        }

        private void ClearText_MouseDown(object obj, MouseButtonEventArgs ev)
        {
            SurnameBox.Text = string.Empty;
            FirstNameBox.Text = string.Empty;
            // Both card fields are cleared first, so the Dismiss below takes its null branch and
            // shows the empty state.
            selectedCard = null;
            foundCards = null;
            Dismiss();
        }

        public void ShowMessageWindow(string message, string iconPath, string cardIconPath)
        {
            // The window is shown non-modally with Show, so the awaiting search keeps running
            // while it is open.
            messageWindow?.Close();
            SchemeOverlay.Visibility = Visibility.Visible;
            // Owned by the window that hosts this control, so it stays with that window.
            messageWindow = new MessageWindow(Window.GetWindow(this), message, NotificationTypes.NotificationLevel.Info, iconPath, cardIconPath);
            messageWindow.Show();
        }

        /// <summary>
        /// Can be called repeatedly, because the close is null-conditional and the field is reset.
        /// </summary>
        public void HideMessageWindow()
        {
            messageWindow?.Close();
            SchemeOverlay.Visibility = Visibility.Hidden;
            messageWindow = null;
        }

        private void SchemeButton_Click(object obj, RoutedEventArgs ev)
        {
            SchemeOverlay.Visibility = Visibility.Visible;
            // ShowDialog blocks until the picker closes. If nothing was picked, the previous
            // selection is kept.
            schemeSelectionWindow = new SchemeSelectionWindow(Window.GetWindow(this), GetViewModel().SchemeInfoList);
            schemeSelectionWindow.ShowDialog();
            if (schemeSelectionWindow.SelectedScheme != null)
            {
                GetViewModel().SelectedScheme = schemeSelectionWindow.SelectedScheme;
            }
            SchemeOverlay.Visibility = Visibility.Collapsed;
        }

        void UserControl_KeyDown(object obj, KeyEventArgs ev)
        {
            // Enter starts a search from anywhere in the control. The handler returns at its first
            // await.
            if (ev.Key == Key.Return)
                SearchButton_Click(obj, ev);
        }

        #endregion

    }
}
