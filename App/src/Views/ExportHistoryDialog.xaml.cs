/*
 * Lets the user confirm a destination folder, then writes the supplied card history as one text
 * file with one row per successful card. The constructor loads the saved folder and
 * data-protection choice, and the export button is enabled only while the folder box is non-empty
 * and the protection box is ticked. On export, the folder is checked, an optional confirmation is
 * shown and both settings are saved. WriteExport then builds the text, writes it under the saved
 * folder and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CalleTec.Model;

namespace App.Views
{
	public sealed partial class HistoryExportWindow : Window
	{
		/// <summary>
		/// The rows to export; cards whose Successful flag is false are skipped.
		/// </summary>
		private readonly List<BRARIVELAppletData> cards;

		/// <summary>
		/// When true, a marker is added to the file name.
		/// </summary>
		private readonly bool isPartialExport;

		private DateTime exportTime;

		/// <summary>
		/// Kept by WriteExport so that OnOpenFileClick can rebuild the path of the written file.
		/// </summary>
		private string exportFolder;

		private string exportFileName;

		public HistoryExportWindow(List<BRARIVELAppletData> cards, DateTime exportTime, bool isPartialExport)
		{
			Owner = Application.Current.MainWindow;
			InitializeComponent();
			this.cards = cards;
			this.exportTime = exportTime;
			this.isPartialExport = isPartialExport;
			exportPathBox.Text = CalleTec.Model.ConfigSettings.HistoryExportLocation;
			protectDataCheckBox.IsChecked = CalleTec.Model.ConfigSettings.DataProtection;
			UpdateExportButton();
		}

		private void OnBrowseClick(object sender, RoutedEventArgs e)
		{
			string folder = null;
			if (CardDataParser.TryPickFolder(exportPathBox.Text, out folder))
			{
				exportPathBox.Text = folder;
			}
			UpdateExportButton();
		}

		private void OnInputChanged(object sender, RoutedEventArgs e)
		{
			UpdateExportButton();
		}

		private void OnStateChanged(object sender, RoutedEventArgs e)
		{
			UpdateExportButton();
		}

		private void OnExportClick(object sender, RoutedEventArgs e)
		{
			// A non-empty path to a missing folder only shows an error and keeps the dialog open.
			// An empty path falls through, although the disabled button normally prevents that.
			if (!string.IsNullOrEmpty(exportPathBox.Text) && !Directory.Exists(exportPathBox.Text))
			{
				global::ConfirmDialog messageDialog = new global::ConfirmDialog(UiStrings.qv(), UiStrings.rq(), shouldShowLogMessageButton: false, null, null);
				messageDialog.ShowDialog();
			}
			else
			{
				if (!CalleTec.Model.ConfigSettings.DontShowExportConfirmation)
				{
					bool? confirmed = new ConfirmDialog(CalleTec.Data.ConfirmationMode.RenewCard).ShowDialog();
					// A dismissed dialog (null) counts as a refusal, the same as false.
					if (!confirmed.HasValue || !confirmed.Value)
					{
						return;
					}
				}
				// The settings are saved before writing because WriteExport reads the folder back
				// from ConfigSettings, not from the text box.
				CalleTec.Model.ConfigSettings.HistoryExportLocation = exportPathBox.Text;
				CalleTec.Model.ConfigSettings.DataProtection = (protectDataCheckBox.IsChecked.HasValue && protectDataCheckBox.IsChecked.Value);
				WriteExport();
				Close();
			}
		}

		public void WriteExport()
		{
			statusLabel.Content = string.Empty;
			// Day, month, year, hour, minute and second are joined with one separator piece and no
			// zero padding, so a seconds value of 7 contributes "7" rather than "07".
			string fileStamp = exportTime.Day.ToString() + ResourceLookup.ft(-1382233740) + exportTime.Month.ToString() + ResourceLookup.ft(-1382233740) + exportTime.Year.ToString() + ResourceLookup.ft(-1382233740) + exportTime.Hour.ToString() + ResourceLookup.ft(-1382233740) + exportTime.Minute.ToString() + ResourceLookup.ft(-1382233740) + exportTime.Second.ToString();
			if (isPartialExport)
			{
				fileStamp += ResourceLookup.ft(-1382233748);
			}
			try
			{
				// The text starts with a header line. Each card then adds one line in which every
				// field sits between the same opening and closing pieces.
				string exportText = ResourceLookup.ft(-1382233765) + Environment.NewLine;
				foreach (BRARIVELAppletData card in cards)
				{
					if (!card.Successful)
					{
						continue;
					}
					exportText = exportText + ResourceLookup.ft(-1382234013) + card.Title + ResourceLookup.ft(-1382249978) + card.Initial + ResourceLookup.ft(-1382249978) + card.Surname + ResourceLookup.ft(-1382234021);
					exportText = exportText + ResourceLookup.ft(-1382234013) + card.IssuedBy + ResourceLookup.ft(-1382234021);
					exportText = exportText + ResourceLookup.ft(-1382234013) + card.RegNo + ResourceLookup.ft(-1382234021);
					// MonthEndExpiryDate chooses the expiry format; a missing expiry leaves the
					// field empty between its wrappers.
					if (card.MonthEndExpiryDate)
					{
						DateTime? expiryDate = card.ExpiryDate;
						exportText = exportText + ResourceLookup.ft(-1382234013) + (expiryDate.HasValue ? expiryDate.GetValueOrDefault().ToString(ResourceLookup.ft(-1382249569)) : null) + ResourceLookup.ft(-1382234021);
					}
					else
					{
						DateTime? expiryDate = card.ExpiryDate;
						exportText = exportText + ResourceLookup.ft(-1382234013) + (expiryDate.HasValue ? expiryDate.GetValueOrDefault().ToString(ResourceLookup.ft(-1382249540)) : null) + ResourceLookup.ft(-1382234021);
					}
					exportText = exportText + ResourceLookup.ft(-1382234013) + card.Type + ResourceLookup.ft(-1382234021);
					// PrintDate must have a value. Otherwise .Value throws and the catch below
					// reports the whole export as failed.
					exportText = exportText + ResourceLookup.ft(-1382234013) + card.PrintDate.Value.ToString(ResourceLookup.ft(-1382249540)) + ResourceLookup.ft(-1382234021);
					exportText += ResourceLookup.ft(-1382234013);
					if (card.CardQualifications != null)
					{
						// Qualifications are written sorted by name, each followed by its optional
						// expiry suffix and a separator.
						List<CalleTec.Model.CardQualification> sortedQualifications = (from data in card.CardQualifications
							orderby data.QualName
							select data).ToList();
						string qualifications = string.Empty;
						foreach (CalleTec.Model.CardQualification qualification in sortedQualifications)
						{
							DateTime? expiryDate = qualification.ExpiryDate;
							string expirySuffix;
							if (!expiryDate.HasValue)
							{
								expirySuffix = string.Empty;
							}
							else
							{
								expirySuffix = ResourceLookup.ft(-1382238833) + expiryDate.Value.ToString(ResourceLookup.ft(-1382249540)) + ResourceLookup.ft(-1382238728);
							}
							qualifications = qualifications + qualification.QualName + expirySuffix + ResourceLookup.ft(-1382239170);
						}
						if (qualifications.Length > 0)
						{
							// Removes the last two characters of the joined list; tests and custom
							// fields get the same trim.
							qualifications = qualifications.Substring(0, qualifications.Length - 2);
						}
						exportText = exportText + qualifications + ResourceLookup.ft(-1382234021);
					}
					else
					{
						exportText += ResourceLookup.ft(-1382234021);
					}
					exportText += ResourceLookup.ft(-1382234013);
					string tests = string.Empty;
					if (card.Tests != null)
					{
						foreach (string test in card.Tests)
						{
							tests = tests + test + ResourceLookup.ft(-1382239170);
						}
						if (tests.Length > 0)
						{
							tests = tests.Substring(0, tests.Length - 2);
						}
					}
					exportText = exportText + tests + ResourceLookup.ft(-1382234021);
					// The serial number is written only when it has the expected prefix. The sync
					// and online fields below are written only when it does not, so each row fills
					// one group or the other.
					exportText = exportText + ResourceLookup.ft(-1382234013) + (CardDataParser.StartsWithExpectedPrefix(card.SerialNumber) ? card.SerialNumber : string.Empty) + ResourceLookup.ft(-1382234021);
					exportText = exportText + ResourceLookup.ft(-1382234013) + card.Foil + ResourceLookup.ft(-1382234021);
					exportText = exportText + ResourceLookup.ft(-1382234013) + card.Top + ResourceLookup.ft(-1382234021);
					exportText = exportText + ResourceLookup.ft(-1382234013) + card.Bottom + ResourceLookup.ft(-1382234021);
					exportText = exportText + ResourceLookup.ft(-1382234013) + (CardDataParser.StartsWithExpectedPrefix(card.SerialNumber) ? string.Empty : card.SyncAttempted.ToString()) + ResourceLookup.ft(-1382234021);
					exportText = exportText + ResourceLookup.ft(-1382234013) + (CardDataParser.StartsWithExpectedPrefix(card.SerialNumber) ? string.Empty : (!card.OfflineRead).ToString()) + ResourceLookup.ft(-1382234021);
					exportText = exportText + ResourceLookup.ft(-1382234013) + card.SwipeDateTimeLocal.ToString(ResourceLookup.ft(-1382249540)) + ResourceLookup.ft(-1382249978) + card.SwipeDateTimeLocal.ToLongTimeString() + ResourceLookup.ft(-1382234021);
					exportText += ResourceLookup.ft(-1382234013);
					// The offline update time needs both a value and a prefixed serial number;
					// otherwise the field stays empty.
					if (card.OfflineUpdatedSwipeDateTimeLocal.HasValue && CardDataParser.StartsWithExpectedPrefix(card.SerialNumber))
					{
						exportText = exportText + card.OfflineUpdatedSwipeDateTimeLocal.Value.ToString(ResourceLookup.ft(-1382249540)) + ResourceLookup.ft(-1382249978) + card.OfflineUpdatedSwipeDateTimeLocal.Value.ToLongTimeString();
					}
					exportText += ResourceLookup.ft(-1382234021);
					exportText += ResourceLookup.ft(-1382234013);
					string customFields = string.Empty;
					if (card.CustomDataFields != null)
					{
						// Each custom field whose key starts with one prefix is paired with the
						// field whose key has that prefix swapped for another. If that partner key
						// is absent, the indexer throws and the export fails through the catch.
						foreach (KeyValuePair<string, string> customField in from i in card.CustomDataFields
							where i.Key.StartsWith(ResourceLookup.ft(-1382250292))
							select i)
						{
							string partnerValue = card.CustomDataFields[ResourceLookup.ft(-1382248661) + customField.Key.Replace(ResourceLookup.ft(-1382250292), string.Empty)];
							customFields = customFields + customField.Value + ResourceLookup.ft(-1382238779) + partnerValue + ResourceLookup.ft(-1382239170);
						}
					}
					if (customFields.Length > 0)
					{
						customFields = customFields.Substring(0, customFields.Length - 2);
					}
					exportText = exportText + customFields + ResourceLookup.ft(-1382234021);
					string exportTimeText = exportTime.ToString(ResourceLookup.ft(-1382249540)) + ResourceLookup.ft(-1382249978) + exportTime.ToLongTimeString();
					// Offline reads get an extra marker after the export time.
					if (card.OfflineRead)
					{
						exportTimeText += ResourceLookup.ft(-1382234028);
					}
					exportText = exportText + ResourceLookup.ft(-1382234013) + exportTimeText + ResourceLookup.ft(-1382234013);
					exportText += Environment.NewLine;
				}
				exportFolder = CalleTec.Model.ConfigSettings.HistoryExportLocation;
				// The file name is a fixed prefix, then the stamp, then a fixed ending. The file
				// is written to the saved folder, joined to it by a separator piece.
				exportFileName = ResourceLookup.ft(-1382233926) + fileStamp + ResourceLookup.ft(-1382233947);
				// With no saved folder nothing is written and the open-file button stays hidden,
				// but the status label is still made visible.
				if (!string.IsNullOrEmpty(CalleTec.Model.ConfigSettings.HistoryExportLocation))
				{
					// File.WriteAllText replaces any existing file of the same name.
					File.WriteAllText(CalleTec.Model.ConfigSettings.HistoryExportLocation + ResourceLookup.ft(-1382233968) + exportFileName, exportText);
					statusLabel.Content = UiStrings.sg() + ResourceLookup.ft(-1382249978) + exportFileName;
					openFileButton.Visibility = Visibility.Visible;
				}
				statusLabel.Visibility = Visibility.Visible;
			}
			catch (Exception ex)
			{
				CalleTec.Services.Utils.Logger.LogException(ex);
				string errorMessage = UiStrings.aak() + ResourceLookup.ft(-1382249978) + CalleTec.Model.ConfigSettings.HistoryExportLocation;
				// Adds an extra hint when the exception message contains a particular text.
				if (ex.Message.Contains(ResourceLookup.ft(-1382233976)))
				{
					errorMessage = errorMessage + ResourceLookup.ft(-1382234920) + UiStrings.ri();
				}
				global::ConfirmDialog errorDialog = new global::ConfirmDialog(UiStrings.qv(), errorMessage, shouldShowLogMessageButton: false, null, null);
				errorDialog.ShowDialog();
			}
			// Closes the window whether the write succeeded or failed.
			Close();
		}

		private void OnCancelClick(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void UpdateExportButton()
		{
			// Export is allowed only when the folder text is non-empty and the protection box is
			// ticked; an unticked or indeterminate box disables it.
			if (exportPathBox.Text != string.Empty)
			{
				bool? isChecked = protectDataCheckBox.IsChecked;
				if (isChecked.GetValueOrDefault() && isChecked.HasValue)
				{
					exportButton.IsEnabled = true;
					return;
				}
			}
			exportButton.IsEnabled = false;
		}

		private void OnProtectDataChanged(object sender, RoutedEventArgs e)
		{
			UpdateExportButton();
		}

		private void OnExportPathChanged(object sender, TextChangedEventArgs e)
		{
			UpdateExportButton();
		}

		private void OnCloseRequested(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void OnWindowMouseDown(object sender, MouseButtonEventArgs e)
		{
			// DragMove requires the left button to be down, otherwise WPF throws, which is why the
			// button state is checked.
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				DragMove();
			}
		}

		private void OnOpenFileClick(object sender, RoutedEventArgs e)
		{
			if (!string.IsNullOrEmpty(exportFolder) && !string.IsNullOrEmpty(exportFileName))
			{
				// UseShellExecute opens the file with the program the shell associates with its
				// type.
				Process.Start(new ProcessStartInfo(exportFolder + ResourceLookup.ft(-1382233968) + exportFileName) { UseShellExecute = true });
			}
		}
	}
}
