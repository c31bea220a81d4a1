using System;
using System.Data;
using CPoolDAL;
using CPoolEntities;

namespace CPoolBL
{
    public class UserBL
    {
        UsersDal _dal = new UsersDal();
        CommonDal _dalCommon = new CommonDal();

        /// <summary>
        /// It calls UsersDal for getting user details for specified user id
        /// </summary>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public User GetUsersDetails(int UserId)
        {
            DataTable _dt = _dal.GetUser(UserId);

            if (_dt.Rows.Count > 0)
                return EntityFactory.CreateUsers(_dt.Rows[0]);
            else
                return null;
        }

        public bool CheckUser(int userId, string userPassword)
        {
            User _userEntity = GetUsersDetails(userId);

            if (_userEntity == null)
                return false;
            else
            {
                if (_userEntity.UserPassword.Trim().Equals(userPassword))
                    return true;
                else
                    return false;
            }
        }

        public DataTable GetDestination()
        {
            return _dalCommon.GetDestination();
        }

        public bool UpdateUsersDetails(User user)
        {
            return _dal.UpdateUserDetails(user);
        }

        public bool DeleteUser( int userID )
        {
            return _dal.DeleteUser(userID);
        }


    }
}
