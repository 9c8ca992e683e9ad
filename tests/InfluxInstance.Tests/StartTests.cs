/*
 * Covers the instance's start and settings: Program loads the settings and INFLUX_ environment
 * variables into InfluxEnvironment before the licence check throws, the usage resource resolves,
 * and the internal authority falls back to the public one. Parallel runs are off because tests
 * share environment variables and static state.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using FendaVia.Influx.ApplicationConfiguration;
using FendaVia.Influx.Instance;
using FendaVia.Influx.Instance.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FendaVia.Influx.Instance.Tests
{
    public class StartTests
    {
        [Fact]
        public async Task StartLoadsTheSettingsAndVariablesThenTheLicenceCheckRefuses()
        {
            // The double underscore is the configuration key separator, so this sets
            // Influx:IdentityServer:Audience, overriding the settings file.
            Environment.SetEnvironmentVariable("INFLUX_Influx__IdentityServer__Audience", "overridden");
            try
            {
                await Assert.ThrowsAsync<LicenseException>(() => Program.Main(new string[0]));
            }
            finally
            {
                // Cleared in finally so no later test sees the override, whatever the outcome.
                Environment.SetEnvironmentVariable("INFLUX_Influx__IdentityServer__Audience", null);
            }

            // Read after the throw: the settings were already stored when the licence check
            // refused.
            IdentityServerConfiguration identityServer = InfluxEnvironment.ApplicationConfiguration.IdentityServer;
            Assert.Equal("http://localhost:5001", identityServer.InternalAuthority);
            Assert.Equal("overridden", identityServer.Audience);
        }

        [Fact]
        public void UsageResourceResolves()
        {
            Assert.Equal("Usage:\n.\\InfluxInstance <Configuration File>", Resources.Usage.Replace("\r\n", "\n"));
        }

        /// <summary>
        /// An empty InternalAuthority counts as absent: the internal address falls back to
        /// Authority and the list keeps one entry.
        /// </summary>
        [Theory]
        [InlineData("http://public", "http://internal", "http://internal", new[] { "http://public", "http://internal" })]
        [InlineData("http://public", "", "http://public", new[] { "http://public" })]
        public void InternalAuthorityFallsBackToThePublicOne(string authority, string internalAuthority,
                                                               string expectedInternal, string[] expectedAll)
        {
            var identityServer = new IdentityServerConfiguration { Authority = authority, InternalAuthority = internalAuthority };

            Assert.Equal(expectedInternal, identityServer.GetInternalAuthority());
            Assert.Equal(expectedAll, identityServer.GetAllAuthorities());
        }
    }
}
