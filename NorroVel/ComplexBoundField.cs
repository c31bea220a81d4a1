/*
 * Grid column that shows a value read by a data-binding path from each row's data item.
 * InitializeCell puts an HTML-encoding Literal into each data cell and hooks that Literal's
 * DataBinding event. When the row binds, the handler evaluates DataField against the row's
 * DataItem and sets the Literal's text.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace NorroVel
{
    public class ComplexBoundField : DataControlField
    {
        private string _dataField;
        
        public string DataField
        {
            get { return _dataField; }
            set { _dataField = value; }
        }


        public override void InitializeCell(DataControlFieldCell cell, DataControlCellType cellType, DataControlRowState rowState, int rowIndex)
        {
            switch (cellType)
            {
                case DataControlCellType.DataCell:
                    Literal complexDisplay = new Literal();
                    complexDisplay.Mode = LiteralMode.Encode;
                    complexDisplay.DataBinding += new EventHandler(complexDisplay_DataBinding);
                    cell.Controls.Add(complexDisplay);
                    break;
                default:
                    break;
            }
            base.InitializeCell(cell, cellType, rowState, rowIndex);
        }


        void complexDisplay_DataBinding(object sender, EventArgs e)
        {
            Literal complexDisplay = (Literal)sender;
            // The Literal's naming container is cast to GridViewRow, so this field works only
            // inside a GridView; any other row type throws InvalidCastException.
            GridViewRow row = (GridViewRow)complexDisplay.NamingContainer;

            object complexData = DataBinder.Eval(row.DataItem, DataField);

            // A null value leaves the Literal's text empty.
            if (complexData == null)
                return;

            complexDisplay.Text = complexData.ToString();
        }


        /// <summary>
        /// Field copying calls this, so the copy is a ComplexBoundField.
        /// </summary>
        protected override DataControlField CreateField()
        {
            return new ComplexBoundField();
        }
    }
}
