/*
 * Sets the raw fields of one applet-data object step by step and checks what each computed
 * property gives after each change. Every assertion reads a property derived from other fields, so
 * the order of setting and checking matters.
 */
using System;
using System.Collections.Generic;
using CalleTec.Model;
using Xunit;

namespace Security.Tests
{
    public class ModelTests
    {
        /// <summary>
        /// The read-only rules the app shows and exports cards by: local times, scan outcome,
        /// month-end expiry and which detail tabs a card has.
        /// </summary>
        [Fact]
        public void AppletDataComputedRules()
        {
            // A time read back from the store has no kind: it is UTC.
            DateTime stored = new DateTime(2024, 7, 1, 12, 30, 0, DateTimeKind.Unspecified);
            // Both local-time properties convert the same way. The offline one stays null until
            // its raw value is set, as the next two asserts show.
            var card = new BRARIVELAppletData { SwipeDateTime = stored };
            DateTime expectedLocal = DateTime.SpecifyKind(stored, DateTimeKind.Utc).ToLocalTime();
            Assert.Equal(expectedLocal, card.SwipeDateTimeLocal);
            Assert.Null(card.OfflineUpdatedSwipeDateTimeLocal);
            card.OfflineUpdatedSwipeDateTime = stored;
            Assert.Equal(expectedLocal, card.OfflineUpdatedSwipeDateTimeLocal);

            // Of the statuses tried, only Written counts as successful and only WriteFailed as
            // pending. A rejected status and EMPTY are neither.
            card.CardScanStatus = CardScanStatus.Written;
            Assert.True(card.Successful);
            Assert.False(card.Pending);
            card.CardScanStatus = CardScanStatus.WriteFailed;
            Assert.False(card.Successful);
            Assert.True(card.Pending);
            card.CardScanStatus = CardScanStatus.RejectedInvalidCsn;
            Assert.False(card.Successful || card.Pending);
            card.CardScanStatus = CardScanStatus.EMPTY;
            Assert.False(card.Successful || card.Pending);

            // With ExpiryDate unset this is false. It is true on the last day of a month, whether
            // that is 29 Feb in the leap year 2024 or 28 Feb in 2023. It is false on 28 Feb 2024,
            // because 29 Feb follows it.
            Assert.False(card.MonthEndExpiryDate);
            card.ExpiryDate = new DateTime(2024, 2, 29);
            Assert.True(card.MonthEndExpiryDate);
            card.ExpiryDate = new DateTime(2023, 2, 28);
            Assert.True(card.MonthEndExpiryDate);
            card.ExpiryDate = new DateTime(2024, 2, 28);
            Assert.False(card.MonthEndExpiryDate);

            // A null list and an empty list both give false, and one entry gives true. QualName
            // reads back the Text that was set.
            Assert.False(card.HasQualifications);
            card.CardQualifications = new List<CardQualification>();
            Assert.False(card.HasQualifications);
            card.CardQualifications.Add(new CardQualification { Text = "Plant operator" });
            Assert.True(card.HasQualifications);
            Assert.Equal("Plant operator", card.CardQualifications[0].QualName);

            // Each flag looks for a third-party applet by its own name, CTB for one and CSG for
            // the other, so adding the second applet leaves the first flag true.
            Assert.False(card.HasCITB || card.HasCourseSight);
            card.ThirdPartyAppletsData = new List<ThirdPartyAppletData> { new ThirdPartyAppletData { AppletName = "CTB" } };
            Assert.True(card.HasCITB);
            Assert.False(card.HasCourseSight);
            card.ThirdPartyAppletsData.Add(new ThirdPartyAppletData { AppletName = "CSG" });
            Assert.True(card.HasCITB && card.HasCourseSight);
        }
    }
}
