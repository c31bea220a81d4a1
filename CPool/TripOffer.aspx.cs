/*
 * Form for offering a ride for today, with the same read-only view mode as the apply form. Any
 * query string loads the trip whose id is the first query value and disables or hides inputs and
 * buttons on each request. Otherwise the first load binds the destination and pickup lists and
 * fills destination, time and seats from the user's defaults. Saving copies the inputs into _trip
 * as an Offering and inserts it through TripBL.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CPoolEntities;
using CPoolBL;

namespace CPool
{
    public partial class TripOffer : System.Web.UI.Page
    {
        TripBL _tripBL = new TripBL();
        UserBL _userBL = new UserBL();
        Trip _trip = new Trip();
        

        /// <summary>
        /// Only the single departure time box gets the client key, blur and key-up handlers; they
        /// are added before load so they render on every response.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            txbTripTime.Attributes.Add("onkeypress", "validateNumKey()");
            txbTripTime.Attributes.Add("onblur", "CheckTime(this)");
            txbTripTime.Attributes.Add("onkeyUp", "addDashesTime(this)");
            base.OnInit(e);

        }
        protected void Page_Load(object sender, EventArgs e)
        {

            // Hidden at the start of each request, and shown again only after a successful save.
            pnlMyTripsLink.Visible = false;
            //this code will run only for popUpWindow
            if (this.Page.Request.QueryString.Count > 0)
            {
                // Both lists are bound before LoadAsPopUp sets their SelectedValue, since each
                // value has to match a bound item.
                PopulateDDLDestionation();
                PopulateDDLPickupLocation();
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
                    PopulateDDLPickupLocation();
                    SetDefultTripInfo(User.Identity.Name);
                }
            }
        }

        private void SetDefultTripInfo(string userID)
        {
            // int.Parse throws if the identity name is not a number.
            User user = _userBL.GetUsersDetails(int.Parse(userID));

            this.ddlDestinations.SelectedValue = user.DefaultDestination.ToString();
            this.txbTripTime.Text = user.DefaultTimeSpanFrom.Trim();
            // The seat count is shown as text, and StoreTripFields parses it back on save.
            this.txbNumOfSeats.Text = user.DefaultPlacesAvailble.ToString();


            this.lblMessage.Text = "Default values were loaded";
        }

        /*~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~*/
        private void PopulateDDLDestionation()
        {
            this.ddlDestinations.DataSource = _userBL.GetDestination();
            this.ddlDestinations.DataValueField = "CodeDestination";
            this.ddlDestinations.DataTextField = "TeurDestination";
            this.ddlDestinations.DataBind();
        }
        private void PopulateDDLPickupLocation()
        {
            // Each item's CodePickupLocation becomes the value and TeurPickupLocation the shown
            // text.
            this.ddlPickupLocation.DataSource = _tripBL.GetPickupLocation();
            this.ddlPickupLocation.DataValueField = "CodePickupLocation";
            this.ddlPickupLocation.DataTextField = "TeurPickupLocation";
            this.ddlPickupLocation.DataBind();
        }
        /*~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~*/
        private void LoadAsPopUp()
        {
            // Get the TripID from the URL
            this._trip = _tripBL.GetTripDetails(int.Parse(this.Page.Request.QueryString.GetValues(0)[0]));

            // The stored codes, turned into strings, must equal a value in each bound list for the
            // selection to succeed.
            this.ddlDestinations.SelectedValue = this._trip.TripCodeDestinishion.ToString();
            this.ddlPickupLocation.SelectedValue = this._trip.TripPickupLocation.ToString();
            this.txbComment.Text = this._trip.TripComments;
            this.txbTripTime.Text = this._trip.TripTimeSpanFrom;
            this.txbNumOfSeats.Text = this._trip.TripPlacesAvailable.ToString();

            // make the Controls disableds
            this.ddlDestinations.Enabled = false;
            this.ddlPickupLocation.Enabled = false;
            this.txbTripTime.Enabled = false;
            this.txbComment.Enabled = false;
                this.txbNumOfSeats.Enabled = false;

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
        protected void btnSave_Click(object sender, EventArgs e)
        {

            // InsertTrip runs only when StoreTripFields returns true. Unlike the apply form, the
            // failure message is set after a failed store or insert.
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
                lblMessage.Text = "Your data wasn't updated. Please check the data and try again.";
            }
        }
        /*~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~*/
        private bool StoreTripFields()
        {
            // hardcoded for offering

            bool retVal = false;
            int numVal;

            // TryParse writes 0 to numVal on failure, so any field here that does not parse is
            // stored as 0.
            retVal = Int32.TryParse(User.Identity.Name, out numVal);
            _trip.TripUserId = numVal;
            _trip.TripAction = (int)enmTripAction.Offering;
            retVal = Int32.TryParse(ddlDestinations.SelectedValue, out numVal);
             _trip.TripCodeDestinishion = numVal;
            _trip.TripComments = txbComment.Text;
            _trip.TripDate = DateTime.Today;
            retVal = Int32.TryParse(ddlPickupLocation.SelectedValue, out numVal);
            _trip.TripPickupLocation = numVal;
            retVal = Int32.TryParse(txbNumOfSeats.Text, out numVal);
            _trip.TripPlacesAvailable = numVal;
            // An offer takes a single departure time from the form; TripTimeSpanTill gets no value
            // from the input.
            _trip.TripTimeSpanFrom = txbTripTime.Text;
            _trip.TripTimeSpanTill = ""; 

            return retVal;
        }
        /*~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~*/

    }
}
