/*
 * Converts database field values to typed values, substituting 0, an empty string,
 * DateTime.MinValue or false for DBNull.
 */
using System;


namespace BraneTec.Factories
{
    public abstract class BaseFactory
    {
        public static int GetIntValue(object val)
        {
            return val == DBNull.Value ? 0 : Convert.ToInt32(val);
        }

        public static decimal GetDecimalValue(object val)
        {
            // This helper unboxes rather than converts, so a boxed int throws
            // InvalidCastException.
            return val == DBNull.Value ? 0 : (decimal)val;
        }

        public static string GetStringValue(object val)
        {
            return val == DBNull.Value ? "" : (string)val;
        }

        public static DateTime GetDateTimeValue(object val)
        {
            return val == DBNull.Value ? DateTime.MinValue : (DateTime)val;
        }

        public static bool GetBoolValue(object val)
        {
            return val == DBNull.Value ? false : Convert.ToBoolean(val);
        }
    }
}
