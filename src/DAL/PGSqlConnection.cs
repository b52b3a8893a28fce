using System;
using System.Configuration;
using System.Data;
using System.Linq;
using Npgsql;

namespace ZALDENIX.PGSQL.DAL
{
    /// <summary>
    /// Data access to PostgreSQL. Each call opens the named connection from the settings file's
    /// connection strings, with the password given, and calls the function named by the command's
    /// text with the command's input parameters bound by name.
    /// </summary>
    public class PGSqlConnection
    {
        /// <summary>
        /// The connection the one-argument constructor uses.
        /// </summary>
        private const string DefaultConnectionName = "pgSqlMaster";

        private readonly string sConnectionString;

        public PGSqlConnection(string sPassword) : this(sPassword, DefaultConnectionName)
        {
        }

        public PGSqlConnection(string sPassword, string sConnectionName)
        {
            ConnectionStringSettings objSettings = ConfigurationManager.ConnectionStrings[sConnectionName];
            if (objSettings == null)
            {
                throw new ConfigurationErrorsException("Connection string '" + sConnectionName + "' is not in the settings file.");
            }
            NpgsqlConnectionStringBuilder objBuilder = new NpgsqlConnectionStringBuilder(objSettings.ConnectionString);
            objBuilder.Password = sPassword;
            sConnectionString = objBuilder.ConnectionString;
        }

        /// <summary>
        /// Every row the function returns.
        /// </summary>
        public DataTable FetchDataTable(NpgsqlCommand cmd)
        {
            DataTable dt = new DataTable();
            using (NpgsqlConnection objConnection = Open(cmd))
            using (NpgsqlDataReader objReader = cmd.ExecuteReader())
            {
                dt.Load(objReader);
            }
            return dt;
        }

        /// <summary>
        /// The first column of the first row as a string; "" when there is none or it is NULL.
        /// </summary>
        public string StringGetValue(NpgsqlCommand cmd)
        {
            using (NpgsqlConnection objConnection = Open(cmd))
            {
                return Convert.ToString(cmd.ExecuteScalar());
            }
        }

        /// <summary>
        /// The values of the command's first n output parameters named in names, in that order,
        /// read from the columns of the same names in the function's result row.
        /// </summary>
        public string[] Execute(NpgsqlCommand cmd, string[] names, int n)
        {
            string[] values = new string[n];
            DataTable dt = FetchDataTable(cmd);
            for (int i = 0; i < n; i++)
            {
                object value = dt.Rows.Count > 0 ? dt.Rows[0][names[i]] : DBNull.Value;
                cmd.Parameters[names[i]].Value = value;
                values[i] = Convert.ToString(value);
            }
            return values;
        }

        /// <summary>
        /// Opens a connection for the command and turns its bare function name into
        /// SELECT * FROM name(arg => @arg, …) over its input parameters.
        /// </summary>
        private NpgsqlConnection Open(NpgsqlCommand cmd)
        {
            NpgsqlConnection objConnection = new NpgsqlConnection(sConnectionString);
            objConnection.Open();
            string[] args = cmd.Parameters.Where(p => p.Direction != ParameterDirection.Output)
                .Select(p => p.ParameterName + " => @" + p.ParameterName).ToArray();
            cmd.CommandText = "SELECT * FROM " + cmd.CommandText + "(" + string.Join(", ", args) + ")";
            cmd.CommandType = CommandType.Text;
            cmd.Connection = objConnection;
            return objConnection;
        }
    }
}
