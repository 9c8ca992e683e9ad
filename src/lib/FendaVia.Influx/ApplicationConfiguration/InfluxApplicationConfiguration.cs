/*
 * Groups the identity-server, cache, execution-instance and purge settings;
 * InfluxEnvironment.InitializeConfiguration stores one instance for the application to read.
 */
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.Runtime.Configuration;

namespace FendaVia.Influx.ApplicationConfiguration
{
    /// <summary>
    /// The settings of section Influx.
    /// </summary>
    public class InfluxApplicationConfiguration
    {
        public IdentityServerConfiguration IdentityServer { get; set; }

        public CacheOptions Cache { get; set; }

        public ExecutionInstanceOptions ExecutionInstance { get; set; }

        public PurgeOptions Purge { get; set; }
    }
}
