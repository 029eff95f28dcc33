using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using Npgsql;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>The running services as a client reaches them, and their database.</summary>
    public static class Stack
    {
        public static readonly string Root = FindRoot(AppDomain.CurrentDomain.BaseDirectory);

        /// <summary>A client of one service; its calls share one session cookie.</summary>
        public static T Client<T>(string service)
        {
            BasicHttpBinding binding = new BasicHttpBinding { AllowCookies = true };
            string url = "http://127.0.0.1:8099/" + service + "/" + service + ".svc";
            return new ChannelFactory<T>(binding, new EndpointAddress(url)).CreateChannel();
        }

        public static List<object[]> Rows(string sql, params object[] values)
        {
            List<object[]> rows = new List<object[]>();
            using (NpgsqlConnection connection = new NpgsqlConnection("Host=127.0.0.1;Port=54329;Database=demo;Username=postgres"))
            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
            {
                connection.Open();
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("p" + i, values[i]);
                }
                using (NpgsqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        object[] row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
                }
            }
            return rows;
        }

        private static string FindRoot(string folder)
        {
            while (!File.Exists(Path.Combine(folder, "start.sh")))
            {
                folder = Path.GetDirectoryName(folder.TrimEnd('/'));
            }
            return folder;
        }
    }
}
