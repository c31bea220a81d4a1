/*
 * Makes a table cell that has a Date post back when clicked and raise CalendarDayClick with that
 * date and its DataItem. Date is kept in view state so the postback can be matched, while DataItem
 * lives only for the current request.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace NorroVel
{
    public class TableCellEx : TableCell, IPostBackEventHandler
    {
        private CalendarDayClickHandler _calendarDayClickHandler;

        public event CalendarDayClickHandler CalendarDayClick
        {
            add
            {
                lock (this)
                    _calendarDayClickHandler += value;
            }
            remove
            {
                lock (this)
                    _calendarDayClickHandler -= value;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        private string _date;
      
        public string Date
        {
            get
            { 
                // After a postback, the field is empty, so the value saved in view state on the
                // earlier request is read back.
                if ( string.IsNullOrEmpty(_date))
                    _date = (string)ViewState["date"];
                return _date;            
            }
            set
            { ViewState["date"] = _date = value; }
        }

        private DataRow _dataItem = null;

        public DataRow DataItem
        {
            get { return _dataItem; }
            set { _dataItem = value; }
        }

        protected override void OnPreRender(EventArgs e) 
        {
            if ( !string.IsNullOrEmpty(Date))
            {
                // The script posts back to this cell with Date as the argument, which ASP.NET
                // delivers to RaisePostBackEvent.
                string Reference = this.Page.ClientScript.GetPostBackClientHyperlink(this, Date);
                Attributes["onclick"] = Reference;
                Style[HtmlTextWriterStyle.Cursor] = "hand";
            }

            base.OnPreRender(e);
        }

        #region IPostBackEventHandler Members

        public void RaisePostBackEvent(string eventArgument)
        {
            // Only an argument equal to this cell's Date raises the event.
            if (eventArgument == Date)
                OnCalendarDayClick(eventArgument);
        }

        #endregion

        private void OnCalendarDayClick(string date)
        {
            if ( _calendarDayClickHandler != null )
            {
                // DataItem is not kept in view state, so it is null here unless it was set again
                // in this request before the event runs.
                _calendarDayClickHandler(this, new CalendarDayClickEventArgs(date, DataItem));
            }
        }

    }
}
