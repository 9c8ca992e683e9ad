/*
 * Implements the platform's alarm repository factory interface without members of its own.
 */
using FendaVia.Em2s.Alarms;

namespace FendaVia.Influx.Execution.Alarms
{
    public class UDAlarmRepositoryFactory : IAlarmRepositoryFactory
    {
    }
}
