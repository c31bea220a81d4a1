/*
 * Checks a login form: the user name must parse as a nonzero integer ID, which UserBL.CheckUser
 * verifies together with the password, and on a match the user gets a forms-authentication ticket
 * and is redirected. Each failure writes a message to lblError and stops.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Net.Mail;

namespace CPool
{
    public partial class Login : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Title = "Login";
        }

        protected void btnConfirm_Click(object sender, EventArgs e)
        {
            CPoolBL.UserBL _userBL = new CPoolBL.UserBL();
            Int32 iUser=0;
            if ((txtUserName.Text != ""))
            {
                try
                {
                    // Text such as "12a", or a number beyond the Int32 range, throws here, and the
                    // catch reports it instead.
                    iUser = Convert.ToInt32(txtUserName.Text);
                }
                catch
                {
                    lblError.Text = "The UserName must be an ID Number";
                    return;
                }
            }
            else
            {
                lblError.Text = "Please enter UserName and password.";
                return;
            }
            if (iUser == 0 || !_userBL.CheckUser(iUser, txtPassword.Text))
            {
                lblError.Text = "UserName or Password  is wrong. Please try again";
            }
            else
            {
                // Passing false keeps the cookie to the browser session, and the typed text, not
                // the parsed number, becomes the identity name.
                FormsAuthentication.RedirectFromLoginPage(txtUserName.Text, false);
            }
        }



        protected void txtUserName_TextChanged(object sender, EventArgs e)
        {

        }
    }
}
