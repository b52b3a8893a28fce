using System.Configuration;
using Npgsql;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZALDENIX.CALCULATION.Tests
{
    /// <summary>
    /// Writes a test's own rows into the database that the settings file names.
    /// </summary>
    internal static class Db
    {
        /// <summary>
        /// Runs one statement; values bind to $1, $2, … in order.
        /// </summary>
        public static void Exec(string sql, params object[] values)
        {
            NpgsqlConnectionStringBuilder builder = new NpgsqlConnectionStringBuilder(
                ConfigurationManager.ConnectionStrings["pgSqlSlave"].ConnectionString);
            builder.Password = ConfigurationManager.AppSettings["pgSQLPassword"];
            using (NpgsqlConnection connection = new NpgsqlConnection(builder.ConnectionString))
            {
                connection.Open();
                using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
                {
                    foreach (object value in values)
                    {
                        command.Parameters.Add(new NpgsqlParameter { Value = value });
                    }
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
