/*
 * Runs six SPromoEx calls once on hand-made data and prints each result. The #: lines make it a
 * file-based program that pulls in the SQLite packages and the project under test. Rows go first
 * into the Server.Data tables of the card service. Then an in-memory SQLite database gets the
 * LocalCheck.sql schema and one local check, and that open connection is passed to the calls that
 * take a factory and a connection.
 */
#:package System.Data.SQLite@2.0.4
#:package SourceGear.sqlite3@3.53.4
#:property Nullable=disable
#:project ../src/Dorvitec.LocalBusiness.Online.csproj

using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using Dorvitec.LocalBusiness.Online;
using CARD = Torvoza.Fgs.Agent;

class Program
{
    static void Main()
    {
        DateTime begin = new DateTime(2026, 12, 1);
        DateTime end = new DateTime(2026, 12, 31);
        // Values follow each table's column order, so this adds coupon S1 as not cancelled.
        CARD.Server.Data.Tables["SPromoEx"].Rows.Add("S1", false);
        CARD.Server.Data.Tables["CheckSPromoEx"].Rows.Add("S1", "V1", begin, 2);
        CARD.Server.Data.Tables["Price"].Rows.Add("C1", "G1", 8.125m);
        DataTable sale = new DataTable();
        sale.Columns.Add("GoodsId");
        DataRow line = sale.Rows.Add("G1");
        using (SQLiteConnection cnn = new SQLiteConnection("Data Source=:memory:"))
        {
            cnn.Open();
            using (SQLiteCommand cmd = cnn.CreateCommand())
            {
                // The schema file is read from the output folder, and the appended rows tie local
                // check C1 to coupon S1.
                cmd.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "LocalCheck.sql"))
                    + "INSERT INTO LocalCheck VALUES ('C1', '2026-12-02 10:00:00', 'V1', 0); INSERT INTO CheckSPromoEx VALUES ('C1', 'S1');";
                cmd.ExecuteNonQuery();
            }
            Console.WriteLine("CheckSpromoIsCancel: " + SPromoEx.CheckSpromoIsCancel("S1"));
            Console.WriteLine("GetCheckCount: " + SPromoEx.GetCheckCount("S1", "V1", begin, true, false));
            Console.WriteLine("GetCheckCountEx: " + SPromoEx.GetCheckCountEx(SQLiteFactory.Instance, cnn, "S1", "V1", begin, end));
            Console.WriteLine("GetCheckQuantityEx: " + SPromoEx.GetCheckQuantityEx(SQLiteFactory.Instance, cnn, "S1", "V1", begin, end, string.Empty));
            Console.WriteLine("GetNotDealedCheckCount: " + SPromoEx.GetNotDealedCheckCount(SQLiteFactory.Instance, cnn, "S1", "V1", begin, end));
            Console.WriteLine("GetBalancePrice: " + SPromoEx.GetBalancePrice(line, "C1", string.Empty, 0));
        }
    }
}
