/*
 * Runs TestInstance hosts with tokens made here to check caller authentication. It covers which
 * issuers, audiences, lifetimes and keys are accepted, that ITokenManagerService remembers the
 * accepted raw token, that a refused token's reason reaches Serilog, and that outgoing calls carry
 * the remembered token.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using FendaVia.Influx.Instance.WebServices;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.IdentityModel.Tokens;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Xunit;

namespace FendaVia.Influx.Instance.Tests
{
    public class AuthenticationTests
    {
        [Fact]
        public async Task TokenOfTheInternalAuthorityAuthenticatesTheCallerAndIsRemembered()
        {
            using IHost host = await TestInstance.StartAsync();
            string token = TestInstance.CreateToken(TestInstance.InternalAuthority);

            HttpContext context = await host.SendAsync(token);

            Assert.True(context.User.Identity.IsAuthenticated);
            // The remembered value is the raw token, without the Bearer prefix.
            Assert.Equal(token, host.Services.GetRequiredService<ITokenManagerService>().GetCurrentRawToken());

            // A second accepted request replaces the remembered token with its own; the theory's
            // first row shows this issuer is accepted.
            string nextToken = TestInstance.CreateToken("http://localhost:5000");
            await host.SendAsync(nextToken);
            Assert.Equal(nextToken, host.Services.GetRequiredService<ITokenManagerService>().GetCurrentRawToken());
        }

        /// <summary>
        /// Only row one is accepted; each other row changes one thing: an unknown issuer, a foreign
        /// audience, a random key, or an expiry of -1, which makes CreateToken's window now-3h to
        /// now-1h, already past.
        /// </summary>
        [Theory]
        [InlineData("http://localhost:5000", "influx", 1, false, true)]
        [InlineData("http://elsewhere", "influx", 1, false, false)]
        [InlineData("http://localhost:5001", "other", 1, false, false)]
        [InlineData("http://localhost:5001", "influx", -1, false, false)]
        [InlineData("http://localhost:5001", "influx", 1, true, false)]
        public async Task TokenRules(string issuer, string audience, int expiresInHours, bool otherKey, bool authenticated)
        {
            using IHost host = await TestInstance.StartAsync();
            // null makes CreateToken sign with TestInstance.SigningKey, the key the server trusts.
            SecurityKey key = otherKey ? new SymmetricSecurityKey(RandomNumberGenerator.GetBytes(32)) : null;

            HttpContext context = await host.SendAsync(TestInstance.CreateToken(issuer, audience, expiresInHours, key));

            Assert.Equal(authenticated, context.User.Identity.IsAuthenticated);
        }

        [Fact]
        public async Task RefusedTokenIsTracedToSerilog()
        {
            var sink = new ListSink();
            // Log.Logger is process-wide; the assembly attribute in StartTests keeps tests from
            // running in parallel, so no other test swaps it meanwhile.
            Log.Logger = new LoggerConfiguration().WriteTo.Sink(sink).CreateLogger();
            using IHost host = await TestInstance.StartAsync();

            await host.SendAsync(TestInstance.CreateToken("http://elsewhere"));

            Assert.Contains(sink.Events, e => e.RenderMessage().Contains("issuer 'http://elsewhere'"));
        }

        [Fact]
        public async Task RefusedOutgoingCallIsRetriedWithTheRememberedToken()
        {
            using IHost host = await TestInstance.StartAsync(services => services.AddHttpClient("remote")
                .ConfigurePrimaryHttpMessageHandler(() => new RemoteHandler()));
            // The named client also gets Em2sStartup's client defaults, so the authentication
            // handler sits in front of RemoteHandler.
            HttpClient client = host.Services.GetRequiredService<IHttpClientFactory>().CreateClient("remote");

            // Nothing is remembered yet, so the 401 ends in NotFoundException.
            await Assert.ThrowsAsync<NotFoundException>(() => client.GetAsync("http://remote/"));
            host.Services.GetRequiredService<ITokenManagerService>().SetRawToken("raw-token");
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("http://remote/")).StatusCode);
        }

        private class RemoteHandler : HttpMessageHandler
        {
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // ToString gives scheme then parameter, so only scheme "bearer" in lowercase with
                // the remembered token gets 200.
                bool remembered = request.Headers.Authorization?.ToString() == "bearer raw-token";
                return Task.FromResult(new HttpResponseMessage(remembered ? HttpStatusCode.OK : HttpStatusCode.Unauthorized));
            }
        }

        private class ListSink : ILogEventSink
        {
            public List<LogEvent> Events { get; } = new List<LogEvent>();

            public void Emit(LogEvent logEvent)
            {
                Events.Add(logEvent);
            }
        }
    }
}
