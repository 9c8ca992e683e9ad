/*
 * Builds layered configuration from JSON files and INFLUX_-prefixed environment variables, and
 * binds its Influx section to InfluxApplicationConfiguration.
 */
using Microsoft.Extensions.Configuration;
using FendaVia.Influx.ApplicationConfiguration;
using System;

namespace FendaVia.Influx
{
    internal static class InfluxConfigurationBuilder
    {
        public static IConfigurationRoot Build()
        {
            // With the variable unset, the environment files resolve to
            // appsettings.Production.json and webappSettings.Production.json.
            string environment = Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT")
                             ?? "Production";
            // Later sources override earlier keys, so environment variables win; only
            // appsettings.json must exist, and the prefix is stripped, e.g. INFLUX_Influx__Cache
            // maps to Influx:Cache.
            return new ConfigurationBuilder()
                .SetBasePath(AppContext.BaseDirectory)
                .AddJsonFile("appsettings.json", optional: false)
                .AddJsonFile($"appsettings.{environment}.json", optional: true)
                .AddJsonFile($"appsettings.client.json", optional: true)
                .AddJsonFile($"appsettings.instance.json", optional: true)
                .AddJsonFile($"appsettings.identity.json", optional: true)
                .AddJsonFile($"appsettings.connectionstrings.json", optional: true)
                .AddJsonFile($"webappSettings.json", optional: true)
                .AddJsonFile($"webappSettings.{environment}.json", optional: true)
                .AddEnvironmentVariables(prefix: "INFLUX_")
                .Build();
        }

        public static InfluxApplicationConfiguration GetInfluxConfiguration(this IConfiguration configuration)
        {
            // Get returns null when the Influx section is missing or has no values.
            return configuration
                .GetSection("Influx")
                .Get<InfluxApplicationConfiguration>();
        }
    }
}
