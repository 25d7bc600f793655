/*
 * Holds one shared DiagnosticUtility over a trace source that passes only error-level events, plus
 * the numeric event ids callers pass when tracing.
 */
using Nordetra.Diagnostics;
using System.Diagnostics;

namespace Pulse.Web.UI
{
    internal static class Diag
    {
        private static DiagnosticUtility _utility = new DiagnosticUtility(new TraceSource("Pulse.Web.UI", SourceLevels.Error));
        public static DiagnosticUtility Utility { get { return _utility; } }

        public enum TraceIds
        {
            Exception = 13001,
            SecurityModule = 13002,
            PulseConnection = 13003,
        }
    }
}
