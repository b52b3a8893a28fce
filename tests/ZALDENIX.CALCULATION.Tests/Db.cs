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
        /// The tariff revisions every test works with: rank 1 is 2026-04-01, rank 2 2025-04-01.
        /// </summary>
        public static void Revisions()
        {
            Exec("INSERT INTO tariff_revision VALUES ('2025-04-01'), ('2026-04-01') ON CONFLICT DO NOTHING");
        }

        /// <summary>
        /// Replaces an account's history with one row from 2020-01-01 and any later rows given.
        /// </summary>
        public static void Account(string account, int tariff, string category = "LT", double kw = 0, double kva = 0)
        {
            Exec("DELETE FROM account_history WHERE account_id = $1", account);
            History(account, "2020-01-01", tariff, category, kw, kva);
        }

        public static void History(string account, string from, int tariff, string category = "LT", double kw = 0, double kva = 0)
        {
            Exec("INSERT INTO account_history (account_id, eff_from, tariff, category, san_kw, san_kva) VALUES ($1, $2::date, $3, $4, $5, $6)",
                account, from, tariff, category, (decimal)kw, (decimal)kva);
        }

        /// <summary>
        /// Replaces a tariff's rows in a rate table keyed by (tariff_code, tariff_date).
        /// </summary>
        public static void Clear(string table, int tariff)
        {
            Exec("DELETE FROM " + table + " WHERE tariff_code = $1", tariff);
        }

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
