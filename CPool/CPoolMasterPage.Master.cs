/*
 * Master page that, on the first load only, hides the header placeholder when the query string has
 * a numeric TripID or UserId. For a signed-in visitor it also shows the user's full name, looked
 * up by parsing the identity name as a numeric user id.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CPoolEntities;
using CPoolBL;

namespace CPool
{
    public partial class CPoolMasterPage : System.Web.UI.MasterPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {

            UserBL userBL = new UserBL();

            
            if (!IsPostBack)
            {
                int id;
                string tripID = Page.Request.QueryString.Get("TripID");
                string userId = Page.Request.QueryString.Get("UserId");
                // TryParse rejects both a missing and a non-numeric value, so only a numeric id
                // hides the header; the parsed id itself is not used afterwards.
                if (Int32.TryParse(tripID, out id))//TripID
                    cPoolHeader.Visible = false;
                if (Int32.TryParse(userId, out id))// the other users details
                    cPoolHeader.Visible = false;
                // A visitor who is not logged in (registering) has no name to show.
                if (Page.User.Identity.IsAuthenticated)
                {
                    // int.Parse throws if the identity name is not a number, so this lookup
                    // depends on the login storing the numeric user id as the name.
                    User user = userBL.GetUsersDetails(int.Parse(Page.User.Identity.Name));
                    lblUserName.Text = user.UserFirstName + " " + user.UserLastName;
                }
            }
        }

        
    }
}
