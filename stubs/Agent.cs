// Stand-in for the member-card service and its client, Torvoza.Fgs.Agent: it answers from Server.Data.
using System;
using System.Data;
using System.Text.RegularExpressions;

namespace Torvoza.Fgs.Agent
{
    public static class Server
    {
        public static readonly DataSet Data = new DataSet();

        static Server()
        {
            Data.Tables.Add("SPromoEx").Columns.AddRange(new[] { new DataColumn("SPromoID"), new DataColumn("Cancel", typeof(bool)) });
            Data.Tables.Add("CheckSPromoEx").Columns.AddRange(new[] { new DataColumn("SPromoID"), new DataColumn("Vip_Card"), new DataColumn("CheckDate", typeof(DateTime)), new DataColumn("Quantity", typeof(int)) });
            Data.Tables.Add("Price").Columns.AddRange(new[] { new DataColumn("CustomerID"), new DataColumn("GoodsID"), new DataColumn("BalancePrice", typeof(decimal)) });
        }
    }

    public static class Generic
    {
        public static DataSet GetTableData(string tableName, string fields, string filter)
        {
            DataTable rows = new DataView(Server.Data.Tables[tableName]) { RowFilter = "1=1" + filter }.ToTable();
            DataTable result = new DataSet().Tables.Add(tableName);
            foreach (string field in Regex.Split(fields, @",(?![^(]*\))"))
            {
                string[] parts = field.Split(" AS ");
                rows.Columns.Add("Field" + result.Columns.Count, typeof(object), parts[0]);
                result.Columns.Add(parts[1].Trim(), typeof(object));
            }
            foreach (DataRow row in rows.Rows)
            {
                result.Rows.Add(row.ItemArray[^result.Columns.Count..]);
            }
            return result.DataSet;
        }
    }

    public static class SPromoEx
    {
        public static int GetCheckCount(string spromoID, string vip, DateTime date, bool bMonth, bool bDay)
        {
            DateTime from = bDay ? date.Date : bMonth ? new DateTime(date.Year, date.Month, 1) : DateTime.MinValue;
            DateTime to = bDay ? from.AddDays(1) : bMonth ? from.AddMonths(1) : DateTime.MaxValue;
            return CheckRows(spromoID, vip, from, to).Length;
        }

        public static int GetCheckCount(string spromoID, string vip, DateTime beginDate, DateTime endDate)
        {
            return CheckRows(spromoID, vip, beginDate.Date, endDate.Date.AddDays(1)).Length;
        }

        public static int GetCheckQuantity(string spromoID, string vip, DateTime beginDate, DateTime endDate)
        {
            int quantity = 0;
            foreach (DataRow row in CheckRows(spromoID, vip, beginDate.Date, endDate.Date.AddDays(1)))
            {
                quantity += (int)row["Quantity"];
            }
            return quantity;
        }

        private static DataRow[] CheckRows(string spromoID, string vip, DateTime from, DateTime to)
        {
            return Array.FindAll(Server.Data.Tables["CheckSPromoEx"].Select(), row => Equals(row["SPromoID"], spromoID) && Equals(row["Vip_Card"], vip)
                && (DateTime)row["CheckDate"] >= from && (DateTime)row["CheckDate"] < to);
        }
    }

    public static class Price
    {
        public static decimal GetBalancePriceByRetail(string customerID, string goodsID, string reserved1, string reserved2, string reserved3)
        {
            DataRow price = Array.Find(Server.Data.Tables["Price"].Select(), row => Equals(row["CustomerID"], customerID) && Equals(row["GoodsID"], goodsID));
            return price == null ? -1 : (decimal)price["BalancePrice"];
        }
    }
}
