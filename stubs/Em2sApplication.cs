// Stand-in for the Em2s platform's application foundation (Lordetro.Em2s.Application.Foundation), which can't be had.
// It starts a plain web host with the caller's startup, services and runtime options; its licence check always refuses.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using FendaVia.Em2s.Runtime;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Serilog;

namespace Lordetro.Em2s.Application.Foundation
{
    public class ApplicationStartOptions
    {
        private readonly List<Action<IServiceCollection>> serviceActions = new List<Action<IServiceCollection>>();
        private readonly List<Action<Em2sRuntimeOptions>> runtimeActions = new List<Action<Em2sRuntimeOptions>>();

        private ApplicationStartOptions(string[] args)
        {
            this.Args = args;
        }

        public string[] Args { get; }

        public static ApplicationStartOptions Create(string[] args)
        {
            return new ApplicationStartOptions(args);
        }

        public void ConfigureServices(Action<IServiceCollection> action)
        {
            serviceActions.Add(action);
        }

        public void ConfigureEm2SRuntimeOptions(Action<Em2sRuntimeOptions> action)
        {
            runtimeActions.Add(action);
        }

        internal Em2sRuntimeOptions Apply(IServiceCollection services)
        {
            serviceActions.ForEach(action => action(services));
            var runtime = new Em2sRuntimeOptions(
                services.Last(s => s.ServiceType == typeof(IConfiguration)).ImplementationInstance as IConfiguration,
                services);
            runtimeActions.ForEach(action => action(runtime));
            runtime.RunConfigureRuntimeActions();
            return runtime;
        }
    }

    public static class Em2sApplication
    {
        public static async Task StartAsync<TStartup>(ApplicationStartOptions options) where TStartup : class
        {
            Em2sRuntimeOptions runtime = null;
            using var host = Host.CreateDefaultBuilder(options.Args)
                .ConfigureServices(services => runtime = options.Apply(services))
                .ConfigureWebHostDefaults(web => web.UseStartup<TStartup>())
                .Build();
            Log.Logger = new LoggerConfiguration().WriteTo.Console().CreateLogger();

            if (runtime.LicenseCheckEnabled)
            {
                throw new LicenseException(typeof(TStartup), null, "Em2s licence check: no valid licence was found.");
            }

            await host.RunAsync();
        }
    }
}
