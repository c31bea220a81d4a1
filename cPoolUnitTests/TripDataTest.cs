/*
 * Checks the business and data layers directly against the database, with each test starting from
 * two freshly stored users. StoreUsers stores both through UpdateUsersDetails, each test adds its
 * trips with InsertTrip, and RemoveUsers deletes the users after the test. InsertTrip sets the
 * fields that differ between an offer and an apply, then finds the stored trip by reading back the
 * user's trips for today. The tests follow a trip from insert through matching, joining and seat
 * changes to deletion.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using CPoolBL;
using CPoolDAL;
using CPoolEntities;

namespace cPoolUnitTests
{
    /// <summary>
    /// The data and business jobs through UserBL, TripBL and CommonDal, as the pages call them,
    /// against the database behind the SQL Server stand-in. A driver (999999998) and a passenger
    /// (999999997) are stored before each test and removed, with their trips, after it.
    /// </summary>
    [TestClass]
    public class TripDataTest
    {
        #region Attributes
        private const int DRIVER = 999999998;
        /// <summary>
        /// 999999996, one below PASSENGER, serves in these tests as an ID that is never stored.
        /// </summary>
        private const int PASSENGER = 999999997;
        private readonly TripBL _tripBL = new TripBL();
        private readonly UserBL _userBL = new UserBL();
        #endregion

        #region Setup
        [TestInitialize]
        public void StoreUsers()
        {
            // Both users get destination code 1, three seats, and a password of "pw" followed by
            // their ID, such as pw999999998.
            foreach (int id in new[] { DRIVER, PASSENGER })
                StoreUser(id, 1, 3, "pw" + id);
        }

        /// <summary>
        /// Stores a user named "First{id} Last" who leaves between 08:00 and 09:00.
        /// </summary>
        internal static void StoreUser(int id, int destination, int seats, string password)
        {
            // UpdateUsersDetails serves for a new user as well as for a change, as StoreUsers and
            // UserDetailsAndPassword show.
            new UserBL().UpdateUsersDetails(new User { UserId = id, UserFirstName = "First" + id, UserLastName = "Last", CellPhoneNumber = "050-1234567",
                OfficePhoneNumber = "", EmailAddress = "a@b.c", DefaultDestination = destination, DefaultTimeSpanFrom = "08:00",
                DefaultTimeSpanTill = "09:00", DefaultPlacesAvailble = seats, UserPassword = password });
        }

        [TestCleanup]
        public void RemoveUsers()
        {
            _userBL.DeleteUser(DRIVER);
            _userBL.DeleteUser(PASSENGER);
        }

        private Trip InsertTrip(int userId, enmTripAction action, string from, string till, int destination = 2)
        {
            // An offer gets pickup location 1 and two seats; an apply gets -1 and no seats.
            Trip trip = new Trip { TripUserId = userId, TripAction = (int)action, TripCodeDestinishion = destination, TripComments = "test",
                TripDate = DateTime.Today, TripPickupLocation = action == enmTripAction.Offering ? 1 : -1,
                TripPlacesAvailable = action == enmTripAction.Offering ? 2 : 0, TripTimeSpanFrom = from, TripTimeSpanTill = till };
            Assert.IsTrue(_tripBL.InsertTrip(trip));
            List<Trip> trips = _tripBL.GetTripsDetailsList(userId, DateTime.Today, (int)action);
            // The trip just inserted is taken to be the last in the list. This depends on the list
            // keeping insertion order for the same user, day and action.
            return trips[trips.Count - 1];
        }
        #endregion

        #region Tests
        [TestMethod]
        public void UserDetailsAndPassword()
        {
            User user = _userBL.GetUsersDetails(DRIVER);
            Assert.AreEqual("First" + DRIVER, user.UserFirstName);
            Assert.AreEqual(3, user.DefaultPlacesAvailble);
            Assert.IsTrue(_userBL.CheckUser(DRIVER, "pw" + DRIVER));
            Assert.IsFalse(_userBL.CheckUser(DRIVER, "wrong"));
            // An unknown ID fails the password check instead of throwing, and GetUsersDetails
            // returns null for it.
            Assert.IsFalse(_userBL.CheckUser(999999996, "pw"));
            Assert.IsNull(_userBL.GetUsersDetails(999999996));

            user.UserLastName = "Changed";
            _userBL.UpdateUsersDetails(user);
            Assert.AreEqual("Changed", _userBL.GetUsersDetails(DRIVER).UserLastName);
        }

        [TestMethod]
        public void Lookups()
        {
            DataTable destinations = _tripBL.GetDestination();
            Assert.IsTrue(destinations.Rows.Count > 0);
            Assert.IsNotNull(destinations.Rows[0]["CodeDestination"]);
            Assert.IsTrue(_tripBL.GetPickupLocation().Rows[0]["TeurPickupLocation"] is string);
            CommonDal common = new CommonDal();
            // Status codes for applies number at least three, as many as enmTripStatus has.
            Assert.IsTrue(common.GetCodStatus((int)enmTripAction.Applying).Rows.Count >= 3);
            Assert.IsTrue(common.GetCodExplanation((int)enmTripAction.Offering).Rows.Count > 0);
        }

        [TestMethod]
        public void InsertOfferAndApplyAndReadBack()
        {
            Trip offer = InsertTrip(DRIVER, enmTripAction.Offering, "08:00", "");
            Trip apply = InsertTrip(PASSENGER, enmTripAction.Applying, "07:30", "08:30");

            Trip read = _tripBL.GetTripDetails(offer.TripId);
            Assert.AreEqual(DRIVER, read.TripUserId);
            // Destination code 2, the helper's default, reads back as Jerusalem.
            Assert.AreEqual("Jerusalem", read.TripTeurDestinishion);
            Assert.AreEqual(DateTime.Today, read.TripDate);
            // A new trip has no match, shown as -1, and has the NotActive status.
            Assert.AreEqual(-1, read.TripMatchId);
            Assert.AreEqual((int)enmTripStatus.NotActive, read.TripStatus);
            Assert.AreEqual("07:30", _tripBL.GetTripDetails(apply.TripId).TripTimeSpanFrom);

            DataTable available = _tripBL.GetAvailableTrips();
            // Only offers are listed as available; the apply is left out.
            Assert.IsTrue(available.Select("Trip_Id = " + offer.TripId).Length == 1);
            Assert.IsTrue(available.Select("Trip_Id = " + apply.TripId).Length == 0);
        }

        [TestMethod]
        public void MatchesJoinAndLeave()
        {
            Trip offer = InsertTrip(DRIVER, enmTripAction.Offering, "08:00", "");
            Trip apply = InsertTrip(PASSENGER, enmTripAction.Applying, "07:30", "08:30");
            // Only the first apply matches. The second's 09:00–10:00 span does not hold the
            // offer's 08:00 start, and the third goes to destination 3 instead of 2.
            InsertTrip(PASSENGER, enmTripAction.Applying, "09:00", "10:00");
            InsertTrip(PASSENGER, enmTripAction.Applying, "07:30", "08:30", 3);

            List<TripMatch> applies = _tripBL.GetTripMatchList(offer.TripId, DateTime.Today, (int)enmTripAction.Offering);
            Assert.AreEqual(1, applies.Count);
            Assert.AreEqual(apply.TripId, applies[0].TripId);
            Assert.AreEqual("First" + PASSENGER + " Last", applies[0].PersonName);

            TripMatch match = _tripBL.GetTripMatch(apply.TripId, DateTime.Today, (int)enmTripAction.Applying);
            Assert.AreEqual(offer.TripId, match.TripId);
            // Seen from the apply, the match is the offer itself, with -1 until a join is
            // recorded.
            Assert.AreEqual(-1, match.TripMatchId);

            // The passenger joins the offer; the driver takes the passenger and a seat.
            _tripBL.UpdateTripMatchId(offer.TripId, apply.TripId);
            _tripBL.UpdateTripStatus(apply.TripId, (int)enmTripStatus.IsMatchedOffer);
            _tripBL.UpdatePlacesAvailable(offer.TripId, -1);
            // After the join, the apply's match carries the apply's own ID as TripMatchId.
            Assert.AreEqual(apply.TripId, _tripBL.GetTripMatch(apply.TripId, DateTime.Today, (int)enmTripAction.Applying).TripMatchId);
            Assert.AreEqual((int)enmTripStatus.IsMatchedOffer, _tripBL.GetTripDetails(apply.TripId).TripStatus);
            // Seats go 2 - 1 = 1, and adding 1 back below returns them to 2.
            Assert.AreEqual(1, _tripBL.GetTripDetails(offer.TripId).TripPlacesAvailable);

            // Another apply does not see the offer as joined to it.
            Trip other = InsertTrip(DRIVER, enmTripAction.Applying, "07:00", "09:00");
            // Another apply's view of the same offer still reports -1, so the recorded match
            // belongs to the joined apply only.
            Assert.AreEqual(-1, _tripBL.GetTripMatch(other.TripId, DateTime.Today, (int)enmTripAction.Applying).TripMatchId);

            _tripBL.UpdatePlacesAvailable(offer.TripId, 1);
            Assert.AreEqual(2, _tripBL.GetTripDetails(offer.TripId).TripPlacesAvailable);
        }

        [TestMethod]
        public void DeleteTripClearsItsMatch()
        {
            Trip offer = InsertTrip(DRIVER, enmTripAction.Offering, "08:00", "");
            Trip apply = InsertTrip(PASSENGER, enmTripAction.Applying, "07:30", "08:30");
            _tripBL.UpdateTripMatchId(offer.TripId, apply.TripId);

            Assert.IsTrue(_tripBL.DeleteTrip(apply.TripId));
            Assert.IsNull(_tripBL.GetTripDetails(apply.TripId));
            // Deleting the joined apply resets the offer's match to -1.
            Assert.AreEqual(-1, _tripBL.GetTripDetails(offer.TripId).TripMatchId);
        }

        [TestMethod]
        public void EmptyResultsGiveNull()
        {
            // Empty results come back as null rather than an empty list, so callers must test for
            // null before indexing.
            Assert.IsNull(_tripBL.GetTripsDetailsList(DRIVER, DateTime.Today, (int)enmTripAction.Offering));
            Trip offer = InsertTrip(DRIVER, enmTripAction.Offering, "08:00", "");
            Assert.IsNull(_tripBL.GetTripMatchList(offer.TripId, DateTime.Today, (int)enmTripAction.Offering));
            // An offer with no applies has neither a match list nor a single match.
            Assert.IsNull(_tripBL.GetTripMatch(offer.TripId, DateTime.Today, (int)enmTripAction.Offering));
        }

        [TestMethod]
        public void FailingProcedureReachesTheCaller()
        {
            // A trip of a user who does not exist breaks the trips' reference to the users.
            Trip trip = new Trip { TripUserId = 999999996, TripAction = 1, TripDate = DateTime.Today, TripComments = "",
                TripTimeSpanFrom = "08:00", TripTimeSpanTill = "" };
            Exception ex = Assert.ThrowsException<Exception>(() => _tripBL.InsertTrip(trip));
            // The SqlException sits two wrappers down.
            Assert.IsInstanceOfType(ex.InnerException.InnerException, typeof(SqlException));
            // The failed insert leaves no trip behind for the unknown user.
            Assert.IsNull(_tripBL.GetTripsDetailsList(999999996, DateTime.Today, 1));
        }
        #endregion
    }
}
