namespace CPoolDAL
{
    #region Using Directives

    using System.Data;
    using BraneTec.Factories;
    using CPoolEntities;

    #endregion

    /// <summary>
    /// Turns result rows from the stored procedures into entity objects; each column name must
    /// match the procedure's result set exactly, or the DataRow indexer throws at read time.
    /// </summary>
    public class EntityFactory : BaseFactory
    {

        /// <summary>
        /// Expects a row carrying every User_ column read below, including User_Password, so a
        /// procedure that omits any of them cannot be used with this method.
        /// </summary>
        public static User CreateUsers(DataRow row)
        {
            User User = new User();

            User.UserId = BaseFactory.GetIntValue(row["User_Id"]);
            User.UserLastName = BaseFactory.GetStringValue(row["User_LastName"]);
            User.UserFirstName = BaseFactory.GetStringValue(row["User_FirstName"]);
            User.CellPhoneNumber = BaseFactory.GetStringValue(row["User_CellPhoneNumber"]);
            User.OfficePhoneNumber = BaseFactory.GetStringValue(row["User_OfficePhoneNumber"]);
            User.EmailAddress = BaseFactory.GetStringValue(row["User_EMailAddress"]);
            User.DefaultDestination = BaseFactory.GetIntValue(row["User_DefaultDestination"]);
            User.DefaultTimeSpanFrom = BaseFactory.GetStringValue(row["User_DefaultTimeSpanFrom"]);
            User.DefaultTimeSpanTill = BaseFactory.GetStringValue(row["User_DefaultTimeSpanTill"]);
            // The column is spelled Available while the property keeps its own spelling; rename
            // both sides together if either changes.
            User.DefaultPlacesAvailble = BaseFactory.GetIntValue(row["User_DefaultPlacesAvailable"]);
            User.UserPassword = BaseFactory.GetStringValue(row["User_Password"]);

            return User;
        }

        /// <summary>
        /// Reads joined lookup text columns (TeurDestination, TeurPickupLocation, TeurStatus) with
        /// no Trip_ prefix, so only procedures that join those lookups can feed this method.
        /// </summary>
        public static Trip CreateTrips(DataRow row)
        {
            Trip Trip = new Trip();

            Trip.TripId = BaseFactory.GetIntValue(row["Trip_Id"]);
            Trip.TripUserId = BaseFactory.GetIntValue(row["Trip_UserId"]);
            Trip.TripAction = BaseFactory.GetIntValue(row["Trip_Action"]);
            Trip.TripDate = BaseFactory.GetDateTimeValue(row["Trip_Date"]);
            // Property names keep their spelling Destinishion while the column is
            // Trip_CodeDestination.
            Trip.TripCodeDestinishion = BaseFactory.GetIntValue(row["Trip_CodeDestination"]);
            Trip.TripTeurDestinishion = BaseFactory.GetStringValue(row["TeurDestination"]);
            Trip.TripTimeSpanFrom = BaseFactory.GetStringValue(row["Trip_TimeSpanFrom"]);
            Trip.TripTimeSpanTill = BaseFactory.GetStringValue(row["Trip_TimeSpanTill"]);
            Trip.TripPickupLocation = BaseFactory.GetIntValue(row["Trip_CodePickupLocation"]);
            Trip.TripTeurPickupLocation = BaseFactory.GetStringValue(row["TeurPickupLocation"]);
            Trip.TripPlacesAvailable = BaseFactory.GetIntValue(row["Trip_PlaceAvailable"]);
            Trip.TripComments = BaseFactory.GetStringValue(row["Trip_Comments"]);
            Trip.TripMatchId = BaseFactory.GetIntValue(row["Trip_MatchId"]);
            Trip.TripCreateTime = BaseFactory.GetDateTimeValue(row["Trip_CreationTime"]);
            Trip.TripStatus = BaseFactory.GetIntValue(row["Trip_Status"]);
            Trip.TripTeurStatus = BaseFactory.GetStringValue(row["TeurStatus"]);

            return Trip;
        }

        /// <summary>
        /// A lighter projection than CreateTrips, with PersonName supplied by the query instead of
        /// the separate name columns.
        /// </summary>
        public static TripMatch CreateTripMatch(DataRow row)
        {
            TripMatch TripMatch = new TripMatch();

            TripMatch.TripId = BaseFactory.GetIntValue(row["Trip_Id"]);
            TripMatch.TripUserId = BaseFactory.GetIntValue(row["Trip_UserId"]);
            TripMatch.PersonName = BaseFactory.GetStringValue(row["PersonName"]);
            TripMatch.TripCodeDestination = BaseFactory.GetIntValue(row["Trip_CodeDestination"]);
            TripMatch.TeurDestination = BaseFactory.GetStringValue(row["TeurDestination"]);
            TripMatch.TripTimeSpanFrom = BaseFactory.GetStringValue(row["Trip_TimeSpanFrom"]);
            TripMatch.TripTimeSpanTill = BaseFactory.GetStringValue(row["Trip_TimeSpanTill"]);
            TripMatch.TripPlaceAvailable = BaseFactory.GetIntValue(row["Trip_PlaceAvailable"]);
            TripMatch.TripStatus = BaseFactory.GetIntValue(row["Trip_Status"]);
            TripMatch.TripTeurStatus = BaseFactory.GetStringValue(row["TeurStatus"]);
            TripMatch.TripMatchId = BaseFactory.GetIntValue(row["Trip_MatchId"]);

            return TripMatch;
        }
    }
}
