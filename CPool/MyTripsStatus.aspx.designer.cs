namespace CPool
{
    public partial class MyTripsStatus
    {
        protected global::System.Web.UI.WebControls.Label lblTripOffering;
        protected global::System.Web.UI.WebControls.Label lblHeadDate;
        protected global::System.Web.UI.WebControls.Label lblToday;
        protected global::System.Web.UI.WebControls.Label lblHour;
        protected global::System.Web.UI.WebControls.Label lblTime;
        protected global::System.Web.UI.WebControls.Button btnOffers;
        protected global::System.Web.UI.WebControls.Button btnApplies;
        protected global::System.Web.UI.WebControls.Label lblUpperTitle;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tdTrips;
        protected global::System.Web.UI.WebControls.GridView gvTrips;
        protected global::System.Web.UI.WebControls.Label lblMessage;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tdTitleMatch;
        protected global::System.Web.UI.WebControls.Label lblLowerTitle;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tdMatch;
        protected global::System.Web.UI.WebControls.GridView gvMatch;
    }
}
