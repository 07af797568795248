/*
 * Answers promotion-coupon questions for a point-of-sale client: whether a coupon is cancelled,
 * how often or how much a card used it in a period, and a goods cost price. Every public query
 * except GetNotDealedCheckCount first checks GenericObject.IsOffline and, if offline, returns a
 * fallback (false, -1 or the passed-in price) without calling the remote CARD services.
 * GetCheckCountEx adds the remote count to a count of local bills not yet uploaded, which
 * GetNotDealedCheckCount reads through the caller's already open connection.
 */
using System;
using System.Data;
using System.Data.Common;

using Dorvitec.Generic;
using Torvoza.Core;

using CARD = Torvoza.Fgs.Agent;

namespace Dorvitec.LocalBusiness.Online
{
    public class SPromoEx
    {
        /// <summary>
        /// 检查选购优惠券是否为已作废的
        /// </summary>
        /// <param name="spromoID">优惠券主键</param>
        /// <returns>True已作废,False正常</returns>
        public static bool CheckSpromoIsCancel(string spromoID)
        {
            if (GenericObject.IsOffline)
            {
                return false;
            }
            // Quotes in the ID are doubled before it is embedded in the filter text, and a null ID
            // becomes an empty string.
            DataTable dt = CARD.Generic.GetTableData("SPromoEx", "ISNULL(Cancel,0) AS Cancel", " AND SPromoID = '" + (spromoID ?? string.Empty).Replace("'", "''") + "'").Tables[0];
            // Zero rows or more than one row are both treated as not cancelled.
            if (dt.Rows.Count == 1)
            {
                return ConvertService.ConvertToBool(dt.Rows[0]["Cancel"]);
            }
            return false;
        }

        /// <summary>
        /// 获取当月支付此选购优惠券的次数
        /// </summary>
        /// <param name="spromoID">选购优惠券ID</param>
        /// <param name="vip">Vip卡</param>
        /// <returns>当月支付次数</returns>
        public static int GetCheckCount(string spromoID, string vip, DateTime date, bool bMonth, bool bDay)
        {
            if (GenericObject.IsOffline)
            {
                // -1 tells the caller that no count could be obtained offline, which is distinct
                // from zero uses.
                return -1;
            }

            return CARD.SPromoEx.GetCheckCount(spromoID, vip, date, bMonth, bDay);
        }

        /// <summary>
        /// 获取当月支付此选购优惠券的次数(新会员系统)
        /// </summary>
        /// <param name="spromoID">选购优惠券ID</param>
        /// <param name="vip">Vip卡</param>
        /// <returns>当月支付次数</returns>
        public static int GetCheckCountEx(DbProviderFactory fact,DbConnection cnn, string spromoID, string vip, DateTime beginDate,DateTime endDate)
        {
            if (GenericObject.IsOffline)
            {
                return -1;
            }

            // Adds local bills still pending upload to the remote count, for example 2 remote plus
            // 1 pending gives 3.
            return CARD.SPromoEx.GetCheckCount(spromoID, vip, beginDate, endDate) +GetNotDealedCheckCount(fact,cnn,spromoID,vip,beginDate,endDate);
        }
        /// <summary>
        /// 获取当月支付此选购优惠券的数量(新会员系统)
        /// </summary>
        /// <param name="spromoID">选购优惠券ID</param>
        /// <param name="vip">Vip卡</param>
        /// <returns>当月支付数量</returns>
        public static int GetCheckQuantityEx(DbProviderFactory fact, DbConnection cnn, string spromoID, string vip, DateTime beginDate, DateTime endDate,string tbDetail)
        {
            if (GenericObject.IsOffline)
            {
                return -1;
            }

            // Only the remote quantity is returned; unlike GetCheckCountEx, nothing from local
            // pending bills is added.
            return CARD.SPromoEx.GetCheckQuantity(spromoID, vip, beginDate, endDate);
        }
        /// <summary>
        /// 获取未上传单据中支付此选购优惠券的次数
        /// </summary>
        /// <param name="spromoID">选购优惠券ID</param>
        /// <param name="vip">Vip卡</param>
        /// <returns>未上传单据支付次数</returns>
        public static int GetNotDealedCheckCount(DbProviderFactory fact, DbConnection cnn, string spromoID, string vip, DateTime beginDate, DateTime endDate)
        {
            using (DbCommand cmd = cnn.CreateCommand())
            {
                // Dates are widened to whole days, from 00:00:00 on the begin date to 23:59:59 on
                // the end date, and a bill counts only while Dealed is null or 0.
                string sql = string.Format(@"SELECT COUNT(CheckID) FROM CheckSPromoEx a
                                        WHERE a.SPromoID=?
                                                AND EXISTS(SELECT 1 FROM LocalCheck
                                                            WHERE (Dealed IS NULL OR Dealed=0) AND CheckID=A.CheckID
                                                                AND CheckDate>='{0}' AND CheckDate<='{1}' AND Vip_Card=?)
                        ", beginDate.ToString("yyyy-MM-dd 00:00:00"), endDate.ToString("yyyy-MM-dd 23:59:59"));
                DbParameter spromoPara = fact.CreateParameter();
                spromoPara.Value = spromoID ?? string.Empty;
                DbParameter vipPara = fact.CreateParameter();
                vipPara.Value = vip;

                // The ? markers are positional, so the coupon ID must be added before the VIP card
                // to match their order in the SQL.
                cmd.Parameters.Add(spromoPara);
                cmd.Parameters.Add(vipPara);
                cmd.CommandText = sql;

                return ConvertService.ConvertToInt(cmd.ExecuteScalar());
            }
        }

        /// <summary>
        /// 获取成本
        /// </summary>
        public static decimal GetBalancePrice(DataRow dr,string customerID,string status,decimal SourceBalancePrice)
        {
            decimal BalancePrice = 0;
            if (GenericObject.IsOffline)
            {
                // The offline path returns the caller's price without rounding.
                return SourceBalancePrice;
            }
            // Gift sales and gift returns skip the lookup and keep a cost of 0.
            if (status != "赠送" && status != "赠送退货")
            {
                BalancePrice = CARD.Price.GetBalancePriceByRetail(customerID, ConvertService.ConvertToString(dr["GoodsId"]), "", "", "");
                // -1 from the retail lookup triggers the fallback DiscountPrice times
                // MarketPlaceDiscount, for example 50 × 0.8 = 40.
                if (BalancePrice == -1)
                {
                    BalancePrice = ConvertService.ConvertToDecimal(dr["DiscountPrice"]) * ConvertService.ConvertToDecimal(dr["MarketPlaceDiscount"]);
                }
            }
            // Math.Round on a decimal rounds half to even, so 12.345 becomes 12.34.
            return Math.Round(BalancePrice, 2);
        }
    }
}
