/*
 * Names how the application runs; InfluxInstance is the only mode.
 */
namespace FendaVia.Influx
{
    public enum ApplicationInstanceMode
    {
        InfluxInstance
    }
}
