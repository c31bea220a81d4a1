namespace CPool
{
    public partial class TablesManagement
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
