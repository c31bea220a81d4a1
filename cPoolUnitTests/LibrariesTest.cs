/*
 * Drives the libraries' example page the way a browser does, and calls the data-access and mail
 * classes directly. Click opens Default.aspx in a new WebSession, optionally signs in by posting
 * btnSignIn, and then posts the chosen button with a destination. The error tests then use
 * ShowDetails and ClickImage to open the error page's details with a typed ID. The data tests use
 * a small BaseDal subclass for bulk inserts and adapter deletes, and rely on
 * UserDataTest.StoreTestUser having stored user 999999999.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net.Mail;
using System.Text.RegularExpressions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using BraneTec;
using CPoolBL;
using CPoolDAL;
using ObreTia.DataAccess;

namespace cPoolUnitTests
{
    /// <summary>
    /// The company libraries BraneTec and RalbeNia through their example (examples/Libraries), as
    /// a browser uses it.
    /// </summary>
    [TestClass]
    public class LibrariesTest
    {
        #region Helpers
        /// <summary>
        /// A DAL derived from BaseDal that makes its bulk insert and its adapter update, as the
        /// example's does.
        /// </summary>
        private class BulkDal : BaseDal
        {
            public void InsertUsers(DataTable users)
            {
                // Passes a new, empty SqlCommand. The transaction test shows that a bulk insert
                // made after CreateTransaction is undone by RollBackTrans.
                InsertBulkDataTable(users, "Users", new SqlCommand());
            }

            public void DeleteUsers(DataTable users)
            {
                SqlCommand deleteCmd = new SqlCommand("DeleteUserByID");
                deleteCmd.CommandType = CommandType.StoredProcedure;
                // Binds the procedure's UserId parameter to each row's User_Id column, so every
                // deleted row sends its own ID.
                CreateAdapterParam(deleteCmd, "UserId", "User_Id");
                // Only the delete command is given, so the table passed in must hold deleted rows
                // and no added or changed ones.
                Update(users, null, null, deleteCmd);
            }
        }

        /// <summary>
        /// Clicks a button of the example's page, signed in with the given ID when there is one.
        /// </summary>
        private static WebSession Click(string button, string destination = "Haifa", string signIn = null)
        {
            WebSession web = new WebSession();
            web.Get("examples/Libraries/Default.aspx");
            // Signing in happens in the same session before the button is posted, so the page that
            // handles the button sees the signed-in ID.
            if (signIn != null)
                web.Post(new Dictionary<string, string> { { "btnSignIn", "x" }, { "txtSignIn", signIn } });
            web.Post(new Dictionary<string, string> { { button, "x" }, { "txtDestination", destination } });
            return web;
        }

        /// <summary>
        /// Opens the error page's details part and types the ID that asks for them.
        /// </summary>
        private static void ShowDetails(WebSession web, string id)
        {
            ClickImage(web, "ButtonShowDetails_Gray", new Dictionary<string, string>());
            // The pattern has two alternatives because the type and name attributes may come in
            // either order.
            string password = Regex.Match(web.Html, "<input[^>]*type=\"password\"[^>]*name=\"([^\"]+)\"|<input[^>]*name=\"([^\"]+)\"[^>]*type=\"password\"").Groups[1].Value;
            ClickImage(web, "BlueArrow", new Dictionary<string, string> { { password, id } });
        }

        /// <summary>
        /// Clicks one of the error page's image buttons, found by its image.
        /// </summary>
        private static void ClickImage(WebSession web, string image, Dictionary<string, string> fields)
        {
            string name = Regex.Match(web.Html, "<input[^>]*type=\"image\"[^>]*name=\"([^\"]+)\"[^>]*" + image + "|<input[^>]*name=\"([^\"]+)\"[^>]*type=\"image\"[^>]*" + image).Groups[1].Value;
            // An image button is recognised by the click coordinates posted as name.x and name.y.
            // Both are added to the caller's dictionary, which this method changes.
            fields[name + ".x"] = "1";
            fields[name + ".y"] = "1";
            web.Post(fields);
        }
        #endregion

        #region Tests
        [TestMethod]
        public void ErrorPageTranslatesASqlExceptionAndShowsDetailsToPermittedIds()
        {
            WebSession web = Click("btnSqlError");
            // Without signing in, typing 1000 is refused and no exception details appear.
            ShowDetails(web, "1000");
            StringAssert.Contains(web.Html, "אין הרשאה לצפות בפרטי שגיאה");
            Assert.IsFalse(web.Html.Contains("ExceptionName :"));

            web = Click("btnSqlError", signIn: "2000");
            StringAssert.Contains(web.Html, "The database has no such procedure.");
            StringAssert.Contains(web.Html, "The example called a procedure that the database does not have.");
            ShowDetails(web, "2000");
            StringAssert.Contains(web.Html, "אין הרשאה לצפות בפרטי שגיאה");
            Assert.IsFalse(web.Html.Contains("ExceptionName :"));

            // Only when signed in as 1000 and typing 1000 do the details show the exception's type
            // and number.
            web = Click("btnSqlError", signIn: "1000");
            ShowDetails(web, "1000");
            StringAssert.Contains(web.Html, "ExceptionName :  </span><span>SqlException");
            StringAssert.Contains(web.Html, "2812");
        }

        [TestMethod]
        public void ErrorPageTranslatesOtherExceptionsWithTheirParameters()
        {
            WebSession web = Click("btnArgumentError", "Haifa & Akko", "1000");
            StringAssert.Contains(web.Html, "The value of Destination is not valid.");
            ShowDetails(web, "1000");
            // The exception's own message reaches the details HTML-encoded, so the ampersand
            // appears as &amp;.
            StringAssert.Contains(web.Html, "Unknown destination: Haifa &amp; Akko");
            // Without a sign-in, this exception shows the general Hebrew message and none of the
            // details section's text.
            web = Click("btnOtherError");
            StringAssert.Contains(web.Html, "התרחשה שגיאת זמן ריצה במערכת");
            Assert.IsFalse(web.Html.Contains("מהות התקלה"));
        }

        [TestMethod]
        public void MailGoesThroughTheSmtpServer()
        {
            WebSession web = Click("btnSendMail");
            StringAssert.Contains(web.Html, "The mail was sent.");
            // The log lives under .run, four folders above the test's base directory, where the
            // mail the page sent is expected to be written.
            string log = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.run/smtp.log"));
            StringAssert.Contains(log, "Subject: Ride request from Dana to Haifa");
            StringAssert.Contains(log, "Dana asks to join your ride to Haifa.");
        }

        [TestMethod]
        public void MailNeedsTheSmtpServerSetting()
        {
            // Called directly in the test process, without the web site's configuration, SendMail
            // is expected to throw for the missing SmtpServer key.
            SmtpException ex = Assert.ThrowsException<SmtpException>(() => new BaseMail().SendMail(new MailMessage("a@b.c", "d@e.f")));
            Assert.AreEqual("SmtpServer key is not defined in web.config", ex.Message);
        }

        [TestMethod]
        public void ProxyCallsTheServiceAndTraces()
        {
            WebSession web = Click("btnCallService");
            Assert.AreEqual("Hello, Dana", web.Text("lblService"));
            string trace = web.Html.Replace("&nbsp;", " ");
            StringAssert.Contains(trace, "BRARITIXStatistics");
            StringAssert.Contains(trace, "Before web service call: Hello");
            StringAssert.Contains(trace, "After web service call: Hello");
        }

        [TestMethod]
        public void EntityAndDataAccessCalls()
        {
            string results = Click("btnRunDal").Html;
            StringAssert.Contains(results, "Clone: Dana, 3 seats; Compare with the original: 0");
            StringAssert.Contains(results, "Compare after a change: -1");
            StringAssert.Contains(results, "GetDataSet: 4 destinations");
            StringAssert.Contains(results, "Trip_CreationTime is Utc");
            StringAssert.Contains(results, "ExecuteScalar: first destination code 1");
            StringAssert.Contains(results, "ExecuteReader: Main gate, Parking lot, Train station");
            StringAssert.Contains(results, "CreateParamReturnValue: return code 0");
            StringAssert.Contains(results, "RollBackTrans: 0 users stored");
            StringAssert.Contains(results, "CommitTrans: 1 user stored, Committed");
            StringAssert.Contains(results, "Update: 0 users left");
            StringAssert.Contains(results, "InsertBulkDataTable: 2 users stored, First and Second");
            StringAssert.Contains(results, "Update: 0 bulk users left");
            // No user with this ID may be left stored after the example has run.
            Assert.IsNull(new UserBL().GetUsersDetails(888888889));
        }

        [TestMethod]
        public void BulkInsertWithARefusedRowStoresNone()
        {
            // StoreTestUser puts 999999999 in place, so the second row of the bulk insert collides
            // with it.
            UserDataTest.StoreTestUser();
            DataTable users = new DataTable();
            users.Columns.Add("User_Id", typeof(int));
            users.Rows.Add(999999990);
            users.Rows.Add(999999999);
            // BaseDal wraps the SqlException in a plain Exception that carries its ERROR_MESSAGE.
            Exception ex = Assert.ThrowsException<Exception>(() => new BulkDal().InsertUsers(users));
            Assert.AreEqual(BaseDal.ERROR_MESSAGE, ex.Message);
            Assert.IsInstanceOfType(ex.InnerException, typeof(SqlException));
            // The first row was valid, yet it is absent too, so the refused row took the whole
            // insert with it.
            Assert.IsNull(new UserBL().GetUsersDetails(999999990));
        }

        [TestMethod]
        public void EveryCallInATransactionEndsWithIt()
        {
            UserDataTest.StoreTestUser();
            UsersDal dal = new UsersDal();
            dal.GetUser(999999999);
            dal.CreateTransaction();
            dal.DeleteUser(999999999);
            // Reads made after CreateTransaction see the uncommitted delete, so they run inside
            // the same transaction.
            Assert.AreEqual(0, dal.GetUser(999999999).Rows.Count);
            dal.RollBackTrans();
            // After RollBackTrans the user is back, read through a separate UserBL outside the
            // transaction.
            Assert.IsNotNull(new UserBL().GetUsersDetails(999999999));

            BulkDal bulk = new BulkDal();
            DataTable users = new DataTable();
            users.Columns.Add("User_Id", typeof(int));
            users.Rows.Add(999999990);
            bulk.CreateTransaction();
            bulk.InsertUsers(users);
            // The same table, its row now standing for the stored 999999999, marks that user deleted.
            users.Rows[0]["User_Id"] = 999999999;
            // AcceptChanges makes the row Unchanged with the stored ID. Without it, Delete would
            // drop the added row from the table instead of marking it deleted, and the adapter
            // would send nothing.
            users.AcceptChanges();
            users.Rows[0].Delete();
            bulk.DeleteUsers(users);
            bulk.RollBackTrans();
            Assert.IsNull(new UserBL().GetUsersDetails(999999990));
            Assert.IsNotNull(new UserBL().GetUsersDetails(999999999));
        }
        #endregion
    }
}
