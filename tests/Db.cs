using System;
using System.Data.SqlClient;

namespace ActivationServer.Tests
{
    /// <summary>The database of the running stack, reached as the program reaches it (web/Web.config, AS3).</summary>
    public static class Db
    {
        public const string ConnectionString = "Data Source=127.0.0.1,1433;Initial Catalog=LPWAS;User ID=lpwas;Password=lpwas";

        public static object Scalar(string sql, params object[] nameValuePairs)
        {
            using (var con = new SqlConnection(ConnectionString))
            using (var cmd = new SqlCommand(sql, con))
            {
                for (int i = 0; i < nameValuePairs.Length; i += 2)
                    cmd.Parameters.AddWithValue((string)nameValuePairs[i], nameValuePairs[i + 1] ?? DBNull.Value);
                con.Open();
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>Runs an insert and answers the id of its row.</summary>
        public static int Insert(string sql, params object[] nameValuePairs)
        {
            return Convert.ToInt32(Scalar(sql + ";SELECT @@IDENTITY AS id", nameValuePairs));
        }

        public static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
        }
    }
}
