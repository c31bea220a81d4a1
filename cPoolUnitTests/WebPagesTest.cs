/*
 * Exercises the site's pages end to end. Each test logs in through Login.aspx or opens a page
 * anonymously, posts forms and postbacks through WebSession, and checks both the rendered labels
 * and the stored data through UserBL and TripBL. StoreUsers stores the driver and the passenger
 * with destination code 3, one seat and the password "pw". RemoveUsers deletes them and NEW_USER,
 * which only the registration test creates. Trips are inserted directly through TripBL so the
 * pages find ready data, and PostBack plays the link buttons and check boxes of the trip status
 * page.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using CPoolBL;
using CPoolEntities;

namespace cPoolUnitTests
{
    /// <summary>
    /// The web application's jobs over HTTP, as a browser uses the site that scripts/start-web.sh
    /// serves: a driver (999999995) and a passenger (999999994) are stored before each test and
    /// removed, with their trips, after it.
    /// </summary>
    [TestClass]
    public class WebPagesTest
    {
        #region Attributes
        private const int DRIVER = 999999995;
        private const int PASSENGER = 999999994;
        /// <summary>
        /// Not stored in setup; the registration test stores it, and cleanup removes it either way.
        /// </summary>
        private const int NEW_USER = 999999993;
        private readonly TripBL _tripBL = new TripBL();
        private readonly UserBL _userBL = new UserBL();
        #endregion

        #region Setup
        [TestInitialize]
        public void StoreUsers()
        {
            foreach (int id in new[] { DRIVER, PASSENGER })
                TripDataTest.StoreUser(id, 3, 1, "pw");
        }

        [TestCleanup]
        public void RemoveUsers()
        {
            foreach (int id in new[] { DRIVER, PASSENGER, NEW_USER })
                _userBL.DeleteUser(id);
        }

        private static WebSession Login(int userId, string password)
        {
            WebSession web = new WebSession();
            web.Get("Login.aspx");
            // A successful login leaves the session signed in, so the Gets that follow load pages
            // as this user.
            web.Post(new Dictionary<string, string> { { "txtUserName", userId.ToString() }, { "txtPassword", password }, { "btnConfirm", "Login" } });
            return web;
        }

        private Trip InsertTrip(int userId, enmTripAction action, string from, string till, int seats = 1)
        {
            // Destination 3 and the comment "by the sea" match the users' stored default and what
            // AvailableTripsListTodaysOffers looks for.
            _tripBL.InsertTrip(new Trip { TripUserId = userId, TripAction = (int)action, TripCodeDestinishion = 3, TripComments = "by the sea",
                TripDate = DateTime.Today, TripPickupLocation = 1, TripPlacesAvailable = seats, TripTimeSpanFrom = from, TripTimeSpanTill = till });
            List<Trip> trips = _tripBL.GetTripsDetailsList(userId, DateTime.Today, (int)action);
            // The new trip is taken to be the last one for that user, day and action.
            return trips[trips.Count - 1];
        }

        /// <summary>
        /// Clicks a link button or ticks an auto-postback check box in the page.
        /// </summary>
        private static void PostBack(WebSession web, string id, int occurrence = 0, bool tick = false)
        {
            // NameOf gives the form name of the occurrence-th control with that ID. __EVENTTARGET
            // must carry that name for the right row's control to fire.
            string name = web.NameOf(id, occurrence);
            Dictionary<string, string> fields = new Dictionary<string, string> { { "__EVENTTARGET", name }, { "__EVENTARGUMENT", "" } };
            // A check box that posts back also sends its own field; "on" is the value a browser
            // sends for a ticked box.
            if (id == "cbxJoin")
                fields[name] = tick ? "on" : null;
            web.Post(fields);
        }
        #endregion

        #region Tests
        [TestMethod]
        public void LoginChecksItsFieldsAndGoesOn()
        {
            WebSession web = new WebSession();
            web.Get("Login.aspx");
            // Each post fixes one problem so the next check shows: an empty name, then a name that
            // is not a number, then a wrong password.
            web.Post(new Dictionary<string, string> { { "txtUserName", "" }, { "btnConfirm", "Login" } });
            Assert.AreEqual("Please enter UserName and password.", web.Text("lblError"));
            web.Post(new Dictionary<string, string> { { "txtUserName", "abc" }, { "btnConfirm", "Login" } });
            Assert.AreEqual("The UserName must be an ID Number", web.Text("lblError"));
            web.Post(new Dictionary<string, string> { { "txtUserName", DRIVER.ToString() }, { "txtPassword", "wrong" }, { "btnConfirm", "Login" } });
            Assert.AreEqual("UserName or Password  is wrong. Please try again", web.Text("lblError"));

            web = Login(DRIVER, "pw");
            // The login redirects to default.aspx, which shows the user's full name.
            StringAssert.EndsWith(web.Url.AbsolutePath, "/default.aspx");
            Assert.AreEqual("First" + DRIVER + " Last", web.Text("lblUserName"));
        }

        [TestMethod]
        public void RegistrationStoresANewUserAndChecksItsFields()
        {
            WebSession web = new WebSession();
            web.Get("Registration.aspx");
            StringAssert.Contains(web.Html, "txtLName");
            // An empty UserId opens the form for a new user.
            web.Get("Registration.aspx?UserId=");
            Dictionary<string, string> fields = new Dictionary<string, string> {
                { web.NameOf("txtLName"), "Newman" }, { web.NameOf("txtFName"), "Nina" }, { web.NameOf("txtId"), "12a" },
                { web.NameOf("txtCPhone"), "" }, { web.NameOf("txtOffPhone"), "" }, { web.NameOf("txtEAddress"), "nina" },
                { web.NameOf("txtPassword"), "secret" }, { web.NameOf("BtnSave"), "Save" } };
            // The same fields are posted again after each fix, so the messages show the order of
            // the checks: ID digits, a phone, the email, free seats, and then whether the ID is
            // taken.
            web.Post(fields);
            Assert.AreEqual("ID has to contain numbers only.", web.Text("lblMessage"));
            fields[web.NameOf("txtId")] = NEW_USER.ToString();
            web.Post(fields);
            // An empty cell phone and an empty office phone together are refused; one of them is
            // enough.
            Assert.AreEqual("Please provide contact phone or cell number.", web.Text("lblMessage"));
            fields[web.NameOf("txtCPhone")] = "052-7654321";
            web.Post(fields);
            Assert.AreEqual("Please enter a legal email address.", web.Text("lblMessage"));
            fields[web.NameOf("txtEAddress")] = "nina@example.com";
            fields[web.NameOf("txtFreeChairs")] = "two";
            web.Post(fields);
            Assert.AreEqual("Free seats have to contain numbers only.", web.Text("lblMessage"));
            fields[web.NameOf("txtFreeChairs")] = "2";
            fields[web.NameOf("txtId")] = DRIVER.ToString();
            web.Post(fields);
            // An ID that already belongs to a user is refused, and that user's stored details stay
            // as they were.
            Assert.AreEqual("This ID belongs to another user.", web.Text("lblMessage"));
            Assert.AreEqual("Last", _userBL.GetUsersDetails(DRIVER).UserLastName);
            fields[web.NameOf("txtId")] = NEW_USER.ToString();
            web.Post(fields);
            StringAssert.StartsWith(web.Text("lblMessage"), "Your data was saved succesfully.");

            Assert.IsTrue(_userBL.CheckUser(NEW_USER, "secret"));
            Assert.AreEqual("Newman", _userBL.GetUsersDetails(NEW_USER).UserLastName);
            // The free seats typed as 2 are stored as the new user's default seats.
            Assert.AreEqual(2, _userBL.GetUsersDetails(NEW_USER).DefaultPlacesAvailble);
        }

        [TestMethod]
        public void OwnDetailsLoadAndSave()
        {
            WebSession web = Login(DRIVER, "pw");
            web.Get("Registration.aspx");
            StringAssert.Contains(web.Html, "value=\"First" + DRIVER + "\"");
            // The stored password is not echoed into the form.
            Assert.IsFalse(web.Html.Contains("value=\"pw\""));
            web.Post(new Dictionary<string, string> { { web.NameOf("txtLName"), "Changed" }, { web.NameOf("BtnSave"), "Save" } });
            Assert.AreEqual("Changed", _userBL.GetUsersDetails(DRIVER).UserLastName);
            // Saving the changed last name leaves the password check passing.
            Assert.IsTrue(_userBL.CheckUser(DRIVER, "pw"));
        }

        [TestMethod]
        public void AnotherUsersDetailsAreReadOnly()
        {
            WebSession web = Login(DRIVER, "pw");
            web.Get("Registration.aspx?UserId=" + PASSENGER);
            // Another user's details load into disabled inputs.
            StringAssert.Matches(web.Html, new System.Text.RegularExpressions.Regex("<input[^>]*value=\"First" + PASSENGER + "\"[^>]*disabled"));
            Assert.IsNull(web.Text("lblUserName"));
            // Adding Login=1 does not unlock another user's details.
            web.Get("Registration.aspx?UserId=" + PASSENGER + "&Login=1");
            StringAssert.Matches(web.Html, new System.Text.RegularExpressions.Regex("<input[^>]*value=\"First" + PASSENGER + "\"[^>]*disabled"));
            web.Post(new Dictionary<string, string> { { web.NameOf("txtLName"), "Changed" }, { web.NameOf("txtId"), PASSENGER.ToString() },
                { web.NameOf("txtCPhone"), "050-1234567" }, { web.NameOf("txtEAddress"), "a@b.c" }, { web.NameOf("BtnSave"), "Save" } });
            // Posting changes for another user stores nothing.
            Assert.AreEqual("Last", _userBL.GetUsersDetails(PASSENGER).UserLastName);
            web.Get("Registration.aspx?UserId=" + DRIVER + "&Login=1");
            // The user's own details, opened with Login=1, render with no disabled input.
            StringAssert.DoesNotMatch(web.Html, new System.Text.RegularExpressions.Regex("<input[^>]*disabled"));
            web.Get("Registration.aspx?UserId=abc");
            Assert.AreEqual("Username has wrong format.", web.Text("lblMessage"));
            // A non-numeric UserId gives an error and no form at all.
            StringAssert.DoesNotMatch(web.Html, new System.Text.RegularExpressions.Regex("txtLName"));
        }

        [TestMethod]
        public void OfferARide()
        {
            WebSession web = Login(DRIVER, "pw");
            web.Get("TripOffer.aspx");
            Assert.AreEqual("Default values were loaded", web.Text("lblMessage"));
            // The offer form starts from the driver's defaults, so destination 3, Haifa, is
            // preselected.
            StringAssert.Contains(web.Html, "<option selected=\"selected\" value=\"3\">Haifa</option>");
            web.Post(new Dictionary<string, string> { { web.NameOf("txbComment"), "by the sea" }, { web.NameOf("btnSave"), "Save" } });
            Assert.AreEqual("Your data was saved succesfully.", web.Text("lblMessage"));

            Trip offer = _tripBL.GetTripsDetailsList(DRIVER, DateTime.Today, (int)enmTripAction.Offering)[0];
            // The saved offer carries the defaults that StoreUser set: the 08:00 start and one
            // seat.
            Assert.AreEqual("08:00", offer.TripTimeSpanFrom);
            Assert.AreEqual(1, offer.TripPlacesAvailable);
            Assert.AreEqual("by the sea", offer.TripComments);
        }

        [TestMethod]
        public void ApplyForARideChecksTheTimeSpan()
        {
            WebSession web = Login(PASSENGER, "pw");
            web.Get("TripApplying.aspx");
            Assert.AreEqual("Default values were loaded", web.Text("lblMessage"));
            web.Post(new Dictionary<string, string> { { web.NameOf("txbTimeFrom"), "09:00" }, { web.NameOf("txbTimeTo"), "08:00" }, { web.NameOf("btnSave"), "Save" } });
            // A span that ends before it starts is refused, and nothing is stored.
            Assert.AreEqual("Time span error. please check your input and try again.", web.Text("lblMessage"));
            Assert.IsNull(_tripBL.GetTripsDetailsList(PASSENGER, DateTime.Today, (int)enmTripAction.Applying));
            web.Post(new Dictionary<string, string> { { web.NameOf("txbTimeFrom"), "07:30" }, { web.NameOf("txbTimeTo"), "08:30" }, { web.NameOf("btnSave"), "Save" } });
            Assert.AreEqual("Your data was saved succesfully.", web.Text("lblMessage"));
            Assert.AreEqual("08:30", _tripBL.GetTripsDetailsList(PASSENGER, DateTime.Today, (int)enmTripAction.Applying)[0].TripTimeSpanTill);
        }

        [TestMethod]
        public void TripPopUpIsReadOnly()
        {
            Trip offer = InsertTrip(DRIVER, enmTripAction.Offering, "08:15", "");
            Trip apply = InsertTrip(PASSENGER, enmTripAction.Applying, "08:00", "08:45");
            WebSession web = Login(PASSENGER, "pw");
            // The passenger opens the driver's offer by its TripID.
            web.Get("TripOffer.aspx?TripID=" + offer.TripId);
            StringAssert.Contains(web.Html, "value=\"08:15\"");
            StringAssert.Matches(web.Html, new System.Text.RegularExpressions.Regex("<select[^>]*ddlDestinations\" class=\"aspNetDisabled"));
            // Opened this way, the page is read-only: it has no link back to the trips table and
            // no save button.
            Assert.IsFalse(web.Html.Contains("TripsTable.aspx") || web.Html.Contains("btnSave"));
            web.Get("TripApplying.aspx?TripID=" + apply.TripId);
            StringAssert.Contains(web.Html, "value=\"08:45\"");
            Assert.IsFalse(web.Html.Contains("TripsTable.aspx") || web.Html.Contains("btnSave"));
        }

        [TestMethod]
        public void DriverJoinsAndLeavesAPassenger()
        {
            Trip offer = InsertTrip(DRIVER, enmTripAction.Offering, "08:15", "");
            Trip apply = InsertTrip(PASSENGER, enmTripAction.Applying, "08:00", "08:45");
            WebSession web = Login(DRIVER, "pw");
            // TripAction=1 lists the user's offers; clicking the first destination shows the
            // applies matched to it.
            web.Get("MyTripsStatus.aspx?TripAction=1");
            Assert.AreEqual("Offers", web.Text("lblUpperTitle"));
            PostBack(web, "lnbDestinaion");
            Assert.AreEqual("Matched Applies", web.Text("lblLowerTitle"));
            StringAssert.Contains(web.Html, "OpenUserWindow(" + PASSENGER + ")");
            // The 08:00–08:45 apply matches the 08:15 offer at the same destination, so its user
            // and trip links appear.
            StringAssert.Contains(web.Html, "OpenTripWindow(1," + apply.TripId + ")");

            // Ticking join marks the apply IsMatchedOffer and takes the offer's only seat, 1 - 1 =
            // 0.
            PostBack(web, "cbxJoin", tick: true);
            Assert.AreEqual("The passenge was joined succesfully", web.Text("lblMessage"));
            Assert.AreEqual((int)enmTripStatus.IsMatchedOffer, _tripBL.GetTripDetails(apply.TripId).TripStatus);
            Assert.AreEqual(0, _tripBL.GetTripDetails(offer.TripId).TripPlacesAvailable);

            // A joined offer cannot be deleted.
            PostBack(web, "lnbDelete");
            Assert.AreEqual(" This Offer cannot be deleted", web.Text("lblMessage"));
            // Unticking undoes both: the apply returns to NotActive and the seat comes back.
            PostBack(web, "cbxJoin", tick: false);
            Assert.AreEqual((int)enmTripStatus.NotActive, _tripBL.GetTripDetails(apply.TripId).TripStatus);
            Assert.AreEqual(1, _tripBL.GetTripDetails(offer.TripId).TripPlacesAvailable);

            // Taking the seat away directly leaves the offer with 0 seats, so a new join is
            // refused.
            _tripBL.UpdatePlacesAvailable(offer.TripId, -1);
            web.Get("MyTripsStatus.aspx?TripAction=1");
            PostBack(web, "lnbDestinaion");
            PostBack(web, "cbxJoin", tick: true);
            Assert.AreEqual("There is no available seats.Sorry", web.Text("lblMessage"));

            Trip unmatched = InsertTrip(DRIVER, enmTripAction.Offering, "10:00", "");
            web.Get("MyTripsStatus.aspx?TripAction=1");
            PostBack(web, "lnbDestinaion");
            // Occurrence 1 is the second row's delete link, the 10:00 offer, which has no joined
            // passenger and is deleted.
            PostBack(web, "lnbDelete", 1);
            Assert.IsNull(_tripBL.GetTripDetails(unmatched.TripId));
        }

        [TestMethod]
        public void PassengerJoinsOneTripAndDeletesTheApply()
        {
            Trip offer = InsertTrip(DRIVER, enmTripAction.Offering, "08:15", "");
            InsertTrip(DRIVER, enmTripAction.Offering, "08:30", "");
            // Both offers, at 08:15 and 08:30, fall inside the apply's 08:00–08:45 span, so two
            // matches are listed.
            Trip apply = InsertTrip(PASSENGER, enmTripAction.Applying, "08:00", "08:45");
            WebSession web = Login(PASSENGER, "pw");
            // TripAction=2 lists the user's applies, and the lower grid then shows the offers that
            // match them.
            web.Get("MyTripsStatus.aspx?TripAction=2");
            Assert.AreEqual("Applies", web.Text("lblUpperTitle"));
            PostBack(web, "lnbDestinaion");
            Assert.AreEqual("Matched Offers", web.Text("lblLowerTitle"));
            StringAssert.Contains(web.Html, "OpenTripWindow(2," + offer.TripId + ")");

            PostBack(web, "cbxJoin", 0, true);
            Assert.AreEqual("Your request was accepted succesfully", web.Text("lblMessage"));
            // A passenger's join records the apply on the offer and marks the apply
            // IsMatchedApply.
            Assert.AreEqual(apply.TripId, _tripBL.GetTripDetails(offer.TripId).TripMatchId);
            Assert.AreEqual((int)enmTripStatus.IsMatchedApply, _tripBL.GetTripDetails(apply.TripId).TripStatus);
            PostBack(web, "cbxJoin", 1, true);
            // A second join from the same apply is refused.
            Assert.AreEqual("You can join only to one trip", web.Text("lblMessage"));

            // Setting IsMatchedOffer directly is enough for the page to refuse to delete the
            // apply.
            _tripBL.UpdateTripStatus(apply.TripId, (int)enmTripStatus.IsMatchedOffer);
            web.Get("MyTripsStatus.aspx?TripAction=2");
            PostBack(web, "lnbDelete");
            Assert.AreEqual(" This Apply cannot be deleted", web.Text("lblMessage"));
            _tripBL.UpdateTripStatus(apply.TripId, (int)enmTripStatus.NotActive);
            web.Get("MyTripsStatus.aspx?TripAction=2");
            // Once NotActive, the apply is deleted, leaving the user no applies, and the offer's
            // match falls back to -1.
            PostBack(web, "lnbDelete");
            Assert.AreEqual("No applies were found", web.Text("lblUpperTitle"));
            Assert.AreEqual(-1, _tripBL.GetTripDetails(offer.TripId).TripMatchId);
        }

        [TestMethod]
        public void AvailableTripsListTodaysOffers()
        {
            InsertTrip(DRIVER, enmTripAction.Offering, "08:15", "");
            WebSession web = Login(PASSENGER, "pw");
            web.Get("TripsTable.aspx");
            StringAssert.Contains(web.Html, "First" + DRIVER + " Last");
            // Today's offer appears with its driver's name and its comment.
            StringAssert.Contains(web.Html, "by the sea");
        }
        #endregion
    }
}
