// The Influx implementations that Program hands to the Em2s runtime; the instance calls none of their members.
namespace FendaVia.Influx.Em2sExtensions.TimeSeries
{
    /// <summary>
    /// Has no members. Only its type is handed to the runtime.
    /// </summary>
    public class InfluxTimeSeriesManager
    {
    }

    public class InfluxForecastTimeSeriesManager
    {
    }

    public class UDTimeSeriesDisplayUnitProvider
    {
    }

    public class UDFormattedDataSampleConverter
    {
    }

    public interface IInfluxForecastsSqlRepositoryFactory
    {
    }

    public class InfluxForecastsSqlRepositoryFactory : IInfluxForecastsSqlRepositoryFactory
    {
    }
}
