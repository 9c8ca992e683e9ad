/*
 * Outgoing HTTP handler that sends a request once and, only when the reply is 401 or 403, sets a
 * bearer header from the token cached by the token manager service and sends the same request
 * again.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using FendaVia.Influx;
using FendaVia.Influx.ApplicationConfiguration;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace FendaVia.Influx.Instance.WebServices
{
    public class AuthenticationDelegatingHandler : DelegatingHandler
    {
        private readonly ITokenManagerService tokenManagerService;
        
        public AuthenticationDelegatingHandler(ITokenManagerService tokenManagerService)
        {
            this.tokenManagerService = tokenManagerService;
        }

        protected async override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, System.Threading.CancellationToken cancellationToken)
        {
            var resp = await base.SendAsync(request, cancellationToken);

            if (resp.StatusCode == HttpStatusCode.Unauthorized || resp.StatusCode == HttpStatusCode.Forbidden)
            {
                // GetCurrentRawToken throws NotFoundException when no token is cached, and that
                // exception leaves SendAsync; otherwise the retry's response is returned whatever
                // its status.
                request.Headers.Authorization = new AuthenticationHeaderValue("bearer", tokenManagerService.GetCurrentRawToken());
                resp = await base.SendAsync(request, cancellationToken);

            }

            return resp;
        }
    }
}
