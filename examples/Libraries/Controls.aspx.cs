/*
 * Drives each control of the example page once. OnInit binds the month calendar on every request
 * so that a clicked day can be matched on postback. Page_Load binds the grids and builds and opens
 * the tree on the first request only. Each event handler then writes its result into a label.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using NorroVel;

namespace Libraries
{
    /// <summary>
    /// The calling program's part for NorroVel: each control once.
    /// </summary>
    public partial class Controls : Page
    {
        #region Page
        protected override void OnInit(EventArgs e)
        {
            // The month is built again on every request, so that a clicked day is found on postback.
            calMonth.DataSource = GetMonth();
            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Set before the postback check, so the folder is shown on every request.
            lblHtcFolder.Text = txtValdenex.HTCFolder;
            if (IsPostBack)
                return;
            // An empty array binds the grid with no data rows; gvEmpty_RowDataBound writes into
            // any footer row that the grid produces.
            gvEmpty.DataSource = new object[0];
            gvEmpty.DataBind();
            // Each row carries a nested Owner object rather than a flat column.
            gvCars.DataSource = new[] { new { Model = "Golf", Owner = new { Name = "Dana" } }, new { Model = "Corolla", Owner = new { Name = "Avi" } } };
            gvCars.DataBind();
            FillTree();
            // Paths follow FillTree's values: 1/12 is node 12 under 1, and 2/21 is node 21 under
            // 2.
            tvRoutes.OpenToSelectedValue("1/12");
            tvRoutes.OpenToPaintValue("2/21", true);
            lblNode.Text = tvRoutes.SelectedNode.ValuePath;
        }

        /// <summary>
        /// April 2026, which starts on a Wednesday (day 4 of the week) and ends on a Thursday.
        /// </summary>
        private DataTable GetMonth()
        {
            DataTable month = new DataTable();
            month.Columns.Add("yom", typeof(string));
            month.Columns.Add("YomBeshavua", typeof(int));
            month.Columns.Add("codSugYom", typeof(int));
            DateTime first = new DateTime(2026, 4, 1);
            // The loop stops once AddDays moves into the next month. A Saturday gets YomBeshavua 7
            // (DayOfWeek 6 plus 1) and codSugYom 3, a Friday gets 6 and 2, and any other day gets
            // codSugYom 1.
            for (DateTime day = first; day.Month == first.Month; day = day.AddDays(1))
                month.Rows.Add(day.ToString("dd/MM/yyyy"), (int)day.DayOfWeek + 1, day.DayOfWeek == DayOfWeek.Saturday ? 3 : day.DayOfWeek == DayOfWeek.Friday ? 2 : 1);
            return month;
        }

        private void FillTree()
        {
            // Order matters: a one-character value starts a top-level node, and each longer value
            // goes under the last top-level node before it. The list must therefore start with a
            // one-character value, or parent is still null.
            string[][] routes = { new[] { "1", "North" }, new[] { "11", "Haifa" }, new[] { "12", "Akko" }, new[] { "2", "South" }, new[] { "21", "Beer Sheva" } };
            TreeNode parent = null;
            foreach (string[] route in routes)
            {
                BRARITIXTreeNode node = new BRARITIXTreeNode { Value = route[0], Text = route[1], SelectAction = TreeNodeSelectAction.SelectExpand };
                if (route[0].Length == 1)
                {
                    tvRoutes.Nodes.Add(node);
                    parent = node;
                }
                else
                    parent.ChildNodes.Add(node);
            }
        }
        #endregion

        #region Handlers
        protected void gvEmpty_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.Footer)
                e.Row.Cells[0].Text = "Footer";
        }

        /// <summary>
        /// The time box shows the time of the request until one is typed.
        /// </summary>
        protected void txtTime_PreRender(object sender, EventArgs e)
        {
            if (txtTime.Text == "")
                txtTime.Text = DateTime.Now.ToString("HH:mm");
        }

        protected void calMonth_WorkDayCreated(object sender, WorkDayCreatedEventArgs e)
        {
            // Calendar cells with no data row get the padding class.
            if (e.DataItem == null)
                e.Day.CssClass = "padding";
        }

        protected void calMonth_CalendarDayClick(object sender, CalendarDayClickEventArgs e)
        {
            lblDay.Text = e.Date;
        }

        protected void btnDate_Click(object sender, EventArgs e)
        {
            // A DateValue of DateTime.MinValue is taken as no valid date; any other value shows as
            // year-month-day.
            lblDate.Text = txtDate.DateValue == DateTime.MinValue ? "Not a date" : txtDate.DateValue.ToString("yyyy-MM-dd");
        }

        protected void tvRoutes_NodeClicked(object sender, TreeNodeEventArgs e)
        {
            // ValuePath joins the node values from the root, as in 2/21.
            lblNode.Text = e.Node.ValuePath;
        }

        protected void tvRoutes_SelectedNodeChanged(object sender, EventArgs e)
        {
            lblNode.Text = tvRoutes.SelectedNode.ValuePath;
        }
        #endregion
    }
}
