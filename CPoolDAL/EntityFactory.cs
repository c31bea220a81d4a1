/*
 * Turns single DataRows from query results into entity objects: users, trips and trip-match
 * entries. Each method creates a new object and copies named columns into it through BaseFactory's
 * typed getters for int, string and DateTime values. The row must therefore carry these exact
 * column names, because the DataRow indexer throws when a column is missing. The methods share no
 * state and can be called in any order, one row at a time.
 */
namespace CPoolDAL
{
    #region Using Directives

    using System.Data;
    using BraneTec.Factories;
    using CPoolEntities;

    #endregion

    public class EntityFactory : BaseFactory
    {

        /// <summary>
        /// The column names match the parameter names that UsersDal.UpdateUserDetails sends. A row
        /// read here can therefore be edited and written back field for field. User_Password is
        /// copied like any other column, so the returned User holds the stored password value.
        /// </summary>
        public static User CreateUsers(DataRow row)
        {
            User user = new User();

            user.UserId = BaseFactory.GetIntValue(row["User_Id"]);
            user.UserLastName = BaseFactory.GetStringValue(row["User_LastName"]);
            user.UserFirstName = BaseFactory.GetStringValue(row["User_FirstName"]);
            user.CellPhoneNumber = BaseFactory.GetStringValue(row["User_CellPhoneNumber"]);
            user.OfficePhoneNumber = BaseFactory.GetStringValue(row["User_OfficePhoneNumber"]);
            user.EmailAddress = BaseFactory.GetStringValue(row["User_EMailAddress"]);
            user.DefaultDestination = BaseFactory.GetIntValue(row["User_DefaultDestination"]);
            user.DefaultTimeSpanFrom = BaseFactory.GetStringValue(row["User_DefaultTimeSpanFrom"]);
            user.DefaultTimeSpanTill = BaseFactory.GetStringValue(row["User_DefaultTimeSpanTill"]);
            user.DefaultPlacesAvailble = BaseFactory.GetIntValue(row["User_DefaultPlacesAvailable"]);
            user.UserPassword = BaseFactory.GetStringValue(row["User_Password"]);

            return user;
        }

        /// <summary>
        /// Columns with the Trip_ prefix hold the trip's own codes and values. TeurDestination,
        /// TeurPickupLocation and TeurStatus have no prefix and sit beside the matching code
        /// columns, so the query that feeds this row must supply them too.
        /// </summary>
        public static Trip CreateTrips(DataRow row)
        {
            Trip trip = new Trip();

            trip.TripId = BaseFactory.GetIntValue(row["Trip_Id"]);
            trip.TripUserId = BaseFactory.GetIntValue(row["Trip_UserId"]);
            trip.TripAction = BaseFactory.GetIntValue(row["Trip_Action"]);
            // InsertTripDetails stores only TripDate.Date. A trip written there and read back here
            // therefore has a Trip_Date at 00:00 of its day.
            trip.TripDate = BaseFactory.GetDateTimeValue(row["Trip_Date"]);
            trip.TripCodeDestinishion = BaseFactory.GetIntValue(row["Trip_CodeDestination"]);
            trip.TripTeurDestinishion = BaseFactory.GetStringValue(row["TeurDestination"]);
            trip.TripTimeSpanFrom = BaseFactory.GetStringValue(row["Trip_TimeSpanFrom"]);
            trip.TripTimeSpanTill = BaseFactory.GetStringValue(row["Trip_TimeSpanTill"]);
            trip.TripPickupLocation = BaseFactory.GetIntValue(row["Trip_CodePickupLocation"]);
            trip.TripTeurPickupLocation = BaseFactory.GetStringValue(row["TeurPickupLocation"]);
            trip.TripPlacesAvailable = BaseFactory.GetIntValue(row["Trip_PlaceAvailable"]);
            trip.TripComments = BaseFactory.GetStringValue(row["Trip_Comments"]);
            trip.TripMatchId = BaseFactory.GetIntValue(row["Trip_MatchId"]);
            trip.TripCreateTime = BaseFactory.GetDateTimeValue(row["Trip_CreationTime"]);
            trip.TripStatus = BaseFactory.GetIntValue(row["Trip_Status"]);
            trip.TripTeurStatus = BaseFactory.GetStringValue(row["TeurStatus"]);

            return trip;
        }

        /// <summary>
        /// Builds a smaller shape than Trip: it has no pickup location, comments or creation time.
        /// It needs a PersonName column, which CreateTrips never reads.
        /// </summary>
        public static TripMatch CreateTripMatch(DataRow row)
        {
            TripMatch tripMatch = new TripMatch();

            tripMatch.TripId = BaseFactory.GetIntValue(row["Trip_Id"]);
            tripMatch.TripUserId = BaseFactory.GetIntValue(row["Trip_UserId"]);
            tripMatch.PersonName = BaseFactory.GetStringValue(row["PersonName"]);
            tripMatch.TripCodeDestination = BaseFactory.GetIntValue(row["Trip_CodeDestination"]);
            tripMatch.TeurDestination = BaseFactory.GetStringValue(row["TeurDestination"]);
            tripMatch.TripTimeSpanFrom = BaseFactory.GetStringValue(row["Trip_TimeSpanFrom"]);
            tripMatch.TripTimeSpanTill = BaseFactory.GetStringValue(row["Trip_TimeSpanTill"]);
            tripMatch.TripPlaceAvailable = BaseFactory.GetIntValue(row["Trip_PlaceAvailable"]);
            tripMatch.TripStatus = BaseFactory.GetIntValue(row["Trip_Status"]);
            tripMatch.TripTeurStatus = BaseFactory.GetStringValue(row["TeurStatus"]);
            // Trip_MatchId holds the value that TripsDal.UpdateTripMatchId writes for a trip id.
            tripMatch.TripMatchId = BaseFactory.GetIntValue(row["Trip_MatchId"]);

            return tripMatch;
        }
    }
}
