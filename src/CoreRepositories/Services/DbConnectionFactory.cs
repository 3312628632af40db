/*
 * Hands out SQLite connections to the configured database.
 */
using Microsoft.Data.Sqlite;

namespace CoreRepositories.Services
{
    /// <summary>
    /// Opens the hospital database named by ConnectionStrings:Default.
    /// </summary>
    public class DbConnectionFactory
    {
        private readonly string connectionString;

        public DbConnectionFactory(IConfiguration configuration)
        {
            connectionString = configuration.GetConnectionString("Default")!;
        }

        /// <summary>
        /// Each call builds a new unopened connection; Dapper opens it for each query and the
        /// caller disposes it.
        /// </summary>
        public SqliteConnection Create() => new SqliteConnection(connectionString);
    }
}
