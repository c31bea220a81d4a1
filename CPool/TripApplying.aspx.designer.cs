namespace CPool
{
    public partial class TripApplying
    {
        protected global::System.Web.UI.WebControls.Label lblTripOffering;
        protected global::System.Web.UI.WebControls.Label lblMessage;
        protected global::System.Web.UI.WebControls.Label lblHeadDate;
        protected global::System.Web.UI.WebControls.Label lblToday;
        protected global::System.Web.UI.WebControls.Label lblHour;
        protected global::System.Web.UI.WebControls.Label lblTime;
        protected global::System.Web.UI.WebControls.Label lblDestinations;
        protected global::System.Web.UI.WebControls.RangeValidator vldDestination;
        protected global::System.Web.UI.WebControls.DropDownList ddlDestinations;
        protected global::System.Web.UI.WebControls.Label lblTimeLeaving;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator vldTimeFrom;
        protected global::System.Web.UI.WebControls.TextBox txbTimeFrom;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator vldTimeTill;
        protected global::System.Web.UI.WebControls.TextBox txbTimeTo;
        protected global::System.Web.UI.WebControls.Label lblComment;
        protected global::System.Web.UI.WebControls.TextBox txbComment;
        protected global::System.Web.UI.WebControls.Panel pnlMyTripsLink;
        protected global::System.Web.UI.WebControls.Button btnSave;
        protected global::System.Web.UI.WebControls.Button btnCancel;
    }
}
