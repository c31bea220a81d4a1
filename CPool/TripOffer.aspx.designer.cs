namespace CPool
{
    public partial class TripOffer
    {
        protected global::System.Web.UI.WebControls.Label lblTripOffering;
        protected global::System.Web.UI.WebControls.Label lblMessage;
        protected global::System.Web.UI.WebControls.Label lblHeadDate;
        protected global::System.Web.UI.WebControls.Label lblToday;
        protected global::System.Web.UI.WebControls.Label lblHour;
        protected global::System.Web.UI.WebControls.Label lblTime;
        protected global::System.Web.UI.WebControls.Label lblDestinations;
        protected global::System.Web.UI.WebControls.RangeValidator vldDestinations;
        protected global::System.Web.UI.WebControls.DropDownList ddlDestinations;
        protected global::System.Web.UI.WebControls.Label lblTimeLeaving;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator vldTripTime;
        protected global::System.Web.UI.WebControls.TextBox txbTripTime;
        protected global::System.Web.UI.WebControls.Label lblPickupLocation;
        protected global::System.Web.UI.WebControls.RangeValidator vldPickupLocation;
        protected global::System.Web.UI.WebControls.DropDownList ddlPickupLocation;
        protected global::System.Web.UI.WebControls.Label lblFreeSeats;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator vldFreeSeats;
        protected global::System.Web.UI.WebControls.TextBox txbNumOfSeats;
        protected global::System.Web.UI.WebControls.Label lblComment;
        protected global::System.Web.UI.WebControls.TextBox txbComment;
        protected global::System.Web.UI.WebControls.Panel pnlMyTripsLink;
        protected global::System.Web.UI.WebControls.Button btnSave;
        protected global::System.Web.UI.WebControls.Button btnCancel;
    }
}
