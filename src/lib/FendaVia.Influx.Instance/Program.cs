/*
 * Entry point that builds configuration, publishes it globally through InfluxEnvironment, then
 * starts the Em2s host with Influx services and runtime options. Initialization comes first
 * because later code such as ConfigureJwtBearerOptions reads
 * InfluxEnvironment.ApplicationConfiguration. The service callback registers configuration, fixed
 * option wrappers and factories; the runtime callback picks time series managers and SQL
 * repositories that share one connection string.
 */
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using FendaVia.Influx;
using FendaVia.Influx.ApplicationConfiguration;
using FendaVia.Influx.Execution.Alarms;
using FendaVia.Influx.Em2sExtensions.TimeSeries;
using FendaVia.Influx.Security;
using FendaVia.Em2s;
using FendaVia.Em2s.Alarms;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.Runtime;
using FendaVia.Em2s.Runtime.Configuration;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Em2s.TimeSeries.ForecastData.Sql;
using FendaVia.Em2s.TimeSeries.Sql;
using Lordetro.Em2s.Application.Foundation;

namespace FendaVia.Influx.Instance
{
    public static class Program
    {
        public static Task Main(string[] args)
        {
            var config =  InfluxConfigurationBuilder.Build();
            // If the Influx section is absent, influxConfig is null and the member accesses in the
            // service callback throw NullReferenceException.
            var influxConfig = InfluxConfigurationBuilder.GetInfluxConfiguration(config);
            
            InfluxEnvironment.InitializeConfiguration(ApplicationInstanceMode.InfluxInstance, influxConfig, config);
            var options = ApplicationStartOptions.Create(args);
            options.ConfigureServices(services =>
                {
                    // Registers this exact configuration instance as IConfiguration so injected
                    // consumers see the same layered sources.
                    services.Add(new ServiceDescriptor(typeof(IConfiguration), config));
                    // Options.Create wraps the already-bound section as IOptions<T> fixed at
                    // startup, so later configuration changes are not picked up.
                    services.AddSingleton(Options.Create(influxConfig.Cache));
                    services.AddSingleton(Options.Create(influxConfig.ExecutionInstance));
                    services.AddSingleton(Options.Create(influxConfig.Purge));
                    services.AddTimeSeriesDisplayUnitProvider<UDTimeSeriesDisplayUnitProvider>();
                    services.AddSingleton<IInfluxForecastsSqlRepositoryFactory, InfluxForecastsSqlRepositoryFactory>();
                });
            options.ConfigureEm2SRuntimeOptions(runtime =>
                {
                    runtime.UseFormattedDataSampleConverter<UDFormattedDataSampleConverter>();
                    // Resolved once by the runtime's configured name and captured by all four
                    // repository option callbacks below.
                    var connectionString = runtime.Configuration.GetConnectionString(runtime.ConnectionStringName);

                    runtime.UseTimeSeriesForecastManager<InfluxForecastTimeSeriesManager>();
                    runtime.UseTimeSeriesManager<InfluxTimeSeriesManager>();
                    runtime.EnableLicenseCheck(true);
                    // The callback's argument is unused; repository setup and the alarm factory
                    // registration act on runtime directly.
                    runtime.ConfigureRuntime(_ =>
                    {
                        runtime
                            .ConfigureTimeSeriesRepository(o => o
                                .UseInfluxSqlTimeSeriesRepositoryManager(opt =>
                                {
                                    opt.ConnectionString = connectionString;
                                })
                                .UseSqlTimeSeriesDataContainerRepository(opt =>
                                {
                                    opt.ConnectionString = connectionString;
                                }))
                            .ConfigureForecastTimeSeriesRepository(o => o
                                .UseInfluxTimeSeriesForecastDataRepositoryManager(opt =>
                                {
                                    opt.ConnectionString = connectionString;
                                })
                                .UseSqlTimeSeriesDataContainerRepository(opt =>
                                {
                                    opt.ConnectionString = connectionString;
                                }));
                                
                        runtime.Services.AddSingleton<IAlarmRepositoryFactory, UDAlarmRepositoryFactory>();
                    });
                });
            

            // Main returns the host's start task, with Em2sStartup as the startup type.
            return Em2sApplication.StartAsync<Em2sStartup>(options);
        }
    }
}
