// Stand-in for SQL Server, which cannot be had on this machine. It is not SQL Server and holds no
// data or answers of its own: it listens on 127.0.0.1, speaks as much of SQL Server's TDS 7.4
// protocol as System.Data.SqlClient needs (pre-login without encryption, login, stored-procedure
// calls with their parameters, SQL batches, result sets, row counts, errors, transactions,
// attention, SqlBulkCopy's bulk load) and hands every call on to PostgreSQL, where the project's
// schema does the work.
//
// Usage: dotnet SqlServer.dll [port] [PostgreSQL connection string]
//   defaults: 1433 and the CPOOL_PG environment variable, else the local cpool database.
//
// How a stored procedure maps onto PostgreSQL: "exec Name @A=1, @@B=2" becomes
// "SELECT * FROM name(a => '1', "@b" => '2')": names lose one "@" and their case, as SQL Server
// ignores case; values travel untyped and PostgreSQL fits them to the function's parameters.
// A function that returns a set gives a result set; one that returns an integer gives the number
// of rows that it changed; one that returns void gives nothing. The return status is always 0.
namespace SqlServerStandIn
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading.Tasks;

    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 1433;
            string pg = args.Length > 1 ? args[1]
                : Environment.GetEnvironmentVariable("CPOOL_PG")
                  ?? "Host=127.0.0.1;Port=5432;Database=cpool;Username=cpool;Password=cpool";

            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                client.NoDelay = true;
                Task.Run(() => new TdsSession(client, pg).Run());
            }
        }
    }
}
