/*
 * Checks an incoming JWT's raw text, issuer, audience and validity window. Every failed check
 * traces an error on the class's trace source, then throws SecurityTokenValidationException, so
 * callers catch one exception type.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Microsoft.IdentityModel.Tokens;

namespace FendaVia.Influx.Security
{
    /// <summary>
    /// The rules a caller's JWT must pass; each failure is traced, then thrown.
    /// </summary>
    public static class JwtSecurityTokenValidator
    {
        private static readonly TraceSource traceSource = new TraceSource(nameof(JwtSecurityTokenValidator));

        public static void ThrowLoggedException(string message)
        {
            traceSource.TraceEvent(TraceEventType.Error, 0, message);
            throw new SecurityTokenValidationException(message);
        }

        public static void ValidateSecurityToken(string securityToken, int maximumTokenSizeInBytes)
        {
            // Null is refused here, so the Length check never sees it.
            if (string.IsNullOrEmpty(securityToken))
            {
                ThrowLoggedException("token is null or empty");
            }

            // Length counts characters, one byte each in a JWT's base64url text; a limit of 8192
            // refuses 8193.
            if (securityToken.Length > maximumTokenSizeInBytes)
            {
                ThrowLoggedException($"token is larger than {maximumTokenSizeInBytes} bytes");
            }
        }

        public static void ValidateAuthorities(string issuer, string[] authorities)
        {
            // Ordinal, case-sensitive match, so an issuer differing only by a trailing slash
            // fails.
            if (!authorities.Contains(issuer))
            {
                ThrowLoggedException($"issuer '{issuer}' is not a valid authority");
            }
        }

        public static void ValidateAudiences(string validAudience, string[] audiences)
        {
            // The configured audience must appear among the token's audiences, the reverse of the
            // issuer check.
            if (!audiences.Contains(validAudience))
            {
                ThrowLoggedException($"token is not issued for audience '{validAudience}'");
            }
        }

        public static void ValidateExpiration(DateTime validFrom, DateTime validTo)
        {
            DateTime now = DateTime.UtcNow;

            // Both ends are inclusive, and Kind is ignored in the comparison, so the bounds must
            // be UTC like now.
            if (now < validFrom || now > validTo)
            {
                ThrowLoggedException($"token is valid from {validFrom:u} to {validTo:u} only");
            }
        }
    }
}
