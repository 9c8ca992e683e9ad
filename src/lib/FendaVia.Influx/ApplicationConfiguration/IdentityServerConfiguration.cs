using System.Linq;

namespace FendaVia.Influx.ApplicationConfiguration
{
    public class IdentityServerConfiguration
    {
        /// <summary>
        /// The identity server's public address, the issuer of the callers' tokens.
        /// </summary>
        public string Authority { get; set; }

        /// <summary>
        /// The identity server's address inside the installation; optional.
        /// </summary>
        public string InternalAuthority { get; set; }

        public string Audience { get; set; }

        public bool RequireHttpsMetadata { get; set; }

        public string GetInternalAuthority()
        {
            // A null or empty internal address falls back to the public one.
            return string.IsNullOrEmpty(InternalAuthority) ? Authority : InternalAuthority;
        }

        public string[] GetAllAuthorities()
        {
            return new[] { Authority, InternalAuthority }.Where(a => !string.IsNullOrEmpty(a)).ToArray();
        }
    }
}
