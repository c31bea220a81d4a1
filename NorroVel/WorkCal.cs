/*
 * Builds a month grid from a DataTable with one row per day, placing each day in a seven-cell week
 * row by its YomBeshavua value. Data comes from DataSource or, when none is set, from GetMonthData
 * when child controls are created. CreateMonth adds the table, CreateDay adds each day in order,
 * FinishMonth pads the last week, and AddHeaderRow inserts the weekday labels on top.
 * WorkDayCreated fires for every cell, and clicks from the day cells are relayed as
 * CalendarDayClick.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using NorroVel;
namespace NorroVel
{
    public class WorkCal : Control, INamingContainer
    {
        public delegate DataTable GetMonthDataDelegate();
        public delegate void WorkDayCreatedDelegate(object sender, WorkDayCreatedEventArgs e);
        public event WorkDayCreatedDelegate WorkDayCreated;
        public event CalendarDayClickHandler CalendarDayClick;

        public GetMonthDataDelegate GetMonthData;

        private int _cellNum = 0;
        private int _rowNum = 0;
        private DataTable _workMonth;
        private Table _tbl;

        public DataTable DataSource
        {
            get { return _workMonth; }
            set
            {
                _workMonth = value;

                // Resets cell numbering so cell IDs restart from tdDay0 when the data is rebound,
                // and builds the month once in place of any month built before.
                _cellNum = 0;
                ChildControlsCreated = false;
                EnsureChildControls();
            }            
        }

        protected override void CreateChildControls()
        {
            if (_workMonth == null && GetMonthData == null ) //no data
                return;

            // GetMonthData is called only when no table is held, and its result is kept for later
            // builds.
            if ( _workMonth== null )
                _workMonth = GetMonthData();
            
            if (_workMonth== null || _workMonth.Rows.Count == 0)  //no data
                return;

            CreateMonth();
            foreach (DataRow row in _workMonth.Rows)
            {
                CreateDay(row);
            }
            FinishMonth();
            AddHeaderRow();
        }

        private void AddHeaderRow()
        {
            TableRow tr = new TableRow();
            tr.ID = "tr" + _rowNum++;
            for (int i = 1; i <= 7; i++)
            {
                TableCell td = new TableCell();
                Label lblDay = new Label();
                lblDay.Text = GetDayLabel(i);
                td.Controls.Add(lblDay);
                tr.Cells.Add(td);                
            }

            // The header row is inserted at index 0 after the weeks are built, so it sits above
            // them without affecting the last-row lookups.
            _tbl.Rows.AddAt(0, tr);
        }
        
        public override Control FindControl(string id)
        {
            return base.FindControl(id);  
        }

        private string GetDayLabel(int i)
        {
            // Maps 1 to 7 onto fixed column labels; any other value gives an empty label.
            switch (i)
            {
                case 1: return "à";
                case 2: return "á";
                case 3: return "â";
                case 4: return "ã";
                case 5: return "ä";
                case 6: return "å";
                case 7: return "ù";
                default:
                    return string.Empty;
            }
        }

        private void FinishMonth()
        {   
            // With the last day at YomBeshavua 5, cells 6 and 7 are added as blanks.
            TableRow tr = _tbl.Rows[_tbl.Rows.Count - 1];
            for (int i = tr.Cells.Count; i < 7; i++)
                CreateWorkDay(tr,null);                
        }

        private void CreateDay(DataRow row)
        {
            TableRow tr = null;
            int iDay = Convert.ToInt32(row["YomBeshavua"]);
            // A value of 1 starts a new week row, and so does the first day.
            if (iDay == 1 || _tbl.Rows.Count == 0)
            {
                tr = CreateWorkWeek();
            }
            else
            {
                tr = _tbl.Rows[_tbl.Rows.Count - 1];
            }

            // A new row that starts after 1 is padded with blanks: a first day with value 3 gets
            // two blank cells before it.
            if (iDay > 1 && tr.Cells.Count == 0)
            {
                for (int i = 1; i<iDay;i++)
                    CreateWorkDay(tr,null);
            }

            CreateWorkDay(tr, row);            
        }

        private void CreateMonth()
        {
            _tbl = new Table();
            _tbl.GridLines = GridLines.Both;
            _tbl.ID = "Month";

            // Right-to-left direction puts the first cell of each week on the right.
            _tbl.Style[HtmlTextWriterStyle.Direction] = "rtl";
            
            Controls.Add(_tbl);            
        }

        private TableRow CreateWorkWeek()
        {
            TableRow tr = new TableRow();
            // Week row IDs are the row count before adding: 0, 1, 2 and so on.
            tr.ID = _tbl.Rows.Count.ToString();
            _tbl.Rows.Add(tr);

            return tr;
        }

        private void CreateWorkDay( TableRow tr, DataRow dr )
        {
            TableCellEx td = new TableCellEx();
            // Blank cells also use up numbers; postbacks reach a cell through its ID, so the same
            // data must rebuild the same tdDay sequence.
            td.ID = "tdDay" + _cellNum++;
            
            tr.Controls.Add(td);

            if (dr == null)
            {
                // Blank cells get no Date, so TableCellEx wires no click for them.
                td.Controls.Add(new LiteralControl("&nbsp;"));
            }
            else
            {
                td.Date = dr["yom"].ToString();
                td.DataItem = dr;
                td.Controls.Add(new LiteralControl(td.Date));
                td.CalendarDayClick +=new CalendarDayClickHandler(day_CalendarDayClick);

                // codSugYom values 1 to 3 choose a CSS class; other values leave the cell without
                // one.
                switch ( Convert.ToInt32(dr["codSugYom"]))
                {
                    case 1:
                        td.CssClass = "luachShana_yomRagil";
                        break;
                    case 2:
                        td.CssClass = "luachShana_yomShishi";
                        break;
                    case 3:
                        td.CssClass = "luachShana_yomShabat";
                        break;
                }
            }

            // Raised for blank cells too, with a null data row.
            OnWorkDayCreated(td, dr);
        }

        void day_CalendarDayClick(object sender, CalendarDayClickEventArgs e)
        {
            if ( CalendarDayClick != null )
            {
                CalendarDayClick(sender, e);
            }
        }

        private void OnWorkDayCreated(TableCell day, DataRow dr)
        {
            if ( WorkDayCreated != null )
            {
                WorkDayCreated(this, new WorkDayCreatedEventArgs(day, dr));
            }
        }
    }
}
