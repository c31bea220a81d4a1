/*
 * Extends GridView so that a bind with no rows, when ShowWhenEmpty is set, still shows the header
 * and footer around the empty-data content. After the base builds its children, an empty result
 * leads to a hand-built Table that replaces them all. The header and footer rows of that table are
 * kept in _headerRow2 and _footerRow2; HeaderRow and FooterRow fall back to them, and Render uses
 * them to decide whether to render the children.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.ComponentModel.Design;
using System.Web.UI.Design;
using System.Collections;
using System.Web.UI;
namespace NorroVel
{
    public class GridViewEx : System.Web.UI.WebControls.GridView
    {        
        [System.Web.UI.Themeable(true),Category("Behaviour"),
        Bindable(BindableSupport.No)]
        public bool ShowWhenEmpty
        {
            get 
            {
                // On the first read, the getter stores false, so a missing view state entry reads
                // as false.
                if (ViewState["ShowWhenEmpty"] == null)
                    ViewState["ShowWhenEmpty"] = false;

                return (bool)ViewState["ShowWhenEmpty"];
            }
            set { ViewState["ShowWhenEmpty"] = value; }
        }

        public GridViewEx()
            : base()
        {            
        }

        protected override int CreateChildControls(System.Collections.IEnumerable dataSource, bool dataBinding)
        {
            int result = base.CreateChildControls(dataSource, dataBinding);

            // result is the number of data rows the base created; zero means the source was empty.
            if (result == 0 && ShowWhenEmpty)
            {
                Table table = new Table();
                table.ID = this.ID;

                // InitializeRow takes an array of fields, so the column collection is copied into
                // one.
                DataControlField[] copy = new DataControlField[Columns.Count];
                Columns.CopyTo(copy, 0);

                if (ShowHeader)
                {
                    // -1 for both row index and data item index marks rows that have no data item
                    // behind them.
                    _headerRow2 = base.CreateRow(-1, -1, DataControlRowType.Header, DataControlRowState.Normal);
                    InitializeRow(_headerRow2, copy);
                    table.Rows.Add(_headerRow2);
                }

                GridViewRow item = new GridViewRow(-1, -1, DataControlRowType.EmptyDataRow, DataControlRowState.Normal);
                TableCell cell = new TableCell();
                // The single cell spans every declared field; with four columns it spans four.
                cell.ColumnSpan = Columns.Count;
                cell.Width = Unit.Percentage(100);
                // EmptyDataText and EmptyDataTemplate can both appear, with the text placed first.
                if (!string.IsNullOrEmpty(EmptyDataText)) cell.Controls.Add(new LiteralControl(EmptyDataText));
                if (EmptyDataTemplate != null) EmptyDataTemplate.InstantiateIn(cell);
                item.Cells.Add(cell);

                table.Rows.Add(item);

                if (ShowFooter)
                {
                    _footerRow2 = base.CreateRow(-1, -1, DataControlRowType.Footer, DataControlRowState.Normal);
                    InitializeRow(_footerRow2, copy);
                    // The footer is data-bound and RowDataBound is raised, so handlers that fill
                    // the footer still run; the header row gets neither.
                    _footerRow2.DataBind();
                    OnRowDataBound(new GridViewRowEventArgs(_footerRow2));
                    table.Rows.Add(_footerRow2);
                }

                // Removes whatever the base built for the empty source, leaving only the new
                // table.
                this.Controls.Clear();
                this.Controls.Add(table);                
            }

            return result;
        }

        /// <summary>
        /// Mono's GridView renders the table it built itself rather than its child controls, so the
        /// table that replaces it for the empty case is rendered here.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            // When ShowWhenEmpty is set but neither header nor footer is shown, both fields stay
            // null and the base rendering is used.
            if (_headerRow2 != null || _footerRow2 != null)
                RenderChildren(writer);
            else
                base.Render(writer);
        }

        protected GridViewRow _footerRow2 = null;
        protected GridViewRow _headerRow2 = null;      

        /// <summary>
        /// Returns the base footer when one exists, otherwise the footer built for the empty case.
        /// </summary>
        public override GridViewRow FooterRow
        {
            get{

                GridViewRow baseRow =  base.FooterRow;
                if (baseRow != null)
                    return baseRow;

                return _footerRow2;
            }            
        }

        public override GridViewRow HeaderRow
        {
            get
            {

                GridViewRow baseRow = base.HeaderRow;
                if (baseRow != null)
                    return baseRow;

                return _headerRow2;
            }
        }
    }
}
