namespace CPool
{
    public partial class SearchTrips
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
