// Stand-ins for the Em2s platform's option classes and alarm repository factory, which can't be had.
// The platform's members are not called here, so they hold none.
namespace FendaVia.Em2s.Runtime.Configuration
{
    public class CacheOptions
    {
    }

    public class PurgeOptions
    {
    }
}

namespace FendaVia.Em2s.Execution
{
    public class ExecutionInstanceOptions
    {
    }
}

namespace FendaVia.Em2s.Alarms
{
    public interface IAlarmRepositoryFactory
    {
    }
}
