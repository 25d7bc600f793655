// Stand-in for Nordetra.Diagnostics, the maker's framework (see README.md): traces to a TraceSource.
using System;
using System.Diagnostics;

namespace Nordetra.Diagnostics
{
    public class DiagnosticUtility
    {
        private readonly TraceSource _traceSource;

        public DiagnosticUtility(TraceSource traceSource)
        {
            _traceSource = traceSource;
        }

        public void Trace(TraceEventType eventType, int id, Exception exception)
        {
            _traceSource.TraceEvent(eventType, id, exception.ToString());
            _traceSource.Flush();
        }
    }
}
