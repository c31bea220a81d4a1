/*
 * Carries a clicked day's date string and its data row from a TableCellEx postback to
 * CalendarDayClick handlers; the delegate declares those handlers' signature.
 */
using System;
using System.Data;
namespace NorroVel
{
    public class CalendarDayClickEventArgs : EventArgs
    {
        private string _date;
        private DataRow _dataItem;

        public string Date
        {
            get { return _date; }
        }

        public DataRow DataItem
        {
            get { return _dataItem; }
        }

        public CalendarDayClickEventArgs( string date, DataRow dataItem )
        {
            _date = date;
            _dataItem = dataItem;
        }
    }

    public delegate void CalendarDayClickHandler(object sender,
        CalendarDayClickEventArgs e);
}
