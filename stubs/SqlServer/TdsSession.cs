// Part of the SQL Server stand-in (see Program.cs): one client connection, served by one
// PostgreSQL connection.
namespace SqlServerStandIn
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Net.Sockets;
    using System.Text;
    using System.Text.RegularExpressions;
    using Npgsql;

    public class TdsSession
    {
        #region Fields
        private const int PACKET_SIZE = 4096;
        private static readonly byte[] COLLATION = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private static readonly DateTime SQL_EPOCH = new DateTime(1900, 1, 1);
        private static long _nextTransactionId = 1;
        // SqlBulkCopy's first batch: the transaction count, the destination's columns and their
        // collations.
        private static readonly Regex BULK_TARGET_QUERY = new Regex(
            @"^select @@trancount; SET FMTONLY ON select \* from (.+) SET FMTONLY OFF exec .*sp_tablecollations_\d+ ");

        private readonly TcpClient _client;
        private readonly NetworkStream _stream;
        private readonly string _pgConnectionString;
        private NpgsqlConnection _pg;
        private NpgsqlTransaction _transaction;
        private long _transactionId;
        private bool _formatOnly;
        private string _bulkTable;
        #endregion

        public TdsSession(TcpClient client, string pgConnectionString)
        {
            _client = client;
            _stream = client.GetStream();
            _pgConnectionString = pgConnectionString;
        }

        #region Messages
        public void Run()
        {
            try
            {
                while (true)
                {
                    int type, status;
                    byte[] payload = ReadMessage(out type, out status);
                    if (payload == null)
                        break;
                    // A pooled connection coming back asks for a reset: an open transaction ends.
                    if ((status & 0x08) != 0)
                        ResetSession();
                    switch (type)
                    {
                        case 0x12: Send(PreLoginReply()); break;
                        case 0x10: Send(Login()); break;
                        case 0x01: Send(SqlBatch(payload)); break;
                        case 0x03: Send(Rpc(payload)); break;
                        case 0x0E: Send(TransactionRequest(payload)); break;
                        case 0x06: Send(Attention()); break;
                        case 0x07: Send(BulkLoad(payload)); break;
                        default: Send(Error("Unsupported TDS message type " + type, 0xFD)); break;
                    }
                }
            }
            catch (IOException) { }
            catch (SocketException) { }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
            }
            finally
            {
                if (_pg != null)
                    _pg.Dispose();
                _client.Close();
            }
        }

        private byte[] ReadMessage(out int type, out int status)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = status = 0;
            do
            {
                if (!ReadExactly(header, 8))
                    return null;
                type = header[0];
                status |= header[1];
                int length = (header[2] << 8) | header[3];
                byte[] body = new byte[length - 8];
                if (!ReadExactly(body, body.Length))
                    return null;
                message.Write(body, 0, body.Length);
            } while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        private bool ReadExactly(byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = _stream.Read(buffer, read, count - read);
                if (n == 0)
                    return false;
                read += n;
            }
            return true;
        }

        /// <summary>
        /// Sends a reply as tabular-result packets of at most PACKET_SIZE bytes.
        /// </summary>
        private void Send(byte[] reply)
        {
            int offset = 0;
            byte packetId = 1;
            do
            {
                int chunk = Math.Min(PACKET_SIZE - 8, reply.Length - offset);
                bool last = offset + chunk >= reply.Length;
                byte[] packet = new byte[chunk + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((chunk + 8) >> 8);
                packet[3] = (byte)(chunk + 8);
                // The two SPID bytes of each packet header stay zero, whereas SQL Server fills
                // them with the session's process id.
                packet[6] = packetId++;
                Buffer.BlockCopy(reply, offset, packet, 8, chunk);
                _stream.Write(packet, 0, packet.Length);
                offset += chunk;
            } while (offset < reply.Length);
        }
        #endregion

        #region Pre-login and login
        private byte[] PreLoginReply()
        {
            // VERSION, ENCRYPTION (2: not supported), INSTOPT, THREADID, MARS, terminator.
            byte[][] options = { new byte[] { 15, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
            MemoryStream reply = new MemoryStream();
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                reply.WriteByte((byte)i);
                reply.WriteByte((byte)(offset >> 8));
                reply.WriteByte((byte)offset);
                reply.WriteByte(0);
                reply.WriteByte((byte)options[i].Length);
                offset += options[i].Length;
            }
            reply.WriteByte(0xFF);
            foreach (byte[] option in options)
                reply.Write(option, 0, option.Length);
            return reply.ToArray();
        }

        /// <summary>
        /// The login message is never read, so any user name and password are accepted once the
        /// PostgreSQL connection opens, unlike SQL Server, which authenticates the login and
        /// refuses a bad one with error 18456.
        /// </summary>
        private byte[] Login()
        {
            TokenWriter w = new TokenWriter();
            try
            {
                _pg = new NpgsqlConnection(_pgConnectionString);
                _pg.Open();
            }
            catch (Exception ex)
            {
                w.Error(18456, 14, "Login failed: " + ex.Message);
                w.Done(0xFD, 0x02, 0, 0);
                return w.ToArray();
            }
            w.EnvChange(1, B_VarChar("CPool"), B_VarChar("master"));
            w.EnvChange(7, B_VarByte(COLLATION), B_VarByte(new byte[0]));
            w.EnvChange(4, B_VarChar(PACKET_SIZE.ToString()), B_VarChar(PACKET_SIZE.ToString()));
            byte[] name = B_VarChar("SQL Server stand-in");
            w.Byte(0xAD);
            w.UShort(1 + 4 + name.Length + 4);
            w.Byte(1);
            w.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            w.Bytes(name);
            w.Bytes(new byte[] { 15, 0, 0, 0 });
            w.Done(0xFD, 0, 0, 0);
            return w.ToArray();
        }

        /// <summary>
        /// Only an open transaction and the FMTONLY flag are reset here, whereas SQL Server's reset
        /// of a pooled connection also clears other session state such as SET options and temporary
        /// tables.
        /// </summary>
        private void ResetSession()
        {
            if (_transaction != null)
            {
                _transaction.Rollback();
                _transaction = null;
            }
            _formatOnly = false;
        }
        #endregion

        #region Requests
        /// <summary>
        /// Skips ALL_HEADERS at the start of a batch, RPC or transaction request.
        /// </summary>
        private static int SkipHeaders(byte[] payload)
        {
            return BitConverter.ToInt32(payload, 0);
        }

        private byte[] SqlBatch(byte[] payload)
        {
            int offset = SkipHeaders(payload);
            string sql = Encoding.Unicode.GetString(payload, offset, payload.Length - offset);
            TokenWriter w = new TokenWriter();
            string trimmed = sql.Trim().TrimEnd(';').Trim();
            // Session options that SqlClient sets around schema-only reads (FillSchema).
            if (trimmed.StartsWith("SET ", StringComparison.OrdinalIgnoreCase))
            {
                // Apart from FMTONLY, these SET statements are acknowledged but never carried out,
                // while SQL Server applies each option to the session.
                foreach (string statement in trimmed.Split(';'))
                {
                    string s = statement.Trim().ToUpperInvariant();
                    if (s.StartsWith("SET FMTONLY "))
                        _formatOnly = s.EndsWith("ON");
                }
                w.Done(0xFD, 0, 0, 0);
                return w.ToArray();
            }
            // SqlBulkCopy names its destination table, then sends the rows as a bulk-load message.
            if (trimmed.StartsWith("insert bulk ", StringComparison.OrdinalIgnoreCase))
            {
                _bulkTable = trimmed.Substring(12, trimmed.IndexOf(" (") - 12).Replace("[", "").Replace("]", "");
                w.Done(0xFD, 0, 0, 0);
                return w.ToArray();
            }
            NpgsqlCommand cmd = new NpgsqlCommand(sql, _pg, _transaction);
            Match bulkTarget = BULK_TARGET_QUERY.Match(sql);
            if (bulkTarget.Success)
            {
                // No collations in PostgreSQL: a NULL collation_name for each column.
                string table = bulkTarget.Groups[1].Value.Replace("[", "").Replace("]", "");
                cmd.CommandText = "SELECT @trancount AS trancount; SELECT * FROM " + Quote(table) + " WHERE false; "
                    + "SELECT attnum::int AS colid, attname::text AS name, NULL::text AS tds_collation, NULL::text AS collation_name "
                    + "FROM pg_attribute WHERE attrelid = @table::regclass AND attnum > 0 AND NOT attisdropped ORDER BY attnum";
                cmd.Parameters.AddWithValue("trancount", _transaction == null ? 0 : 1);
                cmd.Parameters.AddWithValue("table", table);
            }
            using (cmd)
                Execute(w, cmd, 0xFD, bulkTarget.Success);
            return w.ToArray();
        }

        /// <summary>
        /// The rows of a bulk load (COLMETADATA, then ROW tokens) go into the table that "insert
        /// bulk" named, matched by position, in one PostgreSQL transaction, or under a savepoint of
        /// the client's open one: a row that fails stores none.
        /// </summary>
        private byte[] BulkLoad(byte[] payload)
        {
            PayloadReader r = new PayloadReader(payload, 0);
            r.Byte(); // COLMETADATA
            int columns = r.UShort();
            byte[] types = new byte[columns];
            int[] max = new int[columns];
            StringBuilder sql = new StringBuilder("INSERT INTO " + Quote(_bulkTable) + " (");
            StringBuilder values = new StringBuilder(") VALUES (");
            for (int i = 0; i < columns; i++)
            {
                r.Bytes(6); // user type and flags
                types[i] = r.TypeInfo(out max[i]);
                sql.Append(i == 0 ? "" : ", ").Append('"').Append(r.Unicode(r.Byte()).Replace("\"", "\"\"")).Append('"');
                values.Append(i == 0 ? "$" : ", $").Append(i + 1);
            }
            sql.Append(values).Append(")");

            TokenWriter w = new TokenWriter();
            NpgsqlTransaction transaction = _transaction ?? _pg.BeginTransaction();
            if (_transaction != null)
                _transaction.Save("bulk");
            int rows = 0;
            try
            {
                while (r.Byte() == 0xD1)
                {
                    using (NpgsqlCommand cmd = new NpgsqlCommand(sql.ToString(), _pg, transaction))
                    {
                        for (int i = 0; i < columns; i++)
                            cmd.Parameters.Add(new NpgsqlParameter { Value = AsText(r.Value(types[i], max[i])), NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Unknown });
                        rows += cmd.ExecuteNonQuery();
                    }
                }
                if (_transaction != null)
                    _transaction.Release("bulk");
                else
                    transaction.Commit();
                w.Done(0xFD, 0x10, 0, rows);
            }
            catch (PostgresException ex)
            {
                if (_transaction != null)
                    _transaction.Rollback("bulk");
                else
                    transaction.Rollback();
                w.Error(50000, 16, ex.MessageText);
                w.Done(0xFD, 0x02, 0, 0);
            }
            return w.ToArray();
        }

        private byte[] Rpc(byte[] payload)
        {
            PayloadReader r = new PayloadReader(payload, SkipHeaders(payload));
            int nameLength = r.UShort();
            string procedure = nameLength == 0xFFFF ? "sp_" + r.UShort() : r.Unicode(nameLength);
            r.UShort();
            List<string> names = new List<string>();
            List<object> values = new List<object>();
            while (!r.AtEnd)
            {
                string name = r.Unicode(r.Byte());
                r.Byte();
                names.Add(name.StartsWith("@") ? name.Substring(1) : name);
                values.Add(r.TypedValue());
            }

            StringBuilder sql = new StringBuilder("SELECT * FROM " + Quote(procedure) + "(");
            NpgsqlCommand cmd = new NpgsqlCommand();
            for (int i = 0; i < names.Count; i++)
            {
                sql.Append(i == 0 ? "" : ", ").Append(Quote(names[i])).Append(" => $").Append(i + 1);
                cmd.Parameters.Add(new NpgsqlParameter { Value = AsText(values[i]), NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Unknown });
            }
            sql.Append(")");

            TokenWriter w = new TokenWriter();
            bool returnsSet, returnsCount;
            try
            {
                Describe(procedure, out returnsSet, out returnsCount);
            }
            catch (Exception ex)
            {
                w.Error(2812, 16, ex.Message, procedure);
                w.Done(0xFE, 0x02, 0, 0);
                return w.ToArray();
            }
            cmd.CommandText = sql.ToString();
            cmd.Connection = _pg;
            cmd.Transaction = _transaction;
            using (cmd)
                Execute(w, cmd, 0xFE, returnsSet || !returnsCount, procedure);
            return w.ToArray();
        }

        /// <summary>
        /// Looks the procedure up in PostgreSQL's catalogue: whether it returns rows, or an integer
        /// that counts the rows it changed.
        /// </summary>
        private void Describe(string procedure, out bool returnsSet, out bool returnsCount)
        {
            using (NpgsqlCommand cmd = new NpgsqlCommand(
                "SELECT proretset, prorettype = 'int4'::regtype FROM pg_proc WHERE proname = $1", _pg, _transaction))
            {
                cmd.Parameters.Add(new NpgsqlParameter { Value = procedure.ToLowerInvariant() });
                using (NpgsqlDataReader reader = cmd.ExecuteReader())
                {
                    if (!reader.Read())
                        throw new InvalidOperationException("Could not find stored procedure '" + procedure + "'.");
                    returnsSet = reader.GetBoolean(0);
                    returnsCount = reader.GetBoolean(1);
                }
            }
        }

        /// <summary>
        /// Runs a command on PostgreSQL and writes its results; a failure becomes an ERROR token,
        /// which SqlClient raises as SqlException.
        /// </summary>
        private void Execute(TokenWriter w, NpgsqlCommand cmd, byte doneToken, bool rowsAreResult, string procedure = "")
        {
            bool isProcedure = doneToken == 0xFE;
            string savepoint = null;
            try
            {
                if (_transaction != null)
                {
                    savepoint = "standin";
                    _transaction.Save(savepoint);
                }
                // Under FMTONLY the command really runs on PostgreSQL and its changes are rolled
                // back afterwards, whereas SQL Server with FMTONLY ON returns only the column
                // metadata without running the statements.
                NpgsqlTransaction formatOnly = _formatOnly && _transaction == null ? _pg.BeginTransaction() : null;
                if (formatOnly != null)
                    cmd.Transaction = formatOnly;
                using (NpgsqlDataReader reader = cmd.ExecuteReader())
                {
                    do
                    {
                        if (reader.FieldCount == 0)
                        {
                            if (reader.RecordsAffected >= 0)
                                w.Done(isProcedure ? (byte)0xFF : doneToken, 0x11, 0xC3, reader.RecordsAffected);
                            continue;
                        }
                        if (!rowsAreResult)
                        {
                            // An integer function: its value is the count of rows it changed.
                            long count = reader.Read() && !reader.IsDBNull(0) ? Convert.ToInt64(reader.GetValue(0)) : 0;
                            while (reader.Read()) { }
                            w.Done(isProcedure ? (byte)0xFF : doneToken, 0x11, 0xC3, count);
                            continue;
                        }
                        if (reader.FieldCount == 1 && reader.GetDataTypeName(0) == "void")
                        {
                            while (reader.Read()) { }
                            continue;
                        }
                        WriteResultSet(w, reader, isProcedure ? (byte)0xFF : doneToken);
                    } while (reader.NextResult());
                }
                if (formatOnly != null)
                    formatOnly.Rollback();
                else if (_formatOnly && savepoint != null)
                    _transaction.Rollback(savepoint);
                if (savepoint != null)
                    _transaction.Release(savepoint);
                if (isProcedure)
                {
                    w.Byte(0x79);
                    w.Int(0);
                }
                w.Done(doneToken, 0, isProcedure ? 0xE0 : 0xC1, 0);
            }
            catch (PostgresException ex)
            {
                if (savepoint != null)
                    _transaction.Rollback(savepoint);
                // A PostgreSQL error always comes back as number 50000 with severity 16, whatever
                // its cause, whereas SQL Server reports the number and severity of the actual
                // error.
                w.Error(50000, 16, ex.MessageText, procedure);
                w.Done(doneToken, 0x02, 0, 0);
            }
        }

        private void WriteResultSet(TokenWriter w, NpgsqlDataReader reader, byte doneToken)
        {
            int columns = reader.FieldCount;
            byte[] kinds = new byte[columns];
            w.Byte(0x81);
            w.UShort(columns);
            for (int i = 0; i < columns; i++)
            {
                Type type = reader.GetFieldType(i);
                w.Int(0);
                // Every column is declared nullable, whatever the PostgreSQL column allows, while
                // SQL Server reports each column's real nullability.
                w.UShort(0x0001);
                if (type == typeof(int) || type == typeof(short) || type == typeof(byte))
                    kinds[i] = 0x26;
                else if (type == typeof(long))
                    kinds[i] = 0x7F;
                else if (type == typeof(bool))
                    kinds[i] = 0x68;
                else if (type == typeof(DateTime) || type == typeof(DateOnly))
                    kinds[i] = 0x6F;
                else if (type == typeof(double) || type == typeof(float) || type == typeof(decimal))
                    kinds[i] = 0x6D;
                else
                    kinds[i] = 0xE7;
                switch (kinds[i])
                {
                    case 0x26: w.Byte(0x26); w.Byte(4); break;
                    case 0x7F: w.Byte(0x26); w.Byte(8); break;
                    case 0x68: w.Byte(0x68); w.Byte(1); break;
                    case 0x6F: w.Byte(0x6F); w.Byte(8); break;
                    // Decimal values are sent as 8-byte floats and lose precision beyond about 15
                    // significant digits, whereas SQL Server sends a decimal column as a decimal
                    // type.
                    case 0x6D: w.Byte(0x6D); w.Byte(8); break;
                    default: w.Byte(0xE7); w.UShort(8000); w.Bytes(COLLATION); break;
                }
                w.Bytes(B_VarChar(reader.GetName(i)));
            }
            long rows = 0;
            // A schema-only request (SET FMTONLY ON) gets the columns and no rows.
            while (reader.Read())
            {
                if (_formatOnly)
                    continue;
                rows++;
                w.Byte(0xD1);
                for (int i = 0; i < columns; i++)
                {
                    object value = reader.IsDBNull(i) ? null : reader.GetValue(i);
                    if (kinds[i] == 0xE7)
                    {
                        if (value == null)
                        {
                            w.UShort(0xFFFF);
                            continue;
                        }
                        string text = value is DateTime ? ((DateTime)value).ToString("s") : Convert.ToString(value, CultureInfo.InvariantCulture);
                        // Text longer than 4000 characters is cut to its first 4000, whereas SQL
                        // Server returns an nvarchar(max) value in full.
                        byte[] bytes = Encoding.Unicode.GetBytes(text.Length > 4000 ? text.Substring(0, 4000) : text);
                        w.UShort(bytes.Length);
                        w.Bytes(bytes);
                        continue;
                    }
                    if (value == null)
                    {
                        w.Byte(0);
                        continue;
                    }
                    switch (kinds[i])
                    {
                        case 0x26: w.Byte(4); w.Int(Convert.ToInt32(value)); break;
                        case 0x7F: w.Byte(8); w.Bytes(BitConverter.GetBytes(Convert.ToInt64(value))); break;
                        case 0x68: w.Byte(1); w.Byte((byte)((bool)value ? 1 : 0)); break;
                        case 0x6D: w.Byte(8); w.Bytes(BitConverter.GetBytes(Convert.ToDouble(value))); break;
                        case 0x6F:
                            DateTime date = value is DateOnly ? ((DateOnly)value).ToDateTime(TimeOnly.MinValue) : (DateTime)value;
                            w.Byte(8);
                            w.Int((date.Date - SQL_EPOCH).Days);
                            w.Int((int)Math.Round(date.TimeOfDay.TotalMilliseconds * 0.3));
                            break;
                    }
                }
            }
            w.Done(doneToken, 0x11, 0xC1, rows);
        }

        private byte[] TransactionRequest(byte[] payload)
        {
            PayloadReader r = new PayloadReader(payload, SkipHeaders(payload));
            int request = r.UShort();
            TokenWriter w = new TokenWriter();
            byte[] descriptor = BitConverter.GetBytes(_transactionId);
            // Only begin, commit and rollback are acted on; any other request, such as saving a
            // transaction point, gets a plain DONE and changes nothing, while SQL Server carries
            // it out.
            switch (request)
            {
                case 5: // begin
                    // The isolation level and transaction name in the request are ignored and
                    // every transaction is read committed, unlike SQL Server, which begins it at
                    // the level the client asked for.
                    _transaction = _pg.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
                    _transactionId = System.Threading.Interlocked.Increment(ref _nextTransactionId);
                    w.EnvChange(8, B_VarByte(BitConverter.GetBytes(_transactionId)), B_VarByte(new byte[0]));
                    break;
                case 7: // commit
                case 8: // rollback
                    if (_transaction != null)
                    {
                        if (request == 7)
                            _transaction.Commit();
                        else
                            _transaction.Rollback();
                        _transaction = null;
                    }
                    w.EnvChange(request == 7 ? (byte)9 : (byte)10, B_VarByte(new byte[0]), B_VarByte(descriptor));
                    break;
            }
            w.Done(0xFD, 0, 0, 0);
            return w.ToArray();
        }

        private byte[] Attention()
        {
            // Each message is served to completion before the next is read, so an attention only
            // arrives after the previous reply and is just acknowledged with the attention flag;
            // SQL Server would also stop a request still running.
            TokenWriter w = new TokenWriter();
            w.Done(0xFD, 0x20, 0, 0);
            return w.ToArray();
        }

        private byte[] Error(string message, byte doneToken)
        {
            TokenWriter w = new TokenWriter();
            w.Error(50000, 16, message);
            w.Done(doneToken, 0x02, 0, 0);
            return w.ToArray();
        }
        #endregion

        #region Helpers
        private static string Quote(string name)
        {
            return "\"" + name.ToLowerInvariant().Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Values travel as text of unknown type, so PostgreSQL fits them to the parameters.
        /// </summary>
        private static object AsText(object value)
        {
            if (value == null)
                return DBNull.Value;
            if (value is DateTime)
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        internal static byte[] B_VarChar(string text)
        {
            byte[] bytes = Encoding.Unicode.GetBytes(text);
            byte[] result = new byte[bytes.Length + 1];
            result[0] = (byte)text.Length;
            Buffer.BlockCopy(bytes, 0, result, 1, bytes.Length);
            return result;
        }

        internal static byte[] B_VarByte(byte[] bytes)
        {
            byte[] result = new byte[bytes.Length + 1];
            result[0] = (byte)bytes.Length;
            Buffer.BlockCopy(bytes, 0, result, 1, bytes.Length);
            return result;
        }
        #endregion
    }
}
