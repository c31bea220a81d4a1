/*
 * Builds an error page at run time from an error object taken from the page that was handling the
 * request. It shows user-facing messages and, after a permission check, the exception's technical
 * details. PreInit picks up the error object and parks it in Session, so postbacks from the page's
 * own buttons still see it. Load then builds a three-row layout table on each request and adds it
 * to the form. Clicking the show-details image reveals a password box and an arrow button;
 * clicking the arrow runs a database role check and, on success, fills the third row with a detail
 * table and clears the Session copy. Two XML helper methods turn an object into an XML string and
 * back.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web.UI.WebControls;
using System.Resources;
using System.Drawing;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using RalbeNia;

///<summary>
/// This class is a base class for all develops of error pages in the applications 
///</summary>
namespace BraneTec
{
    /// <summary>
    /// This class keeps error details behind on the server
    /// Every new error page must inherit from this page
    /// </summary>
    public class BaseErrorPage : BasePage
    {
        /// <summary>
        /// private Label member declaration for showing the main exception
        /// </summary>
        private Label _lblMainException = new Label();
        /// <summary>
        /// private Label member declaration for showing the system exception
        /// </summary>
        private Label _lblSystemException = new Label();
        /// <summary>
        /// private Label member declaration for showing the custom exception
        /// </summary>
        private Label _lblCustomException = new Label();
        /// <summary>
        /// private Button member declaration for showing the exception details
        /// (this button belongs to usersBd)
        /// </summary>
        private Button _btnShowDetails = new Button();
        /// <summary>
        /// private ImageButton member declaration for showing the details button (only permitted users see this button)
        /// (this button belongs to usersBd)
        /// </summary>
        private ImageButton _imbShowDetails = new ImageButton();
        /// <summary>
        /// private ImageButton member declaration for showing the arrow button (only permitted users see this button)
        /// (this button belongs to usersBd)
        /// </summary>
        private ImageButton _imbArrow = new ImageButton();
        /// <summary>
        /// private TextBox member declaration for entering a password (for checking if the user has permission to
        /// view the error details)
        /// </summary>
        private TextBox _txtPassword = new TextBox();
        /// <summary>
        /// private Button member declaration for showing the exception details
        /// (this button belongs to ErrorViewerDB)
        /// </summary>
        private Button _btnShowTableDetails = new Button();
        //The labels below are used to show exception details at th error page:
        private Label lblTitleMessage = new Label();
        private Label lblTitleExceptionName = new Label();
        private Label lblTitleErrorNum = new Label();
        private Label lblTitlePageName = new Label();
        private Label lblTitleStackTrace = new Label();

        /// <summary>
        /// Value labels paired with the title labels above; CreateExceptionDetailTable fills both
        /// and puts each title and value pair side by side in one cell.
        /// </summary>
        private Label lblMessage = new Label();
        private Label lblExceptionName = new Label();
        private Label lblErrorNum = new Label();
        private Label lblPageName = new Label();
        private Label lblStackTrace = new Label();

        /// <summary>
        /// Shows the refusal text from the arrow click, or the configuration text set in
        /// CheckIsPermittedViewDetails; it sits at the end of the details row and is coloured red
        /// in SetControlsDesign.
        /// </summary>
        private Label lblIsNotPermittedMessage = new Label();

        /// <summary>
        /// Placeholder of spaces put in the third row by Load, so the row has content before any
        /// detail table is added.
        /// </summary>
        private Literal litr = new Literal();
        /// <summary>
        /// Outer layout table: row 0 holds the user messages, row 1 the details controls and row 2
        /// the exception details; Load adds it to the form.
        /// </summary>
        private Table _table = new Table();
        private TableRow _rowViewDetails = new TableRow();
        private TableRow _rowUserMessagesTable = new TableRow();
        private TableRow _rowExceptionDetailsTable = new TableRow();
        private TableCell _cellViewDetails = new TableCell();
        private TableCell _cellUserMessagesTable = new TableCell();
        private TableCell _cellExceptionDetailsTable = new TableCell();

        /// <summary>
        /// Public c'tor
        /// Default c'tor assigns a method ( a delegate ) for Page Load event
        /// </summary>
        public BaseErrorPage()
        {
            // PreInit is raised early in the page lifecycle, so subscribing in the constructor
            // makes sure the handler is attached before it fires.
            Load += new System.EventHandler(this.BaseErrorPage_Load);
            PreInit += new System.EventHandler(this.BaseErrorPage_PreInit);
            // The image buttons are created here but enter the control tree only during Load;
            // their click events still fire on postback because Load runs before postback events
            // are raised and adds them in the same order each time.
            _imbShowDetails.Click += new System.Web.UI.ImageClickEventHandler(this._imbShowDetails_Click);
            _imbShowDetails.ImageUrl = "~/Images/ErrorPage/ButtonShowDetails_Gray.jpg";

            _imbArrow.Click += new System.Web.UI.ImageClickEventHandler(this._imbArrow_Click);
            _imbArrow.ImageUrl = "~/Images/ErrorPage/BlueArrow.jpg";
        }

        /// <summary>
        /// This method activates the editor data base button
        /// </summary>
        private void _imbArrow_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            Table tbl;

            // Runs after Load on the postback, so the password box is already back in the tree and
            // holds the posted text that the check reads.
            if (CheckIsPermittedViewDetails())
            {
                // The detail table is built from the ErrorObject that PreInit restored from
                // Session.
                tbl = CreateExceptionDetailTable();

                _cellExceptionDetailsTable.HorizontalAlign = HorizontalAlign.Center;
                _cellExceptionDetailsTable.VerticalAlign = VerticalAlign.Top;
                _cellExceptionDetailsTable.ColumnSpan = 2;
                _cellExceptionDetailsTable.Height = new Unit(380, UnitType.Pixel);
                _cellExceptionDetailsTable.Width = new Unit(900, UnitType.Pixel);
                // The detail table joins the litr placeholder that Load already put in this cell.
                _cellExceptionDetailsTable.Controls.Add(tbl);
                _rowExceptionDetailsTable.Cells.Add(_cellExceptionDetailsTable);

                // Clearing the Session copy means the next request's PreInit stores the handler's
                // error object afresh instead of reusing this one.
                Session["ErrorObj"] = null;
                
                // Once the details are shown, the password box, arrow and show-details image are
                // hidden by inline style.
                _txtPassword.Style["display"] = "none";
                _btnShowDetails.Style["display"] = "none";
                _imbArrow.Style["display"] = "none";
                _imbShowDetails.Style["display"] = "none";

                // Clears any earlier refusal text. On a failed check, the else branch sets the
                // refusal text only while the label is still empty, so the configuration text from
                // CheckIsPermittedViewDetails is not overwritten.
                lblIsNotPermittedMessage.Text = "";
            }
            else if (lblIsNotPermittedMessage.Text == "") lblIsNotPermittedMessage.Text = "אין הרשאה לצפות בפרטי שגיאה";
        }

        /// <summary>
        /// This method activates the ShowDetail Button which enables the label lblExceptionDetails
        /// </summary>
        private void _imbShowDetails_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
           // Load hid these two controls earlier in the same request, and this handler runs after
           // Load, so the click shows them in this response.
           _txtPassword.Style["display"] = "";
           _imbArrow.Style["display"] = "";
        }

        /// <summary>
        /// This method - PreInit event, checks if there is an error object in session
        /// if yes, it uses it, else it creates a new error object
        /// </summary>
        private void BaseErrorPage_PreInit(object sender, EventArgs e)
        {
           this.EnableViewState = true;
           BasePage thePage;
            
           // Context.Handler must be a BasePage; the as-cast gives null otherwise, and the next
           // line then throws.
           thePage = this.Context.Handler as BasePage;

           // The handler's error object is taken first and stamped with the handler's full type
           // name, so a class Orders in namespace Shop gives Shop.Orders.
           ErrorObject = thePage.ErrorObject;
           ErrorObject.SourcePageName = thePage.GetType().FullName;
            // On the first request the object is stored in Session. On later postbacks the stored
            // one replaces the handler's, so its SourcePageName is the one stamped when it was
            // first stored.
            if (Session["ErrorObj"] == null) Session["ErrorObj"] = this.ErrorObject;
            else ErrorObject = Session["ErrorObj"] as ErrorContainer;
        }
#region Serializing Error Object Methods
        /// <summary>
        /// Serializes obj with XmlSerializer into a memory stream, loads that into an XmlDocument
        /// and returns the document's markup as one string; the stream is closed in finally whether
        /// or not serialization succeeds.
        /// </summary>
        private string SerializeAnObject(object obj)
        {
           XmlDocument doc = new XmlDocument();
           XmlSerializer serializer = new XmlSerializer(obj.GetType());
           MemoryStream ms = new MemoryStream();

           try
           {
               serializer.Serialize(ms, obj);
               // Serialize leaves the position at the end of the stream, so it must be rewound
               // before Load can read the XML from the start.
               ms.Position = 0;
               doc.Load(ms);
               return doc.InnerXml;
           }
           catch
           {
               throw;
           }
           finally
           {
               ms.Close();
               ms.Dispose();
           }
        }
        
        /// <summary>
        /// obj is used only for its runtime type. The string is turned into UTF-8 bytes and
        /// deserialized into a new instance of that type, which the caller must cast.
        /// </summary>
        private object DeserializeToAnObject(object obj, string str)
        {
            XmlSerializer serializer = new XmlSerializer(obj.GetType());
            MemoryStream ms = new MemoryStream(StringToUTF8ByteArray(str));

            return serializer.Deserialize(ms);
        }
        
        /// <summary>
        /// GetBytes returns the string's plain UTF-8 bytes, with no byte order mark in front.
        /// </summary>
        private byte[] StringToUTF8ByteArray(String pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }
#endregion
        /// <summary>
        /// This method checks if the current user has permission to view this
        /// page: the logged-in user types his own ID, and the database is asked about it
        /// </summary>
        /// <returns></returns>
        private bool CheckIsPermittedViewDetails()
        {
            // The typed text must equal the logged-in user's identity name; any other text is
            // refused without touching the database.
            if (_txtPassword.Text != User.Identity.Name)
                return false;

            SqlConnection myConnection = new SqlConnection();
            // The connection string is read from appSettings, not from the connectionStrings
            // section.
            myConnection.ConnectionString = ConfigurationManager.AppSettings["UsersConnectionString"];

            SqlCommand sqlComm= new SqlCommand();

            sqlComm.CommandText = "Roles_IsUserInRole";
            sqlComm.CommandType = CommandType.StoredProcedure;
            sqlComm.Connection =  myConnection;

                // The user is identified by the typed text, which has already matched the identity
                // name, and the role name is fixed to ErrorDetailsAdministrator.
                sqlComm.Parameters.Add(new SqlParameter("@UserId", _txtPassword.Text));
                sqlComm.Parameters.Add(new SqlParameter("@RoleName", "ErrorDetailsAdministrator"));
            sqlComm.Parameters.Add(new SqlParameter("@RETURN_VALUE", System.Data.SqlDbType.Int, 4,
                    System.Data.ParameterDirection.ReturnValue, true, ((System.Byte)(10)), ((System.Byte)(0)), "", System.Data.DataRowVersion.Current, null));
        // If Open fails, the label gets the configuration text but execution carries on.
        // ExecuteScalar then throws on the closed connection, the empty catch swallows it and
        // result stays 0, so the method returns false.
        try
        {
            myConnection.Open();
        }
        catch
        {
         lblIsNotPermittedMessage.Text = "UsersConnectionString is not defined";
        }

            // result stays 0 whenever the query fails or its first value is not a boxed int,
            // because the cast throws inside the empty catch. Only a first value of exactly 1
            // grants access.
            int result = 0;

            try
            {
                result = (int) sqlComm.ExecuteScalar();
            }
            catch{}
            finally
            {
                // Closing in finally covers both the success and the failure path.
                if (myConnection.State != ConnectionState.Closed) myConnection.Close();
            }

            if (result == 1) return true;
            return false;
        }

        /// <summary>
        /// Sets fonts, sizes and colours. The outer table is 920 by 580 pixels over one unrepeated
        /// background image, and the three message labels step down from 20 to 18 to 16 pixels.
        /// </summary>
        private void SetControlsDesign()
        {
           _table.Font.Name = "Arial";
           _table.HorizontalAlign = HorizontalAlign.Center;
           _table.Font.Size = new FontUnit(12);
           _table.Width = new Unit(920, UnitType.Pixel);
           _table.Height = new Unit(580, UnitType.Pixel);
           _table.BackImageUrl = "~/Images/ErrorPage/BackgroundWithFace.jpg";
           _table.Style["background-repeat"] = "no-repeat";

           _lblMainException.ForeColor = ColorTranslator.FromHtml("#F45554");
           _lblMainException.Font.Name = "Arial";
           _lblMainException.Font.Bold = true;
           _lblMainException.Font.Size = new FontUnit(20, UnitType.Pixel);

           _lblSystemException.ForeColor = ColorTranslator.FromHtml("#818298");
           _lblSystemException.Font.Name = "Arial";
           _lblSystemException.Font.Bold = false;
           _lblSystemException.Font.Size = new FontUnit(18, UnitType.Pixel);

           _lblCustomException.ForeColor = ColorTranslator.FromHtml("#818298");
           _lblCustomException.Font.Name = "Arial";
           _lblCustomException.Font.Bold = false;
           _lblCustomException.Font.Size = new FontUnit(16, UnitType.Pixel);

           lblIsNotPermittedMessage.ForeColor = Color.Red;
        }

        /// <summary>
        /// Runs on every request, postbacks included, because dynamically added controls are not
        /// kept between requests. The controls must be added in the same order each time so the
        /// image buttons' postbacks map back to them.
        /// </summary>
        private void BaseErrorPage_Load(object sender, System.EventArgs e)
        {
           SetControlsDesign();

           _cellUserMessagesTable.HorizontalAlign = HorizontalAlign.Center;
           _cellUserMessagesTable.VerticalAlign = VerticalAlign.Top;
           _cellUserMessagesTable.Height = new Unit(170, UnitType.Pixel);
           // Row 0 holds the user messages table, built from the ErrorObject that PreInit has
           // already set.
           Table tbl = CreateUserMessagesTable();
           _cellUserMessagesTable.Controls.Add(tbl);
           _rowUserMessagesTable.Cells.Add(_cellUserMessagesTable);
           _table.Rows.AddAt(0, _rowUserMessagesTable);

           // Row 1 is right aligned. It holds spacer labels of 40, 20, 10 and 10 pixels placed
           // before the show-details image, the password box, the arrow and the message label.
           _cellViewDetails.HorizontalAlign = HorizontalAlign.Right;
           
           litr.Text = "    ";

           Label lblTmp = new Label();
           lblTmp.Width = new Unit(40, UnitType.Pixel);
           _cellViewDetails.Controls.Add(lblTmp);
           _cellViewDetails.Controls.Add(_imbShowDetails); 
           

           Label lblTmp1 = new Label();
           lblTmp1.Width = new Unit(20, UnitType.Pixel);
           // The password box and the arrow start hidden by inline style; only
           // _imbShowDetails_Click, which runs after Load, shows them.
           _txtPassword.TextMode = TextBoxMode.Password;
           _txtPassword.Style["display"] = "none";
           _cellViewDetails.Controls.Add(lblTmp1);
           _cellViewDetails.Controls.Add(_txtPassword);


           Label lblTmp2 = new Label();
           lblTmp2.Width = new Unit(10, UnitType.Pixel);
           _cellViewDetails.Controls.Add(lblTmp2);
           _imbArrow.Style["display"] = "none";
           _cellViewDetails.Controls.Add(_imbArrow);


           Label lblTmp3 = new Label();
           lblTmp3.Width = new Unit(10, UnitType.Pixel);

           _cellViewDetails.Controls.Add(lblTmp3);
           _cellViewDetails.Controls.Add(lblIsNotPermittedMessage);
 
           _rowViewDetails.Cells.Add(_cellViewDetails);
           _table.Rows.AddAt(1, _rowViewDetails);

           // Row 2 starts with only the litr placeholder; the arrow click later adds the detail
           // table to this same cell.
           _cellExceptionDetailsTable.Height = new Unit(380, UnitType.Pixel);
           _cellExceptionDetailsTable.Controls.Add(litr);
           _rowExceptionDetailsTable.Cells.Add(_cellExceptionDetailsTable);
           _table.Rows.AddAt(2, _rowExceptionDetailsTable);
           // Form is null when the page has no server-side form, so derived pages need one for
           // this line to work.
           Form.Controls.Add(_table);
    }

        /// <summary>
        /// Builds a single-column, 850-pixel table with one row per detail: message, exception type
        /// name, an optional SQL error number, source page name and stack trace. Each row holds a
        /// maroon title label followed by its value label.
        /// </summary>
        private Table CreateExceptionDetailTable()
        {
           Table tblDetails = new Table();
           tblDetails.Font.Name = "Arial";
           tblDetails.Font.Size = new FontUnit(12, UnitType.Pixel);
            tblDetails.Width = new Unit(850, UnitType.Pixel);

            TableRow ttrow1 = new TableRow();
            TableCell ttcell1 = new TableCell();
            ttcell1.HorizontalAlign = HorizontalAlign.Left;

            lblTitleMessage.Text = "ExceptionMessage :  ";
            lblTitleMessage.ForeColor = Color.Maroon;
            // The message and the stack trace are HTML-encoded before display.
            lblMessage.Text = Server.HtmlEncode(ErrorObject.Exception.Message);
            lblMessage.ForeColor = Color.Navy;
            ttcell1.Controls.Add(this.lblTitleMessage);
            ttcell1.Controls.Add(this.lblMessage);
            ttrow1.Cells.Add(ttcell1);
            tblDetails.Rows.Add(ttrow1);

            TableRow ttrow2 = new TableRow();
            TableCell ttcell2 = new TableCell();
            ttcell2.HorizontalAlign = HorizontalAlign.Left;

            lblTitleExceptionName.Text = "ExceptionName :  ";
            lblTitleExceptionName.ForeColor = Color.Maroon;
            lblExceptionName.Text = ErrorObject.Exception.GetType().Name;
            ttcell2.Controls.Add(this.lblTitleExceptionName);
            ttcell2.Controls.Add(this.lblExceptionName);
            ttrow2.Cells.Add(ttcell2);
            tblDetails.Rows.Add(ttrow2);

           // A value of -1 marks that there is no SQL error number, so that row is left out; any
           // other value, such as 12, adds a row reading "SqlErrorNum :  12".
           if (ErrorObject.SqlErrorNum != -1)
           {
               TableRow ttrow3 = new TableRow();
               TableCell ttcell3 = new TableCell();
               ttcell3.HorizontalAlign = HorizontalAlign.Left;

               lblTitleErrorNum.Text = "SqlErrorNum :  ";
               lblTitleErrorNum.ForeColor = Color.Maroon;
               lblErrorNum.Text = ErrorObject.SqlErrorNum.ToString();
               ttcell3.Controls.Add(this.lblTitleErrorNum);
               ttcell3.Controls.Add(this.lblErrorNum);
               ttrow3.Cells.Add(ttcell3);
               tblDetails.Rows.Add(ttrow3);
            }
           TableRow ttrow4 = new TableRow();
           TableCell ttcell4 = new TableCell();
           ttcell4.HorizontalAlign = HorizontalAlign.Left;

            lblTitlePageName.Text = "SourcePageName :  ";
            lblTitlePageName.ForeColor = Color.Maroon;
            lblPageName.Text = ErrorObject.SourcePageName;
            ttcell4.Controls.Add(this.lblTitlePageName);
            ttcell4.Controls.Add(this.lblPageName);
            ttrow4.Cells.Add(ttcell4);
            tblDetails.Rows.Add(ttrow4);

           TableRow ttrow5 = new TableRow();
           TableCell ttcell5 = new TableCell();
           ttcell5.HorizontalAlign = HorizontalAlign.Left;
            lblTitleStackTrace.Text = "StackTrace :  ";
            lblTitleStackTrace.ForeColor = Color.Maroon;
            lblStackTrace.Text = Server.HtmlEncode(ErrorObject.Exception.StackTrace);
            ttcell5.Controls.Add(this.lblTitleStackTrace);
            ttcell5.Controls.Add(this.lblStackTrace);
            ttrow5.Cells.Add(ttcell5);
            tblDetails.Rows.Add(ttrow5);
           
           return tblDetails;
    }

        /// <summary>
        /// Builds the 500-pixel user messages table. The main message row is always present; the
        /// system and custom message rows, each with a marker image, are added only when their text
        /// is not empty.
        /// </summary>
        private Table CreateUserMessagesTable()
        {
            Table tblUserMessagesTable = new Table();
            TableRow trMainException = new TableRow();
            TableRow trSystemException = new TableRow();
            TableRow trCustomException = new TableRow();

            tblUserMessagesTable.Width = new Unit(500, UnitType.Pixel);

            TableCell tcMainException = new TableCell();
            // The main message spans both columns of the 20 plus 480 pixel layout used by the
            // system row below.
            _lblMainException.Text = Server.HtmlEncode(ErrorObject.MainMessage);
            tcMainException.HorizontalAlign = HorizontalAlign.Right;
            tcMainException.VerticalAlign = VerticalAlign.Bottom;
            tcMainException.ColumnSpan = 2;
            tcMainException.Height = new Unit(80, UnitType.Pixel);
            tcMainException.Controls.Add(_lblMainException);

            TableCell tcSystemExceptionImage = new TableCell();
            System.Web.UI.WebControls.Image imgSystemException = new System.Web.UI.WebControls.Image();
            imgSystemException.ImageUrl = "~/Images/ErrorPage/Siman_Kria_Green.jpg";
            tcSystemExceptionImage.HorizontalAlign = HorizontalAlign.Right;
            tcSystemExceptionImage.VerticalAlign = VerticalAlign.Bottom;
            tcSystemExceptionImage.Width = new Unit(20, UnitType.Pixel);

            TableCell tcSystemException = new TableCell();
            _lblSystemException.Text = Server.HtmlEncode(ErrorObject.GetSystemExceptionMessage());
            tcSystemException.HorizontalAlign = HorizontalAlign.Right;
            tcSystemException.VerticalAlign = VerticalAlign.Bottom;
            tcSystemException.Height = new Unit(50, UnitType.Pixel);
            tcSystemException.Width = new Unit(480, UnitType.Pixel);

            // The marker image goes in only when the encoded system message is not empty; the same
            // test later decides whether the whole row is added.
            if (_lblSystemException.Text != "") tcSystemExceptionImage.Controls.Add(imgSystemException);
            tcSystemException.Controls.Add(_lblSystemException);

            TableCell tcCustomExceptionImage = new TableCell();
            System.Web.UI.WebControls.Image imgCustomException = new System.Web.UI.WebControls.Image();
            imgCustomException.ImageUrl = "~/Images/ErrorPage/Siman_Kria_Blue.jpg";
            tcCustomExceptionImage.HorizontalAlign = HorizontalAlign.Right;
            tcCustomExceptionImage.VerticalAlign = VerticalAlign.Bottom;
            tcCustomExceptionImage.Width = new Unit(20, UnitType.Pixel);

            TableCell tcCustomException = new TableCell();
            _lblCustomException.Text = ErrorObject.CustomErrorMessage;
            tcCustomException.HorizontalAlign = HorizontalAlign.Right;
            tcCustomException.VerticalAlign = VerticalAlign.Bottom;
            tcCustomException.Width = new Unit(480, UnitType.Pixel);
            tcCustomException.Height = new Unit(40, UnitType.Pixel);
            tcCustomException.ColumnSpan = 2;

           if (_lblCustomException.Text != "") tcCustomExceptionImage.Controls.Add(imgCustomException);
           tcCustomException.Controls.Add(_lblCustomException);

            trMainException.Cells.Add(tcMainException);
            trSystemException.Cells.Add(tcSystemExceptionImage);
            trSystemException.Cells.Add(tcSystemException);
            trCustomException.Cells.Add(tcCustomExceptionImage);
            trCustomException.Cells.Add(tcCustomException);

            tblUserMessagesTable.Rows.Add(trMainException);
            // Rows are added in the order main, system, custom, so with an empty system message
            // the custom row directly follows the main one.
            if (_lblSystemException.Text != "") tblUserMessagesTable.Rows.Add(trSystemException);
            if (_lblCustomException.Text != "") tblUserMessagesTable.Rows.Add(trCustomException);
            
            return tblUserMessagesTable;
        }
    }
}
