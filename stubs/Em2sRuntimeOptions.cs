// Stand-in for the Em2s platform's runtime options (FendaVia.Em2s.Runtime), which can't be had:
// it registers what the caller names on the host's services.
using System;
using System.Collections.Generic;
using FendaVia.Em2s.TimeSeries;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace FendaVia.Em2s.Runtime
{
    public class Em2sRuntimeOptions
    {
        private readonly List<Action<IServiceCollection>> runtimeActions = new List<Action<IServiceCollection>>();

        public Em2sRuntimeOptions(IConfiguration configuration, IServiceCollection services)
        {
            this.Configuration = configuration;
            this.Services = services;
        }

        public IConfiguration Configuration { get; }

        public IServiceCollection Services { get; }

        public string ConnectionStringName => "Em2s";

        public bool LicenseCheckEnabled { get; private set; }

        public void EnableLicenseCheck(bool enabled)
        {
            LicenseCheckEnabled = enabled;
        }

        public void UseFormattedDataSampleConverter<T>() where T : class
        {
            Services.AddSingleton<T>();
        }

        public void UseTimeSeriesManager<T>() where T : class
        {
            Services.AddSingleton<T>();
        }

        public void UseTimeSeriesForecastManager<T>() where T : class
        {
            Services.AddSingleton<T>();
        }

        public void ConfigureRuntime(Action<IServiceCollection> action)
        {
            runtimeActions.Add(action);
        }

        public Em2sRuntimeOptions ConfigureTimeSeriesRepository(Action<TimeSeriesRepositoryBuilder> configure)
        {
            return ConfigureRepository(configure);
        }

        public Em2sRuntimeOptions ConfigureForecastTimeSeriesRepository(Action<ForecastTimeSeriesRepositoryBuilder> configure)
        {
            return ConfigureRepository(configure);
        }

        private Em2sRuntimeOptions ConfigureRepository<TBuilder>(Action<TBuilder> configure) where TBuilder : class, new()
        {
            var builder = new TBuilder();
            configure(builder);
            Services.AddSingleton(builder);
            return this;
        }

        internal void RunConfigureRuntimeActions()
        {
            runtimeActions.ForEach(action => action(Services));
        }
    }
}
