/*
 * Shows one card's details and, each time a card is assigned, derives a cancellation or expiry
 * warning into the view model. Assigning CardData stores the dependency property first.
 * UpdateWarning then sets the view model's SelectedCard and WarningText, and the select button
 * raises CardSelected with that SelectedCard. The DataContext must be a CoreDataViewModel, because
 * every view-model access casts it directly. A converter turns base64 text or raw bytes into a
 * frozen bitmap for image bindings.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using CalleTec.Model;
using CalleTec.ViewModels.Windows;

namespace App.Views
{
	public sealed partial class CardDetailView : UserControl
	{
		public static readonly DependencyProperty CardDataProperty = DependencyProperty.Register(ResourceLookup.ft(-1382240144), typeof(BRARIVELAppletData), typeof(CardDetailView), new PropertyMetadata(null));

		private string statusText;

		public BRARIVELAppletData CardData
		{
			get
			{
				return (BRARIVELAppletData)GetValue(CardDataProperty);
			}
			set
			{
				// UpdateWarning runs only when this CLR property is assigned. Bindings that set
				// CardDataProperty directly skip this setter, since the registered metadata has no
				// change callback.
				SetValue(CardDataProperty, value);
				UpdateWarning(value);
			}
		}

		public CardDetailView()
		{
			InitializeComponent();
		}

		private CoreDataViewModel GetViewModel()
		{
			return (CoreDataViewModel)DataContext;
		}

		public string GetStatusText()
		{
			return statusText;
		}

		public void SetStatusText(string text)
		{
			statusText = text;
		}

		public void UpdateWarning(BRARIVELAppletData card)
		{
			GetViewModel().SelectedCard = card;
			if (card?.FrontCardRenderBytes == null)
			{
				warningBorder.Visibility = Visibility.Collapsed;
				infoBorder.Visibility = Visibility.Collapsed;
				cardImageBorder.Visibility = Visibility.Visible;
			}
			GetViewModel().WarningText = null;
			if (card == null)
			{
				return;
			}
			// The checks read CardData rather than the parameter; when called from the setter the
			// two are the same, because SetValue has already run. A cancellation date takes
			// priority over any expiry check.
			if (!string.IsNullOrEmpty(CardData.CancelledDateStr))
			{
				GetViewModel().WarningText = UiStrings.ne();
			}
			else
			{
				if (CardData.ExpiryDate.HasValue)
				{
					DateTime date = CardData.ExpiryDate.Value.Date;
					// Worked cases relative to today: an expiry three months ago gives the
					// recent-expiry message with the date, an expiry a year ago gives the plain
					// expired message, and an expiry two months ahead gives the upcoming message.
					// An expiry of today matches neither comparison, so no warning is set.
					if (DateTime.Now.Date > date)
					{
						if (DateTime.Now.AddMonths(-6) < date)
						{
							GetViewModel().WarningText = string.Format(ResourceLookup.ft(-1382240052), UiStrings.nk(), date);
						}
						else
						{
							GetViewModel().WarningText = UiStrings.nj();
						}
					}
					else
					{
						if (DateTime.Now.Date < date && date < DateTime.Now.AddMonths(6).Date)
						{
							GetViewModel().WarningText = string.Format(ResourceLookup.ft(-1382240052), UiStrings.nl(), date);
							return;
						}
					}
				}
				else
				{
					GetViewModel().WarningText = null;
				}
			}
		}

		public event EventHandler<BRARIVELAppletData> CardSelected;

		private void OnSelectButtonClick(object sender, RoutedEventArgs e)
		{
			if (GetViewModel().SelectedCard != null)
			{
				CardSelected?.Invoke(this, GetViewModel().SelectedCard);
			}
		}
	}
}
namespace App.Views
{
	internal sealed class ImageBytesConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value != null)
			{
				byte[] array = null;
				if (value is string base64Text)
				{
					array = System.Convert.FromBase64String(base64Text);
				}
				else if (value is byte[] bytes)
				{
					array = bytes;
				}
				// Only a string, read as base64, or a byte array yields an image. Malformed base64
				// throws, and empty arrays or other value types give null.
				if (array != null && array.Length != 0)
				{
					BitmapImage bitmapImage = new BitmapImage();
					using (MemoryStream memoryStream = new MemoryStream(array))
					{
						memoryStream.Position = 0L;
						bitmapImage.BeginInit();
						bitmapImage.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
						// OnLoad makes EndInit read the whole stream, so the stream can be
						// disposed afterwards. Freeze then makes the bitmap immutable and usable
						// from other threads.
						bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
						bitmapImage.UriSource = null;
						bitmapImage.StreamSource = memoryStream;
						bitmapImage.EndInit();
					}
					bitmapImage.Freeze();
					return bitmapImage;
				}
			}
			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
