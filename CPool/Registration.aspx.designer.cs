namespace CPool
{
    public partial class Registration
    {
        protected global::System.Web.UI.WebControls.TextBox txtLName;
        protected global::System.Web.UI.WebControls.TextBox txtFName;
        protected global::System.Web.UI.WebControls.TextBox txtId;
        protected global::System.Web.UI.WebControls.TextBox txtCPhone;
        protected global::System.Web.UI.WebControls.TextBox txtOffPhone;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.LinkButton LnkPicture;
        protected global::System.Web.UI.WebControls.TextBox txtEAddress;
        protected global::System.Web.UI.WebControls.TextBox txtFreeChairs;
        protected global::System.Web.UI.WebControls.DropDownList ddlDefaultDest;
        protected global::System.Web.UI.WebControls.TextBox txtTimeFrom;
        protected global::System.Web.UI.WebControls.TextBox txtTimeTill;
        protected global::System.Web.UI.WebControls.TextBox txtPassword;
        protected global::System.Web.UI.WebControls.TextBox txtConfirmPW;
        protected global::System.Web.UI.WebControls.Button BtnSave;
        protected global::System.Web.UI.WebControls.Button BtnCancel;
        protected global::System.Web.UI.WebControls.Label lblMessage;
    }
}
