/*
 * Form for creating an apply trip for today, also reused as a read-only view of an existing trip.
 * Any query string switches to view mode on every request: the first query value is parsed as a
 * trip id, the trip is loaded through TripBL, and inputs and buttons are disabled or hidden.
 * Without a query string, the first load binds the destinations and fills the user's defaults.
 * Saving copies the inputs into _trip, checks the time window and inserts the trip through TripBL.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CPoolBL;
using CPoolEntities;


namespace CPool
{
    public partial class TripApplying : System.Web.UI.Page
    {
        TripBL _tripBL = new TripBL();
        UserBL _userBL = new UserBL();

        /// <summary>
        /// In view mode this holds the loaded trip; otherwise StoreTripFields fills it before
        /// InsertTrip.
        /// </summary>
        Trip _trip = new Trip();

        /// <summary>
        /// Attributes added in OnInit come before load and postback handling, so both time boxes
        /// render these client handlers on every response.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            txbTimeFrom.Attributes.Add("onkeypress", "validateNumKey()");
            txbTimeFrom.Attributes.Add("onblur", "CheckTime(this)");
            txbTimeFrom.Attributes.Add("onkeyUp", "addDashesTime(this)");
            txbTimeTo.Attributes.Add("onkeypress", "validateNumKey()");
            txbTimeTo.Attributes.Add("onblur", "CheckTime(this)");
            txbTimeTo.Attributes.Add("onkeyUp", "addDashesTime(this)");
            base.OnInit(e);

        }
        protected void Page_Load(object sender, EventArgs e)
        {

            // Hidden at the start of each request, and shown again only after a successful save.
            pnlMyTripsLink.Visible = false;
            //this code will run only for popUpWindow
            if (this.Page.Request.QueryString.Count > 0)
            {
                // The list is rebound before LoadAsPopUp selects the trip's destination, because
                // SelectedValue must match an item of the bound list.
                PopulateDDLDestionation();
                LoadAsPopUp();
            }

            else
            //else continue to this part of page load
            {
                lblToday.Text = DateTime.Today.ToShortDateString();
                lblTime.Text = DateTime.Now.ToShortTimeString();
                if (!IsPostBack)
                {
                    PopulateDDLDestionation();
                    // The identity name is parsed as the numeric user id, and int.Parse throws if
                    // it is not a number.
                    SetDefultTripInfo(User.Identity.Name);
                }
                
            }
        }
        /*~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~*/
        private void LoadAsPopUp()
        {
            // Get the TripID from the URL
            this._trip = _tripBL.GetTripDetails(int.Parse(this.Page.Request.QueryString.GetValues(0)[0]));

            this.ddlDestinations.SelectedValue = this._trip.TripCodeDestinishion.ToString();
            this.txbTimeFrom.Text = this._trip.TripTimeSpanFrom;
            this.txbTimeTo.Text = this._trip.TripTimeSpanTill;
            this.txbComment.Text = this._trip.TripComments;
            // make the Controls disableds
            this.ddlDestinations.Enabled = false;
            this.txbTimeFrom.Enabled = false;
            this.txbTimeTo.Enabled = false;
            this.txbComment.Enabled = false;

            // Hide other menus
            this.lblToday.Visible = false;
            this.lblTime.Visible = false;
            this.lblHeadDate.Visible = false;
            this.lblHour.Visible = false;

            // removing the buttons
            this.btnCancel.Visible = false;
            this.btnSave.Visible = false;
            this.pnlMyTripsLink.Visible = false;

        }
        /*~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~*/
        private void SetDefultTripInfo(string userID)
        {
            User user = _userBL.GetUsersDetails(int.Parse(userID));

            // The user's default destination code must be among the bound items, which is why
            // PopulateDDLDestionation runs first.
            this.ddlDestinations.SelectedValue = user.DefaultDestination.ToString();
            this.txbTimeFrom.Text = user.DefaultTimeSpanFrom.Trim();
            this.txbTimeTo.Text = user.DefaultTimeSpanTill.Trim();

            this.lblMessage.Text = "Default values were loaded";
        }
        /*~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~*/
        private void PopulateDDLDestionation()
        {
            // Each item's CodeDestination becomes the list value, which SelectedValue and
            // StoreTripFields use, and TeurDestination becomes the shown text.
            this.ddlDestinations.DataSource = _userBL.GetDestination();
            this.ddlDestinations.DataValueField = "CodeDestination";
            this.ddlDestinations.DataTextField = "TeurDestination";
            this.ddlDestinations.DataBind();
        }
        /*~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~*/
        protected void btnSave_Click(object sender, EventArgs e)
        {
            // The failure text is set first and replaced only when both steps succeed, and
            // StoreTripFields may overwrite it with a time span message. Because of &&, InsertTrip
            // is not called when StoreTripFields returns false.
            lblMessage.Text = "Your data wasn't updated.";
            if (StoreTripFields() && _tripBL.InsertTrip(this._trip))
            {
                // After a successful save the form cannot be submitted again, because Save and
                // Cancel are hidden and the link panel is shown.
                this.btnCancel.Visible = false;
                this.btnSave.Visible = false;
                this.pnlMyTripsLink.Visible = true;


                lblMessage.Text = "Your data was saved succesfully.";

            }
                
             else
            {
                btnCancel.OnClientClick = "Cancel";
                btnCancel.OnClientClick = "CloseWindow()";
            }
        }
        /*~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~*/
        private bool StoreTripFields()
        {
            // hardcoded for applying

            bool retVal = false;
            int numVal;

            retVal = Int32.TryParse(User.Identity.Name, out numVal);
            _trip.TripUserId = numVal;
            _trip.TripAction = (int)enmTripAction.Applying;
            retVal = Int32.TryParse(ddlDestinations.SelectedValue, out numVal);
            _trip.TripCodeDestinishion = numVal;
            _trip.TripComments = txbComment.Text;
            _trip.TripDate = DateTime.Today;
            _trip.TripPickupLocation = -1;
            _trip.TripPlacesAvailable = 0;
            // the time span the user wants to leave in must be valid
            try
            {
                // Each "hours:minutes" time is turned into minutes since midnight, and the result
                // is from minus till. For 07:30 to 08:15 that gives 450 - 495 = -45, which is
                // accepted. For 08:15 to 07:30 it gives 45, and equal times give 0; both are
                // rejected. Text without ':' or with non-digits throws and ends in the catch with
                // the same message.
                int time = Convert.ToInt32(txbTimeFrom.Text.Split(':')[0]) * 60 + Convert.ToInt32(txbTimeFrom.Text.Split(':')[1])
                       - Convert.ToInt32(txbTimeTo.Text.Split(':')[0]) * 60 - Convert.ToInt32(txbTimeTo.Text.Split(':')[1]);
                if (time >= 0)
                {
                    lblMessage.Text = "Time span error. please check your input and try again.";
                    return false;
                }

            }
            catch
            {
                lblMessage.Text = "Time span error. please check your input and try again.";
                return false;

            }
            // The times are stored exactly as typed, and only after the window check has passed.
            _trip.TripTimeSpanFrom = txbTimeFrom.Text;
            _trip.TripTimeSpanTill = txbTimeTo.Text;

            return retVal;
        }
        /*~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~*/
    }
}
