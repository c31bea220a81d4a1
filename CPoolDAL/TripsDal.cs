/*
 * Reads and changes trip records by running stored procedures through the inherited BaseDal
 * helpers. Each query builds a command, adds named parameters and returns the DataTable from
 * GetDataTable, whose rows EntityFactory.CreateTrips or CreateTripMatch can turn into objects.
 * Each write either inserts a trip from a Trip object, sets one value (match id, status or seats)
 * on a trip id, or deletes a trip. A write returns true once ExecuteNonQuery completes. On failure
 * it throws a new Exception with an empty message and the original error as InnerException.
 */
namespace CPoolDAL
{
    #region Using
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using ObreTia.DataAccess;
    using CPoolEntities;
    #endregion

    public class TripsDal : BaseDal
    {
        #region Properties
        public SqlConnection con;
        #endregion

        #region Methods

        /// <summary>
        /// The offering action and today's date are fixed here, so callers cannot ask for other
        /// actions or days.
        /// </summary>
        public DataTable GetAvailableTrips()
        {
            SqlCommand commandSelect = new SqlCommand("GetAvailableTrips");
            commandSelect.CommandType = CommandType.StoredProcedure;
            // The cast sends the enum's numeric value. DateTime.Today has a zero time part, so it
            // lines up with the date-only values that InsertTripDetails stores.
            CreateParam(commandSelect, "TripAction", (int)enmTripAction.Offering);
            CreateParam(commandSelect, "TripDate", DateTime.Today);

            return GetDataTable(commandSelect);
        }

        /// <summary>
        /// tripDate is passed unchanged, time of day included, whereas InsertTripDetails stores
        /// only TripDate.Date.
        /// </summary>
        public DataTable GetTripsDetails(int tripId, int userId, DateTime tripDate, int tripAction)
        {
            SqlCommand commandSelect = new SqlCommand("GetMyTripDetails");
            commandSelect.CommandType = CommandType.StoredProcedure;
            CreateParam(commandSelect, "TripId", tripId);
            CreateParam(commandSelect, "TripAction", tripAction);
            CreateParam(commandSelect, "TripDate", tripDate);
            CreateParam(commandSelect, "TripUserId", userId);

            return GetDataTable(commandSelect);
        }

        public DataTable GetTripMatch(int tripId, DateTime tripDate, int tripAction)
        {
            SqlCommand commandSelect = new SqlCommand("GetTripMatch");
            commandSelect.CommandType = CommandType.StoredProcedure;
            CreateParam(commandSelect, "TripId", tripId);
            CreateParam(commandSelect, "TripDate", tripDate);
            CreateParam(commandSelect, "Trip_Action", tripAction);

            return GetDataTable(commandSelect);
        }

        /// <summary>
        /// Only these nine values are sent. TripId, TripStatus, TripMatchId and the Teur texts are
        /// not passed, so this method cannot set them.
        /// </summary>
        public bool InsertTripDetails(Trip _trip)
        {
            SqlCommand commandInsert = new SqlCommand("InsertTripDetails");
            commandInsert.CommandType = CommandType.StoredProcedure;
            CreateParam(commandInsert, "Trip_UserId", _trip.TripUserId);
            CreateParam(commandInsert, "Trip_Action", _trip.TripAction);
            CreateParam(commandInsert, "Trip_CodeDestination", _trip.TripCodeDestinishion);
            CreateParam(commandInsert, "Trip_Comments", _trip.TripComments);
            // .Date drops the time of day. For example, a TripDate of 14:30 on some day is stored
            // as 00:00 of that day, the same form DateTime.Today takes in GetAvailableTrips.
            CreateParam(commandInsert, "Trip_Date", _trip.TripDate.Date);
            CreateParam(commandInsert, "Trip_CodePickupLocation", _trip.TripPickupLocation);
            CreateParam(commandInsert, "Trip_PlaceAvailable", _trip.TripPlacesAvailable);
            CreateParam(commandInsert, "Trip_TimeSpanFrom", _trip.TripTimeSpanFrom);
            CreateParam(commandInsert, "Trip_TimeSpanTill", _trip.TripTimeSpanTill);

            try
            {
                ExecuteNonQuery(commandInsert);
                return true;
            }
            catch (Exception ex)
            {
                // The new exception carries an empty message and keeps the original error as
                // InnerException. Callers therefore get either true or an exception, and never
                // false; the other writes below follow the same pattern.
                throw new Exception("", ex);
            }
        }

        public bool UpdateTripMatchId(int tripId, int matchId)
        {
            SqlCommand commandUpdateMatchId = new SqlCommand("UpdateTripMatchId");
            commandUpdateMatchId.CommandType = CommandType.StoredProcedure;
            CreateParam(commandUpdateMatchId, "TripId", tripId);
            CreateParam(commandUpdateMatchId, "MatchId", matchId);


            try
            {
                ExecuteNonQuery(commandUpdateMatchId);
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("", ex);
            }
        }

        /// <summary>
        /// status is sent as a raw int code. CommonDal.GetCodStatus lists the codes available for a
        /// given trip action.
        /// </summary>
        public bool UpdateTripStatus(int tripId, int status)
        {
            SqlCommand commandUpdateTripStatus = new SqlCommand("UpdateTripStatus");
            commandUpdateTripStatus.CommandType = CommandType.StoredProcedure;
            CreateParam(commandUpdateTripStatus, "TripId", tripId);
            CreateParam(commandUpdateTripStatus, "Status", status);


            try
            {
                ExecuteNonQuery(commandUpdateTripStatus);
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("", ex);
            }
        }

        /// <summary>
        /// seats reaches UpdatePlacesAvailable exactly as given. There is no range check here, so
        /// zero or negative values go to the database.
        /// </summary>
        public bool UpdatePlacesAvailable(int tripId, int seats)
        {
            SqlCommand commandUpdatePlacesAvailable = new SqlCommand("UpdatePlacesAvailable");
            commandUpdatePlacesAvailable.CommandType = CommandType.StoredProcedure;
            CreateParam(commandUpdatePlacesAvailable, "TripId", tripId);
            CreateParam(commandUpdatePlacesAvailable, "Seats", seats);


            try
            {
                ExecuteNonQuery(commandUpdatePlacesAvailable);
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("", ex);
            }
        }

        /// <summary>
        /// The result of ExecuteNonQuery is not examined. A return of true only means the call
        /// completed, not that a row was removed.
        /// </summary>
        public bool DeleteTrip(int tripId)
        {
            SqlCommand commandDeleteTrip = new SqlCommand("DeleteTrip");
            commandDeleteTrip.CommandType = CommandType.StoredProcedure;
            CreateParam(commandDeleteTrip, "TripId", tripId);

            try
            {
                ExecuteNonQuery(commandDeleteTrip);
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("", ex);
            }
        }
        #endregion
    }
}
