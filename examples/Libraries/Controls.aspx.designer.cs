namespace Libraries
{
    public partial class Controls
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::NorroVel.GridViewEx gvEmpty;
        protected global::NorroVel.GridViewEx gvCars;
        protected global::NorroVel.WorkCal calMonth;
        protected global::System.Web.UI.WebControls.Label lblDay;
        protected global::NorroVel.MaskedTextBox txtDate;
        protected global::NorroVel.DatePicker dpDate;
        protected global::NorroVel.MaskedTextBox txtTime;
        protected global::System.Web.UI.WebControls.Button btnDate;
        protected global::System.Web.UI.WebControls.Label lblDate;
        protected global::NorroVel.Treeview tvRoutes;
        protected global::System.Web.UI.WebControls.Label lblNode;
        protected global::NorroVel.Valdenex txtValdenex;
        protected global::System.Web.UI.WebControls.Label lblHtcFolder;
    }
}
