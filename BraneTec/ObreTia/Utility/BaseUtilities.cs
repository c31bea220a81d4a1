/*
 * Applies one DataSetDateTime mode to every DateTime column, either of a single table or of each
 * table in a DataSet.
 */
using System;
using System.Data;

namespace ObreTia.Utility
{
    public static class BaseUtilities
    {
        public static void SetDateTimeMode(DataSet data, DataSetDateTime dtMode)
        {
            foreach (DataTable dt in data.Tables)
            {
                SetDateTimeMode(dt, dtMode);
            }
        }
        public static void SetDateTimeMode(DataTable dt, DataSetDateTime dtMode)
        {
            foreach (DataColumn col in dt.Columns)
            {
                if (col.DataType == typeof(System.DateTime))
                {
                    // Once a table has rows, changing a column's mode throws
                    // InvalidOperationException unless the change is between Unspecified and
                    // UnspecifiedLocal.
                    col.DateTimeMode = dtMode;
                }
            }
        }

    }
}
