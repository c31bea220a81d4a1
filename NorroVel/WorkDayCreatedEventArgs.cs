/*
 * Passes a cell that WorkCal has just built, and its data row, to WorkDayCreated handlers; the row
 * is null for padding cells.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
namespace NorroVel
{
    public class WorkDayCreatedEventArgs : EventArgs
    {
        private TableCell _day;
        private DataRow _dataItem;

        public WorkDayCreatedEventArgs( TableCell day, DataRow dataItem)
        {
            _day = day;
            _dataItem = dataItem;
       }
        
        public TableCell Day
        {
            get { return _day; }
        }

        public DataRow DataItem
        {
            get { return _dataItem; }
        }

    }
}
