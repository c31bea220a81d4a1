/*
 * Builds one SqlCommand per database call, adds its parameters with CreateParam and hands it to a
 * BaseDal method to run, so each public method maps to one stored procedure name. Results come
 * back as DataSets, DataTables, a scalar, a reader or a return code. GetPickupLocations receives
 * an open reader and must close it and the connection itself. DeleteUsers and InsertUsers take a
 * whole DataTable and act on its rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using ObreTia.DataAccess;

namespace Libraries
{
    /// <summary>
    /// An example DAL that makes each of BaseDal's calls once, on CPool's own procedures.
    /// </summary>
    public class ExampleDal : BaseDal
    {
        #region Methods
        public DataSet GetDestinations()
        {
            SqlCommand cmd = new SqlCommand("GetCodDestination");
            cmd.CommandType = CommandType.StoredProcedure;
            return GetDataSet(cmd);
        }

        /// <summary>
        /// A user's offers of today, with their dates marked UTC (the schema is read first).
        /// </summary>
        public DataSet GetTodaysOffers(int userId)
        {
            SqlCommand cmd = new SqlCommand("GetMyTripDetails");
            cmd.CommandType = CommandType.StoredProcedure;
            // TripDate is today's local date.
            CreateParam(cmd, "TripId", 0);
            CreateParam(cmd, "TripAction", 1);
            CreateParam(cmd, "TripDate", DateTime.Today);
            CreateParam(cmd, "TripUserId", userId);
            return GetDataSetChangeDateTimeMode(cmd);
        }

        public object GetFirstDestinationCode()
        {
            SqlCommand cmd = new SqlCommand("GetCodDestination");
            return ExecuteScalar(cmd);
        }

        public List<string> GetPickupLocations()
        {
            List<string> locations = new List<string>();
            // The reader arrives open; it is read to the end, then closed along with the
            // connection.
            SqlDataReader reader = (SqlDataReader)ExecuteReader(new SqlCommand("GetPickupLocation"));
            while (reader.Read())
                locations.Add(reader["TeurPickupLocation"].ToString());
            reader.Close();
            CloseConnection();
            return locations;
        }

        /// <summary>
        /// Returns the procedure's return code.
        /// </summary>
        public int UpdateTripStatus(int tripId, int status)
        {
            SqlCommand cmd = new SqlCommand("UpdateTripStatus");
            CreateParam(cmd, "TripId", tripId);
            CreateParam(cmd, "Status", status);
            // The read below looks up @RETURN_VALUE, so it depends on the parameter being stored
            // under that prefixed name; the int cast throws if the value is null.
            CreateParamReturnValue(cmd, "RETURN_VALUE");
            ExecuteNonQuery(cmd);
            return (int)cmd.Parameters["@RETURN_VALUE"].Value;
        }

        public DataTable GetUser(int userId)
        {
            SqlCommand cmd = new SqlCommand("GetUsersDetails");
            cmd.CommandType = CommandType.StoredProcedure;
            CreateParam(cmd, "UserId", userId);
            return GetDataTable(cmd);
        }

        public void SaveUser(int userId, string lastName)
        {
            SqlCommand cmd = new SqlCommand("UpdateUsersDetails");
            // Only the ID and the last name vary; the other columns always get the same fixed
            // values.
            CreateParam(cmd, "User_Id", userId);
            CreateParam(cmd, "User_LastName", lastName);
            CreateParam(cmd, "User_FirstName", "Example");
            CreateParam(cmd, "User_CellPhoneNumber", "050-0000000");
            CreateParam(cmd, "User_OfficePhoneNumber", "");
            CreateParam(cmd, "User_EMailAddress", "example@example.com");
            CreateParam(cmd, "User_DefaultDestination", 1);
            CreateParam(cmd, "User_DefaultTimeSpanFrom", "08:00");
            CreateParam(cmd, "User_DefaultTimeSpanTill", "09:00");
            CreateParam(cmd, "User_DefaultPlacesAvailable", 0);
            CreateParam(cmd, "User_Password", "");
            ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Deletes the users whose rows are marked deleted in the table, through an adapter update.
        /// </summary>
        public void DeleteUsers(DataTable users)
        {
            SqlCommand deleteCmd = new SqlCommand("DeleteUserByID");
            deleteCmd.CommandType = CommandType.StoredProcedure;
            // Binds the procedure's UserId parameter to each row's User_Id column, so each deleted
            // row supplies its own ID.
            CreateAdapterParam(deleteCmd, "UserId", "User_Id");
            // Only the delete command is given; the insert and update commands are null.
            Update(users, null, null, deleteCmd);
        }

        /// <summary>
        /// Stores the rows of a table laid out as the Users table in one bulk copy.
        /// </summary>
        public void InsertUsers(DataTable users)
        {
            // The table's columns must match the Users table.
            InsertBulkDataTable(users, "Users", new SqlCommand());
        }

        public void CallMissingProcedure()
        {
            // Runs a procedure name that the database lacks, so the call fails with a SQL error.
            ExecuteNonQuery(new SqlCommand("NoSuchProcedure"));
        }
        #endregion
    }
}
