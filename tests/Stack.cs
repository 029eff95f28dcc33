/*
 * Gives the tests their access to the running system. It provides WCF channels to the services on
 * a local port, a signed-in variant that shares one cookie container with its Authenticate call,
 * and raw SQL against the local PostgreSQL database. Root is found by walking up from the test
 * binaries to the folder holding start.sh. The assembly attribute makes xUnit run the test classes
 * one at a time, so they don't interleave on the shared services and database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using WcfService.Services.Authentication;
using Npgsql;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>The running services as a client reaches them, and their database.</summary>
    public static class Stack
    {
        /// <summary>
        /// Computed once, when the class is first used; file tests build the run/anexos path from
        /// it.
        /// </summary>
        public static readonly string Root = FindRoot(AppDomain.CurrentDomain.BaseDirectory);

        /// <summary>A client of one service; its calls share one session cookie, the one in cookies when given.</summary>
        public static T Client<T>(string service, CookieContainer cookies = null)
        {
            // 1 << 24 lets replies of up to 16,777,216 bytes through.
            BasicHttpBinding binding = new BasicHttpBinding { AllowCookies = true, MaxReceivedMessageSize = 1 << 24 };
            string url = "http://127.0.0.1:8099/" + service + "/" + service + ".svc";
            CustomBinding custom = new CustomBinding(binding);
            // The cookie container element goes first in the stack so the factory exposes
            // IHttpCookieContainerManager, which is set below.
            custom.Elements.Insert(0, new HttpCookieContainerBindingElement());
            ChannelFactory<T> factory = new ChannelFactory<T>(custom, new EndpointAddress(url));
            factory.Open();
            if (cookies != null)
            {
                // Giving several factories the same container makes all their channels send the
                // same session cookie.
                factory.GetProperty<IHttpCookieContainerManager>().CookieContainer = cookies;
            }
            return factory.CreateChannel();
        }

        /// <summary>A client of one service in a session that has called Authenticate.</summary>
        public static T Signed<T>(string service, CookieContainer cookies = null)
        {
            // The Authenticate call stores its cookie in this container, and the client returned
            // is built on that same container, so its calls count as signed in.
            cookies = cookies ?? new CookieContainer();
            Client<IAuthentication>("Authentication", cookies).Authenticate("tester", "secret");
            return Client<T>(service, cookies);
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
            // Climbs one parent at a time; TrimEnd removes the trailing slash of BaseDirectory so
            // GetDirectoryName goes up a level. If no ancestor holds start.sh, folder becomes null
            // at the top and Path.Combine throws.
            while (!File.Exists(Path.Combine(folder, "start.sh")))
            {
                folder = Path.GetDirectoryName(folder.TrimEnd('/'));
            }
            return folder;
        }
    }
}
