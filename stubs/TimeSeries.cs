// Stand-ins for the Em2s platform's time-series repository builders and SQL repositories, which can't be had.
// A builder collects the options of the repositories configured on it; no database is opened.
using System;
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;

namespace FendaVia.Em2s.TimeSeries
{
    public abstract class RepositoryBuilder<TBuilder> where TBuilder : RepositoryBuilder<TBuilder>
    {
        public List<object> Repositories { get; } = new List<object>();

        public TBuilder Use<TOptions>(Action<TOptions> configure) where TOptions : new()
        {
            var options = new TOptions();
            configure(options);
            Repositories.Add(options);
            return (TBuilder)this;
        }
    }

    public class TimeSeriesRepositoryBuilder : RepositoryBuilder<TimeSeriesRepositoryBuilder>
    {
    }

    public class ForecastTimeSeriesRepositoryBuilder : RepositoryBuilder<ForecastTimeSeriesRepositoryBuilder>
    {
    }

    public static class TimeSeriesServiceCollectionExtensions
    {
        public static IServiceCollection AddTimeSeriesDisplayUnitProvider<T>(this IServiceCollection services) where T : class
        {
            return services.AddSingleton<T>();
        }
    }
}

namespace FendaVia.Em2s.TimeSeries.Sql
{
    public class SqlTimeSeriesRepositoryOptions
    {
        public string ConnectionString { get; set; }
    }

    public static class SqlTimeSeriesRepositoryExtensions
    {
        public static TimeSeriesRepositoryBuilder UseSqlTimeSeriesDataContainerRepository(this TimeSeriesRepositoryBuilder builder, Action<SqlTimeSeriesRepositoryOptions> configure)
        {
            return builder.Use(configure);
        }
    }
}

namespace FendaVia.Em2s.TimeSeries.ForecastData.Sql
{
    public class SqlForecastTimeSeriesRepositoryOptions
    {
        public string ConnectionString { get; set; }
    }

    public static class SqlForecastTimeSeriesRepositoryExtensions
    {
        public static ForecastTimeSeriesRepositoryBuilder UseSqlTimeSeriesDataContainerRepository(this ForecastTimeSeriesRepositoryBuilder builder, Action<SqlForecastTimeSeriesRepositoryOptions> configure)
        {
            return builder.Use(configure);
        }
    }
}
