/*
 * Keeps the settings the application was initialized with in static state that any code can read
 * afterwards.
 */
using FendaVia.Influx.ApplicationConfiguration;
using Microsoft.Extensions.Configuration;

namespace FendaVia.Influx
{
    /// <summary>
    /// The settings the running Influx application was started with.
    /// </summary>
    public static class InfluxEnvironment
    {
        /// <summary>
        /// Null until InitializeConfiguration runs; a later call replaces the value, as each
        /// TestInstance start does.
        /// </summary>
        public static InfluxApplicationConfiguration ApplicationConfiguration { get; private set; }

        public static void InitializeConfiguration(ApplicationInstanceMode instanceMode,
                                                   InfluxApplicationConfiguration applicationConfiguration,
                                                   IConfiguration configuration)
        {
            ApplicationConfiguration = applicationConfiguration;
        }
    }
}
