/*
 * Picks one of two fixed SQLite connection strings by hosting environment when constructed, then
 * hands out a new, unopened connection built from it on each request.
 */
using BWC.In.Car.Common;
using Microsoft.Data.Sqlite;
using System.Data;

namespace BWC.In.Car.Database
{
    public class DapperContext
	{
		private readonly string connectionString;

		public DapperContext(IHostEnvironment hostEnvironment)
		{
			connectionString = hostEnvironment.IsDevelopment() ? StringConstants.CurrentDirectoryDb : StringConstants.DatabaseProductionString;
		}

		public string ConnectionString => connectionString;

		/// <summary>
		/// The caller owns and disposes the connection; Dapper opens a closed connection for the
		/// duration of a call.
		/// </summary>
		public IDbConnection CreateConnection()
		{
			return new SqliteConnection(connectionString);
		}
	}
}
