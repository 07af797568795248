/*
 * Checks SPromoEx from Dorvitec.LocalBusiness.Online against the static Server.Data tables of the
 * card service and, for the local counts, an in-memory SQLite database. Because those tables are
 * process-wide, the constructor runs before every test. It empties them, turns
 * GenericObject.IsOffline off and puts back the single price row C1/G1 at 12.345. Each test adds
 * its own rows and compares the returned values.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using Dorvitec.Generic;
using Torvoza.Fgs.Agent;
using Xunit;

namespace Dorvitec.LocalBusiness.Online.Tests
{
    public class SPromoExTests
    {
        /// <summary>
        /// These reference the live tables, so rows added here are what the service reads.
        /// </summary>
        private readonly DataTable spromo = Server.Data.Tables["SPromoEx"];
        private readonly DataTable checks = Server.Data.Tables["CheckSPromoEx"];
        private readonly DateTime begin = new DateTime(2026, 3, 1);
        private readonly DateTime end = new DateTime(2026, 3, 31);

        public SPromoExTests()
        {
            GenericObject.IsOffline = false;
            foreach (DataTable table in Server.Data.Tables)
            {
                table.Clear();
            }
            Server.Data.Tables["Price"].Rows.Add("C1", "G1", 12.345m);
        }

        [Fact]
        public void CheckSpromoIsCancelGivesTrueOnlyForCancelledCoupon()
        {
            // The apostrophe checks that an ID containing a quote still finds its row, while a
            // DBNull flag, an unknown ID and null all give false.
            spromo.Rows.Add("O'K", true);
            spromo.Rows.Add("S1", DBNull.Value);
            spromo.Rows.Add("S2", false);
            Assert.True(SPromoEx.CheckSpromoIsCancel("O'K"));
            Assert.False(SPromoEx.CheckSpromoIsCancel("S1"));
            Assert.False(SPromoEx.CheckSpromoIsCancel("S2"));
            Assert.False(SPromoEx.CheckSpromoIsCancel("S3"));
            Assert.False(SPromoEx.CheckSpromoIsCancel(null));
        }

        [Fact]
        public void GetCheckCountCountsMonthOrDay()
        {
            DateTime day = new DateTime(2026, 3, 5, 10, 0, 0);
            checks.Rows.Add("S1", "V1", day, 1);
            checks.Rows.Add("S1", "V1", new DateTime(2026, 3, 20), 1);
            // Month mode counts both March checks, and day mode keeps only the one on the 5th
            // despite the 10:00 time.
            Assert.Equal(2, SPromoEx.GetCheckCount("S1", "V1", day, true, false));
            Assert.Equal(1, SPromoEx.GetCheckCount("S1", "V1", day, false, true));
        }

        [Fact]
        public void GetCheckQuantityExSumsUploadedQuantity()
        {
            // A check at 31 March 09:00 still counts, so the end date covers its whole day, and a
            // null factory and connection are enough for this call.
            checks.Rows.Add("S1", "V1", end.AddHours(9), 2);
            Assert.Equal(2, SPromoEx.GetCheckQuantityEx(null, null, "S1", "V1", begin, end, null));
        }

        [Fact]
        public void GetNotDealedCheckCountAndGetCheckCountExCountUnsyncedChecksInSpan()
        {
            checks.Rows.Add("S1", "V1", begin, 1);
            using (DbConnection cnn = OpenLocal())
            {
                // Local rows C1, C2 and C3 match S1, V1 and March, and 2 of them are expected,
                // while C4, C5 and C6 differ in card, month or coupon. The count that includes the
                // uploaded row is one more, 3.
                Assert.Equal(2, SPromoEx.GetNotDealedCheckCount(SQLiteFactory.Instance, cnn, "S1", "V1", begin, end));
                Assert.Equal(3, SPromoEx.GetCheckCountEx(SQLiteFactory.Instance, cnn, "S1", "V1", begin, end));
            }
        }

        [Fact]
        public void GetBalancePriceRoundsPriceFallsBackOrGivesZeroForGifts()
        {
            DataRow line = SaleLine("G1");
            // 12.345 becomes 12.34, so the half is not rounded up. G2 has no Price row and gives
            // 85.00, the line's 100 times 0.85, and both gift types give 0 despite a fallback of
            // 5.
            Assert.Equal(12.34m, SPromoEx.GetBalancePrice(line, "C1", string.Empty, 0));
            Assert.Equal(85.00m, SPromoEx.GetBalancePrice(SaleLine("G2"), "C1", string.Empty, 0));
            Assert.Equal(0m, SPromoEx.GetBalancePrice(line, "C1", "赠送", 5));
            Assert.Equal(0m, SPromoEx.GetBalancePrice(line, "C1", "赠送退货", 5));
        }

        [Fact]
        public void OfflineGivesOfflineAnswers()
        {
            spromo.Rows.Add("S1", true);
            // Offline, the cancelled coupon reads as not cancelled, the counts give -1 and the
            // price is the fallback 7 rather than 12.34.
            GenericObject.IsOffline = true;
            Assert.False(SPromoEx.CheckSpromoIsCancel("S1"));
            Assert.Equal(-1, SPromoEx.GetCheckCount("S1", "V1", begin, true, false));
            Assert.Equal(-1, SPromoEx.GetCheckCountEx(null, null, "S1", "V1", begin, end));
            Assert.Equal(-1, SPromoEx.GetCheckQuantityEx(null, null, "S1", "V1", begin, end, null));
            Assert.Equal(7m, SPromoEx.GetBalancePrice(SaleLine("G1"), "C1", string.Empty, 7m));
        }

        private static DataRow SaleLine(string goodsID)
        {
            DataTable sale = new DataTable();
            sale.Columns.Add("GoodsId");
            sale.Columns.Add("DiscountPrice", typeof(decimal));
            sale.Columns.Add("MarketPlaceDiscount", typeof(decimal));
            return sale.Rows.Add(goodsID, 100m, 0.85m);
        }

        private static DbConnection OpenLocal()
        {
            // An in-memory database lives only while this connection is open, so it is returned
            // open and the caller must dispose it.
            DbConnection cnn = new SQLiteConnection("Data Source=:memory:");
            cnn.Open();
            using (DbCommand cmd = cnn.CreateCommand())
            {
                cmd.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "LocalCheck.sql")) + @"
INSERT INTO LocalCheck VALUES ('C1', '2026-03-01 09:00:00', 'V1', NULL), ('C2', '2026-03-31 09:00:00', 'V1', 0),
    ('C3', '2026-03-10 09:00:00', 'V1', 1), ('C4', '2026-03-10 09:00:00', 'V2', 0), ('C5', '2026-04-01 09:00:00', 'V1', 0),
    ('C6', '2026-03-10 09:00:00', 'V1', 0);
INSERT INTO CheckSPromoEx VALUES ('C1', 'S1'), ('C2', 'S1'), ('C3', 'S1'), ('C4', 'S1'), ('C5', 'S1'), ('C6', 'S2');";
                cmd.ExecuteNonQuery();
            }
            return cnn;
        }
    }
}
