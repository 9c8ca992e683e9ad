/*
 * Configures JWT bearer authentication from the global Influx configuration and replaces the
 * default validators with one custom handler. That handler checks size and parameters, parses the
 * token, then checks issuer, audience, lifetime and signature. On success it stores the raw token
 * in the token manager service, whose shared cache entry the outgoing authentication handler reads
 * when a downstream call is refused.
 */
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.Extensions.Options;
using FendaVia.Em2s;
using FendaVia.Influx;
using FendaVia.Influx.ApplicationConfiguration;
using FendaVia.Influx.Security;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using Microsoft.IdentityModel.Tokens;

namespace FendaVia.Influx.Instance.WebServices
{
    public class ConfigureJwtBearerOptions : IConfigureNamedOptions<JwtBearerOptions>
    {
        private readonly ITokenManagerService tokenManagerService;

        public ConfigureJwtBearerOptions(ITokenManagerService tokenManagerService)
        {
            this.tokenManagerService = tokenManagerService;
        }

        public void Configure(JwtBearerOptions options)
        {
            InfluxApplicationConfiguration applicationConfiguration =
                InfluxEnvironment.ApplicationConfiguration;
            options.Authority = applicationConfiguration.IdentityServer.GetInternalAuthority();
            options.RequireHttpsMetadata = applicationConfiguration.IdentityServer.RequireHttpsMetadata;
            options.Audience = applicationConfiguration.IdentityServer.Audience;
            // Clearing first leaves the custom handler added below as the only validator.
            options.SecurityTokenValidators.Clear();

            // These configured authorities become a fixed list in the handler, extended per call
            // by the parameters' ValidIssuers.
            string[] allAuthorities = applicationConfiguration.IdentityServer.GetAllAuthorities();

            options.SecurityTokenValidators
                .Add(new CustomJwtSecurityTokenHandler(allAuthorities, tokenManagerService));
        }

        /// <summary>
        /// The scheme name is ignored, so every named JwtBearer options instance gets identical
        /// settings.
        /// </summary>
        public void Configure(string name, JwtBearerOptions options)
        {
            Configure(options);
        }
    }

    public class CustomJwtSecurityTokenHandler : JwtSecurityTokenHandler
    {

        public readonly ITokenManagerService tokenManagerService;

        public CustomJwtSecurityTokenHandler(IList<string> authorities, ITokenManagerService tokenManagerService)
        {
            this.tokenManagerService = tokenManagerService;
            Authorities.AddRange(authorities);
        }

        /// <summary>
        /// Size and null-parameter checks run before parsing; the principal is built from the token
        /// ValidateDecryptedToken returns, with ValidIssuer passed as the issuer.
        /// </summary>
        public override ClaimsPrincipal ValidateToken(string securityToken,
                                                        TokenValidationParameters validationParameters,
                                                        out SecurityToken validatedToken)
        {
            ValidateSecurityToken(securityToken, validationParameters);
            ValidateDecryptedToken(securityToken, validationParameters, out validatedToken);

            return new ClaimsPrincipal(CreateClaimsIdentity(
                validatedToken as JwtSecurityToken,
                validationParameters.ValidIssuer,
                validationParameters));
        }

        private IList<string> Authorities { get; } = new List<string>();

        internal void ValidateDecryptedToken(string securityToken, TokenValidationParameters validationParameters,
                                            out SecurityToken validatedToken)
        {
            // ReadJwtToken only parses the compact token; nothing is trusted until the checks
            // below pass.
            JwtSecurityToken jwtToken = ReadJwtToken(securityToken);

            if (jwtToken == null)
            {
                JwtSecurityTokenValidator.ThrowLoggedException("token can't be decrypted");
            }

            // Copying keeps the stored authorities unchanged across calls; a null ValidIssuers
            // makes AddRange throw ArgumentNullException.
            List<string> allAuthorities = Authorities.ToList();
            allAuthorities.AddRange(validationParameters.ValidIssuers);

            // Issuer, audience and lifetime are checked from the parsed claims before the
            // signature.
            JwtSecurityTokenValidator.ValidateAuthorities(jwtToken.Issuer, allAuthorities.ToArray());
            JwtSecurityTokenValidator.ValidateAudiences(validationParameters.ValidAudience, jwtToken.Audiences.ToArray());
            JwtSecurityTokenValidator.ValidateExpiration(jwtToken.ValidFrom, jwtToken.ValidTo);

            try
            {
                // Any signature failure is rethrown through ThrowLoggedException carrying only its
                // message.
                ValidateSignature(securityToken, validationParameters);
            }
            catch (Exception e)
            {
                JwtSecurityTokenValidator.ThrowLoggedException(e.Message);
            }
            // Only a token that passed every check reaches the cache that
            // AuthenticationDelegatingHandler reads for retries.
            tokenManagerService.SetRawToken(securityToken);

            validatedToken = jwtToken;
        }


        internal void ValidateSecurityToken(string securityToken, TokenValidationParameters validationParameters)
        {
            // Passes the base handler's MaximumTokenSizeInBytes limit so oversized input is
            // rejected before parsing.
            JwtSecurityTokenValidator.ValidateSecurityToken(securityToken, MaximumTokenSizeInBytes);

            if (validationParameters == null)
                JwtSecurityTokenValidator.ThrowLoggedException("validation parameters are null or empty");
        }
    }
}
