namespace CPool
{
    public partial class TripsTable
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.GridView gvTrips;
    }
}
