/*
 * Starts Em2sStartup on an in-memory TestServer with the Influx settings loaded into
 * InfluxEnvironment, builds signed JWTs, and sends one request per token, returning its
 * HttpContext so tests can read the resulting user.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;
using Microsoft.IdentityModel.Tokens;

namespace FendaVia.Influx.Instance.Tests
{
    /// <summary>
    /// The instance as Em2sStartup joins it, on a test server; the test stands in for the identity server
    /// by handing the JwtBearer handler its issuer and signing key.
    /// </summary>
    internal static class TestInstance
    {
        /// <summary>
        /// Also the value StartTests finds as the settings' InternalAuthority, so tokens issued
        /// here match the configured authorities.
        /// </summary>
        public const string InternalAuthority = "http://localhost:5001";

        /// <summary>
        /// Random each run, so only tokens signed with it by CreateToken verify.
        /// </summary>
        public static readonly SecurityKey SigningKey = new SymmetricSecurityKey(RandomNumberGenerator.GetBytes(32));

        public static Task<IHost> StartAsync(Action<IServiceCollection> configureServices = null)
        {
            IConfigurationRoot configuration = InfluxConfigurationBuilder.Build();
            InfluxEnvironment.InitializeConfiguration(ApplicationInstanceMode.InfluxInstance,
                configuration.GetInfluxConfiguration(), configuration);
            var identityServer = new OpenIdConnectConfiguration { Issuer = InternalAuthority };
            identityServer.SigningKeys.Add(SigningKey);

            return new HostBuilder()
                .ConfigureWebHost(web => web
                    .UseTestServer()
                    .UseStartup<Em2sStartup>()
                    .ConfigureServices(services =>
                    {
                        // A set Configuration keeps the handler from fetching metadata from the
                        // authority, so validation uses this issuer and key.
                        services.Configure<JwtBearerOptions>(JwtBearerDefaults.AuthenticationScheme,
                            options => options.Configuration = identityServer);
                        configureServices?.Invoke(services);
                    }))
                .StartAsync();
        }

        public static string CreateToken(string issuer, string audience = "influx", int expiresInHours = 1, SecurityKey key = null)
        {
            DateTime expires = DateTime.UtcNow.AddHours(expiresInHours);
            // expiresInHours 1 gives notBefore and issuedAt now-1h and expiry now+1h; -1 gives
            // now-3h to now-1h, already expired.
            return new JwtSecurityTokenHandler().CreateEncodedJwt(issuer, audience,
                new ClaimsIdentity(new[] { new Claim("sub", "caller") }), expires.AddHours(-2), expires, expires.AddHours(-2),
                new SigningCredentials(key ?? SigningKey, SecurityAlgorithms.HmacSha256));
        }

        public static Task<HttpContext> SendAsync(this IHost host, string token)
        {
            // Sets only the Authorization header, with scheme Bearer; the returned context shows
            // whether the request authenticated.
            return host.GetTestServer().SendAsync(context => context.Request.Headers.Authorization = "Bearer " + token);
        }
    }
}
