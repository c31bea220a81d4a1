namespace Libraries
{
    public partial class Default
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Button btnSqlError;
        protected global::System.Web.UI.WebControls.Button btnArgumentError;
        protected global::System.Web.UI.WebControls.Button btnOtherError;
        protected global::System.Web.UI.WebControls.TextBox txtSignIn;
        protected global::System.Web.UI.WebControls.Button btnSignIn;
        protected global::System.Web.UI.WebControls.Label lblSignIn;
        protected global::System.Web.UI.WebControls.TextBox txtName;
        protected global::System.Web.UI.WebControls.TextBox txtFrom;
        protected global::System.Web.UI.WebControls.TextBox txtTo;
        protected global::System.Web.UI.WebControls.TextBox txtDestination;
        protected global::System.Web.UI.WebControls.Button btnSendMail;
        protected global::System.Web.UI.WebControls.Label lblMail;
        protected global::System.Web.UI.WebControls.Button btnCallService;
        protected global::System.Web.UI.WebControls.Label lblService;
        protected global::System.Web.UI.WebControls.Button btnRunDal;
        protected global::System.Web.UI.WebControls.Literal litResults;
    }
}
