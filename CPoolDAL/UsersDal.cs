/*
 * Reads, updates and deletes one user at a time through stored procedures, using the same BaseDal
 * helpers as TripsDal. GetUser returns a DataTable whose rows EntityFactory.CreateUsers maps to
 * User objects. UpdateUserDetails sends the same eleven fields back under the same column names.
 * Writes return true once ExecuteNonQuery completes; on failure they throw a new Exception that
 * wraps the original error.
 */
namespace CPoolDAL
{
    #region using
    using System;
    using ObreTia.DataAccess;
    using System.Data;
    using System.Data.SqlClient;
    using CPoolEntities;
    #endregion

    public class UsersDal : BaseDal
    {
         #region Properties
          public SqlConnection con;
         #endregion

        #region methods

        /// <summary>
        /// Returns the raw table, not a User. A caller must take a row from it and pass that row to
        /// EntityFactory.CreateUsers.
        /// </summary>
        public DataTable GetUser(int userId)
        {
            SqlCommand commandSelect = new SqlCommand("GetUsersDetails");
            commandSelect.CommandType = CommandType.StoredProcedure;
            CreateParam(commandSelect, "UserId", userId);

            return GetDataTable(commandSelect);

        }

        /// <summary>
        /// The outcome of ExecuteNonQuery is ignored, so true only means the call finished without
        /// an exception.
        /// </summary>
        public bool DeleteUser(int userId)
        {
            SqlCommand commandDelete = new SqlCommand("DeleteUserByID");
            commandDelete.CommandType = CommandType.StoredProcedure;
            CreateParam(commandDelete, "UserId", userId);

            try
            {
                ExecuteNonQuery(commandDelete);
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("", ex);
            }
        }

        /// <summary>
        /// All eleven fields are sent on every call, User_Password included. Because of this, a
        /// User read through CreateUsers and then edited carries its unchanged fields back as they
        /// were read.
        /// </summary>
        public bool UpdateUserDetails(User _user)
        {
            SqlCommand commandUpdateUser = new SqlCommand("UpdateUsersDetails");
            commandUpdateUser.CommandType = CommandType.StoredProcedure;
            CreateParam(commandUpdateUser, "User_Id", _user.UserId);
            CreateParam(commandUpdateUser, "User_LastName", _user.UserLastName);
            CreateParam(commandUpdateUser, "User_FirstName", _user.UserFirstName);
            CreateParam(commandUpdateUser, "User_CellPhoneNumber", _user.CellPhoneNumber);
            CreateParam(commandUpdateUser, "User_OfficePhoneNumber", _user.OfficePhoneNumber);
            CreateParam(commandUpdateUser, "User_EMailAddress", _user.EmailAddress);
            CreateParam(commandUpdateUser, "User_DefaultDestination", _user.DefaultDestination);
            CreateParam(commandUpdateUser, "User_DefaultTimeSpanFrom", _user.DefaultTimeSpanFrom);
            CreateParam(commandUpdateUser, "User_DefaultTimeSpanTill", _user.DefaultTimeSpanTill);
            CreateParam(commandUpdateUser, "User_DefaultPlacesAvailable", _user.DefaultPlacesAvailble);
            CreateParam(commandUpdateUser, "User_Password", _user.UserPassword);
            try
            {
                ExecuteNonQuery(commandUpdateUser);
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
