// Stand-in for the SerilogTraceListener package, which is not served: a TraceListener that hands each
// line on to Serilog's Log.Logger, with the trace source's name as the source context.
using System.Diagnostics;
using System.Text;
using Serilog;
using Serilog.Core;

namespace SerilogTraceListener
{
    public class SerilogTraceListener : TraceListener
    {
        private readonly StringBuilder line = new StringBuilder();

        public SerilogTraceListener(string name)
            : base(name)
        {
        }

        public override void Write(string message)
        {
            line.Append(message);
        }

        public override void WriteLine(string message)
        {
            line.Append(message);
            Log.Logger.ForContext(Constants.SourceContextPropertyName, Name).Information("{TraceLine:l}", line.ToString());
            line.Clear();
        }
    }
}
