/*
 * Wires the instance's web host. Callers are authenticated by JWT bearer tokens, every HttpClient
 * the client factory makes gets the authentication handler, and this assembly's controllers are
 * exposed through InfluxFeatureControllerProvider alongside an NSwag OpenAPI document.
 */
using System.Linq;
using FendaVia.Influx.Instance.WebServices;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace FendaVia.Influx.Instance
{
    /// <summary>
    /// Joins the instance's web pieces: caller authentication, outgoing-call retry, exposed controllers and the OpenAPI document.
    /// </summary>
    public class Em2sStartup
    {
        public void ConfigureServices(IServiceCollection services)
        {
            typeof(InfluxEnvironment).Assembly.RedirectTraceSourcesToLogger();

            services.AddMemoryCache();
            services.AddSingleton<ITokenManagerService, TokenManagerService>();
            services.AddSingleton<IConfigureOptions<JwtBearerOptions>, ConfigureJwtBearerOptions>();
            // AddJwtBearer gets no delegate here, so its options come from
            // ConfigureJwtBearerOptions registered above.
            services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer();
            // Transient, because the client factory needs a new handler instance for each handler
            // chain it builds.
            services.AddTransient<AuthenticationDelegatingHandler>();
            services.ConfigureHttpClientDefaults(client => client.AddHttpMessageHandler<AuthenticationDelegatingHandler>());

            // Every ControllerBase subclass of this assembly, handed to the provider as the
            // controllers to expose.
            var controllerTypeInfos = typeof(Em2sStartup).Assembly.DefinedTypes
                .Where(type => type.IsSubclassOf(typeof(ControllerBase)))
                .ToArray();
            services.AddControllers()
                .ConfigureApplicationPartManager(manager =>
                    manager.FeatureProviders.Add(new InfluxFeatureControllerProvider(controllerTypeInfos)));
            services.AddOpenApiDocument(settings => settings.OperationProcessors.Add(new FlattenOperationsProcessor()));
        }

        public void Configure(IApplicationBuilder app)
        {
            // Routing before authorization lets policies read endpoint metadata; authentication
            // before authorization sets the user first.
            app.UseRouting();
            app.UseAuthentication();
            app.UseAuthorization();
            app.UseOpenApi();
            app.UseEndpoints(endpoints => endpoints.MapControllers());
        }
    }
}
