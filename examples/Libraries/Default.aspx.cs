/*
 * Handlers for one example page, each making one library call. Three buttons raise different kinds
 * of error, and one issues a forms sign-in cookie for the typed name. Others send a mail, call the
 * greeting web service through its proxy, and run the data access calls in turn. The data access
 * handler builds a text report and HTML-encodes it into a literal at the end.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using System.Web;
using System.Web.Security;
using BraneTec;

namespace Libraries
{
    /// <summary>
    /// The calling program's part for BraneTec and RalbeNia: each call once.
    /// </summary>
    public partial class Default : BasePage
    {
        #region Attributes
        /// <summary>
        /// The one user ID that the data handler saves and deletes; the two bulk rows use it plus 1
        /// and plus 2.
        /// </summary>
        private const int EXAMPLE_USER = 888888888;
        #endregion

        #region Error page
        protected void btnSqlError_Click(object sender, EventArgs e)
        {
            // Set first, because once the call fails no later line of the handler runs.
            CustomErrorMessage = "The example called a procedure that the database does not have.";
            new ExampleDal().CallMissingProcedure();
        }

        protected void btnArgumentError_Click(object sender, EventArgs e)
        {
            // The second argument names the offending parameter, Destination.
            throw new ArgumentException("Unknown destination: " + txtDestination.Text, "Destination");
        }

        protected void btnOtherError_Click(object sender, EventArgs e)
        {
            throw new InvalidOperationException("Nothing translates this exception.");
        }

        /// <summary>
        /// A stand-in for the calling program's sign-in, with no password: the error page shows its
        /// details to the logged-in user whose ID the database permits.
        /// </summary>
        protected void btnSignIn_Click(object sender, EventArgs e)
        {
            // Not persistent, so the cookie lasts for the browser session; any typed name is
            // accepted as it is.
            FormsAuthentication.SetAuthCookie(txtSignIn.Text, false);
            // Encoded because the label writes its text as markup and the name is user input.
            lblSignIn.Text = HttpUtility.HtmlEncode("Signed in as " + txtSignIn.Text + ".");
        }
        #endregion

        #region Mail
        protected void btnSendMail_Click(object sender, EventArgs e)
        {
            Hashtable fields = new Hashtable();
            fields["Name"] = txtName.Text;
            fields["From"] = txtFrom.Text;
            fields["To"] = txtTo.Text;
            // CC is sent as an empty string and IsBodyHtml as the string false, since the fields
            // are plain table entries.
            fields["CC"] = "";
            fields["Destination"] = txtDestination.Text;
            fields["IsBodyHtml"] = "false";
            new BaseMail().SendMail(fields, "RideMail");
            lblMail.Text = "The mail was sent.";
        }
        #endregion

        #region SOAP
        protected void btnCallService_Click(object sender, EventArgs e)
        {
            // Resolved against the current request, so the service is looked for next to this
            // page.
            GreetingProxy proxy = new GreetingProxy(new Uri(Request.Url, "Greeting.asmx").ToString());
            lblService.Text = proxy.Hello(txtName.Text);
        }
        #endregion

        #region Entities and data access
        protected void btnRunDal_Click(object sender, EventArgs e)
        {
            StringBuilder results = new StringBuilder();

            Ride ride = new Ride { Driver = txtName.Text, Seats = 3 };
            // Clone returns object, hence the cast; Compare is reported once on equal copies and
            // again after Seats changes from 3 to 2.
            Ride copy = (Ride)Ride.Clone(ride);
            results.AppendLine("Clone: " + copy.Driver + ", " + copy.Seats + " seats; Compare with the original: " + ride.Compare(ride, copy));
            copy.Seats = 2;
            results.AppendLine("Compare after a change: " + ride.Compare(ride, copy));

            ExampleDal dal = new ExampleDal();
            results.AppendLine("GetDataSet: " + dal.GetDestinations().Tables[0].Rows.Count + " destinations");
            DataColumn created = dal.GetTodaysOffers(EXAMPLE_USER).Tables[0].Columns["Trip_CreationTime"];
            results.AppendLine("GetDataSetChangeDateTimeMode: Trip_CreationTime is " + created.DateTimeMode);
            results.AppendLine("ExecuteScalar: first destination code " + dal.GetFirstDestinationCode());
            results.AppendLine("ExecuteReader: " + string.Join(", ", dal.GetPickupLocations().ToArray()));
            results.AppendLine("CreateParamReturnValue: return code " + dal.UpdateTripStatus(-1, 1));

            // A separate instance opens, writes and rolls back; the count is read through a new
            // instance afterwards, and the same save is then repeated and committed.
            ExampleDal rolledBack = new ExampleDal();
            rolledBack.CreateTransaction();
            rolledBack.SaveUser(EXAMPLE_USER, "Rolled back");
            rolledBack.RollBackTrans();
            results.AppendLine("RollBackTrans: " + new ExampleDal().GetUser(EXAMPLE_USER).Rows.Count + " users stored");
            ExampleDal committed = new ExampleDal();
            committed.CreateTransaction();
            committed.SaveUser(EXAMPLE_USER, "Committed");
            committed.CommitTrans();
            DataTable users = new ExampleDal().GetUser(EXAMPLE_USER);
            // Rows[0] throws if the committed save stored no row.
            results.AppendLine("CommitTrans: " + users.Rows.Count + " user stored, " + users.Rows[0]["User_LastName"]);

            // Delete only marks the row; DeleteUsers then sends it to the delete procedure.
            users.Rows[0].Delete();
            new ExampleDal().DeleteUsers(users);
            results.AppendLine("Update: " + new ExampleDal().GetUser(EXAMPLE_USER).Rows.Count + " users left");

            // Clone copies the schema without rows; the values go in by position into the first
            // three columns.
            DataTable bulk = users.Clone();
            bulk.Rows.Add(EXAMPLE_USER + 1, "Bulk", "First");
            bulk.Rows.Add(EXAMPLE_USER + 2, "Bulk", "Second");
            new ExampleDal().InsertUsers(bulk);
            DataTable stored = new ExampleDal().GetUser(EXAMPLE_USER + 1);
            // Merge brings both single-user tables into one, so both rows are reported and deleted
            // together.
            stored.Merge(new ExampleDal().GetUser(EXAMPLE_USER + 2));
            results.AppendLine("InsertBulkDataTable: " + stored.Rows.Count + " users stored, " + stored.Rows[0]["User_FirstName"] + " and " + stored.Rows[1]["User_FirstName"]);
            foreach (DataRow row in stored.Rows)
                row.Delete();
            new ExampleDal().DeleteUsers(stored);
            results.AppendLine("Update: " + (new ExampleDal().GetUser(EXAMPLE_USER + 1).Rows.Count + new ExampleDal().GetUser(EXAMPLE_USER + 2).Rows.Count) + " bulk users left");
            // Encoded because the report holds user text.
            litResults.Text = HttpUtility.HtmlEncode(results.ToString());
        }
        #endregion
    }
}
