/*
 * Displays a user's profile form and saves its edits through UserBL. OnPreInit picks the master
 * page and OnInit attaches client-side handlers to the time and phone boxes. Page_Load then
 * decides whose record to show, from the UserId query value or else the logged-in name, and
 * whether the form is editable; on the first request it binds the destination list and loads the
 * stored fields. On save, BtnSave_Click has StoreUserFields validate and copy the form into _user,
 * then checks ownership and calls UpdateUsersDetails; _user and _userId carry this state within a
 * single request.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using CPoolBL;
using CPoolEntities;

namespace CPool
{
    public partial class Registration : System.Web.UI.Page
    {
        /// <summary>
        /// A new page object is built for every request, so these start fresh each time: _user is
        /// replaced by the loaded record on first load, or filled from the form on save.
        /// </summary>
        protected UserBL _userBL = new UserBL();
        protected User _user = new User();
        /// <summary>
        /// Stays 0 when no user can be resolved, and 0 skips loading any details.
        /// </summary>
        protected int _userId;

        /// <summary>
        /// The master page can be set only in PreInit or earlier. Any UserId parameter, even an
        /// empty one, selects Blank.Master; without it the main master is used.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            if (Request.QueryString["UserId"] == null)
                MasterPageFile = "CPoolMasterPage.Master";
            else
                MasterPageFile = "Blank.Master";

            base.OnPreInit(e);
        }

        protected override void OnInit(EventArgs e)
        {
            // The server only writes these as element attributes, so the named functions have to
            // exist in the page's client script.
            txtTimeFrom.Attributes.Add("onkeypress", "validateNumKey()");
            txtTimeFrom.Attributes.Add("onblur", "CheckTime(this)");
            txtTimeFrom.Attributes.Add("onkeyUp", "addDashesTime(this)");

            txtTimeTill.Attributes.Add("onkeypress", "validateNumKey()");
            txtTimeTill.Attributes.Add("onblur", "CheckTime(this)");
            txtTimeTill.Attributes.Add("onkeyUp", "addDashesTime(this)");

            txtOffPhone.Attributes.Add("onkeypress", "validateNumKey()");
            txtOffPhone.Attributes.Add("onkeyUp", "addDashesPhoneNumber(this)");

            txtCPhone.Attributes.Add("onkeypress", "validateNumKey()");
            txtCPhone.Attributes.Add("onkeyUp", "addDashesCellPhone(this)");
            
            base.OnInit(e);
        }
        
        protected void Page_Load(object sender, EventArgs e)
        {
            Title = "Registration";

            if ((Request.QueryString["UserId"] != null))
            {
                // An empty UserId leaves _userId at 0, so nothing is loaded and the controls keep
                // their markup state.
                if ((Request.QueryString["UserId"] != ""))
                {
                    try
                    {
                        // Non-numeric text throws here, and the catch hides the form and shows a
                        // message instead.
                        _userId = Convert.ToInt32(Request.QueryString["UserId"]);
                        // Only the logged-in user's own details open for editing.
                        if (Request.QueryString["Login"] != null && Request.QueryString["Login"] == "1" && User.Identity.Name == _userId.ToString())
                            EnableControls(true);
                        else
                            EnableControls(false);
                    }
                    catch
                    {
                        lblMessage.Text = "Username has wrong format.";
                        ShowControls(false);
                    }
                }
            }
            else
            {
                // Int32.Parse expects the identity name to be numeric, as the login page sets it
                // from the typed ID.
                if (User != null && User.Identity.IsAuthenticated)
                    _userId = Int32.Parse(User.Identity.Name);
                else
                    _userId = 0;
            }
            // Binding and loading happen only on the first request; on a postback the posted
            // values stay in the controls, so the user's edits are what StoreUserFields reads.
            if (!IsPostBack)
            {
                // The list is bound before LoadUserFields sets SelectedValue, and that value must
                // then match a bound CodeDestination or the list throws.
                PopulateDDLDestination();
                if (_userId != 0)
                {
                    _user = _userBL.GetUsersDetails(_userId);
                    if (_user != null)
                        LoadUserFields(_user);
                }
            }
        }

        /// <summary>
        /// Each item carries CodeDestination as its value and TeurDestination as its text;
        /// StoreUserFields converts the value back to an int.
        /// </summary>
        private void PopulateDDLDestination()
        {
            ddlDefaultDest.DataSource = _userBL.GetDestination();
            ddlDefaultDest.DataValueField = "CodeDestination";
            ddlDefaultDest.DataTextField = "TeurDestination";
            ddlDefaultDest.DataBind();
        }

        /// <summary>
        /// Used to hide the whole form when the UserId cannot be parsed; lblMessage is not touched,
        /// so the error text stays visible.
        /// </summary>
        private void ShowControls(bool display)
        {
                txtLName.Visible = display;
                txtFName.Visible = display;
                txtId.Visible = display;
                txtCPhone.Visible = display;
                txtOffPhone.Visible = display;
                txtEAddress.Visible = display;
                ddlDefaultDest.Visible = display;
                txtFreeChairs.Visible = display;
                txtTimeFrom.Visible = display;
                txtTimeTill.Visible = display;
                txtPassword.Visible = display;
                txtConfirmPW.Visible = display;
                BtnSave.Visible = display;
                BtnCancel.Visible = display;
            
        }
        /// <summary>
        /// Disables the fields rather than hiding them, so a record opened by anyone other than its
        /// logged-in owner, or without Login=1, is shown read-only.
        /// </summary>
        private void EnableControls(bool enable)
        {
                txtLName.Enabled = enable;
                txtFName.Enabled = enable;
                txtId.Enabled = enable;
                txtCPhone.Enabled = enable;
                txtOffPhone.Enabled = enable;
                txtEAddress.Enabled = enable;
                ddlDefaultDest.Enabled = enable;
                txtFreeChairs.Enabled = enable;
                txtTimeFrom.Enabled = enable;
                txtTimeTill.Enabled = enable;
                txtPassword.Enabled = enable;
                txtConfirmPW.Enabled = enable;
                BtnSave.Enabled = enable;
                BtnCancel.Enabled = enable;

        }
        private void LoadUserFields(CPoolEntities.User _user)
        {

            txtLName.Text = _user.UserLastName;
            txtFName.Text = _user.UserFirstName;
            txtId.Text = _user.UserId.ToString();
            // Trim removes surrounding spaces from the stored strings before they are displayed,
            // and it throws if a stored value is null.
            txtCPhone.Text = _user.CellPhoneNumber.Trim();
            txtOffPhone.Text = _user.OfficePhoneNumber.Trim();
            txtEAddress.Text = _user.EmailAddress.Trim();
            ddlDefaultDest.SelectedValue = _user.DefaultDestination.ToString();
            txtFreeChairs.Text = _user.DefaultPlacesAvailble.ToString();
            txtTimeFrom.Text = _user.DefaultTimeSpanFrom.Trim();
            txtTimeTill.Text = _user.DefaultTimeSpanTill.Trim();
            txtPassword.Text = _user.UserPassword;
        }

        /// <summary>
        /// Copies the form into _user field by field and returns false at the first failed check,
        /// after setting lblMessage. Fields assigned before the failure stay changed on _user, and
        /// BtnSave_Click then stops without saving.
        /// </summary>
        private bool StoreUserFields()
        {
            _user.UserLastName = txtLName.Text;
            _user.UserFirstName = txtFName.Text;
            Int32 iUserId;
            if (!int.TryParse(txtId.Text, out iUserId))
            {
                lblMessage.Text = "ID has to contain numbers only.";
                return false;
            }
            else
                _user.UserId = iUserId;
            // Because the two texts are concatenated, one number is enough: "" plus "050" passes,
            // and only both empty fails.
            if ((string.IsNullOrEmpty(txtCPhone.Text + txtOffPhone.Text)))
            {
                lblMessage.Text = "Please provide contact phone or cell number.";
                return false;
            }
            else
            {
                _user.CellPhoneNumber = txtCPhone.Text;
                _user.OfficePhoneNumber = txtOffPhone.Text;
            }
            _user.EmailAddress = txtEAddress.Text;
            // The address is assigned before it is checked, and the only test is an "@" anywhere
            // in the text.
            if ((!txtEAddress.Text.Contains("@")))
            {
                lblMessage.Text = "Please enter a legal email address.";
                return false;
            }
            // An empty selection maps to destination 0.
            _user.DefaultDestination = (ddlDefaultDest.SelectedValue != "") ? Convert.ToInt32(ddlDefaultDest.SelectedValue) : 0;
            Int32 iFreeChairs = 0;
            // Empty text counts as 0 seats; "3" gives 3, while "three" fails.
            if (txtFreeChairs.Text != "" && !int.TryParse(txtFreeChairs.Text, out iFreeChairs))
            {
                lblMessage.Text = "Free seats have to contain numbers only.";
                return false;
            }
            _user.DefaultPlacesAvailble = iFreeChairs;
            _user.DefaultTimeSpanFrom = txtTimeFrom.Text;
            _user.DefaultTimeSpanTill = txtTimeTill.Text;
            _user.UserPassword = txtPassword.Text;
            return true;

        }

        /// <summary>
        /// Saving goes ahead only when StoreUserFields succeeds and the entered ID is nonzero; an
        /// ID of 0 ends the handler without any message.
        /// </summary>
        protected void BtnSave_Click(object sender, EventArgs e)
        {
            if ((!StoreUserFields()))
                return;
            if ((_user.UserId != 0))
            {
                // A stored user's details are saved only by that user, logged in.
                if (_userBL.GetUsersDetails(_user.UserId) != null && User.Identity.Name != _user.UserId.ToString())
                {
                    // An ID with no stored record passes this check, so UpdateUsersDetails is also
                    // reached for a new ID.
                    lblMessage.Text = "This ID belongs to another user.";
                    return;
                }
                // On success the cancel button becomes a Close button that shuts the browser
                // window on the client; on failure it goes back to calling CloseWindow.
                if ((_userBL.UpdateUsersDetails(_user)))
                {
                    BtnCancel.Text = "Close";
                    BtnCancel.OnClientClick = "window.close()";
                    lblMessage.Text = "Your data was saved succesfully.Close this window and try to login again";
                }
                else
                {
                    BtnCancel.Text = "Cancel";
                    BtnCancel.OnClientClick = "CloseWindow()";
                    lblMessage.Text = "Your data wasn't updated.";
                }
            }
        }
    }
}
