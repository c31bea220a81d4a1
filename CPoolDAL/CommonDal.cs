/*
 * Reads lookup lists from the database by running stored procedures and handing each command to
 * the inherited GetDataTable helper, which returns the result as a DataTable. The destination and
 * pickup-location lists take no input. The explanation and status lists are filtered by a trip
 * action value sent as the @TripAction parameter.
 */
namespace CPoolDAL
{
    #region Using
    using System.Data;
    using System.Data.SqlClient;
    using ObreTia.DataAccess;
    #endregion

    public class CommonDal : BaseDal
    {
        #region Methods
        public DataTable GetDestination()
        {
            SqlCommand commandSelect = new SqlCommand("GetCodDestination");
            commandSelect.CommandType = CommandType.StoredProcedure;

            return GetDataTable(commandSelect);
        }

        public DataTable GetPickupLocation()
        {
            SqlCommand commandSelect = new SqlCommand("GetPickupLocation");
            commandSelect.CommandType = CommandType.StoredProcedure;

            return GetDataTable(commandSelect);
        }

        /// <summary>
        /// TripAction is passed on as a plain int, so the caller decides which action code it
        /// stands for. TripsDal, for example, sends (int)enmTripAction.Offering.
        /// </summary>
        public DataTable GetCodExplanation(int TripAction)
        {
            SqlCommand commandSelect = new SqlCommand("GetCodExplanation");
            commandSelect.CommandType = CommandType.StoredProcedure;
            CreateParam(commandSelect, "@TripAction", TripAction);

            return GetDataTable(commandSelect);

        }

        /// <summary>
        /// Gives the status codes for one trip action. These are the same int codes that
        /// TripsDal.UpdateTripStatus writes to a trip.
        /// </summary>
        public DataTable GetCodStatus(int TripAction)
        {
            SqlCommand commandSelect = new SqlCommand("GetCodStatus");
            commandSelect.CommandType = CommandType.StoredProcedure;
            CreateParam(commandSelect, "@TripAction", TripAction);

            return GetDataTable(commandSelect);
        }
        #endregion
    }
}
