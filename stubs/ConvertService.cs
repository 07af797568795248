// Stand-in for the outside library Torvoza.Core: the ConvertService members this project calls.
using System;

namespace Torvoza.Core
{
    public static class ConvertService
    {
        public static bool ConvertToBool(object value)
        {
            return value is DBNull ? false : Convert.ToBoolean(value);
        }

        public static int ConvertToInt(object value)
        {
            return value is DBNull ? 0 : Convert.ToInt32(value);
        }

        public static decimal ConvertToDecimal(object value)
        {
            return value is DBNull ? 0 : Convert.ToDecimal(value);
        }

        public static string ConvertToString(object value)
        {
            return Convert.ToString(value);
        }
    }
}
