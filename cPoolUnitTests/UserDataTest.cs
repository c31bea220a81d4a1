/*
 * Tests the User entity and the UserBL business layer with MSTest against a real store. Every test
 * starts with one fixed row, ID 999999999 and password "999999999", written through
 * UpdateUsersDetails. The database tests then work on that shared row: they save it again, read it
 * with GetUsersDetails, check passwords with CheckUser or remove it with DeleteUser. Two tests
 * touch only the in-memory User object and never reach the store.
 */
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using CPoolEntities;
using CPoolBL;

namespace cPoolUnitTests
{
    [TestClass]
    public class UserDataTest
    {
        #region Subprograms
        #region Attributes
        /// <summary>
        /// MSTest assigns the running test's context through the TestContext property setter, and
        /// this field just holds it.
        /// </summary>
        private TestContext testContextInstance;
        #endregion Attributes
        #region Constructors
        public UserDataTest()
        {
        }
        #endregion Constructors
        # region Functions
        /// <summary>
        ///Gets or sets the test context which provides
        ///information about and functionality for the current test run.
        ///</summary>
        public TestContext TestContext
        {
            get
            {
                return testContextInstance;
            }
            set
            {
                testContextInstance = value;
            }
        }

        /// <summary>
        /// Stores user 999999999 through UserBL before each test, so that no test depends on
        /// another's order.
        /// </summary>
        [TestInitialize]
        public void TestInitialize()
        {
            StoreTestUser();
        }

        /// <summary>
        /// Public and static, so it can be called without an instance of this class. The bool
        /// returned by UpdateUsersDetails is dropped here, so a failed write only shows up later,
        /// when a test reads or deletes the row.
        /// </summary>
        public static void StoreTestUser()
        {
            User user = new User();
            user.CellPhoneNumber = "999999999";
            user.DefaultDestination = 0;
            user.DefaultPlacesAvailble = 9;
            user.DefaultTimeSpanFrom = "99:99";
            user.DefaultTimeSpanTill = "99:99";
            user.EmailAddress = "999999999@9999999999.9999999999";
            user.OfficePhoneNumber = "999999999";
            user.UserFirstName = "999999999";
            user.UserId = 999999999;
            user.UserLastName = "999999999";
            user.UserPassword = "999999999";
            new UserBL().UpdateUsersDetails(user);
        }

        [TestMethod]
        public void CreateUserInstance()
        {
            User user = new User();

            // In C#, new never yields null, so this test fails only if the User constructor
            // throws.
            Assert.IsTrue(user != null, "failed to create an empty user object.");
        }

        [TestMethod]
        public void SetDataIntoUserObject()
        {
            User user = new User();
            // Starts true, and any mismatch below turns it false. The single assert then reports
            // all checks at once without naming which property differed.
            bool flag = true;

            user.CellPhoneNumber = "999999999";
            user.DefaultDestination = 0;
            user.DefaultPlacesAvailble = 9;
            user.DefaultTimeSpanFrom = "99:99";
            user.DefaultTimeSpanTill = "99:99";
            user.EmailAddress = "999999999@9999999999.9999999999";
            user.OfficePhoneNumber = "999999999";
            user.UserFirstName = "999999999";
            user.UserId = 999999999;
            user.UserLastName = "999999999";
            user.UserPassword = "999999999";

            if (user.CellPhoneNumber != "999999999")
                flag = false;
            if (user.DefaultDestination != 0)
                flag = false;
            if (user.DefaultPlacesAvailble != 9)
                flag = false;
            if (user.DefaultTimeSpanFrom != "99:99")
                flag = false;
            if (user.DefaultTimeSpanTill != "99:99")
                flag = false;
            if (user.EmailAddress != "999999999@9999999999.9999999999")
                flag = false;
            if (user.UserFirstName != "999999999")
                flag = false;
            if (user.UserId != 999999999)
                flag = false;
            if (user.UserLastName != "999999999")
                flag = false;
            if (user.UserPassword != "999999999")
                flag = false;
            Assert.IsTrue(flag, "failed to set info into user object.");
        }

        [TestMethod]
        public void SaveUserDataToDB()
        {
            User user = new User();
            UserBL userbl = new UserBL();

            user.CellPhoneNumber = "999999999";
            user.DefaultDestination = 0;
            user.DefaultPlacesAvailble = 9;
            user.DefaultTimeSpanFrom = "99:99";
            user.DefaultTimeSpanTill = "99:99";
            user.EmailAddress = "999999999@9999999999.9999999999";
            user.OfficePhoneNumber = "999999999";
            user.UserFirstName = "999999999";
            user.UserId = 999999999;
            user.UserLastName = "999999999";
            user.UserPassword = "999999999";

            // The per-test setup has already stored a row under this ID with the same values, so
            // this call meets an existing row and must still return true.
            bool flag = userbl.UpdateUsersDetails(user);

            Assert.IsTrue(flag, "failed to set user info into DB.");
        }

        /// <summary>
        /// Every test rewrites the row before it runs, so deleting it here cannot break a later
        /// test, whatever order the tests run in.
        /// </summary>
        [TestMethod]
        [Priority(3)]
        public void RemoveUserFromDB()
        {
            UserBL userbl = new UserBL();

            // Removes the row that the per-test setup writes under ID 999999999.
            bool flag = userbl.DeleteUser(999999999);

            Assert.IsTrue(flag, "failed to remove user from DB.");
        }

        [TestMethod]
        public void FindUserInDBByID()
        {
            UserBL userbl = new UserBL();
            User user=new User();

            // The per-test setup stores the row with ID 999999999.
            user=userbl.GetUsersDetails(999999999);

            Assert.IsNotNull(user, "failed to get user from DB.");
        }

        [TestMethod]
        public void CheckUserPassword()
        {
            UserBL userbl = new UserBL();
            User user = new User();

            user=userbl.GetUsersDetails(999999999);
            bool flag = userbl.CheckUser(999999999, "999999999");

            // This check runs before anything reads user.UserPassword, so a missing row fails here
            // instead of throwing on the last line.
            Assert.IsNotNull(user, "failed to get user from DB.");
            Assert.IsTrue(flag, "failed to check user password.");
            // The wrong password is the right one with one digit dropped, so CheckUser must
            // compare the whole value, not a prefix.
            Assert.IsFalse(userbl.CheckUser(999999999, "99999999"), "a wrong password passed the check.");
            // Trim drops surrounding spaces before the comparison. The test passes only if the
            // stored password differs from the text the user typed.
            Assert.AreNotEqual("999999999", user.UserPassword.Trim(), "the password is stored as it was typed.");
        }

        #endregion Functions
        #endregion Subprograms
    }
}
