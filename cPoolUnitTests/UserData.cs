/*
 * An NUnit fixture checks that a User entity keeps the values written to its properties, and that
 * UserBL can update, delete, fetch and password-check the member with id 999999999. Before each
 * test, StoreTestUser calls UserDataTest.StoreTestUser. Because of that, RemoveUserFromDB deleting
 * the record does not affect the tests that read it later. The database tests only assert the bool
 * or reference that each UserBL call returns.
 */
using System;
using System.Linq;
using NUnit.Framework;
using CPoolBL;
using CPoolEntities;

namespace cPoolUnitTests
{
    /// <summary>
    /// Tests for the User entity and UserBL. Most tests use the member id 999999999, which the
    /// per-test setup stores.
    /// </summary>
    [TestFixture]
    public class UserData
    {
        /// <summary>
        /// Stores user 999999999 before each test, so that no test depends on another's order.
        /// </summary>
        [SetUp]
        public void StoreTestUser()
        {
            UserDataTest.StoreTestUser();
        }

        [Test]
        public void CreateUserInstance()
        {
            User user = new User();

            // In C#, the result of new is never null, so this assert passes whenever the User
            // constructor returns without throwing.
            Assert.IsTrue(user != null, "failed to create an empty user object.");
        }

        [Test]
        public void SetDataIntoUserObject()
        {
            User user = new User();
            // The flag starts true and any property that reads back differently clears it. The
            // single assert at the end therefore reports a mismatch without saying which property
            // caused it.
            Boolean flag = true;

            user.CellPhoneNumber = "999999999";
            user.DefaultDestination = 0;
            user.DefaultPlacesAvailble = 9;
            // The time spans are strings here, so the checks below compare text exactly as
            // written, with no parsing.
            user.DefaultTimeSpanFrom = "99:99";
            user.DefaultTimeSpanTill = "99:99";
            user.EmailAddress = "999999999@9999999999.9999999999";
            user.OfficePhoneNumber = "999999999";
            user.UserFirstName = "999999999";
            user.UserId = 999999999;
            user.UserLastName = "999999999";
            user.UserPassword = "999999999";

            if (user.CellPhoneNumber != "999999999")
            {
                flag = false;
            }
            if (user.DefaultDestination != 0)
            {
                flag = false;
            }
            if (user.DefaultPlacesAvailble != 9)
            {
                flag = false;
            }
            if (user.DefaultTimeSpanFrom != "99:99")
            {
                flag = false;
            }
            if (user.DefaultTimeSpanTill != "99:99")
            {
                flag = false;
            }
            if (user.EmailAddress != "999999999@9999999999.9999999999")
            {
                flag = false;
            }
            if (user.UserFirstName != "999999999")
            {
                flag = false;
            }
            if (user.UserId != 999999999)
            {
                flag = false;
            }
            if (user.UserLastName != "999999999")
            {
                flag = false;
            }
            if (user.UserPassword != "999999999")
            {
                flag = false;
            }

            Assert.IsTrue(flag, "failed to set info into user object.");
        }

        [Test]
        public void SaveUserDataToDB()
        {
            User user = new User();
            UserBL userBL = new UserBL();
            Boolean flag;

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

            // The test passes only if UpdateUsersDetails returns true for a user carrying the same
            // id that the setup stored.
            flag = userBL.UpdateUsersDetails(user);

            Assert.IsTrue(flag, "failed to set user info into DB.");
        }

        [Test]
        public void RemoveUserFromDB()
        {
            UserBL userBL = new UserBL();
            bool flag;

            // Removes the record that the per-test setup writes.
            flag = userBL.DeleteUser(999999999);

            Assert.IsTrue(flag, "failed to remove user from DB.");
        }

        [Test]
        public void FindUserInDBByID()
        {
            UserBL userBL = new UserBL();
            // The empty User is replaced by whatever GetUsersDetails returns, so the assert checks
            // the returned reference, not this instance.
            User user = new User();

            user = userBL.GetUsersDetails(999999999);

            Assert.IsNotNull(user, "failed to get user from DB.");
        }

        [Test]
        public void CheckUserPassword()
        {
            UserBL userBL = new UserBL();
            User user = new User();

            // The fetch result is asserted separately from CheckUser, so a failure message shows
            // which call failed.
            user = userBL.GetUsersDetails(999999999);

            // The id and password match the values the per-test setup stores.
            bool flag = userBL.CheckUser(999999999, "999999999");

            // NUnit stops at the first failing assert, so a failed fetch is reported before the
            // password check is looked at.
            Assert.IsNotNull(user, "failed to get user from DB.");
            Assert.IsTrue(flag, "failed to check user password.");
        }
    }
}
