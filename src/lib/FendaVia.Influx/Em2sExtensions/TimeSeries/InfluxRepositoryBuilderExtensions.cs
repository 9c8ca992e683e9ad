/*
 * Adds Influx-named entry points for configuring the platform's SQL time-series repository and SQL
 * forecast repository. Each method passes the caller's options delegate straight to the builder's
 * Use and returns what Use returns, so further builder calls can be chained.
 */
using System;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Em2s.TimeSeries.ForecastData.Sql;
using FendaVia.Em2s.TimeSeries.Sql;

namespace FendaVia.Influx.Em2sExtensions.TimeSeries
{
    public static class InfluxRepositoryBuilderExtensions
    {
        public static TimeSeriesRepositoryBuilder UseInfluxSqlTimeSeriesRepositoryManager(this TimeSeriesRepositoryBuilder builder,
                                                                                          Action<SqlTimeSeriesRepositoryOptions> configure)
        {
            return builder.Use(configure);
        }

        public static ForecastTimeSeriesRepositoryBuilder UseInfluxTimeSeriesForecastDataRepositoryManager(this ForecastTimeSeriesRepositoryBuilder builder,
                                                                                                           Action<SqlForecastTimeSeriesRepositoryOptions> configure)
        {
            return builder.Use(configure);
        }
    }
}
