/*
 * Attaches a Serilog trace listener to each non-null static TraceSource field declared on the
 * assembly's types and sets that source's switch to all levels, so their trace output flows into
 * Serilog.
 */
using FendaVia.Em2s;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using FendaVia.Influx.ApplicationConfiguration;

namespace FendaVia.Influx.Instance
{
    internal static class Em2sApplicationExtensions
    {
        public static void RedirectTraceSourcesToLogger(this Assembly assembly)
        {
            assembly.GetTypes().ForEach(type =>
            {
                // Public and non-public static fields are both read; GetValue(null) works because
                // only static fields are requested.
                var fields = type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                    .Where(a => a.FieldType == typeof(TraceSource))
                    .ToDictionary(f => f.Name,
                        f => f.GetValue(null) as TraceSource);
                foreach (var source in fields.Values.Where(t => t != null))
                {
                    var serilogTraceListener = new global::SerilogTraceListener.SerilogTraceListener(source.Name);
                    source.Listeners.Add(serilogTraceListener);
                    source.Switch.Level = SourceLevels.All;
                }
            });
        }
    }
}
