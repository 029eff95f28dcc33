using System;
using System.Web;
using System.IO;
using System.Configuration;

namespace WcfService.Services
{
    public static class Logs
    {
        private static readonly object Escrita = new object();

        public static void InsereLog(string log)
        {
            // Logging is off when the setting is missing or empty; otherwise its value is the path
            // of the log file.
            if (ConfigurationManager.AppSettings["Logs"] != null && ConfigurationManager.AppSettings["Logs"] != "")
            {
                // Opens the file in append mode, creating it if needed, and closes it after each
                // line. Concurrent requests write one at a time.
                lock (Escrita)
                using (var w = new StreamWriter(ConfigurationManager.AppSettings["Logs"], true))
                {
                    // Each entry is prefixed with a timestamp; for example "2024-01-05_14:03:09  -
                    // text".
                    w.WriteLine(DateTime.Now.ToString("yyyy-MM-dd_HH:mm:ss") + "  -  " + log);
                }
            }
        }
    }
}
