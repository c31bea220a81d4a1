namespace CPool
{
    public partial class DestinationTableManagement
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
