/*
 * Base class for data-access classes that run SQL Server stored procedures and queries through one
 * shared connection field and an optional transaction. The query and execute methods attach a
 * command to its own connection, to the con field (reopened if closed) or to a new connection from
 * app settings, enlist it in the current transaction, run it, and wrap any failure in an exception
 * carrying ERROR_MESSAGE. After CreateTransaction, the next connection opened begins a
 * ReadCommitted transaction that later calls reuse and keep open until CommitTrans or
 * RollBackTrans disposes it and closes the connection.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using ObreTia.Utility;

namespace ObreTia.DataAccess
{
    public abstract class BaseDal
    {
        private const string PARAM_PREFIX = "@";
        /// <summary>
        /// Set only by CreateTransaction and cleared by DisposeTrans; while true the finally blocks
        /// leave connections open so the transaction survives between calls.
        /// </summary>
        private bool _useTransaction = false;
        /// <summary>
        /// Non-null once a connection is opened after CreateTransaction; from then on
        /// CreateConnection returns its connection and each command is enlisted in it.
        /// </summary>
        protected SqlTransaction _trans = null;
        /// <summary>
        /// Used as the message of every wrapping exception; the original exception is kept as the
        /// inner exception.
        /// </summary>
        public const string ERROR_MESSAGE = "äúøçùä ùâéàä áøîú áñéñ äðúåðéí";     

        #region Connection Handling methods
        /// <summary>
        /// Shared connection reused when a command has none of its own; each new connection opened
        /// by CreateConnection is stored here.
        /// </summary>
        public SqlConnection con;
        protected SqlConnection CreateConnection()
        {            
            // Reads the connection string from the appSettings entry "ConnectionString", not from
            // the connectionStrings section.
            return CreateConnection("ConnectionString");
        }

        protected SqlConnection CreateConnection(string configKey)
        {            
            // A SqlTransaction only works with commands on its own connection, so inside a
            // transaction every caller gets that same connection back.
            if (_trans != null)
                return _trans.Connection;            
                       
            con = new SqlConnection(ConfigurationManager.AppSettings[configKey]);
            try
            {
                con.Open();
            }
            catch (Exception e)
            {
                throw new Exception(ERROR_MESSAGE, e);
            }

            // The transaction starts on the first connection opened after CreateTransaction; later
            // calls return early at the _trans check above.
            if (_useTransaction)
                _trans = con.BeginTransaction(IsolationLevel.ReadCommitted);

            return con;
        }


        /// <summary>
        /// Same flow as the overload above, but the caller supplies the connection string itself
        /// instead of an appSettings key.
        /// </summary>
        protected SqlConnection CreateConnection(string connectionString, object obj)
        {                            
            if (_trans != null)
                return _trans.Connection;
            
            con = new SqlConnection(connectionString);
            
            try
            {
                con.Open();
            }
            catch (Exception e)
            {
                throw new Exception(ERROR_MESSAGE, e);
            }

            if (_useTransaction)
                _trans = con.BeginTransaction(IsolationLevel.ReadCommitted);

            return con;
        }

        /// <summary>
        /// Uses the shared con field, so it must already be assigned. After CreateTransaction the
        /// transaction is begun on it, as CreateConnection does on a new connection.
        /// </summary>
        protected void OpenConnection()
        {
            try
            {
                con.Open();
            }
            catch (Exception e)
            {
                throw new Exception(ERROR_MESSAGE, e);
            }

            // The null check keeps a second transaction from being begun when one is already open
            // on this connection.
            if (_useTransaction && _trans == null)
                _trans = con.BeginTransaction(IsolationLevel.ReadCommitted);
        }
        #endregion

        #region helper methods
        public object ChangeDateTimeMinValueToNull(DateTime val)
        {
            // DateTime.MinValue, the default of an unset DateTime, becomes DBNull so the parameter
            // sends SQL NULL; SQL Server's datetime type cannot hold year 1 anyway.
            if (val == DateTime.MinValue)
                return System.DBNull.Value;
            else
                return val;
        }

        public object ChangeStringNullToEmpty(string val)
        {
            // A null string becomes "", so the parameter carries an empty string rather than a
            // null value.
            if (val == null)
                return "";
            else
                return val;
        }


        #endregion

        #region create SqlCommand methods

        protected DataSet GetDataSet(SqlCommand cmd)
        {
            // Connection choice: a command that already has a connection keeps it; otherwise the
            // con field is used and reopened if closed; otherwise a new connection is created and
            // stored in con.
            if (cmd.Connection == null)
            {
                if (con != null)
                {
                    cmd.Connection = con;
                    if (con.State == System.Data.ConnectionState.Closed)
                        OpenConnection();
                }
                else
                    cmd.Connection = CreateConnection();
            }
            // Without this, a command on the transaction's connection would fail because it is not
            // enlisted in the pending transaction.
            if (_trans != null)
                cmd.Transaction = _trans;

            SqlDataAdapter da = new SqlDataAdapter(cmd);
            DataSet ds = new DataSet();
            try
            {
                da.Fill(ds);
                return ds;
            }
            catch (Exception ex)
            {
                throw new Exception(ERROR_MESSAGE, ex);
            }
            finally
            {
                // Outside a transaction the connection is closed even when Fill throws; inside one
                // it stays open for the following commands until commit or rollback.
                if (cmd.Connection.State != System.Data.ConnectionState.Closed && !_useTransaction)
                    cmd.Connection.Close();
            }
        }

        protected DataSet GetDataSetChangeDateTimeMode(SqlCommand cmd)
        {
            if (cmd.Connection == null)
            {
                if (con != null)
                {
                    cmd.Connection = con;
                    if (con.State == System.Data.ConnectionState.Closed)
                        OpenConnection();
                }
                else
                    cmd.Connection = CreateConnection();
            }
            if (_trans != null)
                cmd.Transaction = _trans;

            SqlDataAdapter da = new SqlDataAdapter(cmd);
            DataSet ds = new DataSet();
            try
            {
                // The order matters: FillSchema creates the columns with their source types, the
                // DateTime mode is then set on those columns, and only then are rows loaded.
                da.FillSchema(ds, SchemaType.Source);
                BaseUtilities.SetDateTimeMode(ds, DataSetDateTime.Utc);
                da.Fill(ds);
                return ds;
            }
            catch (Exception ex)
            {
                throw new Exception(ERROR_MESSAGE, ex);
            }
            finally
            {
                if (cmd.Connection.State != System.Data.ConnectionState.Closed && !_useTransaction)
                    cmd.Connection.Close();
            }
        }

        protected DataTable GetDataTable(SqlCommand cmd)
        {
            if (cmd.Connection == null)
            {
                if (con != null)
                {
                    cmd.Connection = con;
                    if (con.State == System.Data.ConnectionState.Closed)
                        OpenConnection();
                }
                else
                    cmd.Connection = CreateConnection();
            }
            if (_trans != null)
                cmd.Transaction = _trans;

            SqlDataAdapter da = new SqlDataAdapter(cmd);
            DataTable dt = new DataTable();
            try
            {
                da.Fill(dt);
            }
            catch (Exception ex)
            {
                throw new Exception(ERROR_MESSAGE, ex);
            }
            finally
            {
                if (cmd.Connection.State != System.Data.ConnectionState.Closed && !_useTransaction)
                    cmd.Connection.Close();
            }
            // Returned after the finally block, so the table is handed back only once the
            // connection handling is done.
            return dt;
        }


        protected void InsertBulkDataTable(DataTable dt, string tableName, SqlCommand cmd)
        {
            // Unlike the other methods, any connection already set on the command is replaced; cmd
            // is only used to hold the connection that the finally block closes.
            if (con != null)
            {
                cmd.Connection = con;
                if (con.State == System.Data.ConnectionState.Closed)
                    OpenConnection();
            }
            else
                cmd.Connection = CreateConnection();

            // The bulk copy uses the con field rather than the command's connection, inside the open
            // transaction if there is one.
            SqlBulkCopy bulkCopy = new SqlBulkCopy(con, SqlBulkCopyOptions.Default, _trans);
            bulkCopy.DestinationTableName = tableName;
            try
            {
                // With no column mappings set, the table's columns are matched to the destination
                // table's columns by position.
                bulkCopy.WriteToServer(dt);
            }
            catch (Exception ex)
            {
                throw new Exception(ERROR_MESSAGE, ex);
            }
            finally
            {
                if (cmd.Connection.State != System.Data.ConnectionState.Closed && !_useTransaction)
                    cmd.Connection.Close();
            }
        }

        protected object ExecuteScalar(SqlCommand cmd)
        {
            if (cmd.Connection == null)
            {
                if (con != null)
                {
                    cmd.Connection = con;
                    if (con.State == System.Data.ConnectionState.Closed)
                        OpenConnection();
                }
                else
                    cmd.Connection = CreateConnection();
            }
            if (_trans != null)
                cmd.Transaction = _trans;
            try
            {
                // Forcing StoredProcedure means CommandText must be a procedure name.
                // ExecuteScalar returns the first column of the first row, or null when there are
                // no rows.
                cmd.CommandType = CommandType.StoredProcedure;
                return cmd.ExecuteScalar();
            }
            catch (Exception ex)
            {
                throw new Exception(ERROR_MESSAGE, ex);
            }
            finally
            {
                if (cmd.Connection.State != System.Data.ConnectionState.Closed && !_useTransaction)
                    cmd.Connection.Close();
            }
        }

        protected object ExecuteReader(SqlCommand cmd)
        {
            if (cmd.Connection == null)
            {
                if (con != null)
                {
                    cmd.Connection = con;
                    if (con.State == System.Data.ConnectionState.Closed)
                        OpenConnection();
                }
                else
                    cmd.Connection = CreateConnection();
            }
            if (_trans != null)
                cmd.Transaction = _trans;

            try
            {
                cmd.CommandType = CommandType.StoredProcedure;
                // No finally closes the connection here, because the reader needs it open while
                // rows are read; closing the reader and its connection is left to the caller.
                return cmd.ExecuteReader();
            }
            catch (Exception ex)
            {
                throw new Exception(ERROR_MESSAGE, ex);
            }

        }

        protected int ExecuteNonQuery(SqlCommand cmd)
        {
            if (cmd.Connection == null)
            {
                if (con != null)
                {
                    cmd.Connection = con;
                    if (con.State == System.Data.ConnectionState.Closed)
                        OpenConnection();
                }
                else
                    cmd.Connection = CreateConnection();
            }

            if (_trans != null)
                cmd.Transaction = _trans;
            try
            {
                cmd.CommandType = CommandType.StoredProcedure;
                // Returns the number of rows affected, or -1 when the procedure runs with SET
                // NOCOUNT ON.
                return cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception(ERROR_MESSAGE, ex);
            }
            finally
            {
                if (cmd.Connection.State != System.Data.ConnectionState.Closed && !_useTransaction)
                    cmd.Connection.Close();
            }
        }

        #endregion

        #region create SqlParameter methods ( for various Queries)

        protected void CreateParam(SqlCommand cmd, string name, object value)
        {
            cmd.Parameters.Add(new SqlParameter(PARAM_PREFIX + name, value));
        }

        protected void CreateAdapterParam(SqlCommand cmd, string paramName, string columnName)
        {
            // No value is set here; at update time the adapter fills the parameter from each row's
            // columnName column.
            SqlParameter param = new SqlParameter();
            param.ParameterName = PARAM_PREFIX + paramName;
            param.SourceColumn = columnName;
            cmd.Parameters.Add(param);

        }

        protected void CreateParamReturnValue(SqlCommand cmd, string name)
        {
            // Marked ReturnValue, so after execution its Value holds the integer from the
            // procedure's RETURN statement, read back through cmd.Parameters["@" + name].
            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter(PARAM_PREFIX + name, SqlDbType.Int, 4, ParameterDirection.ReturnValue, true, ((System.Byte)(10)), ((System.Byte)(0)), "", System.Data.DataRowVersion.Current, null));
        }

        #endregion

        #region useTransaction methods

        public void CreateTransaction()
        {
            // Only sets the flag; the transaction itself begins when the next connection is
            // opened, so this must be called before the first data call.
            _useTransaction = true;
        }

        public void RollBackTrans()
        {
            // Requires a transaction to have been begun by a data call after CreateTransaction;
            // otherwise _trans is null here.
            _trans.Rollback();
            DisposeTrans();
        }

        public void CommitTrans()
        {
            _trans.Commit();
            DisposeTrans();
        }

        /// <summary>
        /// Clears both fields and closes the transaction's connection, so the next call opens a
        /// fresh, non-transactional connection.
        /// </summary>
        private void DisposeTrans()
        {
            _trans.Dispose();
            _trans = null;
            _useTransaction = false;
            CloseConnection();
        }
        #endregion

        #region Dataset Update methods
        protected void Update(DataTable dt, SqlCommand updateCmd, SqlCommand insertCmd, SqlCommand deleteCmd)
        {
            // The adapter picks the insert, update or delete command for each row according to its
            // RowState.
            SqlDataAdapter sqlAdapter = new SqlDataAdapter();
            sqlAdapter.InsertCommand = insertCmd;
            sqlAdapter.UpdateCommand = updateCmd;
            sqlAdapter.DeleteCommand = deleteCmd;

            // Inside a transaction all three commands get the transaction's connection; outside
            // one each gets its own new connection and con ends up holding the last one created.
            if (insertCmd != null && insertCmd.Connection == null)
                insertCmd.Connection = CreateConnection();
            if (updateCmd != null && updateCmd.Connection == null)
                updateCmd.Connection = CreateConnection();
            if (deleteCmd != null && deleteCmd.Connection == null)
                deleteCmd.Connection = CreateConnection();
            if (insertCmd != null && _trans != null)
                insertCmd.Transaction = _trans;
            if (updateCmd != null && _trans != null)
                updateCmd.Transaction = _trans;
            if (deleteCmd != null && _trans != null)
                deleteCmd.Transaction = _trans;

            try
            {
                // Only rows in the Added, Modified or Deleted state are sent, and such a row needs
                // its matching command to be set.
                sqlAdapter.Update(dt);
            }
            catch (Exception ex)
            {
                throw new Exception(ERROR_MESSAGE, ex);
            }
            finally
            {
                // Each command's connection is checked separately, since outside a transaction
                // they can be three different connections.
                if (insertCmd != null && insertCmd.Connection.State != System.Data.ConnectionState.Closed && !_useTransaction)
                    insertCmd.Connection.Close();
                if (updateCmd != null && updateCmd.Connection.State != System.Data.ConnectionState.Closed && !_useTransaction)
                    updateCmd.Connection.Close();
                if (deleteCmd != null && deleteCmd.Connection.State != System.Data.ConnectionState.Closed && !_useTransaction)
                    deleteCmd.Connection.Close();
            }
        }
        #endregion

        protected void CloseConnection()
        {
            // Closing an already closed SqlConnection does nothing, so this is harmless after a
            // method has already closed con.
            if (con != null)
                con.Close();
        }

    }
}
