using System;
using System.Data;
using System.Security.Cryptography;
using CPoolDAL;
using CPoolEntities;

namespace CPoolBL
{
    public class UserBL
    {
        UsersDal _dal = new UsersDal();
        CommonDal _dalCommon = new CommonDal();

        /// <summary>
        /// A password is stored as its salt and its PBKDF2 hash, both in Base64: "salt:hash".
        /// </summary>
        private const int SALT_BYTES = 16;
        private const int HASH_BYTES = 32;
        private const int HASH_ITERATIONS = 10000;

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

        /// <summary>
        /// Checks the password against the hash that UpdateUsersDetails stored.
        /// </summary>
        public bool CheckUser(int userId, string userPassword)
        {
            User _userEntity = GetUsersDetails(userId);

            if (_userEntity == null)
                return false;
            else
            {
                if (IsPasswordOf(_userEntity.UserPassword.Trim(), userPassword))
                    return true;
                else
                    return false;
            }
        }

        public DataTable GetDestination()
        {
            return _dalCommon.GetDestination();
        }

        /// <summary>
        /// Stores the user with the hash of its password; an empty password keeps the one that a
        /// stored user has.
        /// </summary>
        public bool UpdateUsersDetails(User user)
        {
            string _password = user.UserPassword;
            User _stored = string.IsNullOrEmpty(_password) ? GetUsersDetails(user.UserId) : null;
            user.UserPassword = (_stored != null) ? _stored.UserPassword : HashPassword(_password);
            try
            {
                return _dal.UpdateUserDetails(user);
            }
            finally
            {
                user.UserPassword = _password;
            }
        }

        public bool DeleteUser( int userID )
        {
            return _dal.DeleteUser(userID);
        }

        private static string HashPassword(string password)
        {
            byte[] salt = new byte[SALT_BYTES];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
                random.GetBytes(salt);
            return Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(DeriveHash(password, salt));
        }

        private static byte[] DeriveHash(string password, byte[] salt)
        {
            using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(password, salt, HASH_ITERATIONS))
                return pbkdf2.GetBytes(HASH_BYTES);
        }

        /// <summary>
        /// Compares every byte of the two hashes, so the time taken does not tell where they differ.
        /// </summary>
        private static bool IsPasswordOf(string storedPassword, string password)
        {
            string[] parts = storedPassword.Split(':');
            if (parts.Length != 2)
                return false;
            byte[] expected = Convert.FromBase64String(parts[1]);
            byte[] actual = DeriveHash(password, Convert.FromBase64String(parts[0]));
            int difference = expected.Length ^ actual.Length;
            for (int i = 0; i < expected.Length && i < actual.Length; i++)
                difference |= expected[i] ^ actual[i];
            return difference == 0;
        }


    }
}
